// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass off Android: no Java runs. Objects can be made,
// a call does nothing and returns the type's default, and a static field of object type reads as a blank Java
// object (so calls on it return defaults in turn): an Android-only branch finds nothing and goes on.
// One call answers: the player's activity's getDeepLinkURL (the link the app was opened with, as its intent keeps
// it) gives the setting GAME_DEEPLINK (the host's --deeplink URL) once a run, as the game's DeepLink expects (it
// keeps a link it could not handle yet and falls back to it when the activity has none); null without it or after.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        static bool s_DeepLinkGiven;

        internal static void Forget() { s_DeepLinkGiven = false; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (m_ClassName == "com.unity3d.player.UnityPlayer.currentActivity" && methodName == "getDeepLinkURL" && typeof(T) == typeof(string) && !s_DeepLinkGiven)
            {
                s_DeepLinkGiven = true;
                return (T)(object)System.Environment.GetEnvironmentVariable("GAME_DEEPLINK");
            }
            return Blank<T>(m_ClassName + "." + methodName);
        }
        public void CallStatic(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) { return Blank<T>(m_ClassName + "." + fieldName); }

        static T Blank<T>(string className)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
