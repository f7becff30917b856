/*
 * Protocol-level types for the touch client: connect request codes, socket event delegate
 * signatures, wire format variants, and the raw blob record of action, position and size.
 */
using System.Security.Cryptography;

namespace RALNOLIO.Multitouch.Client
{
    public enum ConnectRequestType
    {
        /// <summary>
        /// RQST_RAWDATA_ALL follows implicitly as 0x02.
        /// </summary>
        RQST_RAWDATA_INSIDE = 0x01,
        RQST_RAWDATA_ALL,
    }

    internal delegate void ConnectEventHandler     (object sender, SocketEventArgs        e);
    internal delegate void ConnectErrorEventHandler(object sender, SocketEventArgs        e);
    internal delegate void DataSendEventHandler    (object sender, SocketEventArgs        e);
    internal delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs  e);
    internal delegate void CloseEventHandler       (object sender, SocketEventArgs        e);


    enum SocketProtocolFormat
    {
        Format0,
        Format1,
        Format0x0102,
    }

    /// <summary>
    /// All five fields are ints in declaration order; the action code is not typed by an enum here.
    /// </summary>
    struct RawBlobStruct
    {
        public int action;
        public int x;
        public int y;
        public int w;
        public int h;
    }
}
