/*
 * Drives an Android native PDFium bridge. A document is opened from a file descriptor that the
 * current Unity activity supplies, and the integer handle that comes back is stored in a
 * PdfDocument. Every native call on an open document locks that document's lockObject, so calls for one
 * document run one at a time. The native side renders pages straight to a file path and returns
 * page sizes as a JNI int array. Closing releases the native document and then asks the activity
 * to close its file.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class PdfCore
{
    /* for android only */
    #region Android
    AndroidJavaObject jo;
    IntPtr ptrClass;
    [DllImport("jniPdfium",EntryPoint = "OpenDocument")]
    private static extern int OpenDocument(int fd);

    [DllImport("jniPdfium", EntryPoint = "GetPageCount")]
    private static extern int GetPageCount(int ptr);

    [DllImport("jniPdfium", EntryPoint = "CloseDocument")]
    private static extern void CloseDocument(int ptr);

    [DllImport("jniPdfium", EntryPoint = "GetPageSize")]
    private static extern IntPtr GetPageSize(int ptr, int pageIndex);

    [DllImport("jniPdfium", EntryPoint = "getSize")]
    private static extern int getSize(int fd);

    [DllImport("jniPdfium", EntryPoint = "GetPage")]
    private static extern void GetPage(int ptr, int pageIndex, string path);

    [DllImport("jniPdfium", EntryPoint = "GetPageWithSize")]
    private static extern void GetPageWithSize(int ptr, int pageIndex, int width, int height, string path);

    [DllImport("jniPdfium", EntryPoint = "SetPageSize")]
    private static extern void SetPageSize(int w, int h, int a, int b, int c, int d);
    #endregion

    public PdfCore()
    {
        // Attaches the calling thread to the JVM so the activity lookup below works from any
        // thread.
        AndroidJNI.AttachCurrentThread();
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        isReady = false;
    }

    public string getPath()
    {
        // Looks up and calls the activity's Java method getPath, which takes no arguments and
        // returns a String, through raw JNI.
        IntPtr methodID = AndroidJNIHelper.GetMethodID(jo.GetRawClass(), "getPath", "()Ljava/lang/String;");
        return AndroidJNI.CallStringMethod(jo.GetRawObject(), methodID, null);
    }

    public void setPageSize(int w, int h, int a, int b, int c, int d)
    {
        SetPageSize(w, h, a, b, c, d);
    }

    int getFileDescriptor(string path)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Does a fresh activity lookup into a local that shadows the field jo.
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        return jo.Call<int>("getFileDescriptor", path);
    }
    public bool isReady;
    public void getPage(PdfDocument pdf, int pageIndex, string path)
    {
        isReady = false;
        lock (pdf.lockObject)
        {
            GetPage(pdf.docPtr, pageIndex, path);
        }
    }

    public void getPageWithSize(PdfDocument pdf, int pageIndex, int width, int height, string path)
    {
        lock(pdf.lockObject)
        {
            GetPageWithSize(pdf.docPtr, pageIndex, width, height, path);
        }
    }

    void myThread()
    {
    }

    public void getPageSize(PdfDocument pdf, int index, out int width, out int height)
    {
        width = height = 0;
        lock (pdf.lockObject)
        {
            IntPtr p = GetPageSize(pdf.docPtr, index);
            // Copies the native int array into managed memory. If it holds fewer than two values,
            // width and height stay 0.
            int[] d = AndroidJNIHelper.ConvertFromJNIArray<int[]>(p);

            if (d.Length >= 2)
            {
                width = d[0];
                height = d[1];
            }

            // Releases p as a JNI global reference after its values have been copied into d.
            AndroidJNI.DeleteGlobalRef(p);
        }
    }

    // 通过文件路径新建文档
    public PdfDocument newDocument(string path)
    {
        PdfDocument doc = new PdfDocument();

        doc.docPtr = OpenDocument(getFileDescriptor(path));
        // Zero or a negative value means the open failed. The document is still returned, so
        // callers must check docPtr themselves.
        if (doc.docPtr <= 0)
        {
            Debug.Log("load pdf failed");
        }

        return doc;
    }

    public int getPageCount(PdfDocument pdf)
    {
        lock (pdf.lockObject)
        {
            return GetPageCount(pdf.docPtr);
        }
    }

    // 关闭文档
    public void closeDocument(PdfDocument pdf)
    {
        lock (pdf.lockObject)
        {
            CloseDocument(pdf.docPtr);
        }
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // Asks the activity to close the file whose descriptor was handed to OpenDocument.
        jo.Call("FileClose");

    }
}
