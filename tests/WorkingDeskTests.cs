/*
 * The tests drive the working desk, where each folder under <persistent>/Forms is a set of PNG
 * pages laid one below another and drawn on with ink. Every desk test boots a fresh run in
 * TempScene and writes its pages. LoadDesk then asks the loading scene for the desk, waits for
 * WorkingDesk to become active and builds the desk's camera, canvas, content and tool objects by
 * hand. Strokes go through StandInHost's mouse or fingers, and the ink is read back from each
 * page's Ink texture; choosing another set in the settings list sends the program back through
 * TempScene. The last test checks the overlay and test behaviours on their own, with the console
 * captured.
 */
using System;
using System.IO;
using LordeTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WorkingDeskTests : IDisposable
{
    /// <summary>
    /// xUnit calls Dispose after each test, so the singletons, first-instance flags and environment
    /// a test leaves behind do not reach the next one.
    /// </summary>
    public void Dispose()
    {
        TableRun.Reset();
    }

    // Booted program with the persistent data path in a fresh folder, a fresh FormMgr, in TempScene.
    static string BootInTempScene()
    {
        // TableRun.Folder creates <dir>/pd and makes it the persistent data path; pages are
        // written below it.
        return TableRun.Start() + "/pd";
    }

    static void WritePage(string path, int width, int height)
    {
        // The PNG comes from a new texture of the given size; only its width and height matter to
        // the tests.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        Texture2D tex = new Texture2D(width, height);
        File.WriteAllBytes(path, tex.EncodeToPNG());
    }

    // The loading scene's TempStaticScene asked for the WorkingDesk (index 3), then the desk scene's
    // objects as the scene holds them.
    static HandleSelectBtn LoadDesk()
    {
        Assert.Equal("TempScene", SceneManager.GetActiveScene().name);
        // Loading type 3 is set on TempStaticSceneMgr before the TempStaticScene object exists,
        // and that object is given one background image; 120 frames leave time for the scene
        // switch.
        TempStaticSceneMgr._Instance.UpdateLoadingType((DeskTagMgr.TagType)3);
        GameObject loader = new GameObject("TempStaticScene", typeof(TempStaticScene));
        loader.GetComponent<TempStaticScene>().m_BackGroundImage = new[] { new GameObject("Bg", typeof(RectTransform), typeof(Image)).GetComponent<Image>() };
        StandInHost.Frames(120);
        Assert.Equal("WorkingDesk", SceneManager.GetActiveScene().name);

        // Built after the switch so they belong to WorkingDesk; the canvas renders through the
        // MainCamera, which is why screen points go through Camera.main.
        GameObject cam = new GameObject("DeskCamera", typeof(Camera));
        cam.tag = "MainCamera";
        Canvas canvas = new GameObject("DeskCanvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = cam.GetComponent<Camera>();
        RectTransform content = UI("Content", canvas.transform, typeof(GenerateContent));
        // Content hangs from its top centre and is 1288 wide, the width every page is scaled to,
        // as the first test's sizes show.
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(0.5f, 1);
        content.sizeDelta = new Vector2(1288, 0);
        HandleSelectBtn tools = UI("Tools", canvas.transform, typeof(HandleSelectBtn)).GetComponent<HandleSelectBtn>();
        tools.m_ToolBtn = UI("ToolBtn", tools.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        // The panels are hidden only after their children exist, so the desk starts with both
        // closed.
        tools.m_ToolPanel = UI("ToolPanel", tools.transform).gameObject;
        tools.m_EraserBtn = UI("EraserBtn", tools.m_ToolPanel.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        tools.m_ToolPanel.SetActive(false);
        tools.m_SettingBtn = UI("SettingBtn", tools.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        tools.m_SettingPanel = UI("SettingPanel", canvas.transform).gameObject;
        tools.m_DirList = UI("DirList", tools.m_SettingPanel.transform, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        tools.m_SettingPanel.SetActive(false);
        // The inactive DirItem row is the template for the rows of the set list.
        RectTransform row = UI("DirItem", canvas.transform, typeof(Image), typeof(Toggle));
        row.gameObject.SetActive(false);
        WorkingDirItem item = row.gameObject.AddComponent<WorkingDirItem>();
        item.m_toggle = row.GetComponent<Toggle>();
        item.m_dirText = UI("Label", row, typeof(Text)).GetComponent<Text>();
        tools.m_DirItemPrefab = item;
        // UpdateRaycast on the camera is wired to the content and the tools.
        UpdateRaycast ray = cam.AddComponent<UpdateRaycast>();
        ray.m_Content = content.GetComponent<GenerateContent>();
        ray.m_handleSelectBtn = tools;
        StandInHost.Frames(2);
        return tools;
    }

    static RectTransform UI(string name, Transform parent, params Type[] types)
    {
        // RectTransform comes first, so every object is made with one.
        Type[] all = new Type[types.Length + 1];
        all[0] = typeof(RectTransform);
        types.CopyTo(all, 1);
        GameObject go = new GameObject(name, all);
        go.transform.SetParent(parent, false);
        return go.transform as RectTransform;
    }

    static RectTransform Page(int i)
    {
        return (RectTransform)UnityEngine.Object.FindObjectOfType<GenerateContent>().transform.GetChild(i);
    }

    static Vector2 ScreenPoint(RectTransform rt, Vector2 local)
    {
        // A page-local point mapped to the screen through the desk camera.
        return RectTransformUtility.WorldToScreenPoint(Camera.main, rt.TransformPoint(local));
    }

    static Color Ink(RectTransform page, Vector2 local)
    {
        // Pixels are counted from the page's lower-left corner, local minus rect.min, so a local
        // point at rect.min reads pixel (0, 0).
        Texture2D ink = (Texture2D)page.Find("Ink").GetComponent<RawImage>().texture;
        return ink.GetPixel((int)(local.x - page.rect.xMin), (int)(local.y - page.rect.yMin));
    }

    // A finger: the player moves the mouse with it.
    static void Stroke(RectTransform page, Vector2 from, Vector2 to)
    {
        StandInHost.TouchDown(1, ScreenPoint(page, from));
        StandInHost.Frames(2);
        StandInHost.TouchMove(1, ScreenPoint(page, to));
        StandInHost.Frames(1);
        StandInHost.TouchUp(1, ScreenPoint(page, to));
        StandInHost.Frames(1);
    }

    [Fact]
    public void SetsAreListedFirstSetsPagesLoadAndChoosingAnotherSetReloadsTheDesk()
    {
        string persistent = BootInTempScene();
        WritePage(persistent + "/Forms/SetA/p1.png", 200, 100);
        WritePage(persistent + "/Forms/SetA/p2.png", 100, 100);
        WritePage(persistent + "/Forms/SetB/p1.png", 100, 200);
        WritePage(persistent + "/Forms/SetB/p2.png", 100, 200);
        HandleSelectBtn tools = LoadDesk();

        // SetA's pages, in file order, 1288 wide with their heights summed.
        Assert.Equal(2, FormMgr._Instance.GetCurrentSpriteCount());
        Assert.Equal(644 + 1288, FormMgr._Instance.GetCurrentTotalHeight());
        // SetA's p1 is 200 by 100, so at 1288 wide it is 644 high; the square p2 is 1288 high; the
        // sprite keeps the file's 200-pixel width.
        Assert.Equal(new Vector2(1288, 644), Page(0).rect.size);
        Assert.Equal(new Vector2(1288, 1288), Page(1).rect.size);
        Assert.Equal(200, Page(0).GetComponent<Image>().sprite.texture.width);

        // Leaving a page ends its stroke: coming back starts a new one, with no line across.
        StandInHost.MouseDown(0, ScreenPoint(Page(0), new Vector2(-200, 0)));
        StandInHost.Frames(2);
        // The mouse goes down on page 0, moves onto page 1, then back to page 0 and along it; both
        // ends on page 0 are inked, but (0, 5), between them, is not.
        foreach (Vector2 p in new[] { ScreenPoint(Page(1), Vector2.zero), ScreenPoint(Page(0), new Vector2(200, 0)), ScreenPoint(Page(0), new Vector2(200, 10)) })
        {
            StandInHost.MouseMove(p);
            StandInHost.Frames(1);
        }
        StandInHost.MouseUp(0, ScreenPoint(Page(0), new Vector2(200, 10)));
        StandInHost.Frames(1);
        Assert.Equal(Color.black, Ink(Page(0), new Vector2(-200, 0)));
        Assert.Equal(Color.black, Ink(Page(0), new Vector2(200, 10)));
        Assert.Equal(0f, Ink(Page(0), new Vector2(0, 5)).a);

        // Pressing SettingBtn shows the panel and lists one row per set, in order, with the
        // current set SetA switched on.
        Assert.True(StandInHost.Press("SettingBtn"));
        StandInHost.Frames(1);
        Assert.True(FormMgr._Instance.isSettingPanelShow);
        Transform list = tools.m_DirList.transform;
        Assert.Equal(2, list.childCount);
        Assert.Equal("SetA", list.GetChild(0).GetComponent<WorkingDirItem>().m_dirText.text);
        Assert.Equal("SetB", list.GetChild(1).GetComponent<WorkingDirItem>().m_dirText.text);
        Assert.True(list.GetChild(0).GetComponent<Toggle>().isOn);

        // The row is renamed so StandInHost.Press can find it by name; choosing SetB switches
        // SetA's toggle off.
        list.GetChild(1).name = "SetBRow";
        Assert.True(StandInHost.Press("SetBRow"));
        Assert.False(list.GetChild(0).GetComponent<Toggle>().isOn);
        // Closing the panel with another set chosen sends the program back to TempScene.
        Assert.True(StandInHost.Press("SettingBtn"));
        StandInHost.Frames(5);
        Assert.False(FormMgr._Instance.isSettingPanelShow);
        Assert.Equal("TempScene", SceneManager.GetActiveScene().name);

        // The reloaded desk shows SetB, at index 1: pages of 100 by 200 scaled to 1288 by 2576,
        // two of them for 5152 in all.
        LoadDesk();
        Assert.Equal(1, FormMgr._Instance.m_curSelectPathIndex);
        Assert.Equal(2576 * 2, FormMgr._Instance.GetCurrentTotalHeight());
        Assert.Equal(new Vector2(1288, 2576), Page(1).rect.size);
    }

    [Fact]
    public void FingerStrokeMarksThePageInThePensColourAndTheEraserClearsIt()
    {
        string persistent = BootInTempScene();
        WritePage(persistent + "/Forms/Only/p1.png", 400, 300);
        HandleSelectBtn tools = LoadDesk();
        Assert.Equal(1, FormMgr._Instance.GetCurrentSpriteCount());
        RectTransform page = Page(0);
        // The tool panel is opened so that the stroke can be seen to close it.
        tools.m_ToolPanel.SetActive(true);

        // A stroke from (-100, 0) to (100, 0) inks the line and the pixel just below it, but not 5
        // above it or 10 before its start.
        Stroke(page, new Vector2(-100, 0), new Vector2(100, 0));
        Assert.Equal(Color.black, Ink(page, new Vector2(0, 0)));
        Assert.Equal(Color.black, Ink(page, new Vector2(0, -1)));
        Assert.Equal(0f, Ink(page, new Vector2(0, 5)).a);
        Assert.Equal(0f, Ink(page, new Vector2(-110, 0)).a);
        Assert.False(tools.m_ToolPanel.activeSelf);

        // While the settings panel is shown nothing is drawn.
        FormMgr._Instance.isSettingPanelShow = true;
        Stroke(page, new Vector2(0, 100), new Vector2(0, 200));
        Assert.Equal(0f, Ink(page, new Vector2(0, 150)).a);
        FormMgr._Instance.isSettingPanelShow = false;

        // The eraser is 50 units wide and clears the ink under it.
        StandInHost.Press("ToolBtn");
        Assert.True(StandInHost.Press("EraserBtn"));
        Stroke(page, new Vector2(-20, 0), new Vector2(20, 0));
        // Erasing from (-20, 0) to (20, 0) also clears (-40, 0), 20 past the stroke's start, while
        // (80, 0) keeps its ink.
        Assert.Equal(0f, Ink(page, new Vector2(0, 0)).a);
        Assert.Equal(0f, Ink(page, new Vector2(-40, 0)).a);
        Assert.Equal(Color.black, Ink(page, new Vector2(80, 0)));
    }

    [Fact]
    public void MissingOrEmptyFormsFolderLoadsADeskWithNoSetsAndNoPages()
    {
        // The first pass has no Forms folder and the second an empty one; each pass boots a fresh
        // run, which resets what the pass before left.
        foreach (bool empty in new[] { false, true })
        {
            string persistent = BootInTempScene();
            if (empty)
            {
                Directory.CreateDirectory(persistent + "/Forms");
            }
            HandleSelectBtn tools = LoadDesk();
            // No pages and no rows in the set list.
            Assert.Equal(0, FormMgr._Instance.GetCurrentSpriteCount());
            Assert.Equal(0, UnityEngine.Object.FindObjectOfType<GenerateContent>().transform.childCount);
            Assert.True(StandInHost.Press("SettingBtn"));
            StandInHost.Frames(1);
            Assert.Equal(0, tools.m_DirList.transform.childCount);
            // Closing the list with the set unchanged keeps the desk.
            Assert.True(StandInHost.Press("SettingBtn"));
            StandInHost.Frames(5);
            Assert.False(FormMgr._Instance.isSettingPanelShow);
            Assert.Equal("WorkingDesk", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void OverlaysAndTestBehavioursDoWhatTheySay()
    {
        // Only the reset state and the host are booted, not the program's boot objects.
        TableRun.Reset();
        StandInHost.Boot();
        // Console output is captured to read what the behaviours print, and it is restored in
        // finally even when an assertion fails.
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            new GameObject("Cam", typeof(Camera)).tag = "MainCamera";
            new GameObject("Fps", typeof(ShowFps));
            new GameObject("LordeTraFps", typeof(LordeTra.ShowFps));
            // LogShow's flag is cleared so that InstanceThis makes a new instance in this run.
            LogShow.m_instance = false;
            LogShow.InstanceThis();
            TestDrawingLine trail = new GameObject("Trail", typeof(TestDrawingLine)).GetComponent<TestDrawingLine>();
            GameObject board = new GameObject("Board", typeof(MeshRenderer));
            board.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            PQWriter writer = board.AddComponent<PQWriter>();
            // PQWriter draws into a 64 by 64 texture on the board's material.
            writer.width = writer.height = 64;
            GameObject clickable = new GameObject("Clickable", typeof(BoxCollider), typeof(TestMouseClick));
            // The clickable box sits 10 units out along the new camera's view at the screen
            // centre, where the mouse goes down.
            clickable.transform.position = new Vector3(0, 0, 10);
            // A mesh whose first corner is the furthest right and up on the screen.
            Vector3[] corners = { new Vector3(2, 2, 10), new Vector3(-2, -2, 10), new Vector3(0, 0, 10) };
            GameObject mesh = new GameObject("Mesh");
            mesh.AddComponent<MeshFilter>().mesh.vertices = corners;
            mesh.AddComponent<TestTransformWidth>();

            StandInHost.Frames(2);
            StandInHost.MouseDown(0, new Vector2(Screen.width / 2, Screen.height / 2));
            StandInHost.Frames(1);
            StandInHost.MouseMove(new Vector2(10, 20));
            StandInHost.Frames(70);

            Assert.Contains("mouse down", output.ToString());
            // The printed width and height are the screen distances from the second corner to the
            // first.
            Vector2 right = Camera.main.WorldToScreenPoint(corners[0]), left = Camera.main.WorldToScreenPoint(corners[1]);
            Assert.Contains("宽度：" + (right.x - left.x) + "  高度： " + (right.y - left.y), output.ToString());
            Texture2D tex = (Texture2D)board.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
            // The mouse was moved to (10, 20), so that pixel takes the write colour while its
            // neighbour at x 11 keeps the background.
            Assert.Equal((Color32)writer.m_WriteColor, (Color32)tex.GetPixel(10, 20));
            Assert.Equal((Color32)writer.m_Back, (Color32)tex.GetPixel(11, 20));
            // The trail keeps the point with y measured from the top: Screen.height - 20.
            Assert.Equal(new Vector2(10, Screen.height - 20), trail.prePos);
            Assert.NotNull(Drawing.lineTex);
            // Drawing's line texture exists, and GUI.matrix is back to identity after drawing.
            Assert.Equal(Matrix4x4.identity, GUI.matrix);
            GUIText[] texts = UnityEngine.Object.FindObjectsOfType<GUIText>();
            // Three GUITexts in all. There is one in each frame-time format, and two show
            // LogShow.log.
            Assert.Equal(3, texts.Length);
            Assert.Contains(texts, t => System.Text.RegularExpressions.Regex.IsMatch(t.text, @"^\d+\.\dms \d+\.\d\d$"));
            Assert.Contains(texts, t => System.Text.RegularExpressions.Regex.IsMatch(t.text, @"^\d+\.\dms  \d+\.00FPS$"));
            Assert.Equal(2, Array.FindAll(texts, t => t.text == LogShow.log).Length);
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
