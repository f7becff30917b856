/*
 * Drives the phone-facing content through the running table: a QR code decoded back with ZXing,
 * the cached table code shown on first connect, file selection copied into Profile, and the Phone
 * Update settings page. Each open-file dialog is answered through the OPEN_FILE_DIALOG_ANSWER
 * environment variable, set just before the action and cleared after it. Page builds a table with
 * a second FileServer as the remote, points HttpManager's remote URLs at it and opens the
 * PhoneIdentify widget. Tests then click its rows, press commands with TableRun.Press and poll
 * with PhoneTests.Table.Until until the served folder, row child counts and tip text settle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using LordeTra.Phone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZXing;
using ZXing.Common;

public class PhoneContentTests
{
    [Fact]
    public void GenerateQRBySerialNumShowsADecodableCode()
    {
        TableRun.Folder();
        StandInHost.Boot();
        // The RawImage sits on the same object as QRCode, and the test reads the generated texture
        // back from it after five frames.
        GameObject go = StandInHost.Create("QrCode", new[] { "UnityEngine.UI.RawImage", "QRCode" }, null);
        Texture2D icon = new Texture2D(24, 24);
        go.GetComponent<QRCode>().icon = icon;
        go.GetComponent<QRCode>().GenerateQRBySerialNum("AB55123");
        StandInHost.Frames(5);

        Texture2D tex = (Texture2D)go.GetComponent<RawImage>().texture;
        Color32[] pixels = tex.GetPixels32();
        // Alpha is dropped because RGB24 makes RGBLuminanceSource read three bytes per pixel, so a
        // 100x100 texture gives 30000 bytes.
        byte[] rgb = new byte[pixels.Length * 3];
        for (int i = 0; i < pixels.Length; i++)
        {
            rgb[i * 3] = pixels[i].r;
            rgb[i * 3 + 1] = pixels[i].g;
            rgb[i * 3 + 2] = pixels[i].b;
        }
        var source = new RGBLuminanceSource(rgb, tex.width, tex.height, RGBLuminanceSource.BitmapFormat.RGB24);
        Result result = new MultiFormatReader().decode(new BinaryBitmap(new HybridBinarizer(source)));
        // The decoded text is a fixed link with the serial number appended after its final
        // question mark.
        Assert.Equal("https://open.weixin.qq.com/sns/getexpappinfo?appid=YOUR_WX_APPID&path=pages/index/index.html?AB55123", result.Text);
    }

    [Fact]
    public void FirstRemoteConnectShowsTheCachedTableCode()
    {
        using (PhoneTests.Table t = new PhoneTests.Table(""))
        {
            using (Bitmap code = new Bitmap(40, 30))
            {
                // An empty 40x30 JPEG named after table id 1123 in the table folder; the wait
                // passes only once QrCode's RawImage holds a texture 40 pixels wide, that is, this
                // file.
                code.Save(Path.Combine(t.Dir, "1123.jpg"), ImageFormat.Jpeg);
            }
            RawImage image = StandInHost.FindObject("QrCode").GetComponent<RawImage>();
            PhoneTests.Table.Until(() => image.texture != null && image.texture.width == 40, "cached code shown");
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SelectFileCopiesTheChosenFileIntoProfileAndCallsBack(bool choose)
    {
        string dir = TableRun.Folder();
        StandInHost.Boot();
        File.WriteAllText(Path.Combine(dir, "deck.pdf"), "%PDF");
        Environment.SetEnvironmentVariable("OPEN_FILE_DIALOG_ANSWER", choose ? Path.Combine(dir, "deck.pdf") : null);
        var called = new ManualResetEvent(false);
        // ok starts as the opposite of the expected result, so a callback that never sets it fails
        // the assert below.
        bool ok = !choose;
        string saved = null;
        string[] files = null;
        OfficeFileUpload.Up_SelectFle((o, s, f) => { ok = o; saved = s; files = f; called.Set(); });
        Assert.True(called.WaitOne(10000));   // the dialog runs on a worker thread
        // Setting the variable to null removes it, so later dialogs in the process get no canned
        // answer.
        Environment.SetEnvironmentVariable("OPEN_FILE_DIALOG_ANSWER", null);
        Assert.Equal(choose, ok);
        if (choose)
        {
            // The chosen file is copied into the Profile folder under the run folder, joined with
            // a forward slash, and files holds the dialog's selection unchanged.
            Assert.Equal(dir + "/Profile/deck.pdf", saved);
            Assert.Equal("%PDF", File.ReadAllText(saved));
            Assert.Equal(new[] { Path.Combine(dir, "deck.pdf") }, files);
        }
        else
        {
            // Cancelling still calls back, with an empty path and an empty array rather than null.
            Assert.Equal(string.Empty, saved);
            Assert.Empty(files);
        }
    }

    // The Phone Update page opened from the settings panel on the linked table, with a second file
    // server stand-in as the remote one (HttpManager's remote URLs are its settings).
    sealed class Page : IDisposable
    {
        public readonly PhoneTests.Table Table;
        public readonly PhoneIdentifySetting Widget;
        public readonly string Served;
        readonly FileServer remote;

        public Page(bool localServer = true)
        {
            // localServer goes both to the table's own servers and to the remote FileServer below;
            // with false, nothing listens on the two free ports, so list requests fail.
            Table = new PhoneTests.Table("", servers: localServer);
            Served = Path.Combine(Table.Dir, "nginx/html/img/1123");
            // The table serves the pictures for table 1123 from this folder, and the tests start
            // with two there, 0001.png and 0002.png.
            PhoneTests.Table.Until(() => Directory.Exists(Served), "served folder");
            // Two free ports, one for the remote file API and one for reading files.
            int api = TableRun.FreePort(), files = TableRun.FreePort();
            if (localServer)
            {
                remote = new FileServer(Path.Combine(Table.Dir, "remote"), l => { }, api, files);
                remote.Start();
            }
            HttpManager http = Boot.me.GetComponent<HttpManager>();
            // Both remote URLs use the ports taken above, so they reach the remote FileServer
            // whenever it runs.
            http.remoteHttpUrl = "http://127.0.0.1:" + api + "/fileServer/";
            http.remoteReadUrl = "http://127.0.0.1:" + files + "/";
            GameObject caption = StandInHost.Create("Caption", new[] { "UnityEngine.UI.Text" }, "PhoneScene");
            GameObject panel = StandInHost.Create("SettingPanel", new[] { "GlobalSettingMgr" }, "PhoneScene");
            GlobalSettingMgr mgr = panel.GetComponent<GlobalSettingMgr>();
            // The caption, container, holder and left buttons are set before GetOneWidgetByType
            // opens the widget, and the tests read the page caption back from captionText.
            mgr.captionText = caption.GetComponent<Text>();
            mgr.contaniner = panel.transform;
            mgr.holderObj = new GameObject("Holder");
            mgr.leftBtns = new Button[0];
            Widget = (PhoneIdentifySetting)SettingWidget.GetOneWidgetByType(LeftClickSettingType.PhoneIdentify);
        }

        /// <summary>
        /// Rows by index as the tests use them: 0 holds pictures, 1 videos and 2 document pages.
        /// </summary>
        public Transform Row(int i) { return Widget.horizontalLayoutGroups[i].transform; }

        public string Tip { get { return Widget.curTipText.text; } }

        // Clicks the row's add button with the open-file dialog answering path.
        public void Add(int i, string path)
        {
            // The row's last child is its add button, present while the row is being edited; path
            // may hold several files separated by newlines.
            Environment.SetEnvironmentVariable("OPEN_FILE_DIALOG_ANSWER", path);
            Transform row = Row(i);
            row.GetChild(row.childCount - 1).GetComponent<Button>().onClick.Invoke();
            Environment.SetEnvironmentVariable("OPEN_FILE_DIALOG_ANSWER", null);
        }

        public void Dispose()
        {
            // The remote server is stopped before the table is disposed; remote is null when
            // localServer was false.
            if (remote != null) remote.Stop();
            Table.Dispose();
        }
    }

    static string Pdf(string dir, int pages)
    {
        string kids = "", objects = "";
        for (int i = 0; i < pages; i++)
        {
            // Page objects are numbered from 3, after the catalog (1) and the page tree (2); for 2
            // pages, kids is "3 0 R 4 0 R " and Count is 2, with each page 200 by 100.
            kids += (3 + i) + " 0 R ";
            objects += (3 + i) + " 0 obj <</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]>> endobj\n";
        }
        string path = Path.Combine(dir, "deck" + pages + ".pdf");
        File.WriteAllText(path, "%PDF-1.4\n1 0 obj <</Type/Catalog/Pages 2 0 R>> endobj\n2 0 obj <</Type/Pages/Kids[" + kids
            + "]/Count " + pages + ">> endobj\n" + objects + "trailer <</Root 1 0 R>>\n%%EOF\n");
        return path;
    }

    // An MP4 header: moov with mvhd (10 s) and a 64x48 video track (trak/tkhd).
    static byte[] Mp4()
    {
        // Four boxes: moov at 0 holds mvhd at 8 and trak at 36, and trak holds tkhd at 44. Each
        // size goes into the last byte of its four-byte big-endian length, so every size here
        // stays below 256, and the box name follows it.
        byte[] mp4 = new byte[136];
        int[] at = { 0, 8, 36, 44 }, size = { 136, 28, 100, 92 };
        for (int i = 0; i < 4; i++)
        {
            mp4[at[i] + 3] = (byte)size[i];
            System.Text.Encoding.ASCII.GetBytes("moovmvhdtraktkhd", i * 4, 4, mp4, at[i] + 4);
        }
        mp4[30] = 3; mp4[31] = 232; mp4[34] = 39; mp4[35] = 16;   // timescale 1000, duration 10000
        mp4[129] = 64; mp4[133] = 48;   // tkhd width and height, 16.16 fixed point
        return mp4;
    }

    [Fact]
    public void PhoneUpdatePageListsAddsUploadsAndRemovesPictures()
    {
        using (Page p = new Page())
        {
            // The list shows the two served pictures before editing begins; editing then adds the
            // add button as a third child.
            PhoneTests.Table.Until(() => p.Row(0).childCount == 2, "two pictures listed");
            Assert.Equal("Phone Update", GlobalSettingMgr.instance.captionText.text);

            p.Widget.editorBtn[0].onClick.Invoke();
            Assert.Equal(3, p.Row(0).childCount);   // with the add button
            Assert.True(p.Row(0).GetChild(0).gameObject.GetComponentInChildren<Button>(true).gameObject.activeSelf);   // minus shown
            Directory.CreateDirectory(Path.Combine(p.Table.Dir, "new"));
            File.Copy(Path.Combine(p.Served, "0002.png"), Path.Combine(p.Table.Dir, "new/third.png"));
            File.Copy(Path.Combine(p.Served, "0002.png"), Path.Combine(p.Table.Dir, "new/fourth.png"));
            // Two paths in one answer, separated by a newline, add both pictures at once, so 3
            // children become 5.
            p.Add(0, "new/third.png\nnew/fourth.png");
            PhoneTests.Table.Until(() => p.Row(0).childCount == 5, "pictures added");
            TableRun.Press("CommitPhotosAndVideos");
            // After the commit the server holds 0001, 0002 and the two new pictures, and the row
            // has 4 children because the add button is gone once editing ends.
            PhoneTests.Table.Until(() => Directory.GetFiles(p.Served).Length == 4 && p.Row(0).childCount == 4 && p.Tip == "同步资源结束", "uploaded and listed");
            // The table's log must show at least one reset message sent to phone -999.
            Assert.True(p.Table.Saw("-> phone -999: {\"reset\":\"\"}") > 0);
            // SetDefault records this four-picture state as the one Reset restores below.
            TableRun.Press("SetDefault");

            p.Widget.editorBtn[0].onClick.Invoke();
            // Removes the first picture, 0001.png, through the minus button of the row's first
            // item.
            p.Row(0).GetChild(0).GetComponentInChildren<Button>().onClick.Invoke();
            TableRun.Press("CommitPhotosAndVideos");
            // Three children remain: 0002 and the two added pictures, with no add button.
            PhoneTests.Table.Until(() => !File.Exists(Path.Combine(p.Served, "0001.png")) && p.Row(0).childCount == 3 && p.Tip == "同步资源结束", "removed");
            Assert.Equal(3, Directory.GetFiles(p.Served).Length);

            TableRun.Press("Reset");   // back to the defaults set above
            PhoneTests.Table.Until(() => File.Exists(Path.Combine(p.Served, "0001.png")) && p.Row(0).childCount == 4, "reset");
            Assert.Equal(4, Directory.GetFiles(p.Served).Length);
        }
    }

    [Theory]
    [InlineData(2, 2)]
    [InlineData(23, 21)]
    public void DocumentBecomesJpegPagesOnTheServer(int pages, int shown)
    {
        using (Page p = new Page())
        {
            PhoneTests.Table.Until(() => p.Row(0).childCount == 2, "list");
            p.Widget.editorBtn[1].onClick.Invoke();
            p.Add(2, Pdf(p.Table.Dir, pages));
            PhoneTests.Table.Until(() => p.Row(2).childCount == shown, "pages shown");
            // Converted pages are written to Profile as pq_pdf_0.jpg onward. The file at index
            // shown - 1 must start with the JPEG marker FF D8, and no file may exist at index
            // shown, so for 23 pages the last one is pq_pdf_20.
            byte[] jpeg = File.ReadAllBytes(Path.Combine(p.Table.Dir, "Profile/pq_pdf_" + (shown - 1) + ".jpg"));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
            Assert.False(File.Exists(Path.Combine(p.Table.Dir, "Profile/pq_pdf_" + shown + ".jpg")));
            if (pages == 2)
            {
                // Only the two-page case is uploaded; the wait needs the finish tip and two JPEGs
                // in the served folder.
                TableRun.Press("CommitPages");
                PhoneTests.Table.Until(() => p.Tip == "同步资源结束" && Directory.GetFiles(p.Served, "*.jpg").Length == 2, "pages uploaded");
                Assert.Equal(2, Directory.GetFiles(p.Served).Length);   // the document replaced the pictures
            }
        }
    }

    [Fact]
    public void UploadRefusesAnOversizedFileAndAFullServer()
    {
        using (Page p = new Page())
        {
            List<string> messages = new List<string>();
            string big = Path.Combine(p.Table.Dir, "big.png");
            // A file one byte over 5 MiB, which the upload rejects with its size message, sits
            // next to a path that does not exist.
            File.WriteAllBytes(big, new byte[5 * 1024 * 1024 + 1]);
            string missing = Path.Combine(p.Table.Dir, "gone.png");
            HttpManager.me.Upload(new[] { big, missing }, "1123", (ok, msg) => messages.Add(ok + " " + msg), true);
            // A True result with an empty message marks the end of the batch, and each refused
            // file is reported with False, its path and the reason.
            PhoneTests.Table.Until(() => messages.Contains("True "), "batch end");
            Assert.Contains("False " + big + " 文件超过10M", messages);
            Assert.Contains(messages, m => m.StartsWith("False " + missing + " 文件读取出错"));
            Assert.DoesNotContain(messages, m => m.Contains("上传"));   // nothing posted for either
            Assert.Equal(2, Directory.GetFiles(p.Served).Length);

            // Nineteen copies bring the served folder to 21 files, so the next upload is refused
            // at its precheck and uploading is left false.
            for (int i = 0; i < 19; i++)
            {
                File.Copy(Path.Combine(p.Served, "0001.png"), Path.Combine(p.Served, "x" + i + ".png"));
            }
            messages.Clear();
            HttpManager.me.Upload(new[] { Path.Combine(p.Served, "0001.png") }, "1123", (ok, msg) => messages.Add(ok + " " + msg), true);
            PhoneTests.Table.Until(() => messages.Count > 0, "refusal");
            Assert.Equal("False precheck|上传文件个数大最大限制", messages[0]);
            Assert.False(HttpManager.me.uploading);
        }
    }

    [Fact]
    public void UploadRefusesCallsWhileABatchRuns()
    {
        using (Page p = new Page())
        {
            List<string> first = new List<string>(), second = new List<string>(), third = new List<string>();
            string[] picture = { Path.Combine(p.Served, "0001.png") };
            // Three calls in a row: the first starts a batch, and the second and third find it
            // running and are each refused once at the precheck.
            HttpManager.me.Upload(picture, "1123", (ok, msg) => first.Add(ok + " " + msg), true);
            HttpManager.me.Upload(picture, "1123", (ok, msg) => second.Add(ok + " " + msg), true);
            HttpManager.me.Upload(picture, "1123", (ok, msg) => third.Add(ok + " " + msg), true);
            PhoneTests.Table.Until(() => first.Contains("True "), "first batch end");
            Assert.Equal(new[] { "False precheck|正在上传，请稍后..." }, second);
            Assert.Equal(new[] { "False precheck|正在上传，请稍后..." }, third);
            // The two served pictures plus the single upload from the first call.
            Assert.Equal(3, Directory.GetFiles(p.Served).Length);
        }
    }

    [Fact]
    public void PageShowsAFailedListRequest()
    {
        using (Page p = new Page(false))
        {
            // With Page(false) no server answers, so the list request fails and the page shows the
            // list error tip.
            PhoneTests.Table.Until(() => p.Tip == "同步资源列表出错", "list error shown");

            // an upload ends at the failed list request and frees the page
            p.Widget.editorBtn[0].onClick.Invoke();
            p.Add(0, Path.Combine(p.Served, "0001.png"));
            PhoneTests.Table.Until(() => p.Row(0).childCount == 2, "picture added");
            TableRun.Press("CommitPhotosAndVideos");
            // The commit fails at the same list request with its own tip, and uploading returns to
            // false.
            PhoneTests.Table.Until(() => p.Tip == "获取文件列表失败", "upload error shown");
            Assert.False(HttpManager.me.uploading);
            p.Widget.editorBtn[0].onClick.Invoke();
            Assert.Equal("获取文件列表失败", p.Tip);   // not asked to wait for the upload
        }
    }

    [Fact]
    public void PhoneUpdatePageKeepsQueuedItemsWhenOthersAreRemoved()
    {
        using (Page p = new Page())
        {
            PhoneTests.Table.Until(() => p.Row(0).childCount == 2, "list");
            string dir = Path.Combine(p.Table.Dir, "new");
            Directory.CreateDirectory(dir);
            foreach (string name in new[] { "a", "b", "c" })
            {
                File.Copy(Path.Combine(p.Served, "0002.png"), Path.Combine(dir, name + ".png"));
            }
            foreach (string name in new[] { "v1", "v2" })
            {
                File.WriteAllBytes(Path.Combine(dir, name + ".mp4"), Mp4());
            }
            p.Widget.editorBtn[0].onClick.Invoke();
            p.Add(0, Path.Combine(dir, "a.png"));
            // Starting from two pictures plus the add button (3 children), each added picture
            // raises the count by one.
            PhoneTests.Table.Until(() => p.Row(0).childCount == 4, "a added");
            p.Add(0, Path.Combine(dir, "b.png"));
            PhoneTests.Table.Until(() => p.Row(0).childCount == 5, "b added");
            p.Add(1, Path.Combine(dir, "v1.mp4"));
            p.Add(1, Path.Combine(dir, "v2.mp4"));
            // The videos row holds v1, v2 and the add button, and the wait also needs v2's item,
            // child 1, to have a texture.
            PhoneTests.Table.Until(() => p.Row(1).childCount == 3 && p.Row(1).GetChild(1).GetComponent<RawImage>().texture != null, "videos added");

            // the first picture (on the server) and the first video (new) go; then one more picture
            p.Row(0).GetChild(0).GetComponentInChildren<Button>().onClick.Invoke();
            p.Row(1).GetChild(0).GetComponentInChildren<Button>().onClick.Invoke();
            p.Add(0, Path.Combine(dir, "c.png"));
            PhoneTests.Table.Until(() => p.Row(0).childCount == 5, "c added");
            TableRun.Press("CommitPhotosAndVideos");
            // The commit ends with the finish tip and with the videos row holding only v2, its add
            // button gone.
            PhoneTests.Table.Until(() => p.Tip == "同步资源结束" && p.Row(1).childCount == 1, "uploaded and listed");
            Assert.Equal(4, p.Row(0).childCount);   // 0002, a, b, c
            Assert.False(File.Exists(Path.Combine(p.Served, "0001.png")));
            // Only v2.mp4 reaches the server, because v1 was removed before it was ever uploaded.
            Assert.Single(Directory.GetFiles(p.Served, "*.mp4"));
            Assert.Equal(6, Directory.GetFiles(p.Served).Length);   // and v2's picture
        }
    }

    [Fact]
    public void ResetEndsTheEditSessionAndDropsConvertedPages()
    {
        using (Page p = new Page())
        {
            PhoneTests.Table.Until(() => p.Row(0).childCount == 2, "list");
            p.Widget.editorBtn[0].onClick.Invoke();
            // Reset while editing restores the served list and ends the session.
            TableRun.Press("Reset");
            PhoneTests.Table.Until(() => p.Row(0).childCount == 2 && p.Tip == "同步资源结束", "reset");
            TableRun.Press("CommitPhotosAndVideos");   // the session ended with the reset: nothing to take out
            Assert.Equal(2, p.Row(0).childCount);

            p.Widget.editorBtn[1].onClick.Invoke();
            p.Add(2, Pdf(p.Table.Dir, 2));
            PhoneTests.Table.Until(() => p.Row(2).childCount == 2, "pages shown");
            TableRun.Press("Reset");
            PhoneTests.Table.Until(() => p.Row(0).childCount == 2 && p.Tip == "同步资源结束", "second reset");
            p.Widget.editorBtn[1].onClick.Invoke();
            TableRun.Press("CommitPages");   // no changes: no upload
            Assert.False(HttpManager.me.uploading);
            // The two converted pages are gone from the document row after the reset.
            Assert.Equal(0, p.Row(2).childCount);
        }
    }

    [Fact]
    public void PresentationGoesThroughTheConverter()
    {
        using (Page p = new Page())
        {
            Directory.CreateDirectory(Path.Combine(p.Table.Dir, "PPT2PNG"));
            // The assembly that holds PPT2PNG is copied in as PPT2PNG/PPT2PNG.exe under the table
            // folder, so the page finds a converter there.
            File.Copy(typeof(PPT2PNG).Assembly.Location, Path.Combine(p.Table.Dir, "PPT2PNG/PPT2PNG.exe"));
            string deck = Path.Combine(p.Table.Dir, "deck.pptx");
            // A .pptx is a zip, and the two empty entries under ppt/slides stand for two slides,
            // matching the two items expected in the document row.
            using (var zip = new System.IO.Compression.ZipArchive(File.Create(deck), System.IO.Compression.ZipArchiveMode.Create))
            {
                zip.CreateEntry("ppt/slides/slide1.xml");
                zip.CreateEntry("ppt/slides/slide2.xml");
            }
            PhoneTests.Table.Until(() => p.Row(0).childCount == 2, "list");
            p.Widget.editorBtn[1].onClick.Invoke();
            p.Add(2, deck);
            PhoneTests.Table.Until(() => p.Tip == "文件加载成功", "converted");
            Assert.Equal(2, p.Row(2).childCount);
        }
    }
}
