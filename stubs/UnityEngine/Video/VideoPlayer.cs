// Stand-in for UnityEngine.Video.VideoPlayer and VideoSource. No video can be decoded here: preparing or playing
// a url that names no local file reports an error through errorReceived, as Unity does for a url it cannot open;
// a local file counts as opened, and shows nothing.
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public class VideoPlayer : Behaviour
    {
        bool m_Prepared;

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event ErrorEventHandler errorReceived;

        public VideoSource source { get; set; }
        public string url { get; set; }

        public void Prepare()
        {
            if (!m_Prepared) m_Prepared = Open();
        }

        public void Play() { Prepare(); }

        bool Open()
        {
            string path = url ?? "";
            if (path.StartsWith("file://")) path = path.Substring("file://".Length);
            if (source == VideoSource.Url && path.Length > 0 && File.Exists(path)) return true;
            ErrorEventHandler handler = errorReceived;
            if (handler != null) handler(this, "Can't play movie [" + url + "]");
            return false;
        }
    }
}
