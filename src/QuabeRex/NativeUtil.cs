using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// What the phone's native side told the game, answered from this machine: its OS, locale and
    /// free disk space. Phone-only ids (IMEI, Android id, advertising id) are empty, as on a
    /// device that withholds them.
    /// </summary>
    public static class NativeUtil
    {
        public static string GetOsVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        public static string GetOsBuildID()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>Language and region as "en_US".</summary>
        public static string GetLocale()
        {
            return CultureInfo.CurrentCulture.Name.Replace('-', '_');
        }

        /// <summary>Free bytes on the drive that holds the save folder.</summary>
        public static long GetFreeDiskSpace()
        {
            string root = Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath));
            return new DriveInfo(root).AvailableFreeSpace;
        }

        public static string GetDeviceIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public static string GetIMEI()
        {
            return string.Empty;
        }

        public static string GetAndroidID()
        {
            return string.Empty;
        }

        public static string GetGoogleAdvertisingId()
        {
            return string.Empty;
        }
    }
}
