using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// the jobs that go through the pond server stand-in, with a second player beside the game
public class OnlineTests
{
    /// <summary>
    /// Null when no frog has that username; tests wait on this to see a spawn or a removal.
    /// </summary>
    private static GameObject FrogOf(string username) => Host.scene.FirstOrDefault(o => o.GetComponent<OnlinePlayer>()?.username == username);

    private static string FrogList => Game.Part<TextMeshProUGUI>("ChatCanvas/GameUI/FrogList").text;

    // the game joins as Ann; Ben is already in the pond
    private static (PondServer, OtherFrog, Game) Pond()
    {
        PondServer server = new PondServer();
        OtherFrog ben = new OtherFrog(server.url, "Ben", "(100, 200)");
        Game game = new Game(server.url);
        // Waiting for Ben's player list first means he is already in the pond when Ann joins.
        game.Until(() => ben.heard.Any(e => e.name == "player-list"));
        game.Join("Ann");
        // Both sides must have seen each other: Ben's frog is spawned here and Ann has been
        // announced to Ben.
        game.Until(() => FrogOf("Ben") != null && ben.Heard("new-player", "Ann"));
        game.Frames(2);
        return (server, ben, game);
    }

    [Fact]
    public void JoiningSendsNameAndPositionAndSpawnsWhoIsHere()
    {
        var (server, ben, game) = Pond();
        using (server) using (ben) using (game)
        {
            Assert.Equal(new Vector3(100f, 200f, 0f), FrogOf("Ben").transform.position);
            Assert.Equal("Ben", Game.Part<TextMeshProUGUI>(FrogOf("Ben").name + "/Label").text);
            // The heading counts the other frogs, then one name follows per line, each ending in a
            // newline.
            Assert.Equal("1 Other Frogs in the Pond: \nBen\n", FrogList);
            Assert.False(Game.Find("ChatCanvas/GameUI/Reconnecting").activeSelf);
            // Reconnecting was shown while connecting and hidden once connected; the captured log
            // still holds the shown line.
            Assert.Contains("shown: ChatCanvas/GameUI/Reconnecting", game.Screen);
            // Ann's start position reaches Ben as the text (0, 0).
            Assert.True(ben.Heard("new-player", "(0, 0)"));
        }
    }

    [Fact]
    public void AFrogThatJoinsIsSpawnedOnceAndGoesWhenItLeaves()
    {
        using PondServer server = new PondServer();
        using Game game = new Game(server.url);
        game.Join("Ann");
        game.Until(() => game.Screen.Contains("Received List"));
        using OtherFrog cat = new OtherFrog(server.url, "Cat", "(5, 5)");
        game.Until(() => FrogOf("Cat") != null);
        // A second player-join from the same socket must be logged as a duplicate without spawning
        // another frog.
        cat.socket.Emit("player-join", JsonUtility.ToJson(new PlayerInfo { username = "Cat", position = "(5, 5)" }));
        game.Until(() => game.Screen.Contains("Duplicate frog"));
        Assert.Single(Host.scene, o => o.GetComponent<OnlinePlayer>() != null);
        Assert.Equal("1 Other Frogs in the Pond: \nCat\n", FrogList);

        // The player-disconnect event removes Cat's frog, and the list drops to zero.
        cat.socket.Emit("player-disconnect");
        game.Until(() => FrogOf("Cat") == null);
        Assert.Equal("0 Other Frogs in the Pond: \n", FrogList);
    }

    [Fact]
    public void AfterTheServerComesBackAJoiningFrogIsAddedOnce()
    {
        // Not in a using because it is killed midway; the replacement binds the same port, so the
        // game's url still reaches it.
        PondServer server = new PondServer();
        using Game game = new Game(server.url);
        game.Join("Ann");
        game.Until(() => game.Screen.Contains("Received List"));
        // the server goes down and comes back on its port: the game reconnects and joins again
        server.Dispose();
        using PondServer again = new PondServer(new System.Uri(server.url).Port);
        // Split gives 3 parts when Received List appears twice, once for each connection.
        game.Until(() => game.Screen.Split("Received List").Length == 3);
        using OtherFrog cat = new OtherFrog(again.url, "Cat", "(5, 5)");
        game.Until(() => FrogOf("Cat") != null);
        cat.socket.Emit("player-message", "hi");
        game.Until(() => Game.Part<TextMeshProUGUI>(FrogOf("Cat").name + "/Message").text == "hi");
        // After the reconnect, Cat's single join must not be treated as a duplicate.
        Assert.DoesNotContain("Duplicate frog", game.Screen);
    }

    [Fact]
    public void SwimsAreSentAndOtherFrogsGlideTurnAndAnimate()
    {
        var (server, ben, game) = Pond();
        using (server) using (ben) using (game)
        {
            // After ten frames of swimming right, the position sent to Ben keeps y at 0, with x as
            // a plain number and an optional fraction.
            game.Key(KeyCode.RightArrow, 10);
            game.Until(() => ben.Heard("broadcast-move", "\"Ann\""));
            Assert.Matches("\\(\\d+(\\.\\d+)?, 0\\)", ben.heard.Last(e => e.name == "broadcast-move").data);

            // on a system whose decimal separator is a comma
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // Under de-DE, where the decimal separator is a comma, the dot in -300.5 must still be
            // read as a decimal point.
            ben.socket.Emit("update-player-position", "(-300.5, 200)");
            GameObject frog = FrogOf("Ben");
            game.Until(() => frog.GetComponent<Animator>().GetFloat("Speed") > 0f);
            Assert.Equal(new Vector3(-300.5f, 200f, 0f), frog.GetComponent<OnlinePlayer>().position);
            // Moving toward lower x turns Ben's frog to z 90.
            Assert.Equal(90f, frog.transform.rotation.eulerAngles.z);
            // The frog glides and ends exactly on the sent position.
            game.Until(() => frog.transform.position.x == -300.5f);
            Assert.Equal(200f, frog.transform.position.y);
        }
    }

    [Fact]
    public void LicksGoBothWays()
    {
        var (server, ben, game) = Pond();
        using (server) using (ben) using (game)
        {
            // Ann's lick is broadcast to Ben, and Ben's tongue-lick plays on his frog's tongue.
            game.Key(KeyCode.Space);
            game.Until(() => ben.heard.Any(e => e.name == "broadcast-lick"));
            ben.socket.Emit("tongue-lick");
            Animator tongue = Game.Part<Animator>(FrogOf("Ben").name + "/Tongue");
            game.Until(() => tongue.state == "Tongue");
        }
    }

    [Fact]
    public void ChatGoesBothWaysAndThePointerTurnsToTheSender()
    {
        var (server, ben, game) = Pond();
        using (server) using (ben) using (game)
        {
            game.Key(KeyCode.T);
            Input.Type("hi Ben");
            game.Key(KeyCode.Return);
            game.Until(() => ben.Heard("new-chat-message", "hi Ben"));

            ben.socket.Emit("player-message", "hello Ann");
            TextMeshProUGUI message = Game.Part<TextMeshProUGUI>(FrogOf("Ben").name + "/Message");
            game.Until(() => message.text == "hello Ann");
            // There are two croaks: one for Ann's own message and one for Ben's.
            Assert.Equal(2, game.Screen.Split("sound: croak").Length - 1);
            Assert.Equal("Ben", Game.Part<TextMeshProUGUI>("ChatCanvas/Pointer/PointerName").text);
            // The pointer turns toward the sender, so its rotation is no longer zero.
            Assert.NotEqual(new Vector3(), Game.Find("ChatCanvas/Pointer/PointerLayer").transform.rotation.eulerAngles);
            SpriteRenderer pointer = Game.Part<SpriteRenderer>("ChatCanvas/Pointer/PointerLayer");
            // The pointer fades in within 25 frames and has faded out 450 frames later.
            game.Frames(25);
            Assert.True(pointer.color.a >= 1f);
            game.Frames(450);
            Assert.True(pointer.color.a <= 0f);
        }
    }

    [Fact]
    public void QuittingOrClosingTheGameLeavesThePond()
    {
        var (server, ben, game) = Pond();
        using (server) using (ben)
        {
            using (game)
            {
                Game.Part<UnityEngine.UI.Button>("ChatCanvas/GameUI/QuitButton").onClick.Invoke();
                Assert.True(Host.quit);
                // Quit alone, before Dispose, must tell the server that Ann has left.
                game.Until(() => ben.Heard("remove-online-player", "Ann"));
            }
            // A new Game, built after the first is closed, joins the same server as Dot.
            using (Game again = new Game(server.url))
            {
                again.Join("Dot");
                again.Until(() => ben.Heard("new-player", "Dot"));
            }
            // SpinUntil is used because no Game is left to step frames: closing the game must by
            // itself remove Dot within 10 s.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => ben.Heard("remove-online-player", "Dot"), 10000));
        }
    }
}
