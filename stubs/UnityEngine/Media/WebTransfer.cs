// Part of the engine stand-in (see README): the real HTTP / file transfer behind WWW and UnityWebRequest, run on a background thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    internal sealed class WebTransfer
    {
        private readonly string m_Url;
        private readonly string m_Method;
        private readonly byte[] m_Body;
        private readonly Dictionary<string, string> m_Headers;
        private volatile bool m_Done;
        private HttpWebRequest m_Request;
        private Action m_OnResult;

        public WebTransfer(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            m_Url = url;
            m_Method = method;
            m_Body = body;
            m_Headers = headers ?? new Dictionary<string, string>();
            ResponseHeaders = new Dictionary<string, string>();
        }

        public bool IsDone { get { return m_Done; } }
        public byte[] Data { get; private set; }
        public string Error { get; private set; }
        public long ResponseCode { get; private set; }
        public string StatusLine { get; private set; }
        public bool NetworkError { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }

        // On the transfer thread, onResult runs once the results are in place, before IsDone turns true.
        public void Start(Action onResult)
        {
            m_OnResult = onResult;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Abort()
        {
            HttpWebRequest request = m_Request;
            if (request != null)
            {
                request.Abort();
            }
        }

        private void Run()
        {
            try
            {
                string path = LocalPath(m_Url);
                if (path != null)
                {
                    ReadFile(path);
                }
                else
                {
                    Transfer(m_Url.Contains("://") ? m_Url : "http://" + m_Url);
                }
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            if (m_OnResult != null)
            {
                m_OnResult();
            }
            m_Done = true;
        }

        // file:// URLs and bare rooted paths are read from disk. A backslash counts as a slash, as URL
        // parsers treat it in file URLs.
        private static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string rest = Uri.UnescapeDataString(url.Substring(5)).Replace('\\', '/').TrimStart('/');
                bool drive = rest.Length >= 2 && rest[1] == ':';
                return drive ? rest : "/" + rest;
            }
            if (!url.Contains("://") && Path.IsPathRooted(url))
            {
                return url;
            }
            return null;
        }

        private void ReadFile(string path)
        {
            if (!File.Exists(path))
            {
                Fail("Couldn't open file " + path);
                return;
            }
            Data = File.ReadAllBytes(path);
        }

        private void Transfer(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            m_Request = request;
            request.Method = m_Method;
            // Runs are on loopback: no proxy, and the body goes without waiting for "100 Continue".
            request.Proxy = null;
            request.ServicePoint.Expect100Continue = false;
            foreach (KeyValuePair<string, string> header in m_Headers)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    request.ContentType = header.Value;
                }
                else
                {
                    request.Headers[header.Key] = header.Value;
                }
            }
            HttpWebResponse response;
            try
            {
                if (m_Body != null)
                {
                    request.ContentLength = m_Body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(m_Body, 0, m_Body.Length);
                    }
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    Fail(NetworkMessage(e));
                    return;
                }
            }
            using (response)
            {
                ResponseCode = (long)response.StatusCode;
                StatusLine = ResponseCode + " " + response.StatusDescription;
                foreach (string key in response.Headers.AllKeys)
                {
                    ResponseHeaders[key] = response.Headers[key];
                }
                Data = ReadAll(response);
            }
        }

        private byte[] ReadAll(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream memory = new MemoryStream())
            {
                byte[] buffer = new byte[81920];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memory.Write(buffer, 0, read);
                }
                return memory.ToArray();
            }
        }

        private void Fail(string message)
        {
            Error = message;
            NetworkError = true;
        }

        private static string NetworkMessage(WebException e)
        {
            switch (e.Status)
            {
                case WebExceptionStatus.NameResolutionFailure:
                    return "Cannot resolve destination host";
                case WebExceptionStatus.ConnectFailure:
                    return "Cannot connect to destination host";
                case WebExceptionStatus.Timeout:
                    return "Request timeout";
                case WebExceptionStatus.RequestCanceled:
                    return "Request aborted";
                default:
                    return e.Message;
            }
        }
    }
}
