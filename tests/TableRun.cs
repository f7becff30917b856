using System;
using System.IO;
using System.Reflection;
using System.Threading;
using LordeTra;
using UnityEngine;
using Xunit;

// A run of the program for one test: its own working and persistent folders, the boot objects, frames. The
// process-wide singletons, first-instance flags and settings of an earlier run are dropped first.
static class TableRun
{
    public static string Start(Action beforeFrames = null, Action<string> beforeBoot = null)
    {
        string dir = Folder();
        if (beforeBoot != null)
        {
            beforeBoot(dir);
        }
        Boot(beforeFrames);
        return dir;
    }

    // A fresh temp folder as the working directory, the persistent data path <dir>/pd.
    public static string Folder()
    {
        Reset();
        string dir = Path.Combine(Path.GetTempPath(), "table-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir + "/pd/BottomIcons");
        Environment.CurrentDirectory = dir;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir + "/pd");
        return dir;
    }

    public static void Boot(Action beforeFrames = null)
    {
        StandInHost.Boot();
        Program.BootObjects();
        if (beforeFrames != null)
        {
            beforeFrames();
        }
        StandInHost.Frames(5);
    }

    // A data folder <dir>/002_LordeTra linked to the real one: what the code reads beside it (ExternalCup) is the test's.
    public static void DataBeside(string dir)
    {
        StandInHost.Boot(); // forgets an earlier run's data folder
        Shell("ln -s " + Application.dataPath + " " + dir + "/002_LordeTra");
    }

    public static void Reset()
    {
        foreach (Type t in typeof(FrameworkStart).Assembly.GetTypes())
        {
            Type b = t.BaseType;
            if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(SingletonClass<>) && !b.ContainsGenericParameters)
            {
                Fresh(b);
            }
        }
        Fresh(typeof(ResourceMgr));
        typeof(AppPackInfo).GetField("me", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        FrameworkStart.is_Init = false;
        OceanMainCamera.is_Init = false;
        CarTagMgr.isfullscreen = false;
        LordeTra.Phone.PhoneStateValue.spawnPosTouchId = LordeTra.Phone.PhoneStateValue.DEFUALTTOUCHID;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        Environment.SetEnvironmentVariable("OPEN_FILE_DIALOG_ANSWER", null);
    }

    static void Fresh(Type type)
    {
        FieldInfo f = type.GetField("_me", BindingFlags.NonPublic | BindingFlags.Static);
        object old = f.GetValue(null);
        if (old != null)
        {
            GC.SuppressFinalize(old); // InputManager's finalizer would reach the engine from another thread
        }
        f.SetValue(null, null);
    }

    public static void Wait(float seconds)
    {
        StandInHost.Frames((int)(seconds * 60) + 1);
    }

    // Frames until cond holds (at most a few seconds): files and web requests load on their own threads.
    public static void Until(Func<bool> cond)
    {
        for (int i = 0; i < 300 && !cond(); i++)
        {
            StandInHost.Frame();
            Thread.Sleep(10);
        }
    }

    // The detection file's lines, read by the detection device from the working directory.
    public static void Place(params string[] lines)
    {
        File.WriteAllLines("detection.txt", lines);
    }

    public static void Send(string method, string arg)
    {
        Assert.True(StandInHost.SendMessage("FrameworkStart", method, arg));
    }

    public static void Press(string name)
    {
        Assert.True(StandInHost.Press(name), name);
    }

    // A program that leaves the file marker when it runs.
    public static string Script(string path, string marker)
    {
        File.WriteAllText(path, "#!/bin/sh\necho ran > " + marker + "\n");
        Shell("chmod +x " + path);
        return path;
    }

    // Whether the file marker appears within tries * 50 ms.
    public static bool Ran(string marker, int tries = 100)
    {
        for (int i = 0; i < tries && !File.Exists(marker); i++)
        {
            Thread.Sleep(50);
        }
        return File.Exists(marker);
    }

    public static void Shell(string command)
    {
        System.Diagnostics.Process.Start("sh", "-c \"" + command + "\"").WaitForExit();
    }
}
