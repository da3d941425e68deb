// Stand-in for UnityEngine.Video.VideoPlayer and VideoSource. No video can be decoded here: preparing or playing
// a url that names no local file reports an error through errorReceived, as Unity does for a url it cannot open;
// a local file counts as playing, showing nothing.
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void EventHandler(VideoPlayer source);

        public event ErrorEventHandler errorReceived;
        public event EventHandler prepareCompleted;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isLooping { get; set; }

        public void Prepare()
        {
            if (isPrepared) return;
            if (!Open()) return;
            isPrepared = true;
            EventHandler handler = prepareCompleted;
            if (handler != null) handler(this);
        }

        public void Play()
        {
            Prepare();
            isPlaying = isPrepared;
        }

        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
        }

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
