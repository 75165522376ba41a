using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Paths of the checkout and a fresh data folder for one run.</summary>
static class Paths
{
    public static readonly string Root = Path.GetDirectoryName(Path.GetDirectoryName(Here()));

    static string Here([CallerFilePath] string path = "") => path;

    public static string NewData()
    {
        string d = Path.Combine(Path.GetTempPath(), "rhythm-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }
}

/// <summary>The server stand-in as its own process on a free loopback port, over the bundled songs and the
/// server's own song folder (stubs/Server/Songs unless a test gives another), its request log kept.</summary>
sealed class ServerStandIn : IDisposable
{
    public readonly int Port;
    readonly Process process;
    readonly List<string> log = new List<string>();

    public ServerStandIn(int coins = 0, string songs = null)
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--port", Port.ToString(), "--coins", coins.ToString(),
                                      "--songs", Path.Combine(Paths.Root, "StreamingAssets", "Songs"), "--songs", songs ?? Path.Combine(Paths.Root, "stubs", "Server", "Songs") })
            psi.ArgumentList.Add(a);
        process = Process.Start(psi);
        process.OutputDataReceived += (s, e) => { lock (log) if (e.Data != null) log.Add(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        for (int i = 0; i < 600; i++)
        {
            try { Get("/interface/mediation_android.txt"); return; }
            catch (HttpRequestException) { Thread.Sleep(50); }
        }
        throw new Exception("server stand-in did not start");
    }

    public string Url => "http://127.0.0.1:" + Port;

    /// <summary>The requests served so far, one a line: METHOD URL -> outcome.</summary>
    public string Log { get { Thread.Sleep(100); lock (log) return string.Join("\n", log); } }

    public string Get(string path)
    {
        using var c = new HttpClient();
        return c.GetStringAsync(Url + path).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        try { process.Kill(true); } catch (InvalidOperationException) { }
        process.Dispose();
    }
}

/// <summary>Runs the start (example/) as the README says, with typed commands, and returns what it printed.</summary>
static class Start
{
    public static string Run(string data, ServerStandIn server, string commands, params string[] options)
    {
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Paths.Root };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        psi.ArgumentList.Add("--data");
        psi.ArgumentList.Add(data);
        foreach (string o in options) psi.ArgumentList.Add(o);
        string to = server == null ? "http://127.0.0.1:9" : server.Url;
        psi.Environment["UNITY_STANDIN_HOSTS"] = "https://data.example=" + to + " https://data.rhythmsync.example=" + to + " http://graph.facebook.com=" + to + " http://www.neatplug.com=" + to;
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        var outp = p.StandardOutput.ReadToEndAsync();
        p.StandardInput.Write(commands.Replace("\r", ""));
        p.StandardInput.Close();
        if (!p.WaitForExit(180000)) { p.Kill(true); throw new TimeoutException("the start did not end"); }
        return outp.Result + err.Result;
    }

    /// <summary>Each `look` block of what the start printed (a block starts at the root "Cameras"), with the log lines after it.</summary>
    public static List<string> Looks(string o)
    {
        var looks = new List<string>();
        foreach (string line in o.Replace("\r", "").Split('\n'))
        {
            if (line == "Cameras") looks.Add("");
            if (looks.Count > 0) looks[^1] += line + "\n";
        }
        return looks;
    }

    /// <summary>The account behind the session the phone saved, as the server holds it.</summary>
    public static JsonElement Account(ServerStandIn s, string data) =>
        JsonDocument.Parse(s.Get("/interface/?action=update_session&session_id=" + Prefs.Get(data, "session"))).RootElement;
}

/// <summary>The saved values (PlayerPrefs) a run left in its data folder, as the engine stand-in writes them.</summary>
static class Prefs
{
    public static string Get(string data, string key)
    {
        string f = Path.Combine(data, "playerprefs.txt");
        if (!File.Exists(f)) return null;
        foreach (string line in File.ReadAllLines(f))
        {
            string[] p = line.Split('\t');
            if (p.Length == 3 && p[1] == key) return p[2];
        }
        return null;
    }
}

/// <summary>The game's code run in the test process on the engine stand-in.</summary>
static class InProcess
{
    /// <summary>A fresh engine, offline (so the game's first requests send nothing), torn down after.</summary>
    public static void WithEngine(Action test)
    {
        Host.Setup(Paths.NewData(), "", "");
        Host.offline = true;
        var dm = DataManager.instance;
        try { test(); }
        finally { DataManager.instance = dm; Host.TearDown(); }
    }

    /// <summary>The scene loaded as the start loads it, from a fresh data folder; the caller tears it down.</summary>
    public static void LoadScene(bool offline)
    {
        string data = Paths.NewData(), assets = Path.Combine(Paths.Root, "StreamingAssets"), package = Path.Combine(data, "game.apk");
        Program.MakePackage(assets, package);
        Host.Setup(data, package, assets);
        Host.offline = offline;
        Scene.root = Paths.Root;
        Host.RegisterScene(Scene.Build);
        Host.LoadScene();
        Host.Run(0.1f);
    }
}
