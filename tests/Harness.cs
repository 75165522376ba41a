using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Paths of the checkout and a fresh data folder for one run.</summary>
static class Paths
{
    public static readonly string Root = FindRoot();

    static string FindRoot()
    {
        string d = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "src", "Assembly-CSharp.csproj"))) d = Path.GetDirectoryName(d);
        return d;
    }

    public static string NewData()
    {
        string d = Path.Combine(Path.GetTempPath(), "rhythm-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }
}

/// <summary>The server stand-in as its own process on a free loopback port.</summary>
sealed class ServerStandIn : IDisposable
{
    public readonly int Port;
    readonly Process process;

    public ServerStandIn(int coins = 0)
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--port", Port.ToString(), "--coins", coins.ToString(),
                                      "--songs", Path.Combine(Paths.Root, "StreamingAssets", "Songs"), "--songs", Path.Combine(Paths.Root, "stubs", "Server", "Songs") })
            psi.ArgumentList.Add(a);
        process = Process.Start(psi);
        process.OutputDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        for (int i = 0; i < 200; i++)
        {
            try { Get("/interface/mediation_android.txt"); return; }
            catch (HttpRequestException) { Thread.Sleep(50); }
        }
        throw new Exception("server stand-in did not start");
    }

    public string Url => "http://127.0.0.1:" + Port;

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
        psi.Environment["UNITY_STANDIN_HOSTS"] = "https://data.example=" + to + " https://data.rhythmsync.example=" + to + " http://graph.facebook.com=" + to;
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        var outp = p.StandardOutput.ReadToEndAsync();
        p.StandardInput.Write(commands.Replace("\r", ""));
        p.StandardInput.Close();
        if (!p.WaitForExit(180000)) { p.Kill(true); throw new TimeoutException("the start did not end"); }
        return outp.Result + err.Result;
    }
}
