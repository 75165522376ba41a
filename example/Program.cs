// The start: does the engine's part (game package, scene load, frames) and reads typed commands.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Parses the arguments, builds the game package, sets up the host and loads the scene, runs
    /// one frame, then reads commands from standard input until input ends, a command returns false
    /// or the host asks to quit. It returns 2 on an unknown argument and 0 otherwise.
    /// </summary>
    static int Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "example-data");
        bool twitterTest = false;
        for (int i = 0; i < args.Length; i++)
        {
            // Holds the following argument split on commas, or, after the last argument, a
            // one-element array whose element is null. For example, "--facebook 42,Ann" gives v =
            // ["42", "Ann"] and the account ("42", "Ann", ""). Each option that takes a value
            // skips it with i++.
            string[] v = i + 1 < args.Length ? args[i + 1].Split(',') : new string[1];
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--facebook": FB.account = (v[0], v.Length > 1 ? v[1] : "", v.Length > 2 ? v[2] : ""); i++; break;
                // With only one field, such as "--twitter 7", the screen name falls back to the
                // id, "7".
                case "--twitter": TwitterSNS.account = new TwitterUserInfo { id = v[0], screenName = v.Length > 1 ? v[1] : v[0] }; i++; break;
                case "--playgames": PlayGameServices.account = v[0]; i++; break;
                case "--twitter-test": twitterTest = true; break;
                default:
                    Console.Error.WriteLine("usage: example [--data DIR] [--facebook ID,First,Last] [--twitter ID,screenName] [--playgames ID] [--twitter-test]");
                    return 2;
            }
        }
        // Set before anything else reads it, because Scene.Lines reads the Data folder under this
        // root while the scene is built.
        Scene.root = FindRoot();
        data = Path.GetFullPath(data);
        Directory.CreateDirectory(data);
        string assets = Path.Combine(Scene.root, "StreamingAssets"), package = Path.Combine(data, "game.apk");
        // The package is deleted and rebuilt from StreamingAssets on every start.
        MakePackage(assets, package);
        Host.Setup(data, package, assets);
        Host.RegisterScene(Scene.Build);
        Host.LoadScene();
        // Scene.Build creates TwitterTest inactive, so it only runs when this flag is given.
        if (twitterTest) Host.Find("TwitterTest").SetActive(true);
        Host.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A command that throws, such as a bad number or an object path that is not found,
            // prints its message and the loop goes on to the next line.
            try { if (!Run(line.Trim()) || Host.quitRequested) break; }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        // Also reached when standard input ends, so the host always gets Quit before the program
        // returns 0.
        Host.Quit();
        return 0;
    }

    // One command; false for quit. Every command that acts runs a frame after it.
    static bool Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        // Everything after the command word, with its inner spacing kept, for commands whose
        // argument can contain spaces.
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            // Returns before the shared frame at the end, because Host.Run already advances time
            // by the given number of seconds.
            case "wait": Host.Run(F(w[1])); return true;
            case "key": Host.SetKey(Enum.Parse<KeyCode>(w[1], true), w[2] == "down"); break;
            case "click": Host.Click(Get(rest)); break;
            // The object path is every word between the command and the last two, so it can
            // contain spaces. For example, "drag Menu/Home/Play 0 -2" gives the path
            // "Menu/Home/Play" and the floats 0 and -2.
            case "drag": Host.Drag(Get(string.Join(" ", w[1..^2])), F(w[^2]), F(w[^1])); break;
            // The path is only the first word, and the rest is the text. This command runs two
            // frames: one here and the shared one after the switch.
            case "type": Host.Type(Get(w[1]), rest.Substring(w[1].Length).Trim()); Host.Frame(); break;
            // A literal backslash-n typed on the command line becomes a real newline.
            case "gui": Host.PressGui(rest.Replace("\\n", "\n")); break;
            case "answer": EtceteraAndroid.Answer(rest); break;
            case "screen": Host.SetScreen(int.Parse(w[1]), int.Parse(w[2])); break;
            case "offline": Host.offline = true; break;
            case "online": Host.offline = false; break;
            // Prints with no added newline and runs no frame.
            case "look": Console.Write(Host.Look()); return true;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + line); return true;
        }
        Host.Frame();
        return true;
    }

    /// <summary>
    /// Uses the invariant culture so that "0.5" parses the same under any system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// Throws ArgumentException instead of returning null, so the command loop in Main reports the
    /// missing path.
    /// </summary>
    static GameObject Get(string path) => Host.Find(path) ?? throw new ArgumentException("no object " + path);

    // The project folder: the first folder up from here (or from the program) that holds StreamingAssets.
    static string FindRoot()
    {
        // Tries the working directory first, then the program's folder, and walks each one up to
        // the drive root. If neither has StreamingAssets, the working directory is used.
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "StreamingAssets"))) return d.FullName;
        return Directory.GetCurrentDirectory();
    }

    // The game package as the phone has it: StreamingAssets stored under "assets/".
    public static void MakePackage(string assets, string package)
    {
        // The old file is removed first, because ZipArchiveMode.Create on ZipFile.Open refuses to
        // open a file that already exists.
        File.Delete(package);
        using var zip = ZipFile.Open(package, ZipArchiveMode.Create);
        // Entry names always use forward slashes. For example, StreamingAssets\songs\a.ogg becomes
        // "assets/songs/a.ogg".
        foreach (string f in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
            zip.CreateEntryFromFile(f, "assets/" + Path.GetRelativePath(assets, f).Replace('\\', '/'));
    }
}
