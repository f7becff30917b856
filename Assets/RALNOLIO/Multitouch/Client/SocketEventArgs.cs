/*
 * Event argument types for SocketClient's events. SocketEventArgs carries the socket, and
 * DataReceivedEventArgs adds the received text, which SocketClient decodes as ASCII.
 */
using System;
using System.Net.Sockets;

namespace RALNOLIO.Multitouch.Client
{
    internal class DataReceivedEventArgs : SocketEventArgs
    {
        private string text;
        public DataReceivedEventArgs(string text, Socket socket)
            : base(socket)
        {
            this.text = text;
        }

        public string Text
        {
            get { return this.text; }
        }
    }

    internal class SocketEventArgs : EventArgs
    {
        private Socket socket;
        public SocketEventArgs(Socket socket)
        {
            this.socket = socket;
        }

        public Socket Socket
        {
            get { return this.socket; }
        }
    }
}
