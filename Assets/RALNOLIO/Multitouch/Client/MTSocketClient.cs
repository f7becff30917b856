/*
 * Connects to a touch server over TCP through SocketClient and turns its XML messages into touch
 * frames, resolution updates and device info updates. Init runs Connect on its own thread. Once
 * connected, the client sends a move threshold, and the completion of that send starts the first
 * receive. The first reply is read as server information. The data handler is then swapped for the
 * touch handler, and servers not marked old are also sent a request plus a resolution setting or
 * query. Touch text is buffered in DataStr and split on '\0'. Each piece is loaded into the shared
 * XmlData and dispatched by ParseTouchDatas, and each handler starts the next receive itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace RALNOLIO.Multitouch.Client
{
    internal class MTSocketClient : MTDataClient
    {
        #region Private Member Variables
        /// <summary>
        /// Created by the first Connect and reused by later ones; Close sets it back to null.
        /// </summary>
        private SocketClient SOCKET = null;
        private XmlDocument XmlData = null;
        /// <summary>
        /// The same instance is cleared and refilled for every frame and passed to
        /// UpdateFrameTouchData each time.
        /// </summary>
        private Collection<int[]> TouchCollections = new Collection<int[]>();

        /// <summary>
        /// Holds received text that no '\0' has ended yet, so a message split across two receives
        /// is joined before parsing.
        /// </summary>
        private string DataStr = string.Empty;

        #endregion

        #region Constructors/Initialization

        public MTSocketClient()
        {
            SOCKET = null;
            XmlData = new XmlDocument();
            TouchCollections = new Collection<int[]>();
        }

        public override void Init()
        {
            base.Init();

            try
            {
                XmlData.RemoveAll();


                // Connect runs on a separate thread named SocketThread, so Init returns without
                // waiting on it.
                System.Threading.Thread thread = new System.Threading.Thread(Connect);
                thread.Name = "SocketThread";
                thread.Start();
            }
            catch (Exception)
            {
            }
        }

        public override void Dispose()
        {
            Close();
            base.Dispose();
        }

        #endregion

        #region Socket Connection

        private void Connect()
        {
            try
            {
                // Handlers are attached only when the SocketClient is created, so a repeated
                // Connect reconnects without subscribing them twice.
                if (SOCKET == null)
                {
                    SOCKET = new SocketClient();
                    SOCKET.OnDataReceived += new DataReceivedEventHandler(SOCKET_OnServerInfoDataReceived);
                    SOCKET.OnDataSended += new DataSendEventHandler(SOCKET_OnDataSended);
                    SOCKET.OnConnect += new ConnectEventHandler(SOCKET_OnConnect);
                    SOCKET.OnConnectError += new ConnectErrorEventHandler(SOCKET_OnConnectError);
                    SOCKET.OnClose += new CloseEventHandler(SOCKET_OnClose);
                }
                //do socket connect
                SOCKET.Connect(TouchOptions.IP_Address, TouchOptions.Port);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }


        void SOCKET_OnConnect(object sender, SocketEventArgs e)
        {
            // This first message is what starts the handshake: its completed send raises
            // OnDataSended, which starts the receive that reads the server information.
            SOCKET.Send(MTSocketServer.Instance.GetMoveThresholdString());
        }

        void SOCKET_OnDataSended(object sender, SocketEventArgs e)
        {
            SOCKET.Receive();
        }

        private bool ConvertStringToXML(string text)
        {
            // Clearing first means a failed load leaves an empty document rather than the previous
            // message.
            XmlData.RemoveAll();

            try { XmlData.LoadXml(text); }
            catch (Exception) { return false; }

            return true;
        }

        #region Server Infomation Callback
        private void SOCKET_OnServerInfoDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Only this first received chunk is read as server information; the handler is swapped
            // below whether parsing succeeded or not.
            if (ConvertStringToXML(e.Text))
            {
                if (MTSocketServer.Instance.ParserXml2ServerInfor(XmlData))
                {
                }
            }

            // remove the server info receive event.
            SOCKET.OnDataReceived -= new DataReceivedEventHandler(SOCKET_OnServerInfoDataReceived);
            SOCKET.OnDataReceived += new DataReceivedEventHandler(SOCKET_OnTouchDataReceived);

            // Newer servers get the raw data request plus either a resolution setting or a
            // resolution query. Older servers get nothing more; for both the next Receive reads
            // touch data.
            if (!MTSocketServer.Instance.isOldVersion)
            {
                //for new format server infomation request.
                SOCKET.OnDataSended -= new DataSendEventHandler(SOCKET_OnDataSended);
                // OnDataSended was removed just before, so these sends start no receives of their
                // own and the Receive below is the only read started here.
                SOCKET.Send(MTSocketServer.Instance.GetRequestString());
                // With TO_SET_RAWDATA_RESOLUTION set, the client sends its own resolution.
                // Otherwise it asks the server, and ParseTouchDatas handles the reply under the
                // name resolution.
                if ( TouchOptions.TO_SET_RAWDATA_RESOLUTION )
                {
                    SOCKET.Send( MTSocketServer.Instance.SetRawDataResolutionString() );
                }
                else
                {
                    SOCKET.Send( MTSocketServer.Instance.GetServerResolutionString() );
                }
                
                SOCKET.Receive();
            }
            else
            {
                //for old format server infomation request.
                SOCKET.Receive();
            }
        }
        #endregion

        #region Touch Events
        private void SOCKET_OnTouchDataReceived(object sender, DataReceivedEventArgs e)
        {

            DataStr += e.Text;
            if (!string.IsNullOrEmpty(DataStr))
            {
                // Each '\0' ends one XML message. Example: DataStr "<a/>\0<b" gives pos 4, so
                // "<a/>" is parsed, 5 chars are removed, and "<b" waits for the next receive.
                int pos = DataStr.IndexOf('\0');
                // An empty message (a '\0' at pos 0) fails to parse and is removed like any other.
                while (pos >= 0)
                {
                    string sub = DataStr.Substring(0, pos);
                    if (ConvertStringToXML(sub))
                    {
                        ParseTouchDatas();
                    }

                    try
                    {
                        if (pos + 1 <= DataStr.Length)
                        {
                            DataStr = DataStr.Remove(0, pos + 1);
                        }
                        else
                        {
                            DataStr = string.Empty;
                        }
                    }
                    catch
                    {   
                        DataStr = string.Empty;
                    }
                    pos = DataStr.IndexOf('\0');
                }
            }
             
            // The next read starts only after this chunk is fully handled, so DataStr and XmlData
            // are not touched by two of these callbacks at once.
            SOCKET.Receive();
        }
         #region Parse the Touch Data

        private void ParseTouchDatas()
        {
            TouchCollections.Clear();

            // Walks the document's top-level nodes and dispatches on each one's name attribute:
            // frame, resolution or information.
            XmlNodeList nodes = this.XmlData.ChildNodes;
            for (int i = 0; i < nodes.Count; ++i)
            {
                XmlNode node = nodes.Item(i);
                if (node.Attributes["name"] != null)
                {
                    string name = node.Attributes["name"].Value;
                    if ( name == "frame")
                    {
                        XmlNodeList argumentsNodes = node.SelectNodes("arguments")[0].ChildNodes;
                        try
                        {
                            
                            // The third child of arguments holds one property element per touch.
                            XmlNode objectNode = argumentsNodes.Item(2);
                            XmlNodeList propertyNodes = objectNode.SelectNodes("property");

                            for (int pindex = 0; pindex < propertyNodes.Count; ++pindex)
                            {
                                XmlNode propertyNode = propertyNodes.Item(pindex);
                                XmlNodeList valueNodes = propertyNode.SelectNodes("array")[0].ChildNodes;
                                // Each touch is an array of six integers, the first being its id.
                                int[] touchData = new int[6];
                                touchData[0] = int.Parse(valueNodes[0].InnerText);
                                // Ids outside 0 to INPUT_COUNT_UPPERLIMIT - 1, which is the size
                                // of RawBlob.rawTouchBlobs, drop only that touch. Example: with a
                                // limit of 10, id 10 is skipped.
                                if (touchData[0] < 0 || touchData[0] >= TouchOptions.INPUT_COUNT_UPPERLIMIT)
                                    continue;
                                for (int valueIndex = 1; valueIndex < 6; valueIndex++)
                                {
                                    touchData[valueIndex] = int.Parse(valueNodes[valueIndex].InnerText);
                                }
                                TouchCollections.Add(touchData);
                            }
                        }
                        catch ( Exception )
                        {
                            
                            // A parse error skips UpdateFrameTouchData for this frame and moves on
                            // to the next top-level node. Touches already added stay in
                            // TouchCollections until the next Clear.
                            continue;
                        }
                        // Called once per frame node with every valid touch; a frame with no
                        // property elements still calls it with an empty collection.
                        UpdateFrameTouchData(0,0,TouchCollections);
                    }
                    else if (name == "resolution")
                    {
                        // When the client set the resolution itself, resolution replies from the
                        // server are ignored.
                        if ( !TouchOptions.TO_SET_RAWDATA_RESOLUTION )
                        {
                            int x, y;
                            x = 0; y = 0;
                            if (MTSocketServer.Instance.ParserXml2Resolution(XmlData, ref x, ref y))
                            {
                                TouchEntry.OnResolutionUpdate(x, y);
                            }
                        }
                        
                    }
                    else if ( name == "information")
                    {
                        int x, y;
                        x = 0; y = 0;
                        string sn = string.Empty;
                        // The serial number and the two integers reach TouchEntry only when
                        // MTSocketServer parses them successfully.
                        if (MTSocketServer.Instance.ParserXml2DeviceInfo(XmlData, ref sn , ref x, ref y))
                        {
                            TouchEntry.OnDeviceInfoUpdate(sn, x, y);
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Connection errors and closes trigger no action in this class, and nothing here
        /// reconnects.
        /// </summary>
        void SOCKET_OnConnectError(object sender, SocketEventArgs e)
        {
        }

        void SOCKET_OnClose(object sender, SocketEventArgs e)
        {
            
        }

        #endregion

        #region Close

        public void Close()
        {
            // Handlers are removed before the socket closes, so callbacks raised by the close no
            // longer reach this object.
            if (SOCKET != null)
            {
                SOCKET.OnDataReceived -= new DataReceivedEventHandler(SOCKET_OnServerInfoDataReceived);
                SOCKET.OnDataReceived -= new DataReceivedEventHandler(SOCKET_OnTouchDataReceived);
                SOCKET.OnDataSended -= new DataSendEventHandler(SOCKET_OnDataSended);
                SOCKET.OnConnect -= new ConnectEventHandler(SOCKET_OnConnect);
                SOCKET.OnConnectError -= new ConnectErrorEventHandler(SOCKET_OnConnectError);
                SOCKET.OnClose -= new CloseEventHandler(SOCKET_OnClose);
                SOCKET.Close();
            }
            // With the field null, a later Connect builds a fresh SocketClient and subscribes its
            // handlers again.
            SOCKET = null;
        }
        #endregion

    }//*end class MTSocketClient *//
}
