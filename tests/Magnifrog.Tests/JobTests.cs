/*
 * Offline tests: each one builds a fresh Game whose server url points at a free port with nothing
 * listening. It drives the game with keys, button clicks and frames, then checks scene objects,
 * component values and the captured Console text.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// the jobs that need no pond server
public class OfflineTests
{
    [Fact]
    public void IntroEndsAfterTwelveSecondsOfFixedSteps()
    {
        using Game game = new Game();
        // With fixedDeltaTime at 0.02, twelve seconds are 600 fixed steps; the constructor's frame
        // plus 590 is 591, short of that, and 20 more frames make 611.
        game.Frames(590);
        Assert.True(Game.Find("IntroScreen").activeSelf);
        game.Frames(20);
        Assert.False(Game.Find("IntroScreen").activeSelf);
        Assert.False(Game.Find("IntroCamera").activeSelf);
        Assert.True(Game.Find("StartMenuCamera").activeSelf);
    }

    [Fact]
    public void JoiningShowsTheGameAndAnEmptyNameDoesNothing()
    {
        using Game game = new Game();
        // Return and the start button, with nothing typed, must both leave the start menu up and
        // the chat hidden.
        game.Key(KeyCode.Return);
        Game.Part<UnityEngine.UI.Button>("StartMenuCanvas/StartButton").onClick.Invoke();
        game.Frames(2);
        Assert.True(Game.Find("StartMenuCanvas").activeSelf);
        Assert.False(Game.Find("ChatCanvas").activeSelf);

        game.Join("Ann");
        Assert.Equal("Ann", Game.Part<TextMeshProUGUI>("Frog/Label").text);
        Assert.True(Game.Find("ChatCanvas").activeSelf);
        Assert.False(Game.Find("StartMenuCanvas").activeSelf);
        Assert.True(Game.Find("GameCamera").activeSelf);
    }

    [Fact]
    public void AServerThatCantBeReachedShowsTheConnectionIssue()
    {
        using Game game = new Game();
        game.Join("Ann");
        game.Until(() => Game.Find("ChatCanvas/GameUI/ConnectionIssue").activeSelf);
        Assert.False(Game.Find("ChatCanvas/GameUI/Reconnecting").activeSelf);
    }

    [Fact]
    public void ArrowsSwimTurnAndAnimateTheFrogLeavingRipples()
    {
        using Game game = new Game();
        GameObject frog = Game.Find("Frog");
        game.Frames(121);
        // By this point, with no key pressed yet, exactly one ripple has spawned.
        Assert.Single(Host.scene, o => o.name == "Ripple(Clone)");
        // One press keeps the right arrow's axis at 1 for arrowHold, 0.5 s, so these 20 frames
        // both move the frog and set its animator floats.
        game.Key(KeyCode.RightArrow, 20);
        Assert.True(frog.transform.position.x > 100f);
        Assert.Equal(270f, frog.transform.rotation.eulerAngles.z);
        Assert.Equal(1f, frog.GetComponent<Animator>().GetFloat("Speed"));
        Assert.Equal(1f, frog.GetComponent<Animator>().GetFloat("Horizontal"));
        game.Key(KeyCode.RightArrow, 22);
        // A second press and 22 more frames add a second ripple, printed with its position; there
        // must be exactly two appears lines for ripples.
        Assert.Contains("appears: Ripple(Clone) at (", game.Screen.Split('\n').Last(l => l.StartsWith("appears")));
        Assert.Equal(2, game.Screen.Split("appears: Ripple").Length - 1);
    }

    [Fact]
    public void SpaceLicksAndTheTongueGoesBackToIdleAtTheClipsEnd()
    {
        using Game game = new Game();
        Animator tongue = Game.Part<Animator>("Frog/Tongue");
        game.Key(KeyCode.Space);
        // The lick state starts within the press frames and returns to TongueIdle at the end of
        // its clip, within 20 more frames.
        Assert.Equal("Tongue", tongue.state);
        Assert.Contains("sound: lick", game.Screen);
        game.Frames(20);
        Assert.Equal("TongueIdle", tongue.state);
    }

    [Fact]
    public void ChatOpensWithTSendsWithReturnAndClosesWithEscape()
    {
        using Game game = new Game();
        game.Join("Ann");
        GameObject chatInput = Game.Find("ChatCanvas/ChatInput");
        game.Key(KeyCode.T);
        Assert.True(chatInput.activeSelf);
        // Return on an empty chat input sends nothing and leaves the input open.
        game.Key(KeyCode.Return);
        Assert.True(chatInput.activeSelf);
        // Typed characters go to the focused input field, which T has shown.
        Input.Type("hi");
        game.Key(KeyCode.Return);
        Assert.Equal("hi", Game.Part<TextMeshProUGUI>("Frog/Message").text);
        Assert.Contains("sound: croak", game.Screen);
        Assert.False(chatInput.activeSelf);

        game.Key(KeyCode.T);
        Input.Type("bye");
        // Escape discards the draft: the field is emptied and the last sent message stays.
        game.Key(KeyCode.Escape);
        Assert.False(chatInput.activeSelf);
        Assert.Equal("", chatInput.GetComponent<TMP_InputField>().text);
        Assert.Equal("hi", Game.Part<TextMeshProUGUI>("Frog/Message").text);

        // An arrow pressed in the same frame as T keeps the chat closed.
        Input.Press(KeyCode.UpArrow);
        game.Key(KeyCode.T);
        Assert.False(chatInput.activeSelf);
    }

    [Fact]
    public void TheCameraFollowsAndTiltsBackOnTheTreeWhileTheSoundtrackFades()
    {
        using Game game = new Game();
        game.Frames(101);
        game.Join("Ann");
        Transform frog = Game.Find("Frog").transform, camera = Game.Find("GameCamera").transform;
        // This follow offset is reused below to check where the camera returns to.
        Vector3 offset = camera.position - frog.position;
        Assert.Equal(-425f, offset.z);
        // High up at y 3700 the camera no longer follows exactly: it ends at y 3600 and tilts to x
        // 285 (−75 in the 0-to-360 range), while the soundtrack fades nearly to silence.
        frog.position = new Vector3(200f, 3700f, 0f);
        game.Frames(200);
        Assert.Equal(new Vector3(200f, 3600f, -425f), camera.position);
        Assert.Equal(285f, camera.rotation.eulerAngles.x);
        Assert.True(Game.Part<AudioSource>("Soundtrack").volume < 0.01f);

        // Back near the start, the camera returns to frog plus offset with no tilt, and the
        // soundtrack comes back to about 0.5.
        frog.position = new Vector3(200f, 100f, 0f);
        game.Frames(100);
        Assert.Equal(frog.position + offset, camera.position);
        Assert.Equal(0f, camera.rotation.eulerAngles.x);
        Assert.True(Game.Part<AudioSource>("Soundtrack").volume >= 0.49f);
    }

    [Fact]
    public void ALilyPadRipplesWhenTheFrogSwimsOntoItAndTheRippleGoesAtItsClipsEnd()
    {
        using Game game = new Game();
        Transform frog = Game.Find("Frog").transform;
        Vector3 pad = Host.scene.First(o => o.name == "LilyPad").transform.position;
        // Placed 70 units left of a pad, the frog reaches the pad within three frames of swimming
        // right; the ripple appears at the pad's position, not the frog's.
        frog.position = pad + new Vector3(-70f, 0f, 0f);
        game.Key(KeyCode.RightArrow, 3);
        Assert.Contains("appears: Ripple(Clone) at " + pad, game.Screen);
        // The ripple is destroyed when its clip ends, within 52 frames, and its removal is
        // printed.
        game.Frames(52);
        Assert.DoesNotContain(Host.scene, o => o.name == "Ripple(Clone)");
        Assert.Contains("gone: Ripple(Clone)", game.Screen);
    }

    [Fact]
    public void TheGameCameraGoesThroughASevenHundredTwentyWidePointFilteredBuffer()
    {
        using Game game = new Game();
        game.Join("Ann");
        game.Frames(2);
        // 405 is 720 × 9 / 16, so the buffer is 16:9; point filtering keeps its pixels sharp when
        // scaled up.
        Assert.Equal((720, 405, FilterMode.Point), (Graphics.screenSource.width, Graphics.screenSource.height, Graphics.screenSource.filterMode));
    }

    [Fact]
    public void TheQuitButtonEndsTheGame()
    {
        using Game game = new Game();
        game.Join("Ann");
        Game.Part<UnityEngine.UI.Button>("ChatCanvas/GameUI/QuitButton").onClick.Invoke();
        Assert.True(Host.quit);
    }
}
