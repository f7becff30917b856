// Stand-in for the MegaBook plug-in's MegaBookBuilder and MegaBookPageParams (page state and page turning, no mesh).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// One leaf of the book: the picture on its front and on its back.
/// </summary>
[Serializable]
public class MegaBookPageParams
{
    public Texture2D front;
    public Texture2D back;
}

/// <summary>
/// The book's pages and where it is opened. page is the page turned to (0 = closed on the
/// cover, NumPages = every leaf turned); Flip follows it smoothly over about turntime seconds,
/// and turnspd is Flip's current speed in pages per second (0 once the turn has settled).
/// pageChangeEvent(page, NumPages) is raised whenever page changes or the book is rebuilt.
/// UpdateWithDir and UpdateFromPdf (the project's additions to the builder) rebuild the leaves
/// from a folder of pictures or from a PDF, two sides per leaf.
/// </summary>
public class MegaBookBuilder : MonoBehaviour
{
    public List<MegaBookPageParams> pages = new List<MegaBookPageParams>();
    public float page;
    public float Flip;
    public float turntime = 0.5f;
    public float turnspd;

    public event Action<int, int> pageChangeEvent;

    public int NumPages
    {
        get { return pages.Count; }
    }

    public void NextPage()
    {
        SetPage(page + 1f);
    }

    public void PrevPage()
    {
        SetPage(page - 1f);
    }

    public void SetPage(float newPage)
    {
        newPage = Mathf.Clamp(Mathf.Round(newPage), 0f, NumPages);
        if (newPage == page)
        {
            return;
        }
        page = newPage;
        raisePageChange();
    }

    /// <summary>
    /// Builds the leaves from the .jpg/.jpeg/.png files of the folder, in name order.
    /// </summary>
    public void UpdateWithDir(string dirPath)
    {
        if (!Directory.Exists(dirPath))
        {
            return;
        }
        List<string> files = new List<string>();
        foreach (string file in Directory.GetFiles(dirPath))
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".jpg" || ext == ".jpeg" || ext == ".png")
            {
                files.Add(file);
            }
        }
        files.Sort(StringComparer.Ordinal);
        List<Texture2D> sides = new List<Texture2D>();
        for (int i = 0; i < files.Count; i++)
        {
            Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            texture.LoadImage(File.ReadAllBytes(files[i]));
            sides.Add(texture);
        }
        rebuild(sides);
    }

    /// <summary>
    /// Renders every page of the PDF (through PDFium, as PdfCore2 binds it) at one pixel per
    /// point and builds the leaves from them.
    /// </summary>
    public void UpdateFromPdf(string pdfPath)
    {
        if (!File.Exists(pdfPath))
        {
            return;
        }
        byte[] data = File.ReadAllBytes(pdfPath);
        List<Texture2D> sides = new List<Texture2D>();
        GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
        try
        {
            PdfCore2.FPDF_InitLibrary();
            IntPtr document = PdfCore2.FPDF_LoadMemDocument(data, data.Length, string.Empty);
            if (document == IntPtr.Zero)
            {
                Debug.LogError("MegaBook: cannot read PDF " + pdfPath);
                return;
            }
            int count = PdfCore2.FPDF_GetPageCount(document);
            for (int i = 0; i < count; i++)
            {
                Texture2D side = renderPdfPage(document, i);
                if (side != null)
                {
                    sides.Add(side);
                }
            }
            PdfCore2.FPDF_CloseDocument(document);
        }
        finally
        {
            pin.Free();
        }
        rebuild(sides);
    }

    private static Texture2D renderPdfPage(IntPtr document, int index)
    {
        IntPtr pdfPage = PdfCore2.FPDF_LoadPage(document, index);
        if (pdfPage == IntPtr.Zero)
        {
            return null;
        }
        int width = Math.Max(1, (int)PdfCore2.FPDF_GetPageWidth(pdfPage));
        int height = Math.Max(1, (int)PdfCore2.FPDF_GetPageHeight(pdfPage));
        int stride = width * 4;
        byte[] pixels = new byte[stride * height];
        GCHandle pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        try
        {
            // Format 4 is PDFium's BGRA; the bitmap writes straight into pixels.
            IntPtr bitmap = PdfCore2.FPDFBitmap_CreateEx(width, height, 4, pin.AddrOfPinnedObject(), stride);
            if (bitmap == IntPtr.Zero)
            {
                return null;
            }
            PdfCore2.FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
            PdfCore2.FPDF_RenderPageBitmap(bitmap, pdfPage, 0, 0, width, height, 0, 0);
            PdfCore2.FPDFBitmap_Destroy(bitmap);
        }
        finally
        {
            pin.Free();
            PdfCore2.FPDF_ClosePage(pdfPage);
        }
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        for (int y = 0; y < height; y++)
        {
            // PDFium rows run top to bottom, texture rows bottom to top.
            int row = (height - 1 - y) * stride;
            for (int x = 0; x < width; x++)
            {
                int p = row + x * 4;
                texture.SetPixel(x, y, new Color(pixels[p + 2] / 255f, pixels[p + 1] / 255f, pixels[p] / 255f, 1f));
            }
        }
        texture.Apply();
        return texture;
    }

    private void rebuild(List<Texture2D> sides)
    {
        pages.Clear();
        for (int i = 0; i < sides.Count; i += 2)
        {
            MegaBookPageParams leaf = new MegaBookPageParams();
            leaf.front = sides[i];
            leaf.back = i + 1 < sides.Count ? sides[i + 1] : null;
            pages.Add(leaf);
        }
        page = 0f;
        Flip = 0f;
        turnspd = 0f;
        raisePageChange();
    }

    private void raisePageChange()
    {
        if (pageChangeEvent != null)
        {
            pageChangeEvent((int)page, NumPages);
        }
    }

    private void Update()
    {
        if (Flip == page && turnspd == 0f)
        {
            return;
        }
        // A critically damped approach of Flip to page (the usual smooth-damp step).
        float dt = Time.deltaTime;
        float omega = 2f / Mathf.Max(0.0001f, turntime);
        float x = omega * dt;
        float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
        float change = Flip - page;
        float temp = (turnspd + omega * change) * dt;
        turnspd = (turnspd - omega * temp) * decay;
        Flip = page + (change + temp) * decay;
        if (Math.Abs(Flip - page) < 0.01f && Math.Abs(turnspd) < 0.05f)
        {
            Flip = page;
            turnspd = 0f;
        }
    }
}
