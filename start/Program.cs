// The start: does the host's part (Unity's player) for the project's code on the engine stand-in.
// It creates the first scene's boot objects, runs the frame loop and reads typed commands from
// standard input (listed in README.md) until `quit`, the end of input or Application.Quit.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Simulated time advances by exactly this step per frame, whatever real time passed, so wait
    /// lengths count frames; for example, wait 1 lasts 60 frames.
    /// </summary>
    const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        // Standard input is read on its own thread so the frame loop keeps running while no line
        // has arrived; CompleteAdding at end of input lets lines.IsCompleted become true once the
        // queue is drained.
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        // A background thread does not keep the process alive after Main returns, even while it is
        // blocked in ReadLine.
        reader.IsBackground = true;
        reader.Start();

        StandInHost.Boot();
        BootObjects();

        float waitUntil = 0;
        float now = 0;
        while (!StandInHost.QuitRequested)
        {
            string line;
            // Several queued commands can run in the same frame; after a wait, taking stops until
            // now reaches waitUntil.
            while (now >= waitUntil && lines.TryTake(out line))
            {
                try
                {
                    if (!Run(line, ref waitUntil, now))
                    {
                        PlayerPrefs.Save(); // as the player does when it is closed
                        return 0;
                    }
                }
                catch (Exception e)
                {
                    // A failing command, such as one with a missing word or a bad number, is
                    // reported with a leading "!" and the loop goes on to the next line.
                    Console.WriteLine("! " + e.Message);
                }
            }
            // At end of input the loop still runs frames until the last wait has passed, so a
            // final wait is honoured.
            if (lines.IsCompleted && now >= waitUntil)
            {
                break;
            }
            StandInHost.Frame(FrameTime);
            now += FrameTime;
            // The cast truncates 16.67 ms to 16 ms, which keeps the pace close to real time.
            Thread.Sleep((int)(FrameTime * 1000));
        }
        PlayerPrefs.Save();
        return 0;
    }

    // The first scene's boot objects: the framework's boot object, the main camera prefab and the desk tags' holder.
    public static void BootObjects()
    {
        StandInHost.CreateFromPrefab("Prefabs/OceanMainCamera", "OceanMainCamera", null);
        StandInHost.Create("FrameworkStart", new[] { "FrameworkStart" }, null);
        StandInHost.CreateFromPrefab("Prefabs/DontDestroyedWhenLoadScene", "DontDestroyedWhenLoadScene", null);
    }

    public static bool Run(string line, ref float waitUntil, float now)
    {
        // A null separator array splits on any whitespace, and empty entries from repeated spaces
        // are dropped.
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
        {
            return true;
        }
        switch (w[0])
        {
            case "quit":
                return false;
            case "wait":
                // The wait is relative to the current time; at now 2.0, "wait 0.5" sets waitUntil
                // to 2.5.
                waitUntil = now + F(w[1]);
                break;
            case "touch":
                Vector2 t = new Vector2(F(w[3]), F(w[4]));
                int id = int.Parse(w[2]);
                // Any word other than down or move is taken as up, and the same holds for the
                // mouse and key commands below.
                if (w[1] == "down") StandInHost.TouchDown(id, t);
                else if (w[1] == "move") StandInHost.TouchMove(id, t);
                else StandInHost.TouchUp(id, t);
                break;
            case "mouse":
                Vector2 m = new Vector2(F(w[2]), F(w[3]));
                if (w[1] == "down") StandInHost.MouseDown(0, m);
                else if (w[1] == "move") StandInHost.MouseMove(m);
                else StandInHost.MouseUp(0, m);
                break;
            case "key":
                // Key names are matched without regard to case.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[2], true);
                if (w[1] == "down") StandInHost.KeyDown(key);
                else StandInHost.KeyUp(key);
                break;
            case "press":
                Report(StandInHost.Press(w[1]), w[1]);
                break;
            case "type":
                Report(StandInHost.TypeText(w[1], Rest(w, 2)), w[1]);
                break;
            case "send":
                string arg = w.Length > 3 ? Rest(w, 3) : null;
                // Rest rejoins the remaining words with single spaces; a lone "" token stands for
                // an empty argument, and no fourth word gives null.
                Report(StandInHost.SendMessage(w[1], w[2], arg == "\"\"" ? "" : arg), w[1]);
                break;
            case "create":
                string parent = null, prefab = null;
                var types = new System.Collections.Generic.List<string>();
                for (int i = 2; i < w.Length; i++)
                {
                    // Both prefixes are 7 characters long, so Substring(7) keeps only the value;
                    // when a prefab is given, type words are ignored.
                    if (w[i].StartsWith("parent=")) parent = w[i].Substring(7);
                    else if (w[i].StartsWith("prefab=")) prefab = w[i].Substring(7);
                    else types.Add(w[i]);
                }
                GameObject go = prefab != null
                    ? StandInHost.CreateFromPrefab(prefab, w[1], parent)
                    : StandInHost.Create(w[1], types.ToArray(), parent);
                Report(go != null, w[1]);
                break;
            case "set":
                Report(StandInHost.SetField(w[1], w[2], w[3], Rest(w, 4)), w[1]);
                break;
            default:
                Console.WriteLine("! unknown command: " + w[0]);
                break;
        }
        return true;
    }

    static float F(string s)
    {
        // The invariant culture makes "0.5" parse the same whatever the machine's locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static string Rest(string[] w, int from)
    {
        return string.Join(" ", w, from, w.Length - from);
    }

    static void Report(bool ok, string name)
    {
        if (!ok)
        {
            Console.WriteLine("! not found: " + name);
        }
    }
}
