// Stand-in for UnityEngine.Networking.UnityWebRequest and its download handler: the request is made (see
// HttpStandIn) when it is sent, and its operation is done at once.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];

        public byte[] data { get { return m_Data; } }
        public string text { get { return Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        HttpResult m_Result;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandlerBuffer();
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return m_Result != null; } }
        public string error { get { return m_Result != null ? m_Result.error : null; } }
        public bool isNetworkError { get { return m_Result != null && m_Result.networkError; } }
        public bool isHttpError { get { return m_Result != null && !m_Result.networkError && m_Result.error != null; } }
        public bool isError { get { return isNetworkError; } }
        public long responseCode { get { return m_Result != null ? m_Result.responseCode : 0; } }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Result = HttpStandIn.Send(url, method, null, null);
            if (downloadHandler != null)
            {
                downloadHandler.m_Data = m_Result.data;
                downloadHandler.isDone = true;
            }
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.webRequest = this;
            op.Finish();
            return op;
        }

        public void Dispose() { }
    }
}
