// Stand-in for the content file server, on loopback only. Files live in <root>/<tableId>/
// (the table's nginx/html/img folder). Other ports make a second server, e.g. the remote one.
//   API   http://127.0.0.1:3391/fileServer/
//     GET  getPicList_<tableId>_table[_<imei>]  {"0":{"id":0,"name":"a.jpg"},"1":{"id":1,"name":"v.png","videoName":"v.mp4"}}
//                                                 (a video and the picture of the same base name make one entry),
//                                                 or {"result":"empty"}
//     POST uploadFile_<tableId>                   multipart form: "picture", or "video" + "thumbnail"; stored by file name
//     POST delFile_<tableId>                      {"del":name} or {"del0":name,...}: the entries of those names go
//   Files http://127.0.0.1:3393/<tableId>/<name>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

public class FileServer
{
    static readonly string[] VideoExtensions = { ".mp4", ".avi", ".mov", ".webm" };

    readonly string root;
    readonly Action<string> print;
    readonly int apiPort, filesPort;
    HttpListener listener;

    public FileServer(string root, Action<string> print, int apiPort = 3391, int filesPort = 3393)
    {
        this.root = Path.GetFullPath(root);
        this.print = print;
        this.apiPort = apiPort;
        this.filesPort = filesPort;
    }

    public void Start()
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + apiPort + "/");
        listener.Prefixes.Add("http://127.0.0.1:" + filesPort + "/");
        listener.Start();
        print("files: serving " + root + " on 127.0.0.1:" + apiPort + " (API) and :" + filesPort + " (files)");
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                print("files: ! " + e.Message);
                Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
        if (request.Url.Port == filesPort)
        {
            string[] parts = path.Trim('/').Split('/');
            string file = parts.Length == 2 ? Path.Combine(Folder(parts[0]), Path.GetFileName(parts[1])) : null;
            if (file == null || !File.Exists(file))
            {
                print("files: GET " + path + " 404");
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return;
            }
            print("files: GET " + path);
            Reply(context, 200, "application/octet-stream", File.ReadAllBytes(file));
            return;
        }
        string op = path.StartsWith("/fileServer/") ? path.Substring("/fileServer/".Length) : "";
        if (op.StartsWith("getPicList_"))
        {
            string table = op.Substring("getPicList_".Length).Split('_')[0];
            string list = List(table);
            print("files: list " + table + ": " + list);
            Reply(context, 200, "application/json", Encoding.UTF8.GetBytes(list));
        }
        else if (op.StartsWith("uploadFile_") && request.HttpMethod == "POST")
        {
            string table = op.Substring("uploadFile_".Length);
            byte[] body = ReadBody(request);
            int stored = 0;
            foreach (KeyValuePair<string, byte[]> file in Multipart(request.ContentType, body))
            {
                File.WriteAllBytes(Path.Combine(Folder(table), Path.GetFileName(file.Key)), file.Value);
                print("files: stored " + table + "/" + file.Key + " (" + file.Value.Length + " bytes)");
                stored++;
            }
            Reply(context, stored > 0 ? 200 : 400, "application/json", Encoding.UTF8.GetBytes("{\"result\":" + stored + "}"));
        }
        else if (op.StartsWith("delFile_") && request.HttpMethod == "POST")
        {
            string table = op.Substring("delFile_".Length);
            JsonData del = JsonMapper.ToObject(Encoding.UTF8.GetString(ReadBody(request)));
            int deleted = 0;
            foreach (string key in del.Keys)
            {
                string entry = Path.GetFileNameWithoutExtension(Path.GetFileName((string)del[key]));
                foreach (string file in Directory.GetFiles(Folder(table)))
                {
                    if (Path.GetFileNameWithoutExtension(file) == entry)
                    {
                        File.Delete(file);
                        print("files: deleted " + table + "/" + Path.GetFileName(file));
                        deleted++;
                    }
                }
            }
            Reply(context, 200, "application/json", Encoding.UTF8.GetBytes("{\"result\":" + deleted + "}"));
        }
        else
        {
            print("files: " + request.HttpMethod + " " + path + " 404");
            Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("unknown request"));
        }
    }

    string Folder(string table)
    {
        string folder = Path.Combine(root, Path.GetFileName(table));
        Directory.CreateDirectory(folder);
        return folder;
    }

    // One entry per picture; a video takes the picture of its base name as its preview.
    string List(string table)
    {
        string[] files = Directory.GetFiles(Folder(table)).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        JsonData list = new JsonData();
        list.SetJsonType(JsonType.Object);
        int id = 0;
        foreach (string file in files)
        {
            if (IsVideo(file))
            {
                continue;
            }
            JsonData entry = new JsonData();
            entry["id"] = id;
            entry["name"] = file;
            string video = files.FirstOrDefault(f => IsVideo(f) && Path.GetFileNameWithoutExtension(f) == Path.GetFileNameWithoutExtension(file));
            if (video != null)
            {
                entry["videoName"] = video;
            }
            list[id.ToString()] = entry;
            id++;
        }
        return id == 0 ? "{\"result\":\"empty\"}" : list.ToJson();
    }

    static bool IsVideo(string file)
    {
        return VideoExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
    }

    static byte[] ReadBody(HttpListenerRequest request)
    {
        MemoryStream body = new MemoryStream();
        request.InputStream.CopyTo(body);
        return body.ToArray();
    }

    // The file parts of a multipart/form-data body: file name and contents.
    static List<KeyValuePair<string, byte[]>> Multipart(string contentType, byte[] body)
    {
        List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
        int b = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.Ordinal);
        if (b < 0)
        {
            return files;
        }
        byte[] boundary = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Trim('"', ' '));
        int start = IndexOf(body, boundary, 0);
        while (start >= 0)
        {
            int headStart = start + boundary.Length + 2;
            int next = IndexOf(body, boundary, headStart);
            if (next < 0)
            {
                break;
            }
            int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headStart);
            if (headEnd > 0 && headEnd < next)
            {
                string head = Encoding.UTF8.GetString(body, headStart, headEnd - headStart);
                int f = head.IndexOf("filename=\"", StringComparison.OrdinalIgnoreCase);
                if (f >= 0)
                {
                    string name = head.Substring(f + 10, head.IndexOf('"', f + 10) - f - 10);
                    int dataStart = headEnd + 4;
                    byte[] data = new byte[next - 2 - dataStart];
                    Array.Copy(body, dataStart, data, 0, data.Length);
                    files.Add(new KeyValuePair<string, byte[]>(name, data));
                }
            }
            start = next;
        }
        return files;
    }

    static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (int i = from; i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j])
            {
                j++;
            }
            if (j == pattern.Length)
            {
                return i;
            }
        }
        return -1;
    }

    static void Reply(HttpListenerContext context, int status, string type, byte[] body)
    {
        try
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The client went away.
        }
    }
}
