/*
 * Interop layout of the detection device's platform info, and the types of the objects it
 * detects.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public struct DEVICE_PLATFORM_INFO
{
    /// <summary>
    /// Marshalled as a fixed inline character buffer of 14, so longer serials are cut off in the
    /// copy.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
    public string SN;
    public int w;
    public int h;
}

public enum ObjectType : int
{
    SHOE_0 = 0,
    SHOE_1 = 1,
    JUICE_0 = 2,
    JUICE_1 = 3,
    CAR_0 = 4,
    CAR_1 = 5,
    BOTTLE_0 = 6,
    BOTTLE_1 = 7,
    INTERACTOR_TYPE = 8,
    NORMAL_CUP_0 = 9,
    SMARTPHONE = 10,
    UNKNOWN = 32,
    NHUA_CAR_TYPE2 = CAR_0,
    SHOE_IXROVEL = SHOE_0
}
