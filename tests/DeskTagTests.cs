/*
 * Places and lifts desk tags with TableRun.Place lines, then checks how the tag manager answers in
 * each scene. It covers which ring appears and where, whether the scene switches through TempScene
 * or stays, when the ring opens its buttons, how a lifted tag fades and is removed, and how a
 * pending app launch waits for the desk to clear. The constructor starts every test in the Book
 * scene and Dispose resets the run. The frame counts between steps give fades and loads time to
 * finish.
 */
using System;
using System.IO;
using LordeTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Desk tags from the detection file: the ring, the switch through TempScene, removal, notices.
public class DeskTagTests : IDisposable
{
    readonly string dir;

    /// <summary>
    /// Each test gets a fresh run that is moved into the Book scene, so a BookTag placed there
    /// needs no scene switch.
    /// </summary>
    public DeskTagTests()
    {
        dir = TableRun.Start();
        StandInHost.SendMessage("FrameworkStart", "LoadSceneAsyn", "Book");
        StandInHost.Frames(5);
    }

    public void Dispose()
    {
        TableRun.Reset();
    }

    static GameObject Find(string name)
    {
        return StandInHost.FindObject(name);
    }

    static TagObject Ring(DeskTagMgr.TagType type)
    {
        return DeskTagMgr._Instance.tagObjsDic[type];
    }

    [Fact]
    public void TimelineTagSwitchesThroughTempSceneOpensItsRingThereAndALostTagIsRemoved()
    {
        // A 2 in the second field gives a TimelineTag. The fields 0.5 0.5 put the ring at the
        // screen centre, as the position check shows.
        TableRun.Place("tag 1 2 0 0.5 0.5 0.05 0.05");
        StandInHost.Frames(5);
        TagObject ring = Ring(DeskTagMgr.TagType.TimelineTag);
        Assert.Same(Find("TagResParent").transform, ring.transform.parent);
        Assert.Equal(new Vector2(Screen.width / 2f, Screen.height / 2f), ring.m_ringParentTrans.anchoredPosition);
        // Placed in Book, a timeline tag first moves to TempScene, with the loading manager
        // holding that tag.
        Assert.Equal("TempScene", SceneManager.GetActiveScene().name);
        Assert.Equal(DeskTagMgr.TagType.TimelineTag, TempStaticSceneMgr._Instance.tagType);

        // The loading scene as TempScene holds it, and a timeline the ready check can parse.
        File.WriteAllText("t.xml", "<root><title text=\"T\"/><TimelineEvents><e time=\"2001-2\" smallImg=\"/s.png\" briefTitle=\"B\" briefDes=\"D\"><i img=\"/s.png\"/></e></TimelineEvents></root>");
        PlayerPrefs.SetString("TimelineSelectPath", dir + "/t.xml");
        StandInHost.Create("TempStaticScene", new[] { "TempStaticScene" }, null);
        for (int i = 0; i < 4; i++)
        {
            StandInHost.Create("Bg" + i, new[] { "UnityEngine.UI.Image" }, "TempStaticScene").SetActive(false);
        }
        // The four backgrounds start inactive, and the '@' entries refer to the objects just
        // created by those names.
        StandInHost.SetField("TempStaticScene", "TempStaticScene", "m_BackGroundImage", "[\"@Bg0\",\"@Bg1\",\"@Bg2\",\"@Bg3\"]");
        StandInHost.Frames(30);
        Assert.True(Find("Bg2").activeSelf);
        // After 30 frames the loader is showing Bg2, and the ring stays closed while loading goes
        // on.
        Assert.False(ring.m_OpenFunctionStatus);
        StandInHost.Frames(60);
        Assert.Equal("Timeline", SceneManager.GetActiveScene().name);
        // After 60 more frames the Timeline scene is active, with the one event parsed from t.xml.
        Assert.Single(TimelineMgr._Instance.all_events);

        StandInHost.Frames(40);
        Assert.True(ring.m_OpenFunctionStatus);
        Assert.True(Find("Mid").activeSelf);
        Assert.False(Find("SelectBtns").activeSelf);
        // Once the ring opens, Mid is shown instead of the select buttons, and Pair2b sits at half
        // alpha.
        Assert.Equal(0.5f, Find("Pair2b").GetComponent<SpriteRenderer>().material.color.a);
        bool changed = false;
        TimelineMgr._Instance.RegisterCallback(() => changed = true);
        // MidChangeBack calls the callback registered with the manager.
        Assert.True(StandInHost.Press("MidChangeBack"));
        Assert.True(changed);

        // An empty detection line lifts every tag. After 30 frames the ring's sprites have faded
        // to alpha 0, and after 40 more the ring is destroyed and dropped from the dictionary.
        TableRun.Place("");
        StandInHost.Frames(30);
        Assert.Equal(0f, Find("Pair1a").GetComponent<SpriteRenderer>().material.color.a);
        StandInHost.Frames(40);
        Assert.True(ring == null);
        Assert.Empty(DeskTagMgr._Instance.tagObjsDic);
    }

    [Fact]
    public void UnknownTypeChangesNothingAndTheCurrentScenesTagOpensWithoutReloadUntilLifted()
    {
        // Type 5 maps to no tag, so no ring is made and TagResParent stays empty.
        TableRun.Place("tag 1 5 0 0.5 0.5 0.05 0.05");
        StandInHost.Frames(3);
        Assert.Empty(DeskTagMgr._Instance.tagObjsDic);
        Assert.Equal(0, Find("TagResParent").transform.childCount);

        TableRun.Place("tag 2 1 0 0.3 0.3 0.05 0.05");
        StandInHost.Frames(70);
        // A BookTag placed in the Book scene leaves the scene as Book and not loading after 70
        // frames, so the ring opens in place.
        Assert.Equal("Book", SceneManager.GetActiveScene().name);
        Assert.False(SingletonClass<FrameStateMgr>._Instance.IsLoadingScene());
        TagObject ring = Ring(DeskTagMgr.TagType.BookTag);
        Assert.True(ring.m_OpenFunctionStatus);
        Assert.True(Find("ChangeBackAndOpenDir").activeSelf);
        bool changed = false, opened = false;
        // ChangeBack calls the first callback and OpenDir calls the second.
        MegaBookMgr._Instance.RegisterCallBack(() => changed = true, () => opened = true);
        Assert.True(StandInHost.Press("ChangeBack"));
        Assert.True(StandInHost.Press("OpenDir"));
        Assert.True(changed && opened);

        // The same line with 2 in its third field counts as lifted, and the ring goes.
        TableRun.Place("tag 2 1 2 0.3 0.3 0.05 0.05");
        StandInHost.Frames(70);
        Assert.True(ring == null);
        Assert.Empty(DeskTagMgr._Instance.tagObjsDic);
    }

    [Fact]
    public void AppWaitsUntilTheLastTagIsLiftedAndCancelDropsTheNotices()
    {
        // Script returns the path handed to LoadTagNotice, and Ran later checks the marker path to
        // see whether it ran.
        string app = TableRun.Script(Path.Combine(dir, "app.sh"), dir + "/launched");
        TableRun.Place("tag 2 1 0 0.3 0.3 0.05 0.05");
        StandInHost.Frames(3);
        GameObject panel = Find("TagNotice");

        DeskTagMgr._Instance.LoadTagNotice(app);
        Assert.True(panel.activeSelf);
        Assert.Equal("请从桌面移除 1 个小飞碟", Find("InfoText").GetComponent<Text>().text);
        TagNotice notice = panel.GetComponentInChildren<TagNotice>();
        // The notice is placed where the Book ring sits.
        Assert.Equal(Ring(DeskTagMgr.TagType.BookTag).m_ringParentTrans.anchoredPosition, notice.m_RectTransform.anchoredPosition);
        Assert.True(StandInHost.Press("CancelBtn"));
        Assert.False(panel.activeSelf);
        // Cancel hides the panel and destroys the notice.
        Assert.True(notice == null);

        DeskTagMgr._Instance.LoadTagNotice(app);
        // With a notice pending, lifting the last tag hides the panel, clears the flag and runs
        // the app.
        TableRun.Place("");
        StandInHost.Frames(70);
        Assert.False(panel.activeSelf);
        Assert.False(DeskTagMgr._Instance.m_hasTagNotice);
        Assert.True(TableRun.Ran(dir + "/launched"));
    }

    [Fact]
    public void OceanRingHasAPairPerPictureFolderAndShowsTheNewCountAfterAUsbStick()
    {
        // The ocean scene's own data (sea bottom, table settings bundle) is not here; its load sets the scene first.
        StandInHost.SendMessage("FrameworkStart", "LoadSceneAsyn", "LordeTraProject");
        StandInHost.Frames(5);
        Directory.CreateDirectory("LordeTraExt/FlowImage/a");
        // With one folder under FlowImage, the ocean ring offers one set.
        TableRun.Place("tag 1 0 0 0.5 0.5 0.05 0.05");
        StandInHost.Frames(70);
        TagObject ring = Ring(DeskTagMgr.TagType.OceanTag);
        Assert.Equal(1, ring.playNum);
        Assert.True(ring.m_OpenFunctionStatus);
        Assert.True(Find("SelectBtns").activeSelf);

        Directory.CreateDirectory("LordeTraExt/FlowImage/b");
        Directory.CreateDirectory("LordeTraExt/FlowImage/c");
        StandInHost.SendMessage("FrameworkStart", "GetUsbPath", "/media/usb");
        // GetUsbPath recounts the folders at once: playNum is 3 with no frame in between.
        Assert.Equal(3, ring.playNum);
        // Pairs past the count are hidden: Pair3a shows at half alpha, Pair4a at 0.
        Assert.Equal(0.5f, Find("Pair3a").GetComponent<SpriteRenderer>().material.color.a);
        Assert.Equal(0f, Find("Pair4a").GetComponent<SpriteRenderer>().material.color.a);
        // Select2 brings pair 2 to full alpha and records index 2.
        Assert.True(StandInHost.Press("Select2"));
        Assert.Equal(1f, Find("Pair2b").GetComponent<SpriteRenderer>().material.color.a);
        Assert.Equal(2, DeskTagMgr._Instance.m_TagObjectSelectIndex);

        // Five sets fill the ring: placed anew it opens all five, and lifted it still fades out and goes.
        Directory.CreateDirectory("LordeTraExt/FlowImage/d");
        Directory.CreateDirectory("LordeTraExt/FlowImage/e");
        TableRun.Place("");
        StandInHost.Frames(70);
        // Lifting and placing the tag again rebuilds the ring, so the new count of five is read.
        TableRun.Place("tag 1 0 0 0.5 0.5 0.05 0.05");
        StandInHost.Frames(120);
        // The ring is looked up again because the lifted one was destroyed.
        ring = Ring(DeskTagMgr.TagType.OceanTag);
        Assert.Equal(5, ring.playNum);
        TableRun.Place("");
        StandInHost.Frames(70);
        Assert.True(ring == null);
        Assert.Empty(DeskTagMgr._Instance.tagObjsDic);

        // A sixth set gets no pair of its own: the ring still opens and shows its select buttons.
        Directory.CreateDirectory("LordeTraExt/FlowImage/f");
        TableRun.Place("tag 1 0 0 0.5 0.5 0.05 0.05");
        StandInHost.Frames(120);
        Assert.True(Ring(DeskTagMgr.TagType.OceanTag).m_OpenFunctionStatus);
        Assert.True(Find("SelectBtns").activeSelf);
    }
}
