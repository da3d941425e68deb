using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// A component of which one lives at a time: Instance finds the one in the scene, or makes an
    /// object named after the type that carries it and outlives scene changes.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>Raised by GameManager.QuitGame before the application quits.</summary>
        public const string EVT_APPLICATION_WILL_QUIT = "Application_Will_Quit";

        private static T _instance;

        public static bool IsInstantiated
        {
            get { return _instance != null; }
        }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        _instance = go.AddComponent<T>();
                    }
                }
                return _instance;
            }
        }
    }
}
