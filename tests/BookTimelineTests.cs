/*
 * Drives the Timeline and Book scenes end to end through TableRun and StandInHost. Each test
 * starts a table run, usually switches scene through LoadThrough, builds that scene's UI objects
 * by hand with the Ui, Sprites and Images helpers, then feeds frames, presses and touches and
 * checks what is shown. Pdf writes a small PDF in memory, so the book and the PDF renderer can be
 * checked pixel by pixel. Singletons such as TimelineMgr, MegaBookMgr and TempStaticSceneMgr carry
 * state from step to step, so the steps inside a test must keep their order. Dispose resets the
 * run after every test.
 */
using System;
using System.IO;
using System.Text;
using LordeTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BookTimelineTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so Reset runs after
    /// every test in this class, whether the test passed or threw.
    /// </summary>
    public void Dispose()
    {
        TableRun.Reset();
    }

    // As a tag does: the loading scene (its TempStaticScene) prepares the manager and loads the scene.
    static void LoadThrough(DeskTagMgr.TagType tag, string scene)
    {
        // The tag is handed to the manager before the loading object is created.
        SingletonClass<TempStaticSceneMgr>._Instance.UpdateLoadingType(tag);
        TempStaticScene loading = new GameObject("Loading").AddComponent<TempStaticScene>();
        loading.m_BackGroundImage = new[] { Ui<Image>("Bg0", loading.transform), Ui<Image>("Bg1", loading.transform), Ui<Image>("Bg2", loading.transform) };
        // 120 frames is the whole budget for loading; if the scene has not switched by then, the
        // assertion fails and names the scene that is still active.
        StandInHost.Frames(120);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        // The RectTransform is added at creation, so Image, Text, ScrollRect and the other UI
        // components sit on a rect-based object.
        GameObject go = new GameObject(name, typeof(RectTransform));
        // With worldPositionStays set to false, the child keeps its local position, rotation and
        // scale instead of being moved to hold its world placement.
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static Sprite[] Sprites(int n)
    {
        Sprite[] s = new Sprite[n];
        for (int i = 0; i < n; i++)
        {
            // Each sprite gets its own 1 x 1 texture, so the sprites are distinct objects and
            // Assert.Same can tell which index a background was given.
            s[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        }
        return s;
    }

    static Vector2 Centre
    {
        // Screen.width and Screen.height are ints, so halving them truncates: a width of 3840
        // gives x 1920, and an odd height of 1081 would give 540.
        get { return new Vector2(Screen.width / 2, Screen.height / 2); }
    }

    static void Swipe(float dx)
    {
        // Finger 1 goes down at the centre, is held for one frame, then lifts dx pixels to the
        // side: positive dx means rightwards, negative leftwards. The two frames that follow let
        // the gesture be handled before any assertion runs.
        StandInHost.TouchDown(1, Centre);
        StandInHost.Frame();
        StandInHost.TouchUp(1, Centre + new Vector2(dx, 0));
        StandInHost.Frames(2);
    }

    // The Timeline scene's objects: a camera canvas holding the Timelime root, its title,
    // background and the scroll view's content.
    static Timelime TimelineScene()
    {
        GameObject root = new GameObject("Timeline", typeof(RectTransform));
        Canvas canvas = root.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = Camera.main;
        Timelime t = root.AddComponent<Timelime>();
        t.m_BackgroundImage = Ui<Image>("Background", root.transform);
        t.m_bgSprites = Sprites(3);
        t.m_timeLineTitle = Ui<Text>("Title", root.transform);
        t.m_scrollRect = Ui<ScrollRect>("Scroll", root.transform);
        // Content is a child of the scroll view and is also set as its content, so the cards land
        // under Scroll/Content, the path the press in the first test uses.
        t.m_contentRect = Ui<RectTransform>("Content", t.m_scrollRect.transform);
        t.m_scrollRect.content = t.m_contentRect;
        return t;
    }

    [Fact]
    public void TimelineLaysOutCardsInDateOrderAndACardOpensItsDetailPanel()
    {
        TableRun.Start();
        LoadThrough(DeskTagMgr.TagType.TimelineTag, "Timeline");
        Timelime t = TimelineScene();
        // Two frames let the Timelime component start and lay out its cards before anything is
        // read.
        StandInHost.Frames(2);

        Assert.Equal("Our Story", t.m_timeLineTitle.text);
        TimelineEventObj[] cards = t.m_contentRect.GetComponentsInChildren<TimelineEventObj>();
        // GetComponentsInChildren returns the cards in hierarchy order, so these dates also check
        // that the cards are created oldest first.
        Assert.Equal(new[] { "Mar, 2012", "Sep, 2015", "Jun, 2019" }, Array.ConvertAll(cards, c => c.m_time.text));
        // The table runs at 3840 wide: 640 a gap at most; 1280 px over 3650 days: 1279 days -> 448.5,
        // 1369 days -> 480.1.
        RectTransform[] at = Array.ConvertAll(cards, c => (RectTransform)c.transform);
        // The first card sits at 240, and each later card adds its gap: 240 + 448.5 = 688.5, then
        // 688.5 + 480.1 = 1168.6. A precision of 1 compares only to one decimal place.
        Assert.Equal(240f, at[0].anchoredPosition.x, 1);
        Assert.Equal(688.5f, at[1].anchoredPosition.x, 1);
        Assert.Equal(1168.6f, at[2].anchoredPosition.x, 1);
        // The cards alternate below and above the line, starting below.
        Assert.Equal(new[] { -200f, 200f, -200f }, Array.ConvertAll(at, r => r.anchoredPosition.y));
        // The content's width is the last card's x plus the 240 that precedes the first card:
        // 1408.6, so the scroll view reaches the last card.
        Assert.Equal(1168.6f + 240f, t.m_contentRect.sizeDelta.x, 1);

        // The path resolves to the March 2012 card, as the panel's date below shows.
        Assert.True(StandInHost.Press("Timeline/Scroll/Content/EventPrefab(Clone)"));
        StandInHost.Frame();
        ShowDetailPanel panel = t.GetComponentInChildren<ShowDetailPanel>();
        Assert.Equal("Mar, 2012", panel.m_time.text);
        // The event has two detail images, so the panel opens on page one of two, with the back
        // button hidden because no earlier page exists.
        Assert.Equal("1/2", panel.m_PageInfoText.text);
        Assert.False(panel.m_beforeBtn.gameObject.activeSelf);
        Assert.True(StandInHost.Press("DetailImg/Next"));
        Assert.Equal("2/2", panel.m_PageInfoText.text);
        Assert.Same(panel.m_AllSprite[1], panel.m_detailImg.sprite);
        Swipe(200);   // a quick swipe to the right pages back
        Assert.Equal("1/2", panel.m_PageInfoText.text);
        StandInHost.Frames(30);

        TableRun.Tap(Centre);   // a still tap hides the captions, a double tap shows them
        StandInHost.Frames(30);
        Assert.False(panel.m_showInfoParent.gameObject.activeSelf);
        // Two taps with no frame between them count as a double tap.
        TableRun.Tap(Centre);
        TableRun.Tap(Centre);
        StandInHost.Frames(30);
        Assert.True(panel.m_showInfoParent.gameObject.activeSelf);

        // Finger 3 at (100, 100) lands off the detail image. One frame is enough for the panel to
        // be destroyed and the manager's flag to be cleared.
        StandInHost.TouchDown(3, new Vector2(100, 100));   // outside the image
        StandInHost.Frame();
        // Unity's == reports a destroyed object as null, which is how the closed panel is
        // detected.
        Assert.True(panel == null);
        Assert.False(SingletonClass<TimelineMgr>._Instance.m_isShowDetailPanel);

        // One call on the manager sets the scene's background to the second of its three sprites.
        SingletonClass<TimelineMgr>._Instance.HandleChangeBackground();
        Assert.Same(t.m_bgSprites[1], t.m_BackgroundImage.sprite);
    }

    [Fact]
    public void ExternalTimelineReadsImagesBesideItAndRejectsADateWithoutMonth()
    {
        string dir = TableRun.Start();
        Directory.CreateDirectory(Path.Combine(dir, "tl"));
        // a.png is 3 x 2, a width no other image here has, so the width read back proves that this
        // file was loaded.
        File.WriteAllBytes(Path.Combine(dir, "tl", "a.png"), new Texture2D(3, 2).EncodeToPNG());
        string xml = Path.Combine(dir, "tl", "timeline.xml");
        // The first event covers a date with spaces, image paths with a leading slash resolved
        // beside the XML, and a missing file. The second event has an i element with no img.
        File.WriteAllText(xml, "<r><title text='Ext'/><TimelineEvents>"
            + "<e time='2001 - 5' smallImg='/a.png' briefTitle='A' briefDes='d'><i img='/a.png'/><i img='/gone.png'/></e>"
            + "<e time='2002-1' smallImg='/a.png' briefTitle='B' briefDes='d'><i/></e></TimelineEvents></r>");
        // Init takes its source file from this PlayerPrefs key.
        PlayerPrefs.SetString("TimelineSelectPath", xml);
        TimelineMgr mgr = SingletonClass<TimelineMgr>._Instance;
        mgr.Reset();
        mgr.Init();

        Assert.Equal("Ext", mgr.m_timelineTitle);
        // '2001 - 5' parses despite the spaces, and the day becomes the 1st.
        Assert.Equal(new DateTime(2001, 5, 1), mgr.all_events[0].time);
        Assert.Equal(3, mgr.all_events[0].m_smallSprite.texture.width);
        Assert.Equal(2, mgr.all_events[0].m_detailSprites.Count);
        Assert.Null(mgr.all_events[0].m_detailSprites[1]);   // a missing file gives no sprite
        Assert.Empty(mgr.all_events[1].m_detailSprites);      // a child without img adds nothing

        File.WriteAllText(xml, "<r><title text='Ext'/><TimelineEvents><e time='2003' smallImg='/a.png'><i img='/a.png'/></e></TimelineEvents></r>");
        mgr.Reset();
        // A year with no month leaves month 0, and DateTime throws ArgumentOutOfRangeException for
        // any month outside 1 to 12. The throw also shows that the rewritten file is read after
        // Reset.
        Assert.Throws<ArgumentOutOfRangeException>(() => mgr.Init());   // month 0
    }

    // The Book scene's objects: the buttons and top canvas of BookBtnHandle, the book, its swipe
    // recogniser and the progress slider and text.
    static MegaBookBuilder BookScene(out HandlePageNumValueChanged progress, out BookBtnHandle buttons)
    {
        GameObject root = new GameObject("Book", typeof(RectTransform));
        root.AddComponent<Canvas>();
        buttons = root.AddComponent<BookBtnHandle>();
        buttons.m_TopCanvas = (RectTransform)root.transform;
        buttons.Go_Back_Btn = Ui<Button>("Back", root.transform);
        buttons.Open_Btn = Ui<Button>("Open", root.transform);
        buttons.pdfTextTip = Ui<Text>("PdfTip", root.transform);
        buttons.m_BackgroundImage = Ui<Image>("Background", root.transform);
        buttons.m_bgSprites = Sprites(2);
        MegaBookBuilder book = new GameObject("MegaBook").AddComponent<MegaBookBuilder>();
        // The recogniser is given the book directly; it is the object the swipes in these tests
        // turn.
        book.gameObject.AddComponent<GestureRecognizer>().book = book;
        progress = Ui<HandlePageNumValueChanged>("Progress", root.transform);
        progress.m_Builder = book;
        progress.m_Slider = Ui<Slider>("Slider", root.transform);
        progress.m_TipText = Ui<Text>("Tip", root.transform);
        // Two frames let these components start before the caller reads page counts or progress.
        StandInHost.Frames(2);
        return book;
    }

    static void Images(string dir, params int[] widths)
    {
        Directory.CreateDirectory(dir);
        for (int i = 0; i < widths.Length; i++)
        {
            // Each image is 1 pixel high and widths[i] wide, named p0.png, p1.png and so on, so a
            // page texture's width tells which file it came from.
            File.WriteAllBytes(Path.Combine(dir, "p" + i + ".png"), new Texture2D(widths[i], 1).EncodeToPNG());
        }
    }

    [Fact]
    public void BookPairsTheBooksImagesAndASwipeTurnsAPage()
    {
        string dir = TableRun.Start();
        Images(Path.Combine(dir, "LordeTraExt", "Books"), 1, 2, 3, 4);
        LoadThrough(DeskTagMgr.TagType.BookTag, "Book");
        HandlePageNumValueChanged progress;
        BookBtnHandle buttons;
        MegaBookBuilder book = BookScene(out progress, out buttons);

        // Four images pair into two pages, each with a front and a back.
        Assert.Equal(2, book.NumPages);
        int[] widths = { book.pages[0].front.width, book.pages[0].back.width, book.pages[1].front.width, book.pages[1].back.width };
        Assert.Equal(new[] { 1, 2, 3, 4 }, widths);   // in name order
        Swipe(-300);   // right to left: the next page
        // One page turned of two: 1 / 2 gives 50% and a slider value of 0.5.
        Assert.Equal(1f, book.page);
        Assert.Equal("50%", progress.m_TipText.text);
        Assert.Equal(0.5f, progress.m_Slider.value);

        MegaBookMgr._Instance.HandleChangeBackGround();
        Assert.Same(buttons.m_bgSprites[1], buttons.m_BackgroundImage.sprite);

        // Hidden and shown again, the progress still follows the pages and the buttons still work.
        buttons.gameObject.SetActive(false);
        buttons.gameObject.SetActive(true);
        StandInHost.Frames(60);   // the page turn settles
        Swipe(-300);
        // The second turn reaches page 2 of 2, which is 100%.
        Assert.Equal("100%", progress.m_TipText.text);
        Assert.True(StandInHost.Press("Book/Back"));
        StandInHost.Frames(3);
        // Back leaves the book for TempScene, with the loading tag set to OceanTag.
        Assert.Equal("TempScene", SceneManager.GetActiveScene().name);
        Assert.Equal(DeskTagMgr.TagType.OceanTag, SingletonClass<TempStaticSceneMgr>._Instance.tagType);
    }

    [Fact]
    public void OddAndEmptyBooksFolders()
    {
        string dir = TableRun.Start();
        string books = Path.Combine(dir, "LordeTraExt", "Books");
        Images(books, 5, 5, 5, 5);
        File.WriteAllText(Path.Combine(books, "p1.txt"), "");
        InputManager._Instance.UpdateUsbInfo();
        MegaBookMgr._Instance.Init();
        Assert.Single(MegaBookMgr._Instance.getParams());   // the pair with the text file and the odd file are left out

        // Every file is deleted, leaving an empty Books folder, so the Book scene below has
        // nothing to pair.
        foreach (string f in Directory.GetFiles(books))
        {
            File.Delete(f);
        }
        LoadThrough(DeskTagMgr.TagType.BookTag, "Book");
        HandlePageNumValueChanged progress;
        BookBtnHandle buttons;
        MegaBookBuilder book = BookScene(out progress, out buttons);
        Assert.Equal(0, book.NumPages);
        // With no pages, the progress text reads 0%.
        Assert.Equal("0%", progress.m_TipText.text);
    }

    [Fact]
    public void FileBrowserOpensFoldersGoesBackAndOpensAPdfOfTwoPages()
    {
        string dir = TableRun.Start();
        string books = Path.Combine(dir, "LordeTraExt", "Books");
        Images(Path.Combine(books, "Trip"), 7, 8);
        File.WriteAllBytes(Path.Combine(books, "two.pdf"), Pdf(2));
        // notes.txt sits in Books but is not among the listed entries checked below.
        File.WriteAllText(Path.Combine(books, "notes.txt"), "x");
        LoadThrough(DeskTagMgr.TagType.BookTag, "Book");
        HandlePageNumValueChanged progress;
        BookBtnHandle buttons;
        MegaBookBuilder book = BookScene(out progress, out buttons);

        Assert.True(StandInHost.Press("Book/Open"));
        StandInHost.Frame();
        FileBrowser browser = UnityEngine.Object.FindObjectOfType<FileBrowser>();
        Assert.True(MegaBookMgr._Instance.m_isOpenFileBrowser);
        FileContentItem[] items = browser.m_ContentTransform.GetComponentsInChildren<FileContentItem>();
        // Sorting ordinally keeps the check valid whatever order the browser lists its items in.
        Assert.Equal(new[] { "Trip", "two.pdf" }, Sorted(Array.ConvertAll(items, i => i.curName.text)));

        // onClick.Invoke runs the item button's handlers directly, without a touch.
        Array.Find(items, i => i.curName.text == "Trip").button.onClick.Invoke();
        StandInHost.Frame();
        Assert.Equal("Trip", browser.m_CurShowDir.text);
        Assert.Equal(new[] { "p0.png", "p1.png" }, Sorted(Array.ConvertAll(browser.m_ContentTransform.GetComponentsInChildren<FileContentItem>(), i => i.curName.text)));
        Assert.True(StandInHost.Press("FileBrowser(Clone)/Back"));
        StandInHost.Frame();
        // Back returns to the parent folder, and the name 'Books' shows the browser started there.
        Assert.Equal("Books", browser.m_CurShowDir.text);

        FileContentItem pdf = Array.Find(browser.m_ContentTransform.GetComponentsInChildren<FileContentItem>(), i => i.curName.text == "two.pdf");
        pdf.button.onClick.Invoke();
        // Choosing the PDF only sets the tip; the book changes only when Open is pressed.
        Assert.Equal("Open this Pdf file", browser.m_OpenFileTip.text);
        Assert.True(StandInHost.Press("FileBrowser(Clone)/Open"));
        StandInHost.Frame();
        Assert.True(browser == null);
        Assert.False(MegaBookMgr._Instance.m_isOpenFileBrowser);
        // The PDF's two pages become one book page, front and back.
        Assert.Equal(1, book.NumPages);
        Texture2D front = book.pages[0].front;
        // The page is 201 points wide and renders 201 pixels wide. Pixel (5, 5) of the front is
        // page 1's red, and the far corner (200, 99) of the back is page 2's blue.
        Assert.Equal(201, front.width);
        Assert.Equal(new Color(1, 0, 0, 1), front.GetPixel(5, 5));
        Assert.Equal(new Color(0, 0, 1, 1), book.pages[0].back.GetPixel(200, 99));

        // A PDF chosen, then a folder entered: open opens that folder's images.
        Assert.True(StandInHost.Press("Book/Open"));
        StandInHost.Frame();
        browser = UnityEngine.Object.FindObjectOfType<FileBrowser>();
        Array.Find(browser.m_ContentTransform.GetComponentsInChildren<FileContentItem>(), i => i.curName.text == "two.pdf").button.onClick.Invoke();
        Array.Find(browser.m_ContentTransform.GetComponentsInChildren<FileContentItem>(), i => i.curName.text == "Trip").button.onClick.Invoke();
        StandInHost.Frame();
        // The last choice wins: the folder chosen after the PDF decides both the tip and what Open
        // loads.
        Assert.Equal("Open images in this folder", browser.m_OpenFileTip.text);
        Assert.True(StandInHost.Press("FileBrowser(Clone)/Open"));
        StandInHost.Frame();
        Assert.Equal(1, book.NumPages);
        // Widths 7 and 8 show that the Trip images replaced the PDF pages.
        Assert.Equal(new[] { 7, 8 }, new[] { book.pages[0].front.width, book.pages[0].back.width });

        MegaBookMgr._Instance.OpenFileBrowser();   // the tag's open-folder button
        StandInHost.Frame();
        browser = UnityEngine.Object.FindObjectOfType<FileBrowser>();
        TouchClickedMeHandler.HandleClickEvent(new Vector2(5, 5));   // a tap outside
        Assert.True(browser == null);
        Assert.False(MegaBookMgr._Instance.m_isOpenFileBrowser);
        // Closing the browser this way opens nothing, so the book keeps the one page from Trip.
        Assert.Equal(1, book.NumPages);
    }

    [Fact]
    public void PdfPageComesInPdfiumsRowLength()
    {
        string dir = TableRun.Start();
        File.WriteAllBytes(Path.Combine(dir, "one.pdf"), Pdf(1));
        PdfCore2 core = new PdfCore2();
        PdfDocument doc = core.newDocument(Path.Combine(dir, "one.pdf"));
        int width, height;
        byte[] pixels = core.getPage(doc, 0, out width, out height);
        // The page is read before the document is closed, and the returned array is then checked
        // on its own.
        core.closeDocument(doc);
        // 201 pixels of 3 bytes, each row padded to 604 bytes.
        Assert.Equal(604 * 100, pixels.Length);
        // 201 x 3 = 603 bytes, rounded up to 604, the next multiple of 4, so row two starts at
        // byte 604. The page is red, yet its first pixel reads 0, 0, 255, so each pixel's bytes
        // come in blue, green, red order.
        Assert.Equal(new byte[] { 0, 0, 255 }, new[] { pixels[604], pixels[605], pixels[606] });
    }

    static string[] Sorted(string[] a)
    {
        // Sorts in place and returns the same array, so a ConvertAll result can be sorted inline.
        Array.Sort(a, StringComparer.Ordinal);
        return a;
    }

    // A PDF of n pages 201 x 100 points, page 1 filled red, the others blue.
    static byte[] Pdf(int n)
    {
        StringBuilder kids = new StringBuilder();
        // There are 2 + 2n objects: the catalog, the page tree, and a page plus a content stream
        // for each page. Objects are numbered from 1, so page i is object 3 + 2i and its stream is
        // 4 + 2i.
        string[] objs = new string[2 + 2 * n];
        for (int i = 0; i < n; i++)
        {
            kids.Append(3 + 2 * i).Append(" 0 R ");
            // rg sets the fill colour (1 0 0 for red, 0 0 1 for blue), and re f fills a rectangle
            // covering the whole 201 x 100 page.
            string content = (i == 0 ? "1 0 0" : "0 0 1") + " rg 0 0 201 100 re f";
            objs[2 + 2 * i] = "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 201 100] /Contents " + (4 + 2 * i) + " 0 R >>";
            // /Length is the content's character count, which equals its byte count because the
            // text is ASCII; each content string here is 25.
            objs[3 + 2 * i] = "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream";
        }
        objs[0] = "<< /Type /Catalog /Pages 2 0 R >>";
        objs[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + n + " >>";
        StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
        int[] at = new int[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            // StringBuilder lengths work as byte offsets only because every character is ASCII,
            // which matches the encoding used at the end.
            at[i] = pdf.Length;
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
        }
        int xref = pdf.Length;
        // The xref table has a free entry for object 0 and one entry per object. Every line,
        // trailing space included, is 20 bytes, with 10-digit offsets.
        pdf.Append("xref\n0 ").Append(objs.Length + 1).Append("\n0000000000 65535 f \n");
        foreach (int a in at)
        {
            pdf.Append(a.ToString("D10")).Append(" 00000 n \n");
        }
        // startxref gives the offset where the xref keyword begins, and /Size counts object 0 too:
        // for n = 1 there are four objects and Size is 5.
        pdf.Append("trailer\n<< /Size ").Append(objs.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
