using System;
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
    static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.CurrentDirectory = dir;
        return dir;
    }

    [Fact]
    public void GenerateQRBySerialNumShowsADecodableCode()
    {
        TempDir();
        StandInHost.Boot();
        GameObject go = StandInHost.Create("QrCode", new[] { "UnityEngine.UI.RawImage", "QRCode" }, null);
        Texture2D icon = new Texture2D(24, 24);
        go.GetComponent<QRCode>().icon = icon;
        go.GetComponent<QRCode>().GenerateQRBySerialNum("AB55123");
        StandInHost.Frames(5);

        Texture2D tex = (Texture2D)go.GetComponent<RawImage>().texture;
        Color32[] pixels = tex.GetPixels32();
        byte[] rgb = new byte[pixels.Length * 3];
        for (int i = 0; i < pixels.Length; i++)
        {
            rgb[i * 3] = pixels[i].r;
            rgb[i * 3 + 1] = pixels[i].g;
            rgb[i * 3 + 2] = pixels[i].b;
        }
        var source = new RGBLuminanceSource(rgb, tex.width, tex.height, RGBLuminanceSource.BitmapFormat.RGB24);
        Result result = new MultiFormatReader().decode(new BinaryBitmap(new HybridBinarizer(source)));
        Assert.Equal("https://open.weixin.qq.com/sns/getexpappinfo?appid=YOUR_WX_APPID&path=pages/index/index.html?AB55123", result.Text);
    }

    [Fact]
    public void FirstRemoteConnectShowsTheCachedTableCode()
    {
        using (PhoneTests.Table t = new PhoneTests.Table(""))
        {
            using (Bitmap code = new Bitmap(40, 30))
            {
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
        string dir = TempDir();
        StandInHost.Boot();
        File.WriteAllText(Path.Combine(dir, "deck.pdf"), "%PDF");
        Environment.SetEnvironmentVariable("OPEN_FILE_DIALOG_ANSWER", choose ? Path.Combine(dir, "deck.pdf") : null);
        OfficeFileUpload.fileSaveDir = string.Empty;
        var called = new ManualResetEvent(false);
        bool ok = !choose;
        string saved = null;
        string[] files = null;
        OfficeFileUpload.Up_SelectFle((o, s, f) => { ok = o; saved = s; files = f; called.Set(); });
        Assert.True(called.WaitOne(10000));   // the dialog runs on a worker thread
        Environment.SetEnvironmentVariable("OPEN_FILE_DIALOG_ANSWER", null);
        Assert.Equal(choose, ok);
        if (choose)
        {
            Assert.Equal(dir + "/Profile/deck.pdf", saved);
            Assert.Equal("%PDF", File.ReadAllText(saved));
            Assert.Equal(new[] { Path.Combine(dir, "deck.pdf") }, files);
        }
        else
        {
            Assert.Equal(string.Empty, saved);
            Assert.Empty(files);
        }
    }
}
