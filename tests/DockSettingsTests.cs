/*
 * Drives the booted table through TableRun and StandInHost and checks its toasts and alerts, host
 * messages, app dock and settings panel. Each test calls Start, which boots a table in a fresh
 * folder and keeps that folder in dir; Dispose resets the run so the next test begins clean. Small
 * helpers read the live WeakNotice titles, find the settings holder, and write the icon and script
 * files the dock uses, and Ran polls for the marker a launched script leaves. The settings test
 * also opens a loopback TCP listener as the phone side, so it can read what the table sends and
 * see the connection close on quit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LordeTra;
using LordeTra.Phone;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Toasts and alerts, host messages, the app dock, the settings panel and its General page.
public class DockSettingsTests : IDisposable
{
    /// <summary>
    /// Folder of the current run. It is set both from Start's return value and from the callback
    /// passed to TableRun.Start, and Icon calls inside beforeFrames build their paths from it.
    /// </summary>
    string dir;

    void Start(Action beforeFrames = null)
    {
        dir = TableRun.Start(beforeFrames, d => dir = d);
    }

    public void Dispose()
    {
        TableRun.Reset();
    }

    static void Wait(float seconds)
    {
        TableRun.Wait(seconds);
    }

    static void Send(string method, string arg)
    {
        TableRun.Send(method, arg);
    }

    static void Press(string name)
    {
        TableRun.Press(name);
    }

    static List<string> Toasts()
    {
        // Titles of every WeakNotice currently in the scene; an empty list means no toast is
        // showing.
        return Object.FindObjectsOfType<WeakNotice>().Select(n => n.m_Title.text).ToList();
    }

    static GameObject Holder
    {
        // Looked up on each access, so it shows the panel as it stands after each press.
        get { return StandInHost.FindObject("SettingPanel/Holder"); }
    }

    // A user app as the add-app helper leaves it: its icon "<program>,<AppName>.png" in BottomIcons.
    string Icon(string program, string appName)
    {
        // The file is written empty. The tests use only its path: they send it with
        // GeneratePackageIconFinished and later check that removal deleted it.
        string path = dir + "/pd/BottomIcons/" + program + "," + appName + ".png";
        File.WriteAllBytes(path, new byte[0]);
        return path;
    }

    string Script(string path, string marker)
    {
        // Marker paths are relative to dir, so each run's scripts leave their output in that run's
        // own folder.
        return TableRun.Script(path, dir + "/" + marker);
    }

    bool Ran(string marker, int tries = 100)
    {
        // Polls up to tries times for the marker file; a small tries value keeps a check that
        // expects no run short.
        return TableRun.Ran(dir + "/" + marker, tries);
    }

    [Fact]
    public void HostMessagesShowWeakToastsOneAfterTheOtherInOrder()
    {
        Start();
        // A USB path that is given brings Insert!, an empty one brings Pull out!, and Copied is
        // shown as it was sent.
        Send("GetUsbPath", "/media/usb");
        Send("SendMsgToUnity", "Copied");
        Send("GetUsbPath", "");
        // Right after the three sends only the first toast exists; the other two wait their turn.
        Assert.Equal(new[] { "Insert!" }, Toasts());

        List<string> order = new List<string>();
        // Over 120 frames each newly seen title is appended once, which records the order the
        // toasts appeared in even though each one stays for several frames.
        for (int i = 0; i < 120; i++)
        {
            order.AddRange(Toasts().Where(t => !order.Contains(t)));
            StandInHost.Frame();
        }
        Assert.Equal(new[] { "Insert!", "Copied", "Pull out!" }, order);
        // Three seconds later the queue has drained and the notice canvas is switched off.
        Wait(3);
        Assert.Empty(Toasts());
        Assert.False(StandInHost.FindObject("NoticeCanvas").activeSelf);
    }

    [Fact]
    public void StrongAlertsSitBesideTheirAnchorOnScreenAndCloseByButtonTimeOrTouch()
    {
        Start();
        RectTransform anchor = (RectTransform)StandInHost.Create("Anchor", new[] { "UnityEngine.UI.Image" }, "BottonItemCanvas").transform;
        anchor.sizeDelta = new Vector2(60, 60);
        anchor.position = new Vector3(3800, 2140, 0);
        InputManager input = SingletonClass<InputManager>._Instance;

        // A second strong alert sent while one is open is dropped, so only one StrengthenNotice
        // exists.
        input.SetOneMessageToToast(AlertManager.AlertType.Strengthen_With_Btn, "Delete?", "Sure?", anchor);
        input.SetOneMessageToToast(AlertManager.AlertType.Strengthen_With_Btn, "Second", "", anchor);
        StrengthenNotice notice = Object.FindObjectsOfType<StrengthenNotice>().Single();
        // Kept 10 px inside the right edge; above the anchor would leave the screen, so it goes below.
        Assert.Equal(new Vector2(3840 - 10 - 200, 2140 - (30 + 90 + 18)), notice.m_RectTransform.anchoredPosition);
        // Cancel closes the open alert, after which a new one can open.
        Press("CancelBtn");
        StandInHost.Frame();
        input.SetOneMessageToToast(AlertManager.AlertType.Strengthen_With_Btn, "Second", "", anchor);
        Assert.Equal("Second", Object.FindObjectsOfType<StrengthenNotice>().Single().m_Title.text);
        Press("ConfirmBtn");
        StandInHost.Frame();

        input.SetOneMessageToToast(AlertManager.AlertType.Strengthen_No_Btn, "Hint", "", anchor);
        // An alert without buttons closes by itself within 1.6 seconds.
        Wait(1.6f);
        Assert.Empty(Object.FindObjectsOfType<StrengthenNotice>());
        input.SetOneMessageToToast(AlertManager.AlertType.Strengthen_No_Btn, "Hint", "", anchor);
        Vector2 inside = Object.FindObjectsOfType<StrengthenNotice>().Single().m_RectTransform.position;
        // A tap inside the notice leaves it open; a tap anywhere else closes it.
        TableRun.Tap(inside);
        Assert.Single(Object.FindObjectsOfType<StrengthenNotice>());   // a finger on it keeps it
        TableRun.Tap(new Vector2(100, 100));
        Assert.Empty(Object.FindObjectsOfType<StrengthenNotice>());
    }

    [Fact]
    public void SleepSplashDarkensAndFadesBackAndResolutionReachesTouchOneFrameLater()
    {
        dir = TableRun.Start(camera: true);
        Image sleep = StandInHost.FindObject("SleepImage").GetComponent<Image>();
        // The toast is allowed to run out first, so no notice is on screen while the splash is
        // toggled.
        Send("SendMsgToUnity", "Copied");
        Wait(3);
        Assert.Empty(Toasts());
        // SetScreenSplash "false" darkens: 2.5 s later the sleep image is fully opaque. "true"
        // fades it back, and it is hidden within 4 s.
        Assert.True(StandInHost.SendMessage("OceanMainCamera", "SetScreenSplash", "false"));
        Wait(2.5f);
        Assert.True(sleep.gameObject.activeInHierarchy);
        Assert.Equal(1f, sleep.canvasRenderer.GetAlpha(), 2);
        Assert.True(StandInHost.SendMessage("OceanMainCamera", "SetScreenSplash", "true"));
        Wait(4);
        Assert.False(sleep.gameObject.activeSelf);

        // The camera-device check still runs: the device gone (its flag file), its tip shows.
        Assert.False(OceanMainCamera._instace.cameraDeviceTextTip.activeSelf);
        // The flag file sits one level above the run folder; deleting it is how the test removes
        // the camera device.
        File.Delete(dir + "/../flag");
        Wait(1);
        Assert.True(OceanMainCamera._instace.cameraDeviceTextTip.activeSelf);

        FrameworkStart framework = Object.FindObjectOfType<FrameworkStart>();
        // LowResF only raises needUpdateRes. The resolution change happens on the next frame,
        // after which the width is 1920 and the flag is cleared.
        SingletonClass<FrameStateMgr>._Instance.LowResF();
        Assert.True(framework.needUpdateRes);
        StandInHost.Frame();
        Assert.False(framework.needUpdateRes);
        Assert.Equal(1920, Screen.width);
    }

    [Fact]
    public void DockRisesToItsPlaceScaledToA2560x1440Screen()
    {
        Start();
        Send("LoadSceneAsyn", "Book");
        Wait(0.2f);
        // The resolution changes after the scene load and before the dock rises, so the rise has
        // to use the current screen height.
        Screen.SetResolution(2560, 1440, true);
        Press("DockUpBtn");
        Wait(0.2f);
        AppContainerControl dock = Object.FindObjectOfType<AppContainerControl>();
        Assert.True(dock.isUp);
        // Worked: the dock's place at 152 on a 2160-high screen scales to 152 × 1440 / 2160 ≈
        // 101.33 on a 1440-high one.
        Assert.Equal(152f * 1440 / 2160, dock.transform.position.y, 2);
    }

    [Fact]
    public void SettingIconOpensThePanelOnTabletopAndGeneralSavesAndAnnouncesTheTableName()
    {
        // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for the
        // socket.
        TcpListener phoneServer = new TcpListener(IPAddress.Loopback, 0);
        phoneServer.Start();
        Start();
        PQMLSocket socket = new PQMLSocket();
        socket.isLocalServer = true;
        socket.InitNetwork("127.0.0.1", ((IPEndPoint)phoneServer.LocalEndpoint).Port);
        NetManager.me.PqmlSockets = new List<PQMLSocket> { socket };
        TcpClient table = phoneServer.AcceptTcpClient();
        // Waits at most 100 × 20 ms = 2 s for the socket to report itself online before anything
        // is pressed.
        for (int i = 0; i < 100 && !socket.isOnline; i++)
        {
            Thread.Sleep(20);
        }
        try
        {
            Press("AppIcon"); // the first icon: Setting
            Assert.True(Holder.activeSelf);
            Assert.Equal("Tabletop", GlobalSettingMgr.instance.captionText.text);
            Assert.NotNull(Holder.GetComponentInChildren<TabletopSetting>());

            Press("GeneralTab");
            StandInHost.Frame();
            Assert.Null(Holder.GetComponentInChildren<TabletopSetting>());
            Assert.Equal("Global", GlobalSettingMgr.instance.captionText.text);
            // With no saved name, the General page shows the machine's host name.
            Assert.Equal(Dns.GetHostName(), StandInHost.FindObject("TableName").GetComponent<InputField>().text);

            // Typing saves the name under pq_table_name and sends it to the phone side straight
            // away.
            Assert.True(StandInHost.TypeText("TableName", "Deck 7"));
            Assert.Equal("Deck 7", PlayerPrefs.GetString("pq_table_name"));
            byte[] buffer = new byte[256];
            table.ReceiveTimeout = 5000;
            // A single Read with a 5 s timeout. The message is JSON that contains the tablename
            // pair and ends with pqend.
            string sent = Encoding.UTF8.GetString(buffer, 0, table.GetStream().Read(buffer, 0, buffer.Length));
            Assert.Contains("\"tablename\":\"Deck 7\"", sent);
            Assert.EndsWith("pqend", sent);

            // A touch outside the panel closes it; the close button does too.
            StandInHost.TouchDown(1, new Vector2(100, 2000));
            Wait(0.1f);
            StandInHost.TouchUp(1, new Vector2(100, 2000));
            StandInHost.Frame();
            Assert.False(Holder.activeSelf);
            Press("AppIcon");
            Press("SettingCloseBtn");
            Assert.False(Holder.activeSelf);

            // Quit stops the coroutines, releases the detection device and the network and quits. Without the
            // phone scene's card root Boot's Awake stops (logged) after Boot.me is set.
            StandInHost.Create("Boot", new[] { "LordeTra.Phone.Boot" }, null);
            StandInHost.SetField("Boot", "Boot", "ip", "127.0.0.1");
            StandInHost.Create("HttpManager", new[] { "LordeTra.Phone.HttpManager" }, null);
            Press("AppIcon");
            Press("GeneralTab");
            Press("QuitBtn");
            Assert.True(StandInHost.QuitRequested);
            Assert.Null(SingletonClass<InputManager>._Instance.magictableInterface);
            // A Read that returns 0 bytes means the table closed its end of the connection during
            // quit.
            Assert.Equal(0, table.GetStream().Read(buffer, 0, buffer.Length));
        }
        finally
        {
            // Runs even when the test fails, so the socket list and the listener do not carry over
            // into later tests.
            NetManager.me.Close();
            NetManager.me.PqmlSockets = null;
            phoneServer.Stop();
        }
    }

    [Fact]
    public void UserAppAddedByTheHostJoinsTheDockLaunchesItsProgramAndGoesByMinus()
    {
        Start();
        // When run, the script writes hello.out in dir, which is what Ran looks for.
        Script(dir + "/hello.sh", "hello.out");
        string icon = Icon("hello.sh", "Hello");
        Send("GeneratePackageIconFinished", icon);
        StandInHost.Frame();
        // Adding an app saves its name as a PlayerPrefs key whose value is the program.
        Assert.Equal("hello.sh", PlayerPrefs.GetString("Hello"));
        // Five dock children: the four built-in apps plus Hello.
        Assert.Equal(5, StandInHost.FindObject("Dock/Apps").transform.childCount);
        AppIconClick hello = Object.FindObjectsOfType<AppIconClick>().Single(a => a.m_AppName.text == "Hello");
        // Renamed so that Press, which finds objects by name, can hit this app's buttons.
        hello.AppIconbtn.name = "HelloIcon";
        hello.MinusBtn.name = "HelloMinus";
        Press("HelloIcon");
        Assert.True(Ran("hello.out"));

        // Sending the same icon again is refused with a toast, and the app list stays at five.
        Send("GeneratePackageIconFinished", icon);
        Assert.Contains("This app has been added", Toasts());
        Assert.Equal(5, AppPackInfo._Instance.App_List.Count);

        // The minus button is hidden outside edit mode, so it is shown directly before it is
        // pressed.
        hello.MinusBtn.gameObject.SetActive(true);
        Press("HelloMinus");
        // Removal deletes the icon file, the dock child and the App_List entry.
        Assert.False(File.Exists(icon));
        Assert.Equal(4, StandInHost.FindObject("Dock/Apps").transform.childCount);
        Assert.DoesNotContain(AppPackInfo._Instance.App_List.Values, a => a.app_name == "Hello");
    }

    [Fact]
    public void DockRefusesWhileLoadingThenShowsEditsAndAddsUpToTenApps()
    {
        // A saved user app loads.
        Start(() =>
        {
            // Runs before the first frames, so the saved app already exists when the app list is
            // built at boot.
            Icon("saved.sh", "Saved");
            PlayerPrefs.SetString("Saved", "saved.sh");
        });
        Assert.Equal(new[] { "Setting", "Hockey", "Book", "Timeline", "Saved" }, AppPackInfo._Instance.App_List.Values.Select(a => a.app_name));
        AppContainerControl dock = Object.FindObjectOfType<AppContainerControl>();

        // Before any scene has loaded, the dock refuses to rise and shows a toast saying why.
        Press("DockUpBtn"); // still in TempScene
        Assert.False(dock.isUp);
        Assert.Contains("Loading the scene,please wait...", Toasts());

        Send("LoadSceneAsyn", "Book");
        Wait(0.2f);
        // With the Book scene loaded, the dock's logo reads Home.
        Assert.Equal("Home", dock.m_LogoName.text);
        Press("DockUpBtn");
        Wait(0.2f);
        Assert.True(dock.isUp);
        // One press turns the screen to 180 degrees.
        Press("RotateBtn");
        Assert.Equal(RotateScreenMgr.Orientations.DEGREES_CW_180, RotateScreenMgr.curRotation);
        Press("RotateBtn");

        // A long press on the dock enters edit mode; add starts the add-app helper.
        Vector2 onDock = StandInHost.FindObject("Dock/Logo").transform.position;
        StandInHost.MouseDown(0, onDock);
        Wait(1.1f);
        StandInHost.MouseUp(0, onDock);
        // Edit mode shows the add button and the user app's minus button.
        Assert.True(dock.m_addAppBtn.gameObject.activeSelf);
        Assert.True(Object.FindObjectsOfType<AppIconClick>().Single(a => a.m_AppName.text == "Saved").MinusBtn.gameObject.activeSelf);
        // The add-app helper runs as AppManager beside the test assembly; this script only leaves
        // helper.out.
        string helper = Script(AppDomain.CurrentDomain.BaseDirectory + "AppManager", "helper.out");
        try
        {
            Press("AddAppBtn");
            Assert.True(Ran("helper.out"));
            // Five more apps bring the list to ten: the four built-ins, Saved, and App0 to App4.
            for (int i = 0; i < 5; i++)
            {
                Send("GeneratePackageIconFinished", Icon("app" + i + ".sh", "App" + i));
            }
            // The marker is removed so that a second helper run would show up.
            File.Delete(dir + "/helper.out");
            Press("AddAppBtn");
            Assert.Contains("Can only add up to 10 applications.", Toasts());
            // Once ten apps exist the helper must not run again; ten tries keep this wait short.
            Assert.False(Ran("helper.out", 10));
        }
        finally
        {
            // The helper script is deleted even when the test fails, so it cannot run in other
            // tests.
            File.Delete(helper);
        }

        // A touch outside the dock leaves edit mode; home asks for the ocean scene through the loading scene.
        StandInHost.TouchDown(1, new Vector2(100, 2000));
        Wait(0.1f);
        StandInHost.TouchUp(1, new Vector2(100, 2000));
        StandInHost.Frame();
        Assert.False(dock.m_addAppBtn.gameObject.activeSelf);
        Press("HomeBtn");
        Wait(0.2f);
        // Home passes through TempScene and records the ocean tag as the scene to load next.
        Assert.Equal("TempScene", SceneManager.GetActiveScene().name);
        Assert.Equal(DeskTagMgr.TagType.OceanTag, SingletonClass<TempStaticSceneMgr>._Instance.tagType);
    }
}
