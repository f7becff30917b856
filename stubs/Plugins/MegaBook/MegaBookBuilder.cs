// Stand-in for the MegaBook plug-in's MegaBookBuilder and MegaBookPageParams (page state and page turning, no mesh).
using System;
using System.Collections.Generic;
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
/// The leaves come from MegaBookMgr; UpdateWithDir and UpdateFromPdf (the project's additions to
/// the builder) rebuild them from a folder of pictures or from a PDF, two sides per leaf.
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
    /// The leaves MegaBookMgr paired from the Books folder when the book scene was prepared.
    /// </summary>
    private void Start()
    {
        List<MegaBookPageParams> made = MegaBookMgr._Instance.getParams();
        if (made != null)
        {
            pages = new List<MegaBookPageParams>(made);
        }
    }

    /// <summary>
    /// Builds the leaves from the folder's pictures, paired by MegaBookMgr's page logic.
    /// </summary>
    public void UpdateWithDir(string dirPath)
    {
        List<MegaBookPageParams> made = MegaBookMgr._Instance.getParams();
        if (made == null)
        {
            return;
        }
        made.Clear();
        MegaBookMgr._Instance.UpdateWithDir(dirPath);
        rebuild(new List<MegaBookPageParams>(made));
    }

    /// <summary>
    /// Renders every page of the PDF through PdfCore2 (PDFium, one pixel per point) and builds
    /// the leaves from them, two sides per leaf. MegaBookMgr's PDF tip shows while it renders.
    /// </summary>
    public void UpdateFromPdf(string pdfPath)
    {
        MegaBookMgr._Instance.ChangePdfVisible(true);
        PdfCore2 core = new PdfCore2();
        PdfDocument document = core.newDocument(pdfPath);
        if (document == null || document.filePtr == IntPtr.Zero)
        {
            Debug.LogError("MegaBook: cannot read PDF " + pdfPath);
            MegaBookMgr._Instance.ChangePdfVisible(false);
            return;
        }
        List<MegaBookPageParams> leaves = new List<MegaBookPageParams>();
        int count = core.getPageCount(document);
        for (int i = 0; i < count; i++)
        {
            int width, height;
            Texture2D side = bgrTexture(core.getPage(document, i, out width, out height), width, height);
            if (i % 2 == 0)
            {
                leaves.Add(new MegaBookPageParams());
                leaves[leaves.Count - 1].front = side;
            }
            else
            {
                leaves[leaves.Count - 1].back = side;
            }
        }
        core.closeDocument(document);
        rebuild(leaves);
        MegaBookMgr._Instance.ChangePdfVisible(false);
    }

    // PDFium's BGR bitmap: rows top to bottom, 3 bytes a pixel, each row padded to 4 bytes.
    private static Texture2D bgrTexture(byte[] pixels, int width, int height)
    {
        Texture2D texture = new Texture2D(Math.Max(1, width), Math.Max(1, height), TextureFormat.RGB24, false);
        int stride = (width * 3 + 3) / 4 * 4;
        for (int y = 0; pixels != null && y < height; y++)
        {
            int row = (height - 1 - y) * stride;
            for (int x = 0; x < width; x++)
            {
                int p = row + x * 3;
                texture.SetPixel(x, y, new Color(pixels[p + 2] / 255f, pixels[p + 1] / 255f, pixels[p] / 255f, 1f));
            }
        }
        texture.Apply();
        return texture;
    }

    private void rebuild(List<MegaBookPageParams> leaves)
    {
        pages = leaves;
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
