// Start of the server stand-ins (see README), on loopback only: `relay [port]` runs the phone
// relay (phones are typed on standard input), `files [root [apiPort filesPort]]` the content file
// server. Both stop at `quit`; at the end of input they keep serving.
using System;

public static class ServersProgram
{
    public static int Main(string[] args)
    {
        string kind = args.Length > 0 ? args[0] : "";
        if (kind == "relay")
        {
            var relay = new PhoneRelay(args.Length > 1 ? int.Parse(args[1]) : 3392, Print);
            relay.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                relay.Command(line);
            }
            if (line == null)
            {
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            relay.Stop();
            return 0;
        }
        if (kind == "files")
        {
            var files = new FileServer(args.Length > 1 ? args[1] : "nginx/html/img", Print,
                args.Length > 2 ? int.Parse(args[2]) : 3391, args.Length > 3 ? int.Parse(args[3]) : 3393);
            files.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
            }
            if (line == null)
            {
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            files.Stop();
            return 0;
        }
        Console.Error.WriteLine("usage: Servers.exe relay [port] | files [root [apiPort filesPort]]");
        return 2;
    }

    static void Print(string line)
    {
        lock (typeof(ServersProgram))
        {
            Console.WriteLine(line);
        }
    }
}
