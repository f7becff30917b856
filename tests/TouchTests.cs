/*
 * Fingers injected through StandInHost are checked as they reach InputManager subscribers, ships
 * and a gesture-driven cup tile, and frames from a TouchFrameServer are checked as they reach
 * RippleEffect, PhoneStateValue and an object's EventDispatcher. Each test starts a fresh run
 * beside the camera device's flag file, builds the scene objects it needs by hand, then steps
 * frames and checks the results. The server tests share BootWithRipple and FramesUntil.
 * BootWithRipple points the touch client's static port at the server before the phone link's Boot
 * is enabled. FramesUntil keeps stepping frames while the client works on its own thread. Each
 * server test stops its server in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using LordeTra;
using LordeTra.Phone;
using RALNOLIO.Multitouch;
using TouchScript.Behaviors;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TouchTests
{
    // A fresh run beside the camera device's flag file, with the detection file.
    static void Start(string detection = "")
    {
        // beforeBoot writes the detection file into the run folder before Program.BootObjects, so
        // the detection device finds it at boot; three frames then let the boot settle.
        TableRun.Start(beforeBoot: dir => File.WriteAllText(Path.Combine(dir, "detection.txt"), detection), frames: 3, camera: true);
    }

    /// <summary>
    /// The object is built inactive, so the components added here only wake when the caller
    /// activates it, after setting their fields; SetParent with false keeps the local layout rather
    /// than the world position.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>
    /// A camera, a canvas whose worldCamera it is and two ShipControllers on that canvas; the two
    /// frames let the ships start up before any finger lands. The camera object is returned so
    /// tests can project screen points through it.
    /// </summary>
    static GameObject Ships(out ShipController first, out ShipController second)
    {
        GameObject cam = StandInHost.Create("ShipCamera", new[] { "Camera" }, null);
        GameObject canvas = StandInHost.Create("ShipCanvas", new[] { "Canvas" }, null);
        canvas.GetComponent<Canvas>().worldCamera = cam.GetComponent<Camera>();
        first = StandInHost.Create("Ship1", new[] { "ShipController" }, "ShipCanvas").GetComponent<ShipController>();
        second = StandInHost.Create("Ship2", new[] { "ShipController" }, "ShipCanvas").GetComponent<ShipController>();
        StandInHost.Frames(2);
        return cam;
    }

    /// <summary>
    /// A finger's down, move and up each raise exactly one InputManager event, in that order; the
    /// mouse press and release that follow raise none and leave touchCount at 0.
    /// </summary>
    [Fact]
    public void FingersReachInputManagerSubscribersAndMouseIsIgnored()
    {
        Start();
        InputManager input = SingletonClass<InputManager>._Instance;
        var seen = new List<string>();
        input.TouchesAdded += (s, e) => seen.Add("add " + e.touch.position);
        input.TouchesUpdated += (s, e) => seen.Add("move " + e.touch.position);
        input.TouchesRemoved += (s, e) => seen.Add("up " + e.touch.id);

        StandInHost.TouchDown(4, new Vector2(100, 200));
        StandInHost.Frame();
        Assert.Equal(1, input.touchCount);
        Assert.Equal(4, Input.touches[0].fingerId);
        StandInHost.TouchMove(4, new Vector2(150, 250));
        StandInHost.Frame();
        // InputManager's index for the finger need not be its finger id 4, so the index is found
        // by the moved position among 0 to 4; the removed event must carry that id (Find yields 0
        // when nothing matches).
        int id = new List<int>(new[] { 0, 1, 2, 3, 4 }).Find(i => input.GetTouch(i).position == new Vector2(150, 250));
        StandInHost.TouchUp(4, new Vector2(150, 250));
        StandInHost.Frame();
        StandInHost.MouseDown(0, new Vector2(300, 300));
        StandInHost.Frame();
        StandInHost.MouseUp(0, new Vector2(300, 300));
        StandInHost.Frame();

        Assert.Equal(new[] { "add " + new Vector2(100, 200), "move " + new Vector2(150, 250), "up " + id }, seen);
        Assert.Equal(0, input.touchCount);
    }

    [Fact]
    public void AFingerAddedBeforeTheRelayStillSteersAndFreesAShipButRaisesNoEvents()
    {
        Start();
        ShipController ship, other;
        Ships(out ship, out other);
        // A new InputManager subscribes after TouchScript already has the finger.
        StandInHost.TouchDown(9, new Vector2(10, 10));
        StandInHost.Frame();
        // Clearing the singleton field makes _Instance build a second InputManager, which
        // subscribes only now, after finger 9 is already down; Init is called on it by hand.
        typeof(SingletonClass<InputManager>).GetField("_me", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        InputManager input = SingletonClass<InputManager>._Instance;
        input.Init();
        int removed = 0;
        input.TouchesRemoved += (s, e) => removed++;
        // ResourceMgr is told the ship's current fingerID through NotifyMoveFinger before the
        // finger moves.
        ResourceMgr._Instance.NotifyMoveFinger(ship._ShipInfo.fingerID);

        StandInHost.TouchMove(9, new Vector2(20, 20));
        StandInHost.Frame();
        Assert.True(ship._ShipInfo.IsTouch);
        StandInHost.TouchUp(9, new Vector2(20, 20));
        StandInHost.Frame();

        // After the lift the ship is no longer touched and its fingerID is -1500, yet the new
        // manager raised no removed event and counts no finger.
        Assert.Equal(0, removed);
        Assert.Equal(0, input.touchCount);
        Assert.False(ship._ShipInfo.IsTouch);
        Assert.Equal(-1500, ship._ShipInfo.fingerID);
    }

    [Fact]
    public void AShipFollowsANewFingerAndCruisesAgainWhenItLifts()
    {
        Start();
        ShipController ship, other;
        Camera cam = Ships(out ship, out other).GetComponent<Camera>();
        Vector3 finger = new Vector3(1400, 800, 0);
        // The point the ship should head for: the finger's screen position taken 100 units in
        // front of the camera.
        Vector3 target = cam.ScreenToWorldPoint(new Vector3(finger.x, finger.y, 100f));

        StandInHost.TouchDown(1, finger);
        StandInHost.Frame();
        // Only the first ship takes the finger.
        Assert.True(ship._ShipInfo.IsTouch);
        Assert.False(other._ShipInfo.IsTouch);
        // After 240 frames the ship must be more than 5 units nearer that point than it was when
        // the finger landed.
        float before = Vector3.Distance(ship.transform.position, target);
        StandInHost.Frames(240);
        Assert.True(Vector3.Distance(ship.transform.position, target) < before - 5f);

        StandInHost.TouchUp(1, finger);
        StandInHost.Frames(2);
        Assert.False(ship._ShipInfo.IsTouch);
        // Lifting hands the ship back to its ShipTarget, which is in START two frames later and
        // reaches END within the next 250 frames.
        Assert.Equal(ShipTarget.ExecType.START, ship.shipTarget._ExecType);
        // The turn ends by iTween's End message and the ship sails on to its point.
        StandInHost.Frames(250);
        Assert.Equal(ShipTarget.ExecType.END, ship.shipTarget._ExecType);
    }

    [Fact]
    public void ACupTileIsDraggedAndTappedThroughItsGestures()
    {
        Start();
        GameObject canvas = StandInHost.Create("CupCanvas", new[] { "Canvas" }, null);
        // The hierarchy is Canvas, Holder, Group, Tile, Cup, and every object in it is created
        // inactive. Tile carries the TransformGesture, TapGesture and Transformer that move and
        // tap it.
        GameObject group = Ui("Group", Ui("Holder", canvas.transform).transform);
        GameObject tile = Ui("Tile", group.transform, typeof(TransformGesture), typeof(TapGesture), typeof(Transformer));
        GameObject cupObject = Ui("Cup", tile.transform);
        PQMagicCup cup = cupObject.AddComponent<PQMagicCup>();
        // PQMagicCup's tile rect and animator are set before anything is activated.
        cup.parent_rt = (RectTransform)tile.transform;
        cup.selectAnimator = cupObject.AddComponent<Animator>();
        ((RectTransform)cupObject.transform).sizeDelta = new Vector2(200, 200);
        // Switched on from the top down, so each object's parents are already active when its own
        // turn comes.
        foreach (GameObject go in new[] { group.transform.parent.gameObject, group, tile, cupObject })
        {
            go.SetActive(true);
        }
        StandInHost.Frame();
        // With a null camera WorldToScreenPoint gives the cup's world x and y as its screen point.
        Vector2 centre = RectTransformUtility.WorldToScreenPoint(null, cupObject.transform.position);

        StandInHost.TouchDown(1, centre);
        StandInHost.Frame();
        // Five moves of 20 pixels drag the finger 100 pixels right in all; the tile must end 100
        // units right of the canvas, compared to one decimal place.
        for (int i = 1; i <= 5; i++)
        {
            StandInHost.TouchMove(1, centre + new Vector2(20 * i, 0));
            StandInHost.Frame();
        }
        StandInHost.TouchUp(1, centre + new Vector2(100, 0));
        StandInHost.Frame();
        Assert.Equal(100f, tile.transform.position.x - canvas.transform.position.x, 1);

        // The tap lands where the cup now is, 100 pixels right of where the drag began, under a
        // new finger id; 30 frames later the tile's scale is (5, 5, 1).
        centre += new Vector2(100, 0);
        StandInHost.TouchDown(2, centre);
        StandInHost.Frame();
        StandInHost.TouchUp(2, centre);
        StandInHost.Frames(30);
        Assert.Equal(new Vector3(5, 5, 1), tile.transform.localScale);
    }

    // The ocean scene with the phone link's Boot and its RippleEffect, and a touch frame server.
    static RippleEffect BootWithRipple(TouchFrameServer server)
    {
        // The detection line carries the serial, AB55123, that the tests later expect on
        // RippleEffect.
        Start("sn AB55123\n");
        Directory.CreateDirectory("DefaultContent");
        server.Port = 0;   // a free port, not 21555 where other test runs' touch clients would join
        server.Start();
        // Only after Start does server.Port hold the real port; it goes into TouchOptions' static
        // Port before Boot is enabled, so the touch client connects to this server.
        typeof(MultiTouch).Assembly.GetType("RALNOLIO.Multitouch.TouchOptions").GetField("Port", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, server.Port);
        // FrameStateMgr is marked as being in the main ocean scene through its private field.
        typeof(FrameStateMgr).GetField("isMainOceanScene", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(SingletonClass<FrameStateMgr>._Instance, true);
        // The camera and Boot are created inactive so RippleEffect and Boot only wake once their
        // fields are set; the camera is switched on first, then Boot.
        GameObject cam = new GameObject("RippleCamera");
        cam.SetActive(false);
        cam.AddComponent<Camera>();
        RippleEffect ripple = cam.AddComponent<RippleEffect>();
        GameObject pai = StandInHost.Create("PaiCanvas", new[] { "Canvas" }, null);
        StandInHost.Create("ScanLineImage", new[] { "SelectLineType" }, "PaiCanvas");
        GameObject boot = new GameObject("Boot");
        boot.SetActive(false);
        Boot b = boot.AddComponent<Boot>();
        // Boot connects to loopback and is given the ripple and a PaiRoot under PaiCanvas, beside
        // the ScanLineImage object.
        b.ip = "127.0.0.1";
        b.rippleEffect = ripple;
        b.paiRoot = StandInHost.Create("PaiRoot", null, "PaiCanvas").transform;
        cam.SetActive(true);
        boot.SetActive(true);
        return ripple;
    }

    /// <summary>
    /// Steps up to frames frames with 10 ms sleeps between them while the client reads on its own
    /// thread, and returns whether done holds at the end, so a timeout fails the caller's
    /// assertion.
    /// </summary>
    static bool FramesUntil(Func<bool> done, int frames = 500)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            StandInHost.Frame();
            Thread.Sleep(10);
        }
        return done();
    }

    [Fact]
    public void TheTouchClientHandsResolutionSerialAndFingersToRippleEffect()
    {
        TouchFrameServer server = new TouchFrameServer();
        try
        {
            RippleEffect ripple = BootWithRipple(server);
            // The run is ready once the serial has come through and the phone link has its
            // sockets. At that point the client has sent threshold, request and resolution, in
            // that order, and the server's resolution and physical width are on RippleEffect.
            Assert.True(FramesUntil(() => ripple.DeviceSerialNumber == "AB55123" && NetManager.me.PqmlSockets != null));
            Assert.Equal(new[] { "send_threshold", "send_request", "get_resolution" }, server.Received);
            Assert.Equal(3840f, ripple.ResolutionX);
            Assert.Equal(2160f, ripple.ResolutionY);
            Assert.Equal(1210f, ripple.PhysicalScreenWidth);

            // Down then move for finger 3 puts it in PhoneStateValues; action 2, the up, takes it
            // out again.
            server.Touch(0, 3, 1000, 500, 300, 400);
            server.Touch(1, 3, 1000, 500, 300, 400);
            Assert.True(FramesUntil(() => PhoneStateValue.PhoneStateValues.ContainsKey(3)));
            server.Touch(2, 3, 1000, 500, 300, 400);
            Assert.True(FramesUntil(() => !PhoneStateValue.PhoneStateValues.ContainsKey(3)));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AMoveFrameSplitAcrossReadsStillArrives()
    {
        TouchFrameServer server = new TouchFrameServer();
        try
        {
            RippleEffect ripple = BootWithRipple(server);
            Assert.True(FramesUntil(() => ripple.DeviceSerialNumber == "AB55123" && NetManager.me.PqmlSockets != null));
            string frame = "<invoke name=\"frame\" returntype=\"xml\"><arguments><number>1</number><number>0</number><object>"
                + "<property id=\"5\"><array><number>5</number><number>1</number><number>900</number><number>900</number>"
                + "<number>300</number><number>400</number></array></property></object></arguments></invoke>\0";
            // The first 100 characters end mid-frame. The sleep and the frame let the client read
            // that part before the rest of the frame, with its closing \0, is sent. Finger 5 must
            // still appear once both parts are in.
            server.SendRaw(frame.Substring(0, 100));
            Thread.Sleep(100);
            StandInHost.Frame();
            server.SendRaw(frame.Substring(100));
            Assert.True(FramesUntil(() => PhoneStateValue.PhoneStateValues.ContainsKey(5)));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AnEmptyMessageHoldsBackNoLaterFrame()
    {
        TouchFrameServer server = new TouchFrameServer();
        try
        {
            RippleEffect ripple = BootWithRipple(server);
            Assert.True(FramesUntil(() => ripple.DeviceSerialNumber == "AB55123" && NetManager.me.PqmlSockets != null));
            // A lone \0 is a message with nothing in it; finger 7's frames sent after it must
            // still be read.
            server.SendRaw("\0");
            server.Touch(0, 7, 1000, 500, 300, 400);
            server.Touch(1, 7, 1000, 500, 300, 400);
            Assert.True(FramesUntil(() => PhoneStateValue.PhoneStateValues.ContainsKey(7)));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AnOldServerGetsNoRequestButItsFingersArrive()
    {
        TouchFrameServer server = new TouchFrameServer();
        // Minor 5 makes the server an older version to the client.
        server.Minor = 5;
        try
        {
            RippleEffect ripple = BootWithRipple(server);
            // The wait is on the server having received something rather than on the serial. Such
            // a server is sent only the threshold, so its resolution is never asked for and
            // ResolutionX stays 0, yet finger 6's frames still arrive.
            Assert.True(FramesUntil(() => server.Received.Count > 0 && NetManager.me.PqmlSockets != null));
            Assert.True(server.Touch(0, 6, 1000, 500, 300, 400));
            Assert.True(server.Touch(1, 6, 1000, 500, 300, 400));
            Assert.True(FramesUntil(() => PhoneStateValue.PhoneStateValues.ContainsKey(6)));
            Assert.Equal(new[] { "send_threshold" }, server.Received);
            Assert.Equal(0f, ripple.ResolutionX);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AVersion2ServerIsNewAndGetsTheRequest()
    {
        TouchFrameServer server = new TouchFrameServer();
        // Major 2 with minor 0 still counts as new, so the version check does not rest on the
        // minor number alone.
        server.Major = 2;
        server.Minor = 0;
        try
        {
            RippleEffect ripple = BootWithRipple(server);
            Assert.True(FramesUntil(() => ripple.DeviceSerialNumber == "AB55123"));
            Assert.Equal(new[] { "send_threshold", "send_request", "get_resolution" }, server.Received);
            Assert.Equal(3840f, ripple.ResolutionX);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ReconnectingClosesTheOldConnection()
    {
        // Only a fresh folder and reset state, no boot: MultiTouch is driven directly against a
        // plain listener.
        TableRun.Folder();
        System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            typeof(MultiTouch).Assembly.GetType("RALNOLIO.Multitouch.TouchOptions").GetField("Port", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
            // Init connects to the listener's port; ReConnect then makes a second connection,
            // which is accepted and closed at once.
            MultiTouch.Init(null);
            System.Net.Sockets.Socket first = listener.AcceptSocket();
            MultiTouch.ReConnect();
            listener.AcceptSocket().Close();
            // The first connection carries the move threshold, then ends (left open, the read times out and throws).
            first.ReceiveTimeout = 3000;
            byte[] buffer = new byte[4096];
            while (first.Receive(buffer) > 0)
            {
            }
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void AnObjectEnabledForGesturesGetsTouchDragZoomRotateAndFlickFromFrames()
    {
        TouchFrameServer server = new TouchFrameServer();
        try
        {
            RippleEffect ripple = BootWithRipple(server);
            GameObject canvas = StandInHost.Create("GestureCanvas", new[] { "Canvas" }, null);
            GameObject photo = StandInHost.Create("Photo", null, "GestureCanvas");
            ((RectTransform)photo.transform).sizeDelta = new Vector2(600, 600);
            // EnableGameObjectGesture adds the EventDispatcher whose events the test records.
            MultiTouch.EnableGameObjectGesture(photo);
            EventDispatcher events = photo.GetComponent<EventDispatcher>();
            var seen = new List<string>();
            events.TouchDown += (g, e) => seen.Add("down");
            events.TouchUp += (g, e) => seen.Add("up");
            events.Drag += (g, e) => seen.Add("drag " + e.TotalVector.X);
            events.Zoom += (g, e) => seen.Add("zoom");
            events.Rotate += (g, e) => seen.Add("rotate");
            events.Flick += (g, e) => seen.Add("flick");
            Assert.True(FramesUntil(() => ripple.DeviceSerialNumber == "AB55123"));
            Vector2 c = RectTransformUtility.WorldToScreenPoint(null, photo.transform.position);
            // Frames give y from the top of the screen, so the photo centre's Unity screen y is
            // flipped.
            int x = (int)c.x, y = Screen.height - (int)c.y;

            // Sends one frame for finger id at the photo's centre plus dx and dy, then waits until
            // at least one new event is recorded.
            Action<int, int, int, int> touch = (action, id, dx, dy) =>
            {
                int before = seen.Count;
                server.Touch(action, id, x + dx, y + dy, 20, 20);
                FramesUntil(() => seen.Count > before);
            };
            // One finger goes down, moves 50 and then 100 pixels right, and lifts. TotalVector.X
            // is the distance from the start, and the lift is followed by a flick.
            touch(0, 1, 0, 0);
            touch(1, 1, 50, 0);
            touch(1, 1, 100, 0);
            touch(2, 1, 100, 0);
            Assert.Equal(new[] { "down", "drag 50", "drag 100", "up", "flick" }, seen);

            seen.Clear();
            // Two fingers land 200 pixels apart; the second moves further out and 40 pixels down,
            // changing both distance and angle, so zoom and rotate are raised.
            touch(0, 1, -100, 0);
            touch(0, 2, 100, 0);
            touch(1, 2, 150, 40);
            Assert.Contains("zoom", seen);
            Assert.Contains("rotate", seen);
            int count = seen.Count;
            // Finger 3 lands far outside the 600-wide photo, so 30 frames pass with no new event.
            server.Touch(0, 3, 2000, 2000, 20, 20);
            server.Touch(1, 3, 2100, 2000, 20, 20);
            Assert.False(FramesUntil(() => seen.Count > count, 30));
        }
        finally
        {
            server.Stop();
        }
    }
}
