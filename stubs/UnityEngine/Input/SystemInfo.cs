// Stands in for UnityEngine.SystemInfo: a plain phone-sized device. The device id is the setting
// GAME_DEVICE_ID if given, else an MD5 of the machine's name (32 hex digits, as on a phone), so it stays the
// same from run to run.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string s_DeviceId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                    if (string.IsNullOrEmpty(id))
                    {
                        using (MD5 md5 = MD5.Create())
                        {
                            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                            id = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                        }
                    }
                    s_DeviceId = id;
                }
                return s_DeviceId;
            }
        }

        public static string deviceModel
        {
            get { return "EngineHost"; }
        }

        /// <summary>Megabytes.</summary>
        public static int systemMemorySize
        {
            get { return 4096; }
        }

        /// <summary>Megabytes.</summary>
        public static int graphicsMemorySize
        {
            get { return 1024; }
        }

        /// <summary>Every texture format counts as supported, as on a current phone.</summary>
        public static bool SupportsTextureFormat(TextureFormat format)
        {
            return true;
        }
    }
}
