using System;
using System.IO;
using System.Reflection;
using System.Threading;
using LordeTra;
using LordeTra.Phone;
using RALNOLIO.Multitouch;
using UnityEngine;
using Xunit;

// A run of the program for one test: its own working and persistent folders, the boot objects, frames. The
// process-wide singletons, first-instance flags and settings of an earlier run are dropped first.
static class TableRun
{
    public static string Start(Action beforeFrames = null, Action<string> beforeBoot = null, int frames = 5, bool camera = false)
    {
        string dir = Folder(camera);
        if (beforeBoot != null)
        {
            beforeBoot(dir);
        }
        Boot(beforeFrames, frames);
        return dir;
    }

    // A fresh temp folder as the working directory, the persistent data path <dir>/pd. With camera, the
    // folder is <root>/table beside the flag file the camera device (OceanMainCamera) looks for.
    public static string Folder(bool camera = false)
    {
        Reset();
        string dir = Path.Combine(Path.GetTempPath(), "table-" + Guid.NewGuid().ToString("N"));
        if (camera)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "flag"), "");
            dir = Path.Combine(dir, "table");
        }
        Directory.CreateDirectory(dir + "/pd/BottomIcons");
        Environment.CurrentDirectory = dir;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir + "/pd");
        return dir;
    }

    public static void Boot(Action beforeFrames = null, int frames = 5)
    {
        StandInHost.Boot();
        Program.BootObjects();
        if (beforeFrames != null)
        {
            beforeFrames();
        }
        StandInHost.Frames(frames);
    }

    // A data folder <dir>/Assets linked to the real one: what the code reads beside it (ExternalCup) is the test's.
    public static void DataBeside(string dir)
    {
        StandInHost.Boot(); // forgets an earlier run's data folder
        Shell("ln -s " + Application.dataPath + " " + dir + "/Assets");
    }

    public static void Reset()
    {
        // An earlier run's phone link and touch frame client: their sockets and threads go with them.
        FieldInfo net = typeof(NetManager).GetField("m_Me", BindingFlags.NonPublic | BindingFlags.Static);
        if (net.GetValue(null) != null)
        {
            NetManager.me.Close();
        }
        FieldInfo client = typeof(MultiTouch).GetField("currClient", BindingFlags.NonPublic | BindingFlags.Static);
        object old = client.GetValue(null);
        if (old != null)
        {
            old.GetType().GetMethod("Dispose").Invoke(old, null);
            client.SetValue(null, null);
        }
        typeof(MultiTouch).Assembly.GetType("RALNOLIO.Multitouch.TouchOptions").GetField("Port", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 21555);
        Fresh(typeof(ResourceMgr));
        foreach (Type t in typeof(FrameworkStart).Assembly.GetTypes())
        {
            Type b = t.BaseType;
            if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(SingletonClass<>) && !b.ContainsGenericParameters)
            {
                Fresh(b);
            }
            else if (!typeof(Component).IsAssignableFrom(t) && !t.IsGenericTypeDefinition)
            {
                // The lazy singletons (NetManager, FaPaiMgr, ...): a static field of the type's own type.
                foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                {
                    if (f.FieldType == t && !f.IsInitOnly)
                    {
                        f.SetValue(null, null);
                    }
                }
            }
        }
        typeof(AppPackInfo).GetField("me", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(LordeTra.Phone.Boot).GetField("m_me", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(BootDesigner).GetField("m_me", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        FrameworkStart.is_Init = false;
        OceanMainCamera.is_Init = false;
        typeof(DontDestroyedWhenLoadScene).GetField("Init", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        CarTagMgr.isfullscreen = false;
        LordeTra.Phone.PhoneStateValue.spawnPosTouchId = LordeTra.Phone.PhoneStateValue.DEFUALTTOUCHID;
        LordeTra.Phone.RippleEffect.hasCameraDevice = true;
        LordeTra.Phone.OfficeFileUpload.fileSaveDir = string.Empty;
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

    // A loopback port no one listens on now (fixed ports meet other test runs on this machine).
    public static int FreePort()
    {
        System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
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

    // A finger down for one frame, then up for one.
    public static void Tap(Vector2 at)
    {
        StandInHost.TouchDown(2, at);
        StandInHost.Frame();
        StandInHost.TouchUp(2, at);
        StandInHost.Frame();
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
