// Stand-in for UnityEngine's WWW and WWWForm (part of the engine stand-in, see README): real HTTP and file:// reads on a background thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly MemoryStream m_Parts = new MemoryStream();
        private readonly string m_Boundary;
        private bool m_HasParts;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            System.Random random = new System.Random();
            StringBuilder boundary = new StringBuilder();
            for (int i = 0; i < 40; i++)
            {
                boundary.Append(chars[random.Next(chars.Length)]);
            }
            m_Boundary = boundary.ToString();
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            AddBinaryData(fieldName, contents, fileName, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            StringBuilder head = new StringBuilder();
            head.Append("--").Append(m_Boundary).Append("\r\n");
            head.Append("Content-Type: ").Append(mimeType ?? "application/octet-stream").Append("\r\n");
            head.Append("Content-disposition: form-data; name=\"").Append(fieldName).Append("\"");
            head.Append("; filename=\"").Append(fileName ?? fieldName + ".dat").Append("\"\r\n\r\n");
            Write(Encoding.UTF8.GetBytes(head.ToString()));
            Write(contents);
            Write(Encoding.UTF8.GetBytes("\r\n"));
            m_HasParts = true;
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = m_HasParts
                    ? "multipart/form-data; boundary=\"" + m_Boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_HasParts)
                {
                    return new byte[0];
                }
                MemoryStream all = new MemoryStream();
                m_Parts.WriteTo(all);
                byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
                all.Write(end, 0, end.Length);
                return all.ToArray();
            }
        }

        private void Write(byte[] bytes)
        {
            m_Parts.Write(bytes, 0, bytes.Length);
        }
    }

    // Yielded from a coroutine it waits until the transfer is done (keepWaiting), as in Unity.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebTransfer m_Transfer;

        public WWW(string url) : this(url, "GET", null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, "POST", form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, "POST", postData, FormHeader())
        {
        }

        private WWW(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            m_Transfer = new WebTransfer(url, method, body, headers);
            m_Transfer.Start(null);
        }

        public bool isDone { get { return m_Transfer.IsDone; } }
        public override bool keepWaiting { get { return !m_Transfer.IsDone; } }

        // null on success; the network failure or the HTTP status line (e.g. "404 Not Found") otherwise.
        public string error
        {
            get
            {
                if (!m_Transfer.IsDone)
                {
                    return null;
                }
                if (m_Transfer.Error != null)
                {
                    return m_Transfer.Error;
                }
                return m_Transfer.ResponseCode >= 400 ? m_Transfer.StatusLine : null;
            }
        }

        public byte[] bytes
        {
            get { return m_Transfer.IsDone && m_Transfer.Data != null ? m_Transfer.Data : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] data = bytes;
                int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, start, data.Length - start);
            }
        }

        // A new texture from the downloaded image each time it is read.
        public Texture2D texture
        {
            get
            {
                Texture2D result = new Texture2D(2, 2);
                result.LoadImage(bytes);
                return result;
            }
        }

        public void Dispose()
        {
            m_Transfer.Abort();
        }

        private static Dictionary<string, string> FormHeader()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            result["Content-Type"] = "application/x-www-form-urlencoded";
            return result;
        }
    }
}
