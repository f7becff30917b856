/*
 * Wraps a native detection library with managed types laid out to match its memory. Callers start
 * it with InitAndRunEx, which checks the arguments, converts the host string to ASCII bytes and
 * passes host, port, mode and an optional callback to the native InitAndRun. Frames are then read
 * with ProcessDetectedFrameEx into a DetectionData whose pointers reference ObjectDetail and
 * TagDetail arrays, and InitDetectionData clears those arrays. ShutdownAndReleaseEx stops the
 * native side only if start-up succeeded.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using System.Text;
using System;

/// <summary>
/// SDK define
/// </summary>
public enum GET_DETECTION_DATA_MODE : int
{
    CALLBACK_MODE    = 0,  ///use SDK callback
    DEFAULT_MODE     = 1,  ///use SDK default mode
}

public enum SDK_OBJECT_CATEGORY : int
{
    SDK_OBJECT_UNDEFINED      = -1,  ///undefined
    SDK_OBJECT_FINGER         = 0 ,  ///finger
    SDK_OBJECT_RUN_SHOES      = 1 ,  ///run shoes
    SDK_OBJECT_DANCE_SHOES    = 2
}

public enum DICTATE_STATUS : int
{
    DICTATE_NOT_DETERMINED     = -1,  ///dictate not determined
    DICTATE_AHEAD              = 0 , ///dictate ahead
    DICTATE_RIGHT              = 1,  ///dictate right
    DICTATE_LEFT               = 2,  ///dictate left
    DICTATE_AWAY_FROM_CAMERA   = 3
}

/// <summary>
/// symbol tag define
/// SDK_TAG_START
/// SDK_TAG_END 
/// as we have not confirmed the specific data format we use, currently we do not use dictate_status related information.
/// </summary>
public enum SDK_TAG_TYPE : int
{
    SDK_TAG_UNDEFINED   = -1,  ///undefined
    SDK_TAG_START       =  0,  ///start symbol
    SDK_TAG_END         =  1   ///end symbol
}

public enum REPORT_MODE : int
{
    NORMAL_MODE      = 0,   ///normal mode
    BIG_POINT_MODE   = 1    ///badge mode
}

/// <summary>
/// struct and enum define
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public unsafe struct ObjectDetail
{
    /// <summary>
    /// fields
    /// </summary>
    public int id; //current object id which is tracked by tracking module
    public int type; //object detection module detection result
    public int status;///object detection module detection result
    /// <summary>
    /// A fixed buffer stores the 256 bytes inline, so the struct keeps one fixed size when native
    /// arrays of it are walked by pointer.
    /// </summary>
    public fixed byte type_description[256]; //object detection module detection result

    /// <summary>
    /// *|----------w
    /// *|
    /// *|
    /// *|
    /// *|
    /// *|
    /// *(cx,cy)----h
    /// </summary>
    public float cx; //center x of detected object
    public float cy; //center y of detected object
    public float w; //width of detected object
    public float h; //height of detected object
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct TagDetail
{
    public int id; //current tag id which is tracked by tracking module
    public int status;///tag detection module detection result
    public int type; //tag detection module detection result
    /// <summary>
    /// *|----------w
    /// *|
    /// *|
    /// *|
    /// *|
    /// *|
    /// *(cx,cy)----h
    /// </summary>
    public float cx; //center x of detected object
    public float cy; //center y of detected object
    public float w; //width of detected object
    public float h; //height of detected object
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public unsafe struct DetectionData
{
    public int objectsCount;        //object count
    public int tagsCount;           //tag count
    /// <summary>
    /// These are raw pointers into arrays held outside this struct, and objectsCount and tagsCount
    /// give the number of entries.
    /// </summary>
    public ObjectDetail* objects;   //members of ObjectDetail array
    public TagDetail* tags;         //members of Tag array
}

public unsafe class PQDetectionSDKTool
{
    /// <summary>
    /// Entry points are bound by export name with cdecl. A byte array is passed as a pointer to its
    /// bytes and a delegate as a function pointer.
    /// </summary>
    [DllImport("PQDetectionSDKTool", EntryPoint = "InitAndRun", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern int InitAndRun(byte[] hostIP, ushort port, int callbackMode, PFOnDetected OnDetected);

    [DllImport("PQDetectionSDKTool", EntryPoint = "ShutdownAndRelease", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern void ShutdownAndRelease();

    [DllImport("PQDetectionSDKTool", EntryPoint = "ProcessDetectedData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ProcessDetectedData(ref DetectionData detectionData);

    [DllImport("PQDetectionSDKTool", EntryPoint = "GetPlatFormInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern bool GetPlatFormInfo_Internal(ref DEVICE_PLATFORM_INFO device_info);

    [DllImport("PQDetectionSDKTool", EntryPoint = "ChangeRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern void ChangeRequest(bool openBigPointFilter);

    /// <summary>
    /// SDK members
    /// </summary>
    private bool m_initOK = false;

    private GET_DETECTION_DATA_MODE m_callbackMode = GET_DETECTION_DATA_MODE.CALLBACK_MODE;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PFOnDetected(DetectionData detectionData);
    /// <summary>
    /// Holding the delegate in a field keeps it reachable for the life of this object. That way the
    /// garbage collector does not free it while native code may still call it through its function
    /// pointer.
    /// </summary>
    private PFOnDetected m_onDetected = null;

    private byte[] m_baHostIP = null;

    private UInt16 m_port = 0;

    public PQDetectionSDKTool( )
    {
    }

    ~PQDetectionSDKTool()
    {
    }


    public void OnDetected(DetectionData detectionData )
    {
    }

    public bool GetPlatFormInfo(ref DEVICE_PLATFORM_INFO devicePlatformInfo)
    {
        return GetPlatFormInfo_Internal(ref devicePlatformInfo);
    }

    public int InitAndRunEx(string hostIP = "127.0.0.1", UInt16 port = 53607, GET_DETECTION_DATA_MODE callbackMode = GET_DETECTION_DATA_MODE.DEFAULT_MODE, PFOnDetected OnDetected = null)
    {
        int err = 0;
        // The checks run in order and return early: callback mode without a delegate gives 1, a
        // null or empty host gives 2 and port 0 gives 3. Mode and delegate are stored before the
        // host check.
        if(callbackMode == GET_DETECTION_DATA_MODE.CALLBACK_MODE && OnDetected == null)
        {
            return 1;
        }

        m_callbackMode = callbackMode;
        m_onDetected = OnDetected;

        if (hostIP == null || hostIP.Length == 0)
        {
            return 2;
        }

        byte[] hostIPUtf16 = new byte[hostIP.Length * 2 + 2];
        m_baHostIP = new byte[hostIP.Length + 1];

        // Converts UTF-16 to ASCII, which turns characters outside ASCII into '?', so a plain
        // numeric host string passes through unchanged, ended by the zero the native side reads to.
        Encoding ansi = Encoding.ASCII;
        Encoding utf16 = Encoding.Unicode;
        hostIPUtf16 = utf16.GetBytes(hostIP + "\0");
        m_baHostIP = Encoding.Convert(utf16, ansi, hostIPUtf16);

        if (port < 1 || port > 65535)
        {
            return 3;
        }
        m_port = port;

        // Any nonzero native result is returned as it is and leaves m_initOK false.
        err = InitAndRun(m_baHostIP, m_port, (int)m_callbackMode, m_onDetected);
        if ( err != 0)
        {
            return err;
        }
        m_initOK = true;

        return err;
    }

    public void ShutdownAndReleaseEx()
    {
        // Native shutdown is called only after a successful start. The flag is cleared either way,
        // so repeated calls do nothing more.
        if (m_initOK)
        {
            ShutdownAndRelease();
        }
        m_initOK = false;
    }

    /// <summary>
    /// The struct is passed by reference so the native side can write counts and pointers into it,
    /// and the native result code is returned unchanged.
    /// </summary>
    public int ProcessDetectedFrameEx(ref DetectionData detectionData )
    {
        return ProcessDetectedData(ref detectionData);
    }

    public void InitObjectDetail(ref ObjectDetail pObjectDetail)
    {
        // Uses -1 for id, status and type, the same value as the enums' undefined members.
        pObjectDetail.id = -1;
        pObjectDetail.status = -1;
        pObjectDetail.type = -1;
        // fixed pins the inline buffer so its 256 bytes can be zeroed through a pointer.
        fixed (byte* typeDescription = pObjectDetail.type_description)
        {
            if (typeDescription != null)
            {
                for (int i = 0; i < 256; i++)
                {
                    typeDescription[i] = 0;
                }
            }
        }
        pObjectDetail.cx = 0;
        pObjectDetail.cy = 0;
        pObjectDetail.w = 0;
        pObjectDetail.h = 0;
    }

    public void InitTagDetail(ref TagDetail pTagDetail)
    {
        pTagDetail.id = -1;
        pTagDetail.status = -1;
        pTagDetail.type = -1;
        pTagDetail.cx = 0;
        pTagDetail.cy = 0;
        pTagDetail.w = 0;
        pTagDetail.h = 0;
    }

    public void InitDetectionData(ref DetectionData detectionData)
    {
        detectionData.objectsCount = 0;
        // Writes 16 object entries and 4 tag entries regardless of the counts, so objects and tags
        // must each point to at least that many elements.
        for (int i = 0; i < 16; i++)
        {
            InitObjectDetail(ref detectionData.objects[i]);
        }

        detectionData.tagsCount = 0;
        for (int i = 0; i < 4; i++)
        {
            InitTagDetail(ref detectionData.tags[i]);
        }
    }
}
