// The start: dotnet run --project example -- [--fresh] [--realtime] [--webgl] [--android] SCENE [lines...]
// Loads SCENE as Unity would, then plays the user's lines (from the arguments, else standard
// input): click OBJECT, call Component.Method [ARG], type OBJECT TEXT, key KEYCODE, wait SECONDS,
// show OBJECT. --fresh starts with this machine's saved state (config, prefs, data) wiped;
// --realtime paces the frames to the wall clock (online runs: the server answers in real time);
// --webgl runs as the WebGL player (the client then reaches the server over its websocket);
// --android runs as the Android player (its settings and data under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.Linq;

public static class Program
{
    public static int Main(string[] args)
    {
        bool fresh = args.Contains("--fresh");
        Host.RealTime = args.Contains("--realtime");
        bool webgl = args.Contains("--webgl");
        bool android = args.Contains("--android");
        var rest = args.Where(a => a != "--fresh" && a != "--realtime" && a != "--webgl" && a != "--android").ToList();
        if (rest.Count == 0 || !Scenes.Tables.ContainsKey(rest[0]))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- [--fresh] [--realtime] [--webgl] [--android] SCENE [lines...]\nscenes: " + string.Join(", ", Scenes.BuildOrder));
            return 2;
        }
        IEnumerable<string> lines = rest.Skip(1);
        if (rest.Count == 1 && Console.IsInputRedirected)
            lines = ReadLines();

        Host.Start(null, fresh);
        if (webgl)
            UnityEngine.EngineHost.Platform = UnityEngine.RuntimePlatform.WebGLPlayer;
        if (android)
            Host.Android();
        Host.LoadScene(rest[0]);
        Host.Wait(0.1f);
        foreach (string line in lines)
        {
            if (Host.QuitRequested)
                break;
            Host.Run(line);
        }
        if (!Host.QuitRequested)
            Host.Wait(2);
        Console.Out.Flush();
        Environment.Exit(0);   // the client's network threads (if any) do not keep the run alive
        return 0;
    }

    static IEnumerable<string> ReadLines()
    {
        string l;
        while ((l = Console.ReadLine()) != null)
            yield return l;
    }
}
