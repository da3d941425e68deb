// Stand-in for UnityEngine.Networking.UnityWebRequest and its download handler: the request is made (see
// HttpStandIn) when it is sent, and its operation is done at once.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(m_Data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        readonly string m_Url;
        readonly string m_Method;
        HttpResult m_Result;

        public UnityWebRequest(string url, string method)
        {
            m_Url = url;
            m_Method = method;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        public DownloadHandler downloadHandler { get; set; }

        // A network error (no answer at all), not an HTTP error status.
        public bool isError { get { return m_Result != null && m_Result.networkError; } }

        public UnityWebRequestAsyncOperation Send()
        {
            m_Result = HttpStandIn.Send(m_Url, m_Method, null, null);
            if (downloadHandler != null) downloadHandler.m_Data = m_Result.data;
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.Finish();
            return op;
        }
    }
}
