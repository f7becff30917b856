// Stand-in for the phone relay server (`pqtable_server_release`, TCP 3392), on loopback only.
// Tables connect and send UTF-8 JSON messages, each ending in "pqend":
//   {"tableid":N,"tablename":S}                  the table says who it is
//   {"table":{"sendToId":P,"message":M}}          M goes to phone P
//   {"table_brocast":M}                           M goes to every phone
// What goes to phones is printed. Phones are typed: `phone P JSON` sends JSON as phone P to the
// first table still connected, framed as PQMLSocket reads it: sender id (ushort), two unused
// bytes, body length (ushort), then the UTF-8 JSON.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

public class PhoneRelay
{
    class Table
    {
        public TcpClient client;
        public int number;
        public string name;
    }

    readonly int port;
    readonly Action<string> print;
    readonly List<Table> tables = new List<Table>();
    TcpListener listener;
    int connections;

    public PhoneRelay(int port, Action<string> print)
    {
        this.port = port;
        this.print = print;
    }

    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        print("relay: listening on 127.0.0.1:" + port);
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Stop();
        lock (tables)
        {
            foreach (Table t in tables)
            {
                t.client.Close();
            }
            tables.Clear();
        }
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                Table t = new Table { client = listener.AcceptTcpClient() };
                lock (tables)
                {
                    t.number = ++connections;
                    tables.Add(t);
                }
                t.name = "table#" + t.number;
                print("relay: " + t.name + " connected");
                new Thread(() => Receive(t)) { IsBackground = true }.Start();
            }
        }
        catch (Exception)
        {
            // The listener was stopped.
        }
    }

    void Receive(Table t)
    {
        Decoder utf8 = Encoding.UTF8.GetDecoder();
        StringBuilder text = new StringBuilder();
        byte[] buffer = new byte[4096];
        char[] chars = new char[4096];
        try
        {
            int n;
            while ((n = t.client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
            {
                int c = utf8.GetChars(buffer, 0, n, chars, 0);
                text.Append(chars, 0, c);
                string all = text.ToString();
                int end;
                while ((end = all.IndexOf("pqend", StringComparison.Ordinal)) >= 0)
                {
                    Handle(t, all.Substring(0, end));
                    all = all.Substring(end + 5);
                }
                text.Clear().Append(all);
            }
        }
        catch (Exception)
        {
            // The connection broke or the relay stopped.
        }
        lock (tables)
        {
            tables.Remove(t);
        }
        t.client.Close();
        print("relay: " + t.name + " gone");
    }

    void Handle(Table t, string json)
    {
        JsonData data;
        try
        {
            data = JsonMapper.ToObject(json);
        }
        catch (Exception e)
        {
            print("relay: " + t.name + " sent bad JSON (" + e.Message + "): " + json);
            return;
        }
        if (data.ContainsKey("tableid"))
        {
            t.name = "table " + data["tableid"].ToJson();
            print("relay: " + t.name + " online, name " + (data.ContainsKey("tablename") ? (string)data["tablename"] : "(none)"));
        }
        else if (data.ContainsKey("table"))
        {
            print(t.name + " -> phone " + data["table"]["sendToId"].ToJson() + ": " + data["table"]["message"].ToJson());
        }
        else if (data.ContainsKey("table_brocast"))
        {
            print(t.name + " -> all phones: " + data["table_brocast"].ToJson());
        }
        else
        {
            print("relay: " + t.name + " sent " + json);
        }
    }

    // `phone P JSON`: sends JSON as phone P. False when the line is not such a command or no
    // table is connected.
    public bool Command(string line)
    {
        string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        ushort phone;
        if (w.Length < 3 || w[0] != "phone" || !ushort.TryParse(w[1], out phone))
        {
            if (line.Trim().Length > 0)
            {
                print("relay: ! type `phone ID JSON`");
            }
            return false;
        }
        byte[] body = Encoding.UTF8.GetBytes(w[2]);
        byte[] frame = new byte[6 + body.Length];
        BitConverter.GetBytes(phone).CopyTo(frame, 0);
        BitConverter.GetBytes((ushort)body.Length).CopyTo(frame, 4);
        body.CopyTo(frame, 6);
        Table to;
        lock (tables)
        {
            to = tables.Count > 0 ? tables[0] : null;
        }
        if (to == null)
        {
            print("relay: ! no table connected");
            return false;
        }
        try
        {
            to.client.GetStream().Write(frame, 0, frame.Length);
        }
        catch (Exception e)
        {
            print("relay: ! " + e.Message);
            return false;
        }
        print("phone " + phone + " -> " + to.name + ": " + w[2]);
        return true;
    }
}
