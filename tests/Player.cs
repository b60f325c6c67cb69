// Test helpers: the stand-in content server and the player started through the example, as a user starts it.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Player
{
    static string serverUrl;

    /// The folder the content server serves: stubs/content.
    public static string Content
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "content"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs", "content");
        }
    }

    /// The content server (python3 http.server on stubs/content), started once for the whole run.
    public static string Server => serverUrl ??= Serve(Content);

    /// The same server on another folder, for the rest of the run.
    public static string Serve(string dir)
    {
        int port = FreePort();
        var server = Process.Start(new ProcessStartInfo("python3",
            $"-m http.server {port} --bind 127.0.0.1 --directory \"{dir}\"")
            { RedirectStandardError = true, RedirectStandardOutput = true });
        server.ErrorDataReceived += (s, e) => { };
        server.BeginErrorReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch { } };
        for (int i = 0; i < 100 && !Listening(port); i++) System.Threading.Thread.Sleep(50);
        return $"http://127.0.0.1:{port}/";
    }

    public static int FreePort()
    {
        var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static bool Listening(int port)
    {
        try { using (var c = new TcpClient("127.0.0.1", port)) return true; }
        catch (SocketException) { return false; }
    }

    /// Starts the player as `Example --server … --data <fresh folder> <args>` and runs frames until the first
    /// scene after startup is loaded.
    public static string Start(params string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "vrtour-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        var all = args.Contains("--server") ? args : new[] { "--server", Server }.Concat(args).ToArray();
        Program.Boot(all.Concat(new[] { "--data", data }).ToArray());
        Engine.RunUntil(() => Scene != "startup", 2);
        return data;
    }

    public static string Scene => SceneManager.GetActiveScene().name;

    /// Runs one example command per line.
    public static void Run(params string[] lines)
    {
        foreach (var line in lines) Commands.Run(line);
    }

    public static bool Until(Func<bool> condition, float seconds = 10) => Engine.RunUntil(condition, seconds);

    public static GameObject Find(string name) => GameObject.Find(name);

    public static bool Logged(string text) => Engine.Log.Any(l => l.Contains(text));
}
