using System;
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace RALNOLIO.Multitouch.Client
{
    // State object for receiving data from remote device.
    internal class StateObject
    {
        // Client socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 4096;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
    }


    internal class SocketClient
    {
        #region Constructors
        public SocketClient()
        {
            Sock = null;
        }
        #endregion

        #region Events

        public event ConnectEventHandler OnConnect;
        public event ConnectErrorEventHandler OnConnectError;
        public event CloseEventHandler OnClose;
        public event DataReceivedEventHandler OnDataReceived;
        public event DataSendEventHandler OnDataSended;
        #endregion

        #region Public Properties

        public bool IsConnected
        {
            get
            {
                return Sock == null ? false : Sock.Connected;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The address and port arguments are ignored; the values always come from TouchOptions.
        /// </summary>
        public void Connect(string address, int port)
        {
            try
            {
                IPAddress ip = IPAddress.Parse(TouchOptions.IP_Address);
                IPEndPoint endPoint = new IPEndPoint(ip, TouchOptions.Port);
                //create the socket instance
                this.Sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // Completion runs in ConnectOrNotCallback on a thread-pool thread.
                this.Sock.BeginConnect(endPoint, new AsyncCallback(ConnectOrNotCallback), this.Sock);
            }
            catch (Exception)
            {
                if (OnConnectError != null)
                {
                    OnConnectError(this, new SocketEventArgs(this.Sock));
                }
            }
        }


        private void ConnectOrNotCallback(IAsyncResult ar)
        {
            try
            {
                Socket s = (Socket)ar.AsyncState;
                s.EndConnect(ar);
                if (OnConnect != null)
                {
                    // The handlers run on the socket callback thread, not the main thread.
                    OnConnect(this, new SocketEventArgs(this.Sock));
                }
            }
            catch (Exception)
            {
                if (OnConnectError != null)
                {
                    OnConnectError(this, new SocketEventArgs(this.Sock));
                }
            }
            return;
        }

        /// <summary>
        /// A single receive of at most 4096 bytes. The caller has to call again to keep reading,
        /// and a message may be split across reads.
        /// </summary>
        public void Receive()
        {
            try
            {
                // Create the state object.
                StateObject state = new StateObject();
                state.workSocket = Sock;

                // Begin receiving the data from the remote device.
                Sock.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception)
            {
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket s = state.workSocket;
            try
            {
                string content = string.Empty;

                // Read received data
                int bytesRead = s.EndReceive(ar);

                // Zero bytes means the peer closed the connection; OnClose is raised and no
                // further receive is started.
                if (bytesRead > 0)
                {
                    // There might be more data, so store the data received so far.
                    content += Encoding.ASCII.GetString(state.buffer, 0, bytesRead);
                    //send the datas to main thread.
                    if (OnDataReceived != null)
                    {
                        OnDataReceived.Invoke(this, new DataReceivedEventArgs(content, Sock));
                    }
                }
                else if (OnClose != null)
                {
                    OnClose(this, new SocketEventArgs(s));
                }
            }
            catch (Exception)
            {
                if (OnClose != null)
                {
                    OnClose(this, new SocketEventArgs(s));
                }
            }
        }

        /// <summary>
        /// send the string to remote server.  .
        /// </summary>
        /// <param name="str">string need to be sent.</param>
        public bool Send(string str)
        {
            // Returns false only when there is no socket or BeginSend throws. A later failure
            // inside the send raises no OnDataSended.
            if (Sock != null)
            {
                try
                {
                    byte[] byteBuffer = Encoding.ASCII.GetBytes(str);
                    Sock.BeginSend(byteBuffer, 0, byteBuffer.Length, 0,
                        new AsyncCallback(SendCallback), this.Sock);

                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only a send that completes raises OnDataSended.
        /// </summary>
        private void SendCallback(IAsyncResult ar)      
        {
            try
            {
                ((Socket)ar.AsyncState).EndSend(ar);
            }
            catch (Exception)
            {
                return;
            }
            if (OnDataSended != null)
            {
                OnDataSended.Invoke(this, new SocketEventArgs(this.Sock));
            }
        }

        public void Close()
        {
            if (Sock != null)
            {
                try
                {
                    Sock.Close();
                }
                catch (Exception)
                {
                }
            }
            Sock = null;

        }
        #endregion

        #region Private Member Variables

        /// <summary>
        /// the socket instance.
        /// </summary>
        private Socket Sock;
        #endregion
    }//*end class SocketClient *//
}
