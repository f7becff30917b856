/*
 * Tests that drive the settings pages through TableRun and check what is saved in PlayerPrefs and
 * what is shown. Each test starts a fresh run in its own temp folder, presses objects by name
 * through StandInHost and advances frames, and Dispose clears the process-wide state afterwards.
 * Answers to the open-file dialog go through the OPEN_FILE_DIALOG_ANSWER environment variable,
 * which must be set before the button is pressed. Files load on other threads, so the tests poll
 * with Until instead of waiting a fixed time.
 */
using System;
using System.IO;
using System.Linq;
using LordeTra;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The settings pages: tabletop background, timeline source, cup pictures; the open-file dialog stand-in.
public class SettingsPagesTests : IDisposable
{
    /// <summary>
    /// The run's working folder, returned by TableRun.Start. Picture writes under it, so it must be
    /// set before any call to Picture.
    /// </summary>
    string dir;

    public void Dispose()
    {
        // xUnit calls this after each test. Reset closes the earlier run's sockets, drops its
        // singletons and clears both environment variables, so the next test starts with no dialog
        // answer.
        TableRun.Reset();
    }

    static void Press(string name)
    {
        TableRun.Press(name);
    }

    static void Page(string tab)
    {
        // The Setting icon is pressed only while the panel is hidden, so a panel that is already
        // open is not pressed again.
        if (!StandInHost.FindObject("SettingPanel/Holder").activeSelf)
        {
            Press("AppIcon"); // the first dock icon: Setting
        }
        Press(tab);
        // 0.2 seconds is (int)(0.2 * 60) + 1 = 13 frames.
        TableRun.Wait(0.2f);
    }

    static void Choose(string answer)
    {
        Environment.SetEnvironmentVariable("OPEN_FILE_DIALOG_ANSWER", answer);
    }

    string Picture(string name, int width)
    {
        string path = Path.Combine(dir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // A blank PNG that is width by 2 pixels. The tests tell pictures apart only by texture
        // width (3, 4, 5, 6).
        File.WriteAllBytes(path, new Texture2D(width, 2).EncodeToPNG());
        return path;
    }

    static Material SeaBottom
    {
        get { return Resources.Load<Material>("oceanMaterials/SeaBottom"); }
    }

    static void LoadOcean()
    {
        TableRun.Send("LoadSceneAsyn", "LordeTraProject");
        TableRun.Wait(0.2f);
    }

    [Fact]
    public void TabletopChoiceIsSavedAndAppliedOnEveryOceanLoadAndABadOneFallsBack()
    {
        dir = TableRun.Start();
        // The ocean scene's sea bottom, here already there when the scene's load is reported.
        GameObject bottom = StandInHost.Create("SeaBottom", new[] { "UnityEngine.UI.RawImage", "RenderHeads.Media.AVProVideo.MediaPlayer", "SeaBottomMedia" }, null);
        // The sea bottom must survive the ocean scene loads that LoadOcean requests, or the later
        // checks on media would look at a destroyed object.
        Object.DontDestroyOnLoad(bottom);
        SeaBottomMedia media = bottom.GetComponent<SeaBottomMedia>();
        // The object is built by StandInHost rather than a scene, so the component references are
        // wired here by hand.
        media.rawImage = bottom.GetComponent<RawImage>();
        media.mediaPlayer = bottom.GetComponent<MediaPlayer>();

        Press("AppIcon");
        TableRun.Wait(0.2f);
        Toggle[] tiles = StandInHost.FindObject("SettingPanel/Holder").GetComponentsInChildren<Toggle>();
        Assert.Equal(3, tiles.Length);
        // Of the three tiles, only the video tile has TabletopSettingInfoMedia enabled.
        Toggle video = tiles.Single(t => t.GetComponent<TabletopSettingInfoMedia>().enabled);
        Assert.Equal("waves.mp4", video.GetComponent<MediaPlayer>().m_VideoPath);
        // The tiles are renamed so that Press can reach each one by a unique name.
        tiles.Single(t => t != video && t.GetComponent<RawImage>().texture.name == "background1").name = "Background1Tile";
        video.name = "VideoTile";

        Press("Background1Tile");
        Assert.Equal("background1", PlayerPrefs.GetString("SelectSeaBottom"));
        Assert.Equal("background1", SeaBottom.mainTexture.name);
        Assert.False(media.enabled);
        // The texture is cleared so that the next check proves the ocean load reapplies the saved
        // choice.
        SeaBottom.mainTexture = null;
        LoadOcean();
        Assert.Equal("background1", SeaBottom.mainTexture.name);

        // An unknown saved name makes the load fall back to background0 and delete the key.
        PlayerPrefs.SetString("SelectSeaBottom", "background9");
        LoadOcean();
        Assert.Equal("background0", SeaBottom.mainTexture.name);
        Assert.False(PlayerPrefs.HasKey("SelectSeaBottom"));

        Page("TabletopTab");
        Press("VideoTile");
        Assert.Equal("waves.mp4", PlayerPrefs.GetString("SelectSeaBottom"));
        Assert.True(media.enabled);
        Assert.Equal("waves.mp4", media.mediaPlayer.m_VideoPath);
        LoadOcean();
        Assert.Equal("waves.mp4", PlayerPrefs.GetString("SelectSeaBottom"));
        Assert.True(media.enabled);
    }

    [Fact]
    public void TimelineImportedThroughTheDialogIsPreviewedSavedAndForgottenWhenGone()
    {
        dir = TableRun.Start();
        Picture("tl/img/first.png", 4);
        File.WriteAllText(dir + "/tl/mine.xml", "<timeline><title text=\"Mine\"/><TimelineEvents>"
            + "<event time=\"2020-01\" smallImg=\"/img/first.png\" briefTitle=\"One\" briefDes=\"First\"><image img=\"/img/first.png\"/></event>"
            + "</TimelineEvents></timeline>");
        Page("TimelineTab");
        RawImage preview = StandInHost.FindObject("Preview").GetComponent<RawImage>();
        // The preview named "1" comes from the built-in timeline.
        Assert.Equal("1", preview.texture.name); // the built-in timeline's first small image

        Press("ImportTimelineBtn"); // no answer: the user cancels
        Assert.Equal("1", preview.texture.name);
        Assert.False(PlayerPrefs.HasKey("TimelineSelectPath"));

        Choose("tl/mine.xml"); // relative to the dialog's folder, the working directory
        Press("ImportTimelineBtn");
        // Until gives up after 300 frames with 10 ms sleeps, which is about 3 seconds. The next
        // Assert then reports a load that never finished.
        TableRun.Until(() => preview.texture != null && preview.texture.width == 4);
        Assert.Equal(4, preview.texture.width);
        // The saved path is absolute: the working folder joined with the relative answer.
        Assert.Equal(dir + "/tl/mine.xml", PlayerPrefs.GetString("TimelineSelectPath"));

        Page("TabletopTab");
        Page("TimelineTab");
        // Leaving the tab and coming back may rebuild the page, so the Preview is looked up again.
        preview = StandInHost.FindObject("Preview").GetComponent<RawImage>();
        TableRun.Until(() => preview.texture != null && preview.texture.width == 4);
        Assert.Equal(4, preview.texture.width);

        // A file without events is not taken: the chosen timeline stays and is shown again.
        File.WriteAllText(dir + "/tl/none.xml", "<timeline><title text=\"None\"/></timeline>");
        Choose("tl/none.xml");
        Press("ImportTimelineBtn");
        TableRun.Until(() => preview.texture != null && preview.texture.width == 4);
        Assert.Equal(4, preview.texture.width);
        Assert.Equal(dir + "/tl/mine.xml", PlayerPrefs.GetString("TimelineSelectPath"));

        // With the saved file gone, the next showing of the page falls back to the built-in
        // timeline and drops the key.
        File.Delete(dir + "/tl/mine.xml");
        Page("TabletopTab");
        Page("TimelineTab");
        Assert.Equal("1", StandInHost.FindObject("Preview").GetComponent<RawImage>().texture.name);
        Assert.False(PlayerPrefs.HasKey("TimelineSelectPath"));
    }

    // The cup rows read ExternalCup beside the project folder: the test's folder stands in for it.
    void StartWithCupFolder()
    {
        // beforeBoot runs after the folder exists but before Boot, so the Assets link and
        // ExternalCup are in place when the cup rows first read them.
        dir = TableRun.Start(null, d =>
        {
            TableRun.DataBeside(d);
            // The field is set here because Picture needs it before Start returns.
            dir = d;
            Picture("ExternalCup/Row0/folder.png", 3);
            Directory.CreateDirectory(d + "/ExternalCup/Row1");   // listed before Row0 here
            Directory.CreateDirectory(d + "/ExternalCup/Row2");   // more folders than rows: this one has none
        });
        // The data folder is the link, so ExternalCup beside it is the test's folder.
        Assert.Equal(dir + "/Assets", Application.dataPath);
    }

    // n: the number of pictures to wait for.
    static string[] Row(int row, int n = -1)
    {
        // A negative n skips the wait. For example, Row(1, 2) frames until row 1 shows two
        // pictures.
        TableRun.Until(() => n < 0 || Items(row).Length == n);
        return Items(row);
    }

    static string[] Items(int row)
    {
        Transform items = StandInHost.FindObject("Row" + row + "/Items").transform;
        // Children without a RawImage are left out. Each picture is reported by its texture width
        // as text, for example "3".
        return Enumerable.Range(0, items.childCount).Select(i => items.GetChild(i))
            .Where(t => t.GetComponent<RawImage>() != null).Select(t => t.GetComponent<RawImage>().texture.width.ToString()).ToArray();
    }

    static string Profile(int row)
    {
        System.Collections.Generic.Dictionary<int, string> rows;
        // The result is null when there is no profile or the row is missing. A row's entry is its
        // paths, each followed by ';'.
        return PQNormalEffectMgr._Instance.HasProfile(out rows) && rows.ContainsKey(row) ? rows[row] : null;
    }

    static void PressMinusOf(int row, int item)
    {
        // The item's first Button, inactive ones included, gets a name Press can find. Renaming it
        // to Gone afterwards keeps a later PressMinusOf from reaching the same button again.
        StandInHost.FindObject("Row" + row + "/Items").transform.GetChild(item).gameObject.GetComponentInChildren<Button>(true).name = "CupMinus";
        Press("CupMinus");
        StandInHost.FindObject("CupMinus").name = "Gone";
    }

    [Fact]
    public void CupRowsSaveFolderFilesThenKeepWhatIsAddedAndRemovedAndResetReloadsTheFolders()
    {
        StartWithCupFolder();
        Page("ObjectDetectionTab");
        Assert.Equal(new[] { "3" }, Row(0, 1));
        Assert.Equal(dir + "/ExternalCup/Row0/folder.png;", Profile(0));

        Press("EditBtn1");
        // In edit mode the label reads Done.
        Assert.Equal("Done", StandInHost.FindObject("EditBtn1").GetComponentInChildren<Text>().text);
        Press("ObjDetectAddBtn(Clone)"); // cancelled: nothing changes
        Choose(Picture("cups/five.png", 5));
        Press("ObjDetectAddBtn(Clone)");
        Assert.Equal(new[] { "5" }, Row(1, 1));
        Picture("cups/six.png", 6);
        Choose("pd/../cups/six.png"); // the dialog answers with the full path
        Press("ObjDetectAddBtn(Clone)");
        Assert.Equal(new[] { "5", "6" }, Row(1, 2));
        PressMinusOf(1, 0);
        // One frame lets the removal take effect before the row is read.
        StandInHost.Frame();
        Assert.Equal(new[] { "6" }, Row(1, 1));
        // The "pd/../" answer is saved as dir + "/cups/six.png".
        Assert.Equal(dir + "/cups/six.png;", Profile(1));

        // Reopened: the saved profile, not the folders; a row emptied by minus leaves the profile, and its
        // edit button still works.
        Press("EditBtn0");
        PressMinusOf(0, 0);
        Page("TabletopTab");
        Page("ObjectDetectionTab");
        // Row without n reads the row at once, without waiting.
        Assert.Empty(Row(0));
        Assert.Equal(new[] { "6" }, Row(1, 1));
        Assert.Null(Profile(0));
        Press("EditBtn0");
        Assert.NotNull(StandInHost.FindObject("Row0/Items/ObjDetectAddBtn(Clone)"));

        // Reset reads the folders again: Row0 has folder.png, and Row1's folder is empty, so row 1
        // has no profile entry.
        Press("ResetCupsBtn");
        TableRun.Wait(0.1f);
        Assert.Equal(new[] { "3" }, Row(0, 1));
        Assert.Empty(Row(1));
        Assert.Equal(dir + "/ExternalCup/Row0/folder.png;", Profile(0));
        Assert.Null(Profile(1));
    }
}
