// Stand-in for UnityEngine.Networking's UnityWebRequest family (part of the engine stand-in, see README): real HTTP and file:// reads on a background thread.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        private byte[] m_Data;

        public string text
        {
            get
            {
                if (m_Data == null)
                {
                    return null;
                }
                int start = m_Data.Length >= 3 && m_Data[0] == 0xEF && m_Data[1] == 0xBB && m_Data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Data, start, m_Data.Length - start);
            }
        }

        internal virtual void Receive(byte[] received)
        {
            m_Data = received ?? new byte[0];
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // Yielded from a coroutine it waits until the request is done.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest
    {
        public const string kHttpVerbGET = "GET";

        private WebTransfer m_Transfer;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer());
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get { return m_Transfer != null && m_Transfer.IsDone; } }
        public bool isNetworkError { get { return isDone && m_Transfer.NetworkError; } }
        public bool isHttpError { get { return isDone && !m_Transfer.NetworkError && m_Transfer.ResponseCode >= 400; } }

        // The network failure, or "HTTP/1.1 <status>" for an HTTP error; null otherwise.
        public string error
        {
            get
            {
                if (isNetworkError)
                {
                    return m_Transfer.Error;
                }
                return isHttpError ? "HTTP/1.1 " + m_Transfer.StatusLine : null;
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            m_Transfer = new WebTransfer(url, method, null, null);
            WebTransfer transfer = m_Transfer;
            DownloadHandler handler = downloadHandler;
            m_Transfer.Start(delegate
            {
                if (handler != null)
                {
                    handler.Receive(transfer.Data);
                }
            });
            // The engine completes the operation on its own thread once the transfer is done.
            operation.m_Poll = () => transfer.IsDone;
            return operation;
        }
    }
}
