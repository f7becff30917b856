// Stand-in for the multi-touch frame server the RALNOLIO.Multitouch client connects to (loopback only).
// Protocol, from the client's code: ASCII XML messages, each ending in '\0'. The client sends
// send_threshold; the server answers with its version; a new server (version >= 1.9) then gets
// send_request and get_resolution (or set_rawdata_resolution) and answers with its resolution and
// device information. Each typed finger is sent as a frame: arguments [frame id, time, object of
// properties], each property an array id, action (0 down, 1 move, 2 up), x, y, w, h.
// Run: mono bin/TouchFrameServer.exe [--port N] [--version MAJOR.MINOR] [--resolution WxH]
//      [--sn SERIAL] [--size WxH]; then type `touch down|move|up ID X Y [W H]` (pixels of the
// resolution, origin top left) and `quit`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

/// <summary>
/// Serves one loopback client at a time: each new connection closes the previous socket and clears
/// the handshake flag and the remembered fingers. A read thread splits the incoming ASCII text at
/// '\0' and answers each XML message by its name attribute. Touch sends frames only once
/// send_threshold (old versions) or a resolution request (new versions) has completed the
/// handshake. Main reads flag pairs, then typed commands from standard input.
/// </summary>
public class TouchFrameServer
{
    public int Port = 21555;
    public int Major = 1, Minor = 9, Release = 0, Build = 0;
    public int ResolutionX = 3840, ResolutionY = 2160;
    public string SerialNumber = "AB55123";
    public int PhysicalWidth = 1210, PhysicalHeight = 680;

    // Names of the messages received from the client, in order.
    public readonly List<string> Received = new List<string>();

    private TcpListener listener;
    private Socket client;
    private bool handshaken;
    private int frameId;
    private readonly SortedDictionary<int, int[]> fingers = new SortedDictionary<int, int[]>();
    private readonly object gate = new object();

    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Log("listening on 127.0.0.1:" + Port + ", version " + Major + "." + Minor);
        Thread t = new Thread(AcceptLoop);
        t.IsBackground = true;
        t.Start();
    }

    public void Stop()
    {
        listener.Stop();
        lock (gate)
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }
    }

    // Sends one frame to the connected client once its handshake is done: the typed finger with its
    // action and every other finger still down as a move at its last place, as a touch frame does.
    public bool Touch(int action, int id, int x, int y, int w, int h)
    {
        lock (gate)
        {
            if (client == null || !handshaken)
            {
                return false;
            }
        }
        StringBuilder rows = new StringBuilder(Row(id, action, x, y, w, h));
        foreach (KeyValuePair<int, int[]> finger in fingers)
        {
            if (finger.Key != id)
            {
                rows.Append(Row(finger.Key, 1, finger.Value[0], finger.Value[1], finger.Value[2], finger.Value[3]));
            }
        }
        if (action == 2)
        {
            fingers.Remove(id);
        }
        else
        {
            fingers[id] = new[] { x, y, w, h };
        }
        return SendRaw("<invoke name=\"frame\" returntype=\"xml\"><arguments><number>" + (frameId++) + "</number><number>"
            + Environment.TickCount + "</number><object>" + rows + "</object></arguments></invoke>\0");
    }

    private static string Row(int id, int action, int x, int y, int w, int h)
    {
        return "<property id=\"" + id + "\"><array><number>" + id + "</number><number>" + action + "</number><number>"
            + x + "</number><number>" + y + "</number><number>" + w + "</number><number>" + h + "</number></array></property>";
    }

    public bool SendRaw(string text)
    {
        lock (gate)
        {
            if (client == null)
            {
                return false;
            }
            try
            {
                client.Send(Encoding.ASCII.GetBytes(text));
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    private void AcceptLoop()
    {
        while (true)
        {
            Socket s;
            try
            {
                s = listener.AcceptSocket();
            }
            catch (Exception)
            {
                return;
            }
            lock (gate)
            {
                if (client != null)
                {
                    client.Close();
                }
                client = s;
                handshaken = false;
                fingers.Clear();
            }
            Log("client connected");
            Thread t = new Thread(() => ReadLoop(s));
            t.IsBackground = true;
            t.Start();
        }
    }

    private void ReadLoop(Socket s)
    {
        byte[] buffer = new byte[4096];
        StringBuilder pending = new StringBuilder();
        while (true)
        {
            int n;
            try
            {
                n = s.Receive(buffer);
            }
            catch (Exception)
            {
                n = 0;
            }
            if (n <= 0)
            {
                Log("client gone");
                return;
            }
            pending.Append(Encoding.ASCII.GetString(buffer, 0, n));
            string all = pending.ToString();
            int end;
            while ((end = all.IndexOf('\0')) >= 0)
            {
                string message = all.Substring(0, end);
                all = all.Substring(end + 1);
                if (message.Length > 0)
                {
                    Handle(message);
                }
            }
            pending.Length = 0;
            pending.Append(all);
        }
    }

    private void Handle(string message)
    {
        XmlDocument xml = new XmlDocument();
        try
        {
            xml.LoadXml(message);
        }
        catch (XmlException)
        {
            Log("bad message: " + message);
            return;
        }
        string name = xml.DocumentElement.GetAttribute("name");
        lock (gate)
        {
            Received.Add(name);
        }
        Log("<- " + name);
        bool isOld = !(Major >= 1 && Minor > 8);
        switch (name)
        {
            case "send_threshold":
                SendRaw("<invoke name=\"version\" returntype=\"xml\"><arguments><number>" + Major + "</number><number>" + Minor
                    + "</number><number>" + Release + "</number><number>" + Build + "</number><string>20120817</string></arguments></invoke>\0");
                if (isOld)
                {
                    handshaken = true;
                }
                break;
            case "get_resolution":
                SendResolutionAndInformation(ResolutionX, ResolutionY);
                break;
            case "set_rawdata_resolution":
                XmlNodeList props = xml.DocumentElement.SelectNodes("arguments/object/property");
                int x = ResolutionX, y = ResolutionY;
                foreach (XmlNode p in props)
                {
                    if (p.Attributes["id"].Value == "x") x = int.Parse(p.InnerText, CultureInfo.InvariantCulture);
                    if (p.Attributes["id"].Value == "y") y = int.Parse(p.InnerText, CultureInfo.InvariantCulture);
                }
                ResolutionX = x;
                ResolutionY = y;
                SendResolutionAndInformation(x, y);
                break;
        }
    }

    private void SendResolutionAndInformation(int x, int y)
    {
        SendRaw("<invoke name=\"resolution\" returntype=\"xml\"><arguments><object><property id=\"x\"><number>" + x
            + "</number></property><property id=\"y\"><number>" + y + "</number></property></object></arguments></invoke>\0");
        SendRaw("<invoke name=\"information\" returntype=\"xml\"><arguments><number>" + PhysicalWidth + "</number><number>"
            + PhysicalHeight + "</number><string>" + SerialNumber + "</string></arguments></invoke>\0");
        Log("-> resolution " + x + "x" + y + ", information " + SerialNumber + " " + PhysicalWidth + "x" + PhysicalHeight);
        handshaken = true;
    }

    private static void Log(string text)
    {
        Console.WriteLine("touch frame server: " + text);
    }

    public static int Main(string[] args)
    {
        TouchFrameServer server = new TouchFrameServer();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string v = args[i + 1];
            string[] pair = v.Split('x', '.');
            switch (args[i])
            {
                case "--port": server.Port = int.Parse(v); break;
                case "--version": server.Major = int.Parse(pair[0]); server.Minor = int.Parse(pair[1]); break;
                case "--resolution": server.ResolutionX = int.Parse(pair[0]); server.ResolutionY = int.Parse(pair[1]); break;
                case "--sn": server.SerialNumber = v; break;
                case "--size": server.PhysicalWidth = int.Parse(pair[0]); server.PhysicalHeight = int.Parse(pair[1]); break;
            }
        }
        server.Start();
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#"))
            {
                continue;
            }
            if (w[0] == "quit")
            {
                break;
            }
            if (w[0] == "wait" && w.Length > 1)
            {
                Thread.Sleep((int)(double.Parse(w[1], CultureInfo.InvariantCulture) * 1000));
                continue;
            }
            if (w[0] == "touch" && w.Length >= 5)
            {
                int action = w[1] == "down" ? 0 : w[1] == "move" ? 1 : 2;
                int wd = w.Length > 5 ? int.Parse(w[5]) : 20, ht = w.Length > 6 ? int.Parse(w[6]) : 20;
                if (!server.Touch(action, int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]), wd, ht))
                {
                    Console.WriteLine("! no client");
                }
                continue;
            }
            Console.WriteLine("! unknown command: " + w[0]);
        }
        server.Stop();
        return 0;
    }
}
