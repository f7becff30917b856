/*
 * Calls PDFium directly. It loads a whole PDF file into memory, counts its pages and renders one
 * page at a time into a raw BGR pixel buffer, which a separate native routine can write out as a
 * JPEG. The constructor initializes the library, and closeDocument both closes the document and
 * tears the library down, so library calls must fall between construction and closeDocument.
 * Handles live in PdfDocument.filePtr, and no locking is done here.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class PdfCore2
{
    /// <summary>
    /// PDFium's BGR bitmap format, which uses three bytes per pixel.
    /// </summary>
    const int FPDFBitmap_BGR = 2;

    [DllImport("pdfium")]
    public static extern IntPtr FPDF_LoadDocument(string filename, string password);

    [DllImport("pdfium")]
    public static extern IntPtr FPDF_LoadMemDocument(byte[] buffer, int size, string password);

    [DllImport("pdfium")]
    public static extern int FPDF_GetPageCount(IntPtr docPtr);

    [DllImport("pdfium")]
    public static extern IntPtr FPDF_LoadPage(IntPtr docptr, int pageIndex);

    [DllImport("pdfium")]
    public static extern double FPDF_GetPageWidth(IntPtr pageptr);

    [DllImport("pdfium")]
    public static extern double FPDF_GetPageHeight(IntPtr pageptr);

    [DllImport("pdfium")]
    public static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr first_scan, int stride);

    [DllImport("pdfium")]
    public static extern void FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, long color);

    [DllImport("pdfium")]
    public static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr pageptr, int startx, int starty, int sizex, int sizey, int rotate, int flags);

    [DllImport("pdfium")]
    public static extern void FPDFBitmap_Destroy(IntPtr bitmap);

    [DllImport("pdfium")]
    public static extern void FPDF_ClosePage(IntPtr pageptr);

    [DllImport("pdfium")]
    public static extern void FPDF_CloseDocument(IntPtr docptr);

    [DllImport("pdfium")]
    public static extern IntPtr FPDFBitmap_GetBuffer(IntPtr bitmap);

    [DllImport("pdfium")]
    public static extern void FPDF_InitLibrary();

    [DllImport("pdfium")]
    public static extern void FPDF_DestroyLibrary();

    /// <summary>
    /// Bound by the library's C++-decorated export name, so the binding breaks if that symbol
    /// changes.
    /// </summary>
    [DllImport("Raw2Jpeg", EntryPoint = "?CompressRawtoJPEG@@YAXPEAEHHPEAD@Z")]
    public static extern void CompressRawtoJPEG(byte[] buffer,int width,int height,string path);

    GCHandle pinnedFile; // PDFium reads the loaded file's bytes until the document is closed: they must not move

    public PdfCore2()
    {
        FPDF_InitLibrary();
    }

    // 通过文件路径新建文档
    public PdfDocument newDocument(string path)
    {
        try
        {
            System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);

            int len = (int)stream.Length;
            Byte[] buffer = new Byte[len];
            stream.Read(buffer, 0, len);
            stream.Close();
            Debug.Log("new pdf:" + path);
            PdfDocument doc = new PdfDocument();
            // PDFium returns IntPtr.Zero here if it cannot parse the data. The document is
            // returned either way.
            pinnedFile = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            doc.filePtr = FPDF_LoadMemDocument(buffer, len, string.Empty);

            return doc;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        // Reached only when opening or reading the file throws, for example when the path does not
        // exist.
        return null;
    }

    public int getPageCount(PdfDocument pdf)
    {
        return FPDF_GetPageCount(pdf.filePtr);
    }

    public byte[] getPage(PdfDocument pdf, int pageIndex, out int width, out int height)
    {
        Debug.Log("地址2： " + pdf.filePtr);
        width = height = 0;

        byte[] result = null;
        IntPtr pagePtr = FPDF_LoadPage(pdf.filePtr, pageIndex);
        if (pagePtr == IntPtr.Zero)
        {
            return null;
        }

        // Page sizes are in points and are truncated, so a 612.5 x 792 page renders at 612 x 792
        // pixels.
        width = (int)FPDF_GetPageWidth(pagePtr);
        height = (int)FPDF_GetPageHeight(pagePtr);

        // PDFium's row length: 3 bytes a pixel, rounded up to a multiple of 4 bytes. For example,
        // width 595 gives (1785 + 3) / 4 * 4 = 1788, and width 201 gives 604.
        int stride = (width * 3 + 3) / 4 * 4;

        // A null buffer and a stride of 0 make PDFium allocate the pixel memory itself.
        IntPtr bitmap = FPDFBitmap_CreateEx(width, height, FPDFBitmap_BGR, IntPtr.Zero, 0);
        if (bitmap != IntPtr.Zero)
        {
            // Paints the bitmap opaque white first, because rendering draws over the existing
            // pixels.
            FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
            // Renders with no rotation and no extra flags.
            FPDF_RenderPageBitmap(bitmap, pagePtr, 0, 0, width, height, 0, 0);
            IntPtr p = FPDFBitmap_GetBuffer(bitmap);
            result = new byte[stride * height];
            // Copies the pixels out before FPDFBitmap_Destroy frees the memory the bitmap owns.
            Marshal.Copy(p, result, 0, stride * height);
            FPDFBitmap_Destroy(bitmap);
        }

        // The page is closed whenever it was loaded, whether or not the bitmap was created.
        FPDF_ClosePage(pagePtr);
        return result;
    }

    public void closeDocument(PdfDocument pdf)
    {
        FPDF_CloseDocument(pdf.filePtr);
        if (pinnedFile.IsAllocated) pinnedFile.Free();
        // After this call the library is uninitialized, so this instance can open no further
        // documents.
        FPDF_DestroyLibrary();
    }

    public void SaveJpg(byte[] buffer,int width,int height,string path)
    {
        CompressRawtoJPEG(buffer, width, height, path);
    }
}
