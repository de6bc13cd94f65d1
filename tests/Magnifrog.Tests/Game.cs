using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quobject.SocketIoClientDotNet.Client;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the scene that the start builds, stepped frame by frame, with what it prints captured
public class Game : IDisposable
{
    private readonly StringWriter screen = new StringWriter();

    public Game(string serverUrl = null)
    {
        // Synchronized serializes writes that come from several threads; Screen returns the whole
        // text written so far.
        Console.SetOut(TextWriter.Synchronized(screen));
        Pond.Build(serverUrl ?? "http://localhost:" + PondServer.FreePort());
        // Steps one frame right after building, and the frame counts in the tests include it.
        Frames(1);
    }

    public string Screen => screen.ToString();

    public static GameObject Find(string path) => Host.scene.First(o => o.path == path);

    public static T Part<T>(string path) => Find(path).GetComponent<T>();

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    // steps frames in real time until the condition holds
    public void Until(Func<bool> condition)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            // Fails the test after 10 seconds of real time; the 5 ms sleep lets network replies
            // arrive between frames.
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
            Host.Frame();
            Thread.Sleep(5);
        }
    }

    public void Key(KeyCode key, int frames = 2)
    {
        Input.Press(key);
        Frames(frames);
    }

    public void Join(string name)
    {
        Input.Type(name);
        Key(KeyCode.Return);
    }

    public void Dispose() => Host.Close();
}

// the pond server stand-in, on a free port of 127.0.0.1
public class PondServer : IDisposable
{
    public readonly string url;
    private readonly Process process;

    public PondServer() : this(FreePort()) { }

    public PondServer(int port)
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "pond-server"))) dir = Path.GetDirectoryName(dir);
        ProcessStartInfo start = new ProcessStartInfo("node", "server.js") { WorkingDirectory = Path.Combine(dir, "stubs", "pond-server"), RedirectStandardOutput = true };
        start.Environment["PORT"] = port.ToString();
        process = Process.Start(start);
        // Blocks until the server prints its first line, which is taken as the sign that it is
        // listening; the rest of the output is drained so the redirected pipe never fills and
        // stalls the server.
        process.StandardOutput.ReadLine();
        Task.Run(() => process.StandardOutput.ReadToEnd());
        url = "http://localhost:" + port;
    }

    public static int FreePort()
    {
        // Port 0 lets the OS choose a free port; it is released before returning so that the
        // server can bind it.
        var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose() => process.Kill();
}

// a second player: a plain Socket.IO client, joining and emitting as ServerConnect does
public class OtherFrog : IDisposable
{
    public readonly Socket socket;
    /// <summary>
    /// Filled from Socket.IO callback threads, hence a concurrent queue; Heard matches on the event
    /// name and a substring of the data.
    /// </summary>
    public readonly ConcurrentQueue<(string name, string data)> heard = new ConcurrentQueue<(string, string)>();

    public OtherFrog(string url, string username, string position)
    {
        // ForceNew gives this client its own connection instead of sharing one with another socket
        // to the same url.
        socket = IO.Socket(url, new IO.Options { ForceNew = true });
        socket.On(Socket.EVENT_CONNECT, () => socket.Emit("player-join", JsonUtility.ToJson(new PlayerInfo { username = username, position = position })));
        foreach (string name in new[] { "player-list", "new-player", "broadcast-move", "new-chat-message", "broadcast-lick", "remove-online-player" })
            socket.On(name, data => heard.Enqueue((name, data.ToString())));
    }

    public bool Heard(string name, string part) => heard.Any(e => e.name == name && e.data.Contains(part));

    public void Dispose() => socket.Disconnect();
}
