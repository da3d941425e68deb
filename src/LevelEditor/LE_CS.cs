using System;
using System.Collections;
using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// The level editor's client of the shared level server (login, content versions, level list,
    /// pull and push of level files). No level server is reachable from here: every request ends,
    /// a frame later, as a network error, which the editor reports and then keeps working on the
    /// levels in its local LELevelDB.
    /// </summary>
    public class LE_CS
    {
        public const string NETWORK_ERROR = "Network error: the level server can not be reached.";

        public IEnumerator Login(string username, string password, Action<bool, string, string> callback)
        {
            yield return null;
            if (callback != null)
            {
                callback(false, null, NETWORK_ERROR);
            }
        }

        public IEnumerator GetVersions(Action<bool, MTJSONObject[], string> callback)
        {
            yield return null;
            if (callback != null)
            {
                callback(false, null, NETWORK_ERROR);
            }
        }

        /// <summary>level 0 asks for every level of the version; silent requests show no waiting panel.</summary>
        public IEnumerator GetLevels(int version, int level, Action<bool, MTJSONObject[], string> callback, bool silent = false)
        {
            yield return null;
            if (callback != null)
            {
                callback(false, null, NETWORK_ERROR);
            }
        }

        public IEnumerator PullLevel(string fileId, Action<bool, byte[], string> callback)
        {
            yield return null;
            if (callback != null)
            {
                callback(false, null, NETWORK_ERROR);
            }
        }

        public IEnumerator PushLevel(string author, int version, int level, byte[] levelData, byte[] snapshotData,
            string lastAuthor, int lastTime, string userTags, Action<bool, MTJSONObject, string> callback)
        {
            yield return null;
            if (callback != null)
            {
                callback(false, null, NETWORK_ERROR);
            }
        }
    }
}
