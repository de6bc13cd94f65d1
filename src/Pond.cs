// The start: does the Unity host's part. It builds the scene's objects in code, with the parts that each
// script needs, fills their public fields as the scene would, then runs the frame loop in real time.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;

/// <summary>
/// Wires every object by hand and then hands control to the host's loop. Scripts get Awake and
/// Start only from the first Host.Frame, so every field set here after AddComponent is in place
/// before any script runs.
/// </summary>
public static class Pond
{
    // a pond a few thousand units wide; the tree begins at y 3600
    private const float frogSpeed = 400f;

    // the pond server's address comes from the command line
    static void Main(string[] args)
    {
        Build(args.Length > 0 ? args[0] : "http://localhost:3000");
        // Blocks in the real-time loop until quit is set, then destroys every object.
        Host.Run();
    }

    public static void Build(string serverUrl)
    {
        GameObject ripple = new GameObject("Ripple");
        // Instantiate redirects fields that point inside the prefab to the copy, so each clone's
        // thisObject names that clone, not the prefab.
        ripple.AddComponent<WaterRipple>().thisObject = ripple;
        // With no state set, Animator.Start picks this first clip. After one second of Updates it
        // sends destroyObject to the clone's scripts.
        ripple.AddComponent<Animator>().clips = new[] { new AnimationClip { name = "Ripple", length = 1f, end = "destroyObject" } };
        // Taken out of the scene, the prefab itself never gets Start or Update; only its copies
        // do.
        Host.MakePrefab(ripple);

        GameObject onlineFrog = new GameObject("OnlineFrog");
        OnlinePlayer onlinePlayer = onlineFrog.AddComponent<OnlinePlayer>();
        onlinePlayer.animator = onlineFrog.AddComponent<Animator>();
        // The label, message and tongue are children, so each copy gets its own, and the copy's
        // fields are pointed at them.
        onlinePlayer.usernameTextBox = Text("Label", onlineFrog, "");
        onlinePlayer.chatTextBox = Text("Message", onlineFrog, "");
        onlinePlayer.tongueObject = Tongue(onlineFrog);
        // The ripple prefab lies outside this tree, so every copy still points at the shared
        // prefab.
        onlinePlayer.rippleObject = ripple;
        onlinePlayer.moveSpeed = frogSpeed;
        Host.MakePrefab(onlineFrog);

        GameObject intro = new GameObject("Intro");
        IntroScreen introScreen = intro.AddComponent<IntroScreen>();
        introScreen.introCamera = Camera("IntroCamera");
        introScreen.introScreen = new GameObject("IntroScreen");
        introScreen.videoPlayer = introScreen.introScreen.AddComponent<VideoPlayer>();
        introScreen.menuCamera = Camera("StartMenuCamera");
        introScreen.menuCamera.SetActive(false);

        GameObject frog = new GameObject("Frog");
        // Created bare so the camera and ServerConnect can point at it; its components are added
        // further down.
        GameObject gameStatus = new GameObject("GameStatus");
        ServerConnect serverConnect = gameStatus.AddComponent<ServerConnect>();
        serverConnect.serverUrl = serverUrl;

        GameObject gameCamera = Camera("GameCamera");
        GameCamera gameCameraScript = gameCamera.AddComponent<GameCamera>();
        gameCameraScript.cameraObject = gameCamera;
        gameCameraScript.player = frog;
        // The host sends OnRenderImage only to scripts on a shown object that also holds a Camera,
        // so PixelBoy must sit on the camera's own object.
        gameCamera.AddComponent<PixelBoy>();

        GameObject startMenuCanvas = new GameObject("StartMenuCanvas");
        // A child of the canvas, so hiding StartMenuCanvas also hides the start script's object,
        // the name field and the button.
        StartGame startGame = new GameObject("StartGame", startMenuCanvas).AddComponent<StartGame>();
        startGame.onlineGameStatus = gameStatus;
        startGame.userInput = new GameObject("NameInput", startMenuCanvas);
        startGame.userInput.AddComponent<TMP_InputField>();
        startGame.StartMenuCamera = introScreen.menuCamera;
        startGame.GameCamera = gameCamera;
        startGame.StartMenuCanvas = startMenuCanvas;
        startGame.StartObject = new GameObject("StartButton", startMenuCanvas);
        // In the terminal, Tab clicks the first shown Button in creation order. While ChatCanvas
        // is hidden that is this one, since QuitButton lies under ChatCanvas.
        startGame.StartObject.AddComponent<Button>();

        GameObject chatCanvas = new GameObject("ChatCanvas");
        // Hidden from the start: nothing under it gets Start or Update, and its texts are not
        // printed, until it is shown.
        chatCanvas.SetActive(false);
        GameObject gameUI = new GameObject("GameUI", chatCanvas);
        InGameUI inGameUI = gameUI.AddComponent<InGameUI>();
        inGameUI.frogList = Text("FrogList", gameUI, "");
        inGameUI.GameStatusObject = gameStatus;
        new GameObject("QuitButton", gameUI).AddComponent<Button>().onClick.AddListener(serverConnect.QuitGame);

        GameObject pointer = new GameObject("Pointer", chatCanvas);
        MessagePointer messagePointer = pointer.AddComponent<MessagePointer>();
        messagePointer.pointerLayer = new GameObject("PointerLayer", pointer);
        messagePointer.pointerLayer.transform.position = new Vector3(0f, 0f, -324f);
        messagePointer.spriteRenderer = messagePointer.pointerLayer.AddComponent<SpriteRenderer>();
        messagePointer.usernameObject = Text("PointerName", pointer, "");

        GameObject randomSound = new GameObject("RandomSound");
        randomSound.AddComponent<AudioSource>();
        randomSound.AddComponent<PlayRandomSound>().audioClipArray = new[] { new AudioClip("croak1"), new AudioClip("croak2"), new AudioClip("croak3") };
        GameObject soundtrack = new GameObject("Soundtrack");
        AudioSource soundtrackAudio = soundtrack.AddComponent<AudioSource>();
        soundtrackAudio.clip = new AudioClip("soundtrack");
        soundtrackAudio.volume = 0.5f;
        // The soundtrack object is shown, so this prints its sound line during Build, before the
        // first frame.
        soundtrackAudio.Play();

        Player player = frog.AddComponent<Player>();
        player.rigidbody = frog.AddComponent<Rigidbody2D>();
        player.animator = frog.AddComponent<Animator>();
        player.moveSpeed = frogSpeed;
        player.onlineGameStatus = gameStatus;
        player.gameCamera = gameCamera;
        player.chatInput = new GameObject("ChatInput", chatCanvas);
        player.chatInput.AddComponent<TMP_InputField>();
        player.chatInput.SetActive(false);
        player.chatPrompt = Text("ChatPrompt", chatCanvas, "Press T to chat");
        player.soundtrackObject = soundtrack;
        player.tongueObject = Tongue(frog);
        player.startMenuCamera = introScreen.menuCamera;
        player.playerMessage = Text("Message", frog, "");
        player.soundObject = randomSound;
        player.rippleObject = ripple;

        serverConnect.frogLabelObject = Text("Label", frog, "");
        serverConnect.onlinePlayerPrefab = onlineFrog;
        serverConnect.player = frog;
        serverConnect.chatCanvas = chatCanvas;
        serverConnect.gameUICanvas = gameUI;
        serverConnect.connectionIssueObject = Text("ConnectionIssue", gameUI, "The pond server can't be reached");
        serverConnect.ReconnectingObject = Text("Reconnecting", gameUI, "Reconnecting...");
        serverConnect.pointerObject = pointer;

        // Each pad is a trigger circle of radius 60, and the frog is the only object given a
        // Rigidbody2D here. A frog at (300, 150) is 50 from the first pad, and 2500 ≤ 3600, so
        // OnTriggerEnter2D fires once until the frog leaves.
        foreach (Vector3 position in new[] { new Vector3(300f, 200f, 0f), new Vector3(-500f, 900f, 0f), new Vector3(900f, -400f, 0f) })
        {
            GameObject lilyPad = new GameObject("LilyPad");
            lilyPad.transform.position = position;
            lilyPad.AddComponent<LilyPad>().rippleObject = ripple;
            lilyPad.AddComponent<Collider2D>().radius = 60f;
        }
    }

    private static GameObject Camera(string name)
    {
        GameObject camera = new GameObject(name);
        camera.AddComponent<Camera>();
        return camera;
    }

    private static GameObject Text(string name, GameObject parent, string text)
    {
        // The text is set after parenting, so it prints only if the parent chain is shown. An
        // empty text never prints, since it equals the starting value.
        GameObject textObject = new GameObject(name, parent);
        textObject.AddComponent<TextMeshProUGUI>().text = text;
        return textObject;
    }

    // the tongue clip ends in stopAnimation
    private static GameObject Tongue(GameObject frog)
    {
        // Each call builds a separate tongue under the given frog: one for the player, one inside
        // the online frog prefab.
        GameObject tongueObject = new GameObject("Tongue", frog);
        Tongue tongue = tongueObject.AddComponent<Tongue>();
        tongue.animator = tongueObject.AddComponent<Animator>();
        // TongueIdle comes first, so it is the default state, and having no end it never fires.
        // Playing Tongue sends stopAnimation to this object's scripts after 0.4 seconds.
        tongue.animator.clips = new[] { new AnimationClip { name = "TongueIdle" }, new AnimationClip { name = "Tongue", length = 0.4f, end = "stopAnimation" } };
        tongue.audio = tongueObject.AddComponent<AudioSource>();
        tongue.audio.clip = new AudioClip("lick");
        return tongueObject;
    }
}
