/*
 * Runs the table into the ocean scene and checks the drifting photo wall, the sea-bottom video, a
 * dolphin, and the air-hockey game. Ocean clears the ResourceMgr and FlowImageMgr instances, boots
 * a run in a fresh folder, lets a test prepare files and hook the scene's own objects onto the
 * scene change, and then loads the scene as the host does. Rink and ShipCamera build the hockey
 * layer and the ship camera with its ice effect by hand, so the hockey tests can start from the
 * dock, freeze the scene, move mallets by touch, score goals and exit. Dispose unhooks the
 * handler, resets the run and clears the instances again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LordeTra;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The ocean scene (issue 11): the flow-image photo wall, the sea-bottom video, dolphins, air hockey.
public class OceanSceneTests : IDisposable
{
    string dir;
    /// <summary>
    /// Kept so that Dispose can remove the handler added to activeSceneChanged.
    /// </summary>
    UnityEngine.Events.UnityAction<Scene, Scene> sceneObjects;

    // Boots (a fresh table in its own folder), runs before, then enters the ocean scene as the host does.
    // sceneObjects creates the scene's own objects as the scene load brings them.
    void Ocean(Action<string> before = null, Action sceneObjects = null)
    {
        // Cleared first so the scene load builds new managers rather than reusing another test's.
        Fresh();
        dir = TableRun.Start();
        if (before != null)
        {
            before(dir);
        }
        // The scene's main camera looks down on the sea.
        Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
        if (sceneObjects != null)
        {
            // Wrapped to fit the two-scene signature; it runs on every active scene change while
            // it is subscribed.
            this.sceneObjects = (a, b) => sceneObjects();
            SceneManager.activeSceneChanged += this.sceneObjects;
        }
        // The 0.2 s wait lets the async load finish, and the assertion confirms the ocean scene is
        // current.
        TableRun.Send("LoadSceneAsyn", "LordeTraProject");
        TableRun.Wait(0.2f);
        Assert.True(FrameStateMgr._Instance.IsMainOceanScene);
    }

    static void Fresh()
    {
        // Each type's private static field of its own type holds its instance, and setting it to
        // null drops that instance. First throws if no such field exists.
        foreach (Type t in new[] { typeof(ResourceMgr), typeof(FlowImageMgr) })
        {
            FieldInfo f = t.GetFields(BindingFlags.NonPublic | BindingFlags.Static).First(x => x.FieldType == t);
            f.SetValue(null, null);
        }
        // showExitNum is static too, so it would otherwise carry over between tests.
        ExitHockeyGameBtn.showExitNum = 0;
    }

    public void Dispose()
    {
        SceneManager.activeSceneChanged -= sceneObjects;
        TableRun.Reset();
        Fresh();
    }

    static FlowImage Photo(int n)
    {
        // GameObject.Find sees only active objects, so a photo that has not spawned yet gives
        // null.
        GameObject go = GameObject.Find("FlowImage" + n);
        return go == null ? null : go.GetComponent<FlowImage>();
    }

    static Vector2 ScreenOf(Component c)
    {
        // Screen point of a world object through the main camera, used to put fingers on photos.
        return Camera.main.WorldToScreenPoint(c.transform.position);
    }

    static void Picture(string path, int w, int h)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // A blank PNG of the given size; its size is what the tests check.
        new System.Drawing.Bitmap(w, h).Save(path, System.Drawing.Imaging.ImageFormat.Png);
    }

    [Fact]
    public void PhotosComeFromTheFirstPictureSetDriftAndAFingerDragsOneThenLetsItGo()
    {
        Ocean(d =>
        {
            for (int i = 0; i < 3; i++)
            {
                // Three 270×135 pictures in one set, Harbour, which is the only folder and so the
                // set that gets chosen.
                Picture(d + "/LordeTraExt/FlowImage/Harbour/" + i + ".png", 270, 135);
            }
        });
        FlowImage a = Photo(0);
        TableRun.Until(() => a.isLoadImage);
        Assert.Equal(270, a.GetComponent<Renderer>().material.mainTexture.width);
        // A 2:1 picture gets a 5 by 2.5 scale, keeping its aspect.
        Assert.Equal(new Vector3(5, 1, 2.5f), a.transform.localScale);
        Assert.Null(Photo(1));

        // Ten seconds on the second photo comes; the first has drifted into view.
        TableRun.Wait(12);
        Assert.NotNull(Photo(1));
        Assert.True(a.IsInView(a.transform.position));
        Vector3 at = a.transform.position;
        // Worked: starting at x −250 and drifting 15 units a second, after 12.2 s it is at −250 +
        // 15 × 12.2 = −67.
        Assert.Equal(-250 + 15 * 12.2f, at.x, 0.5f);

        Vector2 p = ScreenOf(a);
        StandInHost.TouchDown(1, p);
        TableRun.Wait(0.5f);
        StandInHost.TouchMove(1, p + new Vector2(0, 300));
        TableRun.Wait(0.5f);
        // The expected shift is the world difference of a 300 px vertical move, measured at depth
        // 81 from the camera.
        Vector3 depth81 = Camera.main.ScreenToWorldPoint(new Vector3(p.x, p.y + 300, 81)) - Camera.main.ScreenToWorldPoint(new Vector3(p.x, p.y, 81));
        // While held, the photo stops drifting in x and follows the finger in z.
        Assert.Equal(at.x, a.transform.position.x, 2);
        Assert.Equal(at.z + depth81.z, a.transform.position.z, 2);

        // Lifted, the photo is let go and drifts on.
        StandInHost.TouchUp(1, p + new Vector2(0, 300));
        TableRun.Wait(1);
        // Releasing empties its touch list, and a second later it has drifted 15 units further.
        Assert.Empty(a.Touch_List);
        Assert.Equal(at.x + 15, a.transform.position.x, 0.5f);

        // Hidden and shown again, it drifts on.
        a.gameObject.SetActive(false);
        a.gameObject.SetActive(true);
        TableRun.Wait(1);
        // Deactivating and reactivating it keeps the drift going: 30 units from where it was let
        // go.
        Assert.Equal(at.x + 30, a.transform.position.x, 0.5f);

        // A quick tap zooms it to the largest size.
        p = ScreenOf(a);
        // Down and up one frame apart count as a quick tap; the scale grows to (10, 1, 5), twice
        // its earlier size.
        StandInHost.TouchDown(2, p);
        StandInHost.Frame();
        StandInHost.TouchUp(2, p);
        TableRun.Wait(1);
        Assert.Equal(new Vector3(10, 1, 5), a.transform.localScale);

        // Respawned with a new picture, the one loaded before is freed.
        Texture first = a.GetComponent<Renderer>().material.mainTexture;
        // Reset is called by name through Unity's SendMessage. The extra frame gives the freed
        // texture time to be destroyed, since Unity destroys objects at the end of a frame.
        a.SendMessage("Reset");
        TableRun.Until(() => a.isLoadImage);
        StandInHost.Frame();
        Assert.True(first == null);
        Assert.Equal(270, a.GetComponent<Renderer>().material.mainTexture.width);
    }

    [Fact]
    public void WithoutAPictureFolderPhotosUseTheBuiltInPicturesShrinkUnderAnObjectAndRespawnAfterLeavingTheView()
    {
        Ocean();
        FlowImage a = Photo(0);
        TableRun.Until(() => a.isLoadImage);
        // With no picture folder, the built-in flow0 texture is used at a square (3, 1, 3) scale.
        Assert.Equal("flow0", a.GetComponent<Renderer>().material.mainTexture.name);
        Assert.Equal(new Vector3(3, 1, 3), a.transform.localScale);

        // The detection file in the working directory is written directly. An object over the
        // photo shrinks it to zero, and deleting the file restores it.
        File.WriteAllText("detection.txt", "object 7 32 0 0.5 0.5 0.1 0.1");
        TableRun.Wait(1.5f);
        Assert.Equal(Vector3.zero, a.transform.localScale);
        File.Delete("detection.txt");
        TableRun.Wait(1.5f);
        Assert.Equal(new Vector3(3, 1, 3), a.transform.localScale);

        // It crosses the view and, five seconds after leaving it, is back at its slot left of the view.
        float back = 0;
        // Frames run until x first decreases, for at most 60 × 40 = 2400 frames; back records the
        // x just before that jump.
        for (int i = 0; i < 60 * 40 && back == 0; i++)
        {
            float x = a.transform.position.x;
            StandInHost.Frame();
            back = a.transform.position.x < x ? x : 0;
        }
        // The photo went past 190 before jumping back to its slot at −250.
        Assert.True(back > 190);
        Assert.Equal(-250, a.transform.position.x);
    }

    [Fact]
    public void TheRingPairChosenOnTheOceanTagPicksThePictureSet()
    {
        Ocean(d =>
        {
            Directory.CreateDirectory(d + "/LordeTraExt/FlowImage/setA");
            Directory.CreateDirectory(d + "/LordeTraExt/FlowImage/setB");
        });
        // Sets are ordered case-insensitively, and the first one is the default.
        string[] sets = Directory.GetDirectories(dir + "/LordeTraExt/FlowImage");
        Array.Sort(sets, StringComparer.OrdinalIgnoreCase);
        Assert.Equal(sets[0], FlowImageMgr._Instance.GetLoadImageDir());
        // A tag line at the table centre; 70 frames later the Select2 button exists and picks the
        // second set.
        File.WriteAllText("detection.txt", "tag 1 0 0 0.5 0.5 0.05 0.05\n");
        StandInHost.Frames(70);
        TableRun.Press("Select2");
        Assert.Equal(sets[1], FlowImageMgr._Instance.GetLoadImageDir());
    }

    [Fact]
    public void TheSavedSeaBottomVideoPlaysOntoItsImage()
    {
        RawImage image = null;
        // The saved choice waves.mp4 is stored before boot, and the scene's SeaBottom object is
        // built on the scene change.
        Ocean(d => PlayerPrefs.SetString("SelectSeaBottom", "waves.mp4"), () =>
        {
            GameObject go = new GameObject("SeaBottom");
            go.SetActive(false);
            image = go.AddComponent<RawImage>();
            SeaBottomMedia media = go.AddComponent<SeaBottomMedia>();
            media.rawImage = image;
            media.mediaPlayer = go.AddComponent<MediaPlayer>();
            // The media component starts disabled, so its Awake runs when the object is activated
            // but OnEnable waits until something enables it.
            media.enabled = false;
            go.SetActive(true);
        });
        TableRun.Wait(0.5f);
        Assert.Equal("waves.mp4", PlayerPrefs.GetString("SelectSeaBottom"));
        Assert.True(image.enabled);
        Assert.True(image.GetComponent<MediaPlayer>().Control.IsPlaying());
        Assert.NotNull(image.texture);
        // The image's material uses the shader of the cup video material from the lordetra.common
        // bundle.
        Material bundled = SingletonClass<AssetBundleMgr>._Instance.LoadAssetFromBundle<Material>("lordetra.common", "PQNormalCupVideoMat");
        Assert.Same(bundled.shader, image.material.shader);
    }

    [Fact]
    public void ADolphinCirclesItsAnchor()
    {
        Ocean();
        Transform anchor = new GameObject("Anchor").transform;
        // The dolphin starts 20 units along x from the anchor. After 4.5 s it is still 20 away and
        // lies straight along +z from the anchor.
        anchor.position = new Vector3(10, -5, 10);
        DolphinController dolphin = new GameObject("Dolphin").AddComponent<DolphinController>();
        dolphin.parent = anchor;
        dolphin.transform.position = new Vector3(30, -5, 10);
        TableRun.Wait(4.5f);
        Vector3 p = dolphin.transform.position;
        Assert.Equal(20, Vector3.Distance(p, anchor.position), 2);
        Assert.Equal(0, Vector3.Angle(Vector3.forward, p - anchor.position), 0);
    }

    // The hockey layer as the ocean scene holds it: a camera looking at it from 100 in front (screen
    // pixels are units around the centre), two mallets, a puck, two goals, their scores and the exit.
    class Rink
    {
        public HockeyController game;
        public ScoreAdd leftGoal, rightGoal;
        public Image[] mallets = new Image[2];
        public Image puck;
        public Text rightTop;
        public ExitHockeyGameBtn exit;

        static T Add<T>(string name, Transform parent) where T : Component
        {
            // Every part is a UI object with a RectTransform under the given parent, placed
            // locally because worldPositionStays is false.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        public Rink()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject root = new GameObject("Hockey", typeof(RectTransform));
            // The root is built inactive, so HockeyController's Awake waits until something
            // activates it; the test sees it active after the dock press.
            root.SetActive(false);
            game = root.AddComponent<HockeyController>();
            Camera cam = Add<Camera>("HockeyCamera", root.transform);
            cam.orthographic = true;
            // An orthographic size of 540 makes the view 1080 units tall, one unit per pixel on a
            // 1920×1080 screen, centred at 0.
            cam.orthographicSize = 540;
            cam.transform.position = new Vector3(0, 0, -100);
            game.hockeyCamera = cam;
            game.hockeyBg = Add<Animator>("Bg", root.transform);
            game.hockeyTop = Add<Animator>("Top", root.transform);
            game.hockeyBot = Add<Animator>("Bot", root.transform);
            game.hockeyCenter = Add<Animator>("Center", root.transform);
            // HockeyEvents on these animators pass their animation events back to the controller.
            game.hockeyCenter.gameObject.AddComponent<HockeyEvents>().hockeyController = game;
            game.left_Animator = Add<Animator>("LeftGoalAnim", root.transform);
            game.left_Animator.gameObject.AddComponent<HockeyEvents>().hockeyController = game;
            game.right_Animator = Add<Animator>("RightGoalAnim", root.transform);
            game.goalImage = Add<Image>("GoalImage", root.transform).gameObject;
            for (int i = 0; i < 2; i++)
            {
                mallets[i] = Add<Image>("Mallet" + i, root.transform);
                mallets[i].gameObject.AddComponent<Rigidbody2D>();
                mallets[i].rectTransform.sizeDelta = new Vector2(100, 100);
                // Mallets start at x −500 and 500 and stay hidden until play begins.
                mallets[i].transform.position = new Vector3(i == 0 ? -500 : 500, 0, 0);
                mallets[i].gameObject.SetActive(false);
            }
            game.hockeys = mallets;
            puck = Add<Image>("Puck", root.transform);
            puck.gameObject.AddComponent<Rigidbody2D>();
            puck.gameObject.AddComponent<HockeyPuckController>().audioSource = puck.gameObject.AddComponent<AudioSource>();
            game.hockeyPucket = puck;
            leftGoal = Goal("LeftGoal", root.transform, ScoreAddDir.Right);
            rightGoal = Goal("RightGoal", root.transform, ScoreAddDir.Left);
            rightTop = leftGoal.rightWinTopText;
            exit = Add<ExitHockeyGameBtn>("ExitBtn", root.transform);
            exit.tip = Add<RectTransform>("ExitTip", root.transform);
            // Only the camera, the two goals and the exit stay active; the score texts, mallets,
            // puck, goal image and animators start hidden.
            foreach (Transform t in root.transform)
            {
                t.gameObject.SetActive(t.name == "HockeyCamera" || t.name.EndsWith("Goal") || t.name == "ExitBtn");
            }
        }

        ScoreAdd Goal(string name, Transform parent, ScoreAddDir dir)
        {
            ScoreAdd goal = Add<BoxCollider2D>(name, parent).gameObject.AddComponent<ScoreAdd>();
            goal.score = dir;
            goal.hockeyController = game;
            goal.audioSource = goal.gameObject.AddComponent<AudioSource>();
            // The second goal reuses the first goal's four texts. During the first call leftGoal
            // is still null, so the texts are created then.
            goal.leftWinTopText = leftGoal ? leftGoal.leftWinTopText : Add<Text>("LeftTop", parent);
            goal.leftWinBottomText = leftGoal ? leftGoal.leftWinBottomText : Add<Text>("LeftBottom", parent);
            goal.rightWinTopText = leftGoal ? leftGoal.rightWinTopText : Add<Text>("RightTop", parent);
            goal.rightWinBottomText = leftGoal ? leftGoal.rightWinBottomText : Add<Text>("RightBottom", parent);
            return goal;
        }

        // What the physics engine does when the puck enters a goal.
        public static void PuckEnters(ScoreAdd goal)
        {
            // Calls the private trigger handler by reflection, passing a null collider.
            typeof(ScoreAdd).GetMethod("OnTriggerEnter2D", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(goal, new object[] { null });
        }
    }

    // The ship camera with its freeze effect over the hockey layer, a ship, the ocean and the phone link.
    static IceEffect ShipCamera(Rink rink)
    {
        // The phone boot link, kept inactive until ip and paiRoot are set so that Boot's Awake
        // sees them.
        GameObject phone = new GameObject("PhoneRoot");
        new GameObject("PaiRoot").transform.SetParent(phone.transform);
        GameObject boot = new GameObject("Boot");
        boot.SetActive(false);
        LordeTra.Phone.Boot link = boot.AddComponent<LordeTra.Phone.Boot>();
        link.ip = "127.0.0.1";
        link.paiRoot = phone.transform.Find("PaiRoot");
        boot.SetActive(true);
        GameObject go = new GameObject("ShipCamera");
        go.SetActive(false);
        go.AddComponent<Camera>();
        IceEffect ice = go.AddComponent<IceEffect>();
        ice.iceMat = new Material(Shader.Find("Standard"));
        ice.iceNoPost = new Material(Shader.Find("Standard"));
        // The render texture that the frozen frame ends up in.
        ice.rt = new RenderTexture(1920, 1080, 24);
        ice.image = rink.game.gameObject;
        ice.iceEffect = new GameObject("IceImage").AddComponent<RawImage>();
        ice.iceEffect.gameObject.SetActive(false);
        ice.enabled = false;
        go.SetActive(true);
        // A world-space canvas 100 units in front of the ship camera holds Ship1. The Ocean object
        // gets a material whose _UpdateBumpUV value the exit test checks.
        GameObject canvas = StandInHost.Create("ShipCanvas", new[] { "Canvas" }, null);
        canvas.GetComponent<Canvas>().worldCamera = go.GetComponent<Camera>();
        canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        canvas.transform.position = new Vector3(0, 0, 100);
        StandInHost.Create("Ship1", new[] { "ShipController" }, "ShipCanvas");
        Ocean ocean = StandInHost.Create("Ocean", new[] { "Ocean" }, null).GetComponent<Ocean>();
        ocean.material = new Material(Shader.Find("Standard"));
        return ice;
    }

    // A finger on the raised dock's second icon, where the layout puts it on the 3840x2160 screen.
    static void PressHockey()
    {
        TableRun.Press("DockUpBtn");
        TableRun.Wait(0.5f);
        TableRun.Tap(new Vector2(1792, 152));
    }

    [Fact]
    public void HockeyFromTheDockFreezesTheSceneMalletsFollowFingersAGoalScoresAndTheExitRestoresTheShips()
    {
        Ocean();
        Rink rink = new Rink();
        IceEffect ice = ShipCamera(rink);
        ShipController ship = Object.FindObjectOfType<ShipController>();
        TableRun.Wait(0.5f);
        PressHockey();
        // Starting hockey drops the screen to 1920 wide and hides the main camera's first canvas.
        Assert.Equal(1920, Screen.width);
        Assert.False(OceanMainCamera._instace.allCanvas[0].gameObject.activeSelf);
        StandInHost.Frame();
        Assert.True(rink.game.gameObject.activeSelf);
        Assert.True(rink.game.hockeyBg.gameObject.activeSelf);

        // Icing takes 10 s, the inner ice 2 s more; then ships and ocean stop and the frozen frame shows.
        TableRun.Wait(12.2f);
        Assert.True(ice.iceEffect.gameObject.activeSelf);
        Assert.Same(ice.rt, ice.iceEffect.texture);
        Assert.False(ice.enabled);
        Assert.Equal(ShipTarget.ExecType.PAUSE, ship.shipTarget._ExecType);
        Assert.False(GameObject.Find("Ocean"));
        // The inner ice threshold ends at 1.
        Assert.Equal(1f, ice.iceMat.GetFloat("_InerAnimationThreshold"));

        // The animations' events, as the animator sends them.
        rink.game.SendMessage("OnHockeyBgFinished");
        rink.game.hockeyCenter.SendMessage("HockeyCenterFinished");
        // Bg finishing and then Center finishing is what puts the puck in play.
        Assert.True(rink.puck.gameObject.activeSelf);

        // A finger in each half takes that side's mallet; the left one is held short of the centre line.
        StandInHost.TouchDown(1, new Vector2(460, 540));
        StandInHost.TouchDown(2, new Vector2(1460, 540));
        StandInHost.Frame();
        StandInHost.TouchMove(1, new Vector2(1300, 540));
        StandInHost.TouchMove(2, new Vector2(1600, 600));
        StandInHost.Frame();
        // World x is screen x minus 960: the left finger at 1300 leaves its mallet at 912, which
        // is −48.
        Assert.Equal(0, Vector3.Distance(new Vector3(912 - 960, 0, 0), rink.mallets[0].transform.position), 3);
        Assert.Equal(0, Vector3.Distance(new Vector3(1740 - 960, 120, 0), rink.mallets[1].transform.position), 3);
        StandInHost.TouchUp(1, new Vector2(1300, 540));
        StandInHost.TouchUp(2, new Vector2(1600, 600));
        StandInHost.Frame();

        // A goal on the left scores for the right player; its animation's end serves a new puck left of centre.
        Rink.PuckEnters(rink.leftGoal);
        // The right player's score reads 1, the puck is taken off, and the goal image sits at x
        // 600.
        Assert.Equal("1", rink.rightTop.text);
        Assert.False(rink.puck.gameObject.activeSelf);
        Assert.Equal(new Vector2(600, 0), ((RectTransform)rink.game.goalImage.transform).anchoredPosition);
        rink.game.left_Animator.SendMessage("HockeyGoalFinished");
        Assert.True(rink.puck.gameObject.activeSelf);
        Assert.Equal(new Vector2(895, 540), rink.puck.rectTransform.anchoredPosition);
        // A goal on the right scores for the left player and puts the goal image at −600.
        Rink.PuckEnters(rink.rightGoal);
        Assert.Equal("1", rink.rightGoal.leftWinTopText.text);
        Assert.Equal(new Vector2(-600, 0), ((RectTransform)rink.game.goalImage.transform).anchoredPosition);

        // Exit asks first; yes restores 4K, the ships and the ocean.
        rink.exit.OnExitBtnClick();
        Assert.True(rink.exit.tip.gameObject.activeSelf);
        rink.exit.OnYesBtnClick();
        Assert.Equal(3840, Screen.width);
        Assert.False(rink.game.gameObject.activeSelf);
        Assert.False(ice.iceEffect.gameObject.activeSelf);
        Assert.True(GameObject.Find("Ocean"));
        // _UpdateBumpUV back at 1 means the ocean moves again; one frame later the ship has left
        // PAUSE.
        Assert.Equal(1, GameObject.Find("Ocean").GetComponent<Ocean>().material.GetInt("_UpdateBumpUV"));
        StandInHost.Frame();
        Assert.NotEqual(ShipTarget.ExecType.PAUSE, ship.shipTarget._ExecType);
        Assert.False(ResourceMgr._Instance.IsHockeyShow);
    }

    [Fact]
    public void ACarPlacedDuringHockeyStartsNoEffectAndTheExitStillEndsHockey()
    {
        Ocean();
        Rink rink = new Rink();
        ShipCamera(rink);
        TableRun.Wait(0.5f);
        PressHockey();
        StandInHost.Frame();
        Assert.True(ResourceMgr._Instance.IsHockeyShow);

        // A car line placed while hockey runs; the car canvas stays closed, and then the table is
        // cleared.
        TableRun.Place("object 7 4 0 0.25 0.5 0.1 0.1");
        StandInHost.Frames(3);
        Assert.False(StandInHost.FindObject("OceanMainCamera/CarTagCanvas").activeSelf);
        TableRun.Place();
        StandInHost.Frames(3);

        rink.exit.OnExitBtnClick();
        rink.exit.OnYesBtnClick();
        Assert.False(ResourceMgr._Instance.IsHockeyShow);
        // Exit ends hockey and turns ocean updating back on.
        Assert.True(ResourceMgr._Instance.m_UpdateOcean);
        Assert.False(rink.game.gameObject.activeSelf);
    }

    [Fact]
    public void HockeyIsRefusedWhileAnObjectEffectRunsAndOutsideTheOceanScene()
    {
        // Runs in the Book scene, so the dock press only brings the ocean-scene toast and the
        // width stays 3840.
        Fresh();
        dir = TableRun.Start();
        TableRun.Send("LoadSceneAsyn", "Book");
        TableRun.Wait(0.2f);
        PressHockey();
        Assert.Contains("Please use in the ocean scene.", Object.FindObjectsOfType<WeakNotice>().Select(n => n.m_Title.text));
        Assert.Equal(3840, Screen.width);

        // Ocean clears the managers again and boots a new run.
        Ocean();
        Rink rink = new Rink();
        ShipCamera(rink);
        ResourceMgr._Instance.IsBlockingEffect = true; // as a car or cup effect holds it
        PressHockey();
        // A second later hockey has not started: the width is still 3840 and the layer is
        // inactive.
        TableRun.Wait(1);
        Assert.Equal(3840, Screen.width);
        Assert.False(rink.game.gameObject.activeSelf);
        Assert.False(ResourceMgr._Instance.IsHockeyShow);
    }
}
