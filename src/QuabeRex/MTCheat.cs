using System.IO;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Cheat-tool access for a device. Access is granted only by the maker's licence server, which
    /// here always refuses, so Authorized stays false; the grant was kept in a local file that
    /// DeleteLocalDataFile removes.
    /// </summary>
    public class MTCheat : MonoBehaviour
    {
        public static MTCheat Instance { get; private set; }

        public bool Authorized { get; private set; }

        private static string LocalDataPath
        {
            get { return Path.Combine(Application.persistentDataPath, "MTCheat.dat"); }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void DeleteLocalDataFile()
        {
            if (File.Exists(LocalDataPath))
            {
                File.Delete(LocalDataPath);
            }
            Authorized = false;
        }
    }
}
