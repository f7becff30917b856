/*
 * Checks what the ocean scene does when objects are placed on the table: the light effect for each
 * object, the car overlay with its gallery and countdown, the bottle, the cup's ring of media
 * tiles, and the shoe overlay. The constructor gives each test a data folder of its own, and
 * Dispose resets the run. OceanScene boots, loads the scene by name and builds the phone boot
 * objects. Detect writes detection lines and then runs frames, so each assertion sees the state
 * after the objects were seen. Screen and World turn the detection's table fractions into the
 * screen and world points where the effects should sit.
 */
using System;
using System.IO;
using System.Linq;
using LordeTra;
using LordeTra.Phone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Objects on the table (issue 3): effects, car and bottle overlay, cup effect, shoe overlay.
public class ObjectEffectTests : IDisposable
{
    readonly string dir;

    // A data folder of our own, so ExternalCup beside it is the test's.
    public ObjectEffectTests()
    {
        dir = TableRun.Folder();
        TableRun.DataBeside(dir);
    }

    public void Dispose()
    {
        TableRun.Reset();
    }

    // Boots, loads the ocean scene by name as the host does and creates the scene's phone boot object.
    static void OceanScene(bool load = true)
    {
        TableRun.Boot();
        // Booted only, without the ocean scene, for the test that expects no effects outside it.
        if (!load)
        {
            return;
        }
        // The scene's main camera looks down on the sea.
        Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
        // Five frames let the asynchronous load finish before the phone objects are added.
        StandInHost.SendMessage("FrameworkStart", "LoadSceneAsyn", "LordeTraProject");
        StandInHost.Frames(5);
        GameObject phone = new GameObject("PhoneRoot");
        new GameObject("PaiRoot").transform.SetParent(phone.transform);
        new GameObject("ScanLineImage").AddComponent<SelectLineType>().transform.SetParent(phone.transform);
        GameObject go = new GameObject("Boot");
        // The object stays inactive until its fields are set, because Unity runs Awake during
        // AddComponent only on active objects. Activating it afterwards runs Boot's Awake with ip
        // and paiRoot already in place.
        go.SetActive(false);
        Boot boot = go.AddComponent<Boot>();
        boot.ip = "127.0.0.1";
        boot.paiRoot = phone.transform.Find("PaiRoot");
        go.AddComponent<Camera>();
        boot.rippleEffect = go.AddComponent<RippleEffect>();
        go.SetActive(true);
    }

    // Detection file lines "id type cx cy", objects 0.1 wide; frames run after writing.
    static void Detect(int frames, params string[] objects)
    {
        // Each short form becomes a full detection line; for example "1 32 0.25 0.5" becomes
        // "object 1 32 0 0.25 0.5 0.1 0.1". Calling it with no objects places nothing, which the
        // tests treat as every object being lifted.
        TableRun.Place(Array.ConvertAll(objects, o =>
        {
            string[] p = o.Split(' ');
            return "object " + p[0] + " " + p[1] + " 0 " + p[2] + " " + p[3] + " 0.1 0.1";
        }));
        StandInHost.Frames(frames);
    }

    // A point given as fractions of the table (origin top left), as the detection file gives it.
    static Vector2 Screen(float cx, float cy)
    {
        // The y axis is flipped: cy 0.25, a quarter of the way down from the top, lands three
        // quarters of the way up the screen.
        return new Vector2(cx * UnityEngine.Screen.width, (1f - cy) * UnityEngine.Screen.height);
    }

    static Vector3 World(float cx, float cy)
    {
        Vector2 p = Screen(cx, cy);
        // Unprojected at depth 100 in front of the main camera, which is where the effects are
        // expected.
        return Camera.main.ScreenToWorldPoint(new Vector3(p.x, p.y, 100));
    }

    static GameObject Find(string path)
    {
        return StandInHost.FindObject(path);
    }

    // A JPEG whose EXIF XPComment (tag 40092, UTF-16) holds the caption.
    static void JpegWithComment(string path, string comment)
    {
        // A blank 4×4 bitmap saved as JPEG supplies valid image data to splice the segment into.
        MemoryStream jpeg = new MemoryStream();
        new System.Drawing.Bitmap(4, 4).Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
        byte[] j = jpeg.ToArray();
        byte[] value = System.Text.Encoding.Unicode.GetBytes(comment);
        MemoryStream app1 = new MemoryStream();
        BinaryWriter w = new BinaryWriter(app1);
        // APP1 marker, then two length bytes that are patched below once the segment size is
        // known.
        w.Write(new byte[] { 0xFF, 0xE1, 0, 0 });
        // The Exif header, then a little-endian TIFF header ("II", then 42).
        w.Write(System.Text.Encoding.ASCII.GetBytes("Exif\0\0II*\0"));
        // IFD at offset 8 with one entry: tag 0x9C9C, type 1 (bytes), count equal to the value
        // length, and value offset 26, which is 8 header bytes + 2 count bytes + 12 entry bytes +
        // 4 next-IFD bytes. The final 0 ends the IFD chain.
        w.Write(8); w.Write((short)1); w.Write((ushort)0x9C9C); w.Write((short)1); w.Write(value.Length); w.Write(26); w.Write(0);
        w.Write(value);
        byte[] a = app1.ToArray();
        // The big-endian segment length leaves out the two marker bytes but includes the length
        // field itself.
        a[2] = (byte)((a.Length - 2) >> 8);
        a[3] = (byte)(a.Length - 2);
        using (FileStream f = File.Create(path))
        {
            // The APP1 segment goes right after the 2-byte SOI marker and before the rest of the
            // encoded image.
            f.Write(j, 0, 2);
            f.Write(a, 0, a.Length);
            f.Write(j, 2, j.Length - 2);
        }
    }

    [Fact]
    public void BlobEffectAppearsFollowsRebuildsOnTypeChangeAndGoes()
    {
        OceanScene();
        // Effects are looked up by the detected object's id, for example fx[1] for id 1.
        var fx = ResourceMgr._Instance._RayAnimationObjList;

        Detect(2, "1 32 0.25 0.5");
        // Type 32 gives a LightWaveNew effect centred on the object.
        Assert.Equal("LightWaveNew(Clone)", fx[1].name);
        Assert.Equal(World(0.25f, 0.5f), fx[1].transform.position);

        // A move keeps the same effect object and moves it with the object.
        Detect(2, "1 32 0.5 0.25");
        Assert.Equal(World(0.5f, 0.25f), fx[1].transform.position);

        GameObject old = fx[1];
        // Changing the type of id 1 destroys the old effect (Unity's == null is true for destroyed
        // objects) and builds ValmeniaAnim, while the count stays at 1.
        Detect(2, "1 2 0.5 0.25");
        Assert.True(old == null);
        Assert.Equal("ValmeniaAnim(Clone)", fx[1].name);
        Assert.Equal(1, ResourceMgr._Instance._CurRayAnimationNum);

        old = fx[1];
        // With nothing detected, the list empties and the count returns to 0.
        Detect(2);
        Assert.Empty(fx);
        Assert.True(old == null);
        Assert.Equal(0, ResourceMgr._Instance._CurRayAnimationNum);
    }

    [Fact]
    public void AtMostTenEffectsAndNoneOutsideTheOceanScene()
    {
        OceanScene(false);
        Detect(2, "1 32 0.5 0.5");
        Assert.Empty(ResourceMgr._Instance._RayAnimationObjList);

        StandInHost.SendMessage("FrameworkStart", "LoadSceneAsyn", "LordeTraProject");
        StandInHost.Frames(5);
        // Twelve objects with ids 1 to 12: type 32 for even i and type 8 for odd i, spaced 0.07
        // apart from x 0.05. Only ten effects are created.
        string[] blobs = new string[12];
        for (int i = 0; i < blobs.Length; i++)
        {
            blobs[i] = (i + 1) + " " + (i % 2 == 0 ? 32 : 8) + " " + (0.05f + i * 0.07f) + " 0.5";
        }
        Detect(2, blobs);
        Assert.Equal(10, ResourceMgr._Instance._RayAnimationObjList.Count);
        // Id 2 is i = 1, which has type 8 and so gets InteractiveTypeAnim.
        Assert.Equal("InteractiveTypeAnim(Clone)", ResourceMgr._Instance._RayAnimationObjList[2].name);
    }

    [Fact]
    public void CarOverlayEntersFollowsBuildsGalleryGoesFullScreenAndCountsDownWhenLifted()
    {
        OceanScene();
        GameObject canvas = Find("OceanMainCamera/CarTagCanvas");
        CarTagMgr mgr = canvas.GetComponent<CarTagMgr>();

        // Type 4 is the car: its canvas opens, the bottom item canvas hides, and effects are
        // blocked.
        Detect(2, "7 4 0.25 0.5");
        Assert.True(canvas.activeSelf);
        Assert.False(Find("OceanMainCamera/BottonItemCanvas").activeSelf);
        Assert.True(ResourceMgr._Instance.IsBlockingEffect);
        Assert.Equal("Circular(Clone)", mgr.carTagParent.transform.GetChild(0).name);

        // The chain runs on while the car follows: rings, arrows and buttons, the first button opens the gallery.
        Detect(150, "7 4 0.3 0.5");
        // The buttons sit 200 px to the right of the car's screen point, which is (0.3, 0.5) here.
        Assert.Equal(Screen(0.3f, 0.5f) + new Vector2(200, 0), mgr.carTagBtnsRect.anchoredPosition);
        Assert.Equal(2, mgr.carTagBtnsRect.childCount);
        Assert.Equal("Video", mgr.carTagBtnsRect.GetChild(1).GetComponentInChildren<Text>().text);
        // Arrows are paired with buttons by their order in the hierarchy.
        Transform[] arrows = mgr.carTagParent.GetComponentsInChildren<Transform>().Where(t => t.name == "Arrow(Clone)").ToArray();
        for (int i = 0; i < 2; i++)
        {
            // each arrow at its button's height on the screen
            Assert.Equal(mgr.carTagCarmara.WorldToScreenPoint(mgr.carTagBtnsRect.GetChild(i).position).y, mgr.carTagCarmara.WorldToScreenPoint(arrows[i].position).y, 0);
        }
        Assert.Equal(0, mgr.carTagSelectBtn.index);
        ScrollRect gallery = mgr.carTagUIContainer.GetComponentInChildren<ScrollRect>();
        // The first button's gallery holds a picture tile followed by a video tile.
        Assert.NotNull(gallery.content.GetChild(0).GetComponent<Image>().sprite);
        Assert.True(gallery.content.GetChild(1).GetComponent<UnityEngine.Video.VideoPlayer>().clip != null);

        // Pressing the second button selects index 1 and rebuilds the gallery with one item.
        mgr.carTagBtnsRect.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, mgr.carTagSelectBtn.index);
        Assert.Equal(1, gallery.content.childCount);

        // Pressing the gallery scales it to 3.2 and sets the shared static isfullscreen flag; a
        // tap at (5, 5), outside the gallery, clears the flag.
        StandInHost.Press(gallery.name);
        StandInHost.Frames(10);
        Assert.True(CarTagMgr.isfullscreen);
        Assert.Equal(new Vector3(3.2f, 3.2f, 1f), gallery.transform.localScale);
        TouchClickedMeHandler.HandleClickEvent(new Vector2(5, 5));
        Assert.False(CarTagMgr.isfullscreen);

        // Lifting the car shows CarQuit and removes the effect block at once. The overlay stays
        // until the countdown ends within 160 frames; then the bottom canvas returns and the car's
        // children are removed.
        Detect(2);
        Assert.True(Find("OceanMainCamera/CarTagCanvas/CarQuit").activeSelf);
        Assert.False(ResourceMgr._Instance.IsBlockingEffect);
        StandInHost.Frames(160);
        Assert.False(canvas.activeSelf);
        Assert.True(Find("OceanMainCamera/BottonItemCanvas").activeSelf);
        Assert.Equal(0, mgr.carTagParent.transform.childCount);
    }

    [Fact]
    public void CarBackDuringTheCountdownLeavesFullScreenClosableAndItsNextLiftCountsDownInFull()
    {
        OceanScene();
        GameObject canvas = Find("OceanMainCamera/CarTagCanvas");
        CarTagMgr mgr = canvas.GetComponent<CarTagMgr>();
        // 150 frames let the chain build the gallery before it is pressed.
        Detect(150, "7 4 0.25 0.5");
        StandInHost.Press(mgr.carTagUIContainer.GetComponentInChildren<ScrollRect>().name);
        StandInHost.Frames(10);
        Assert.True(CarTagMgr.isfullscreen);

        // An outside tap while the lifted car counts down keeps fullscreen; with the car back, the next one closes it.
        Detect(2);
        TouchClickedMeHandler.HandleClickEvent(new Vector2(5, 5));
        Assert.True(CarTagMgr.isfullscreen);
        Detect(2, "7 4 0.25 0.5");
        TouchClickedMeHandler.HandleClickEvent(new Vector2(5, 5));
        Assert.False(CarTagMgr.isfullscreen);

        // Lifted a second later: the first lift's countdown is over by now, this one runs its 2.56 s in full.
        Detect(60, "7 4 0.25 0.5");
        // 100 frames after the lift the overlay is still up; 70 frames later it is gone.
        Detect(100);
        Assert.True(canvas.activeSelf);
        StandInHost.Frames(70);
        Assert.False(canvas.activeSelf);
    }

    [Fact]
    public void BottleIsTheSpecialModelAndNoCarOrCupWhileAPhoneOwnsTheRipple()
    {
        OceanScene();
        CarTagMgr mgr = Find("OceanMainCamera/CarTagCanvas").GetComponent<CarTagMgr>();
        // Type 6 on id 4 starts the car effect. Changing it to 32 ends the car effect and gives id
        // 4 a LightWaveNew effect instead.
        Detect(2, "4 6 0.25 0.5");
        Assert.True(mgr.hasCarEffect);
        Detect(2, "4 32 0.25 0.5");
        Assert.False(mgr.hasCarEffect);
        Assert.Equal("LightWaveNew(Clone)", ResourceMgr._Instance._RayAnimationObjList[4].name);
        Detect(2);

        // A touch id in spawnPosTouchId marks a phone as holding the ripple. While it does,
        // neither the car (type 4) nor the cup (type 9) starts, yet effects are still blocked.
        PhoneStateValue.spawnPosTouchId = 3;
        Detect(2, "5 4 0.25 0.5", "6 9 0.6 0.5");
        Assert.False(mgr.hasCarEffect);
        Assert.False(Find("OceanMainCamera/EffectCanvas").activeSelf);
        Assert.True(ResourceMgr._Instance.IsBlockingEffect);
    }

    [Fact]
    public void CupRingsItselfWithTilesFromItsProfileRowOrElseTheExternalCupFolderAndGoes()
    {
        // Row A holds a captioned picture and an empty mp4; row B is empty.
        string row = Path.Combine(dir, "ExternalCup", "A");
        Directory.CreateDirectory(row);
        JpegWithComment(Path.Combine(row, "a.jpg"), "Sunrise");
        File.WriteAllBytes(Path.Combine(row, "b.mp4"), new byte[0]);
        Directory.CreateDirectory(Path.Combine(dir, "ExternalCup", "B"));   // listed before A here
        string saved = Path.Combine(dir, "saved.png");
        File.WriteAllBytes(saved, new byte[0]);
        OceanScene();
        // Row 0 was emptied in the settings; row 1 holds one picture.
        PlayerPrefs.SetInt("CurrentProfileVersion", 1);
        // The profile maps row keys to ';'-separated file paths: row 0 is empty and row 1 lists
        // saved.png.
        PlayerPrefs.SetString("PQNormalCupFiles", "{\"keys\":[0,1],\"values\":[\"\",\"" + saved + ";\"]}");

        // Type 9 is the cup: its canvas opens with a marker at the cup's screen point and a ring
        // of tiles.
        Detect(2, "8 9 0.25 0.5");
        Assert.True(Find("OceanMainCamera/EffectCanvas").activeSelf);
        Transform effect = Find("OceanMainCamera/EffectCanvas").transform.GetChild(0);
        Assert.Equal(Screen(0.25f, 0.5f), ((RectTransform)effect.GetChild(0)).anchoredPosition);
        PQMagicCup[] tiles = effect.GetChild(1).GetComponentsInChildren<PQMagicCup>();
        // Two tiles: a.jpg, captioned Sunrise, and b.mp4 from ExternalCup/A.
        Assert.Equal(2, tiles.Length);
        // After 90 frames the picture has loaded, sits at twice its size and wiggles.
        StandInHost.Frames(90);
        PQMagicCup picture = Array.Find(tiles, t => t.InfoBtn.gameObject.activeSelf);
        Assert.NotNull(picture._defaultTexture);
        Assert.Equal(Vector3.one * 2, picture.parent_rt.localScale);
        Assert.True(picture.parent_rt.GetComponent<Wiggle>().enabled);
        Assert.True(Array.Exists(tiles, t => t.playBtn.transform.parent.gameObject.activeSelf && t._mediaPlayer.m_VideoPath.EndsWith("b.mp4")));

        // The info button shows the caption read from the JPEG's EXIF comment.
        picture.InfoBtn.onClick.Invoke();
        Assert.Equal("Sunrise", picture.imageObject.GetComponentInChildren<Text>().text);

        // A drag moves the tile with the finger; a tap brings it to the middle, enlarged.
        Vector2 at = picture.transform.position;
        StandInHost.TouchDown(2, at);
        StandInHost.Frame();
        StandInHost.TouchMove(2, at + new Vector2(50, 0));
        StandInHost.Frame();
        StandInHost.TouchMove(2, at + new Vector2(150, 0));
        StandInHost.Frame();
        StandInHost.TouchUp(2, at + new Vector2(150, 0));
        StandInHost.Frame();
        // The tile has followed the finger 150 px to the right.
        Assert.Equal(at.x + 150, picture.transform.position.x, 1);
        at = picture.transform.position;
        // A short tap scales it up to 5 and stops the wiggle.
        StandInHost.TouchDown(1, at);
        StandInHost.Frame();
        StandInHost.TouchUp(1, at);
        StandInHost.Frames(30);
        Assert.Equal(new Vector3(5, 5, 1), picture.parent_rt.localScale);
        Assert.False(picture.canWiggling);

        // Full screen and back again; the 20 frames let the return finish.
        picture.fullScreenBtn.onClick.Invoke();
        Assert.True(picture.IsFullScreen);
        picture.smallScreenBtn.onClick.Invoke();
        StandInHost.Frames(20);
        Assert.False(picture.IsFullScreen);

        // A second cup adds another ring; the ring under child 3 holds one tile.
        Detect(2, "8 9 0.25 0.5", "9 9 0.6 0.5");
        Assert.Equal(1, effect.GetChild(3).GetComponentsInChildren<PQMagicCup>().Length);

        // Lifting both cups closes the canvas, releases the block and destroys the effect.
        Detect(2);
        Assert.False(Find("OceanMainCamera/EffectCanvas").activeSelf);
        Assert.False(ResourceMgr._Instance.IsBlockingEffect);
        Assert.True(effect == null);

        // A profile whose only row is empty counts as none.
        PlayerPrefs.SetString("PQNormalCupFiles", "{\"keys\":[0],\"values\":[\"\"]}");
        System.Collections.Generic.Dictionary<int, string> rows;
        // HasProfile is false here even though a row key exists.
        Assert.False(PQNormalEffectMgr._Instance.HasProfile(out rows));
    }

    [Fact]
    public void ShoeShowsItsOverlayAtTheShoeAndHidesItWhenLifted()
    {
        OceanScene();
        PlayShoesAnim shoes = Find("OceanMainCamera/ShoesCanvas").GetComponent<PlayShoesAnim>();
        Detect(2, "2 0 0.75 0.5");
        Assert.True(shoes.gameObject.activeSelf);
        Assert.False(Find("OceanMainCamera/BottonItemCanvas").activeSelf);
        Assert.False(ResourceMgr._Instance.m_UpdateOcean);
        Assert.Equal(Screen(0.75f, 0.5f), shoes.shoesGlow_RectTransform.anchoredPosition);
        Assert.Equal(shoes.pointR, shoes.shoesAnim_RectTransform.anchoredPosition);

        Detect(2);
        Assert.False(shoes.gameObject.activeSelf);
        Assert.True(Find("OceanMainCamera/BottonItemCanvas").activeSelf);
        Assert.Equal(ObjectType.UNKNOWN, shoes.shoesType);
    }
}
