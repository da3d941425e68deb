// Stand-in for UnityEngine.WWW and WWWForm: the request is made (see HttpStandIn) when the WWW is made, so it
// is done at once; a network error leaves error set and empty data.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpResult m_Result;
        Texture2D m_Texture;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Result = HttpStandIn.Send(url, postData != null ? "POST" : "GET", postData, headers);
        }

        public bool isDone { get { return true; } }
        public string error { get { return m_Result.error; } }
        public byte[] bytes { get { return m_Result.data; } }
        public string text { get { return Encoding.UTF8.GetString(m_Result.data); } }

        // The image in the data; data that is no PNG gives a blank 8x8 texture, as Unity gives a placeholder.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(8, 8);
                    m_Texture.LoadImage(m_Result.data);
                }
                return m_Texture;
            }
        }

        public override bool keepWaiting { get { return false; } }

        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        // Sent url-encoded, as Unity sends a form without binary fields.
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? ""));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }
    }
}
