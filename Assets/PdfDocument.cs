/*
 * Holds one open PDF's native handle (an int for the Android bridge, a pointer for direct PDFium),
 * a lock object and a map keyed by page index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PdfDocument
{
    public int docPtr;
    public IntPtr filePtr;
    public int Count;
    public int dpi;

    public Dictionary<int, long> Pages = new Dictionary<int, long>();

    public bool hasPage(int index)
    {
        return Pages.ContainsKey(index);
    }

    public UnityEngine.Object lockObject = new UnityEngine.Object();
}
