// Stand-in for the PowerPoint converter PPT2PNG.exe, started as `PPT2PNG.exe ppt "<file>" "<outDir>"`.
// There is no PowerPoint here: a .pptx (a zip) gives one blank 1280x720 PNG page per slide
// (ppt/slides/slideN.xml), <name>_<N>.png in outDir. Then the status file ppt_temp beside the exe
// says "success", or "fail: <reason>" (a .ppt, a file that is not a presentation).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

public static class PPT2PNG
{
    public static int Main(string[] args)
    {
        string status = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ppt_temp");
        try
        {
            if (args.Length < 3 || args[0] != "ppt")
            {
                throw new ArgumentException("usage: PPT2PNG.exe ppt <file> <outDir>");
            }
            int slides;
            using (ZipArchive zip = ZipFile.OpenRead(args[1]))
            {
                slides = zip.Entries.Count(e => Regex.IsMatch(e.FullName, @"^ppt/slides/slide\d+\.xml$"));
            }
            if (slides == 0)
            {
                throw new InvalidDataException("no slides in " + args[1]);
            }
            Directory.CreateDirectory(args[2]);
            string name = Path.GetFileNameWithoutExtension(args[1]);
            for (int i = 1; i <= slides; i++)
            {
                using (Bitmap page = new Bitmap(1280, 720))
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    page.Save(Path.Combine(args[2], name + "_" + i + ".png"), ImageFormat.Png);
                }
            }
            File.WriteAllText(status, "success " + slides + "\r\n");
            return 0;
        }
        catch (Exception e)
        {
            File.WriteAllText(status, "fail: " + e.Message + "\r\n");
            return 1;
        }
    }
}
