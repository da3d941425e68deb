using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// The level editor's client of the shared level server: login, content versions, level list,
    /// pull and push of level files. Each call is one request under SERVER_URL (a JSON body posted,
    /// or a GET with its query) answered with JSON {"ok": bool, "error": text, ...}; a file is
    /// answered with its bytes. A request that gets no answer ends as NETWORK_ERROR, which the
    /// editor reports and then keeps working on the levels in its local LELevelDB.
    /// </summary>
    public class LE_CS
    {
        public const string NETWORK_ERROR = "Network error: the level server can not be reached.";
        public const string SERVER_URL = "https://levelserver.gameservice.example/levelserver/";

        public IEnumerator Login(string username, string password, Action<bool, string, string> callback)
        {
            MTJSONObject request = MTJSONObject.CreateDict();
            request.Add("username", username);
            request.Add("password", password);
            MTJSONObject answer = null;
            string error = null;
            yield return Request("login", request, (MTJSONObject a, string e) => { answer = a; error = e; });
            if (callback != null)
            {
                callback(answer != null, answer != null ? answer["user"].s : null, error);
            }
        }

        public IEnumerator GetVersions(Action<bool, MTJSONObject[], string> callback)
        {
            MTJSONObject answer = null;
            string error = null;
            yield return Request("versions", null, (MTJSONObject a, string e) => { answer = a; error = e; });
            if (callback != null)
            {
                callback(answer != null, answer != null ? answer["versions"].list.ToArray() : null, error);
            }
        }

        /// <summary>level 0 asks for every level of the version; silent requests show no waiting panel.</summary>
        public IEnumerator GetLevels(int version, int level, Action<bool, MTJSONObject[], string> callback, bool silent = false)
        {
            MTJSONObject answer = null;
            string error = null;
            yield return Request("levels?version=" + version + "&level=" + level, null, (MTJSONObject a, string e) => { answer = a; error = e; });
            if (callback != null)
            {
                callback(answer != null, answer != null ? answer["levels"].list.ToArray() : null, error);
            }
        }

        public IEnumerator PullLevel(string fileId, Action<bool, byte[], string> callback)
        {
            WWW www = new WWW(SERVER_URL + "file?id=" + Uri.EscapeDataString(fileId ?? string.Empty));
            yield return www;
            bool succ = string.IsNullOrEmpty(www.error);
            if (callback != null)
            {
                callback(succ, succ ? www.bytes : null, succ ? null : Error(www));
            }
        }

        public IEnumerator PushLevel(string author, int version, int level, byte[] levelData, byte[] snapshotData,
            string lastAuthor, int lastTime, string userTags, Action<bool, MTJSONObject, string> callback)
        {
            MTJSONObject request = MTJSONObject.CreateDict();
            request.Add("author", author);
            request.Add("version", version);
            request.Add("level", level);
            request.Add("levelData", Convert.ToBase64String(levelData));
            request.Add("snapshotData", Convert.ToBase64String(snapshotData));
            request.Add("lastAuthor", lastAuthor);
            request.Add("lastTime", lastTime);
            request.Add("tags", userTags);
            MTJSONObject answer = null;
            string error = null;
            MTJSONObject levelInfo = null;
            yield return Request("push", request, (MTJSONObject a, string e) => { answer = a; error = e; }, (MTJSONObject refused) => { levelInfo = refused; });
            if (answer != null)
            {
                levelInfo = answer["level"];
            }
            if (callback != null)
            {
                callback(answer != null, levelInfo, error);
            }
        }

        /// <summary>
        /// Posts request (a GET without one) to the command's address: done gets the answer when it
        /// is ok, else null and the error (the server's, or NETWORK_ERROR); refused gets the level
        /// info that a refused answer carries.
        /// </summary>
        private IEnumerator Request(string command, MTJSONObject request, Action<MTJSONObject, string> done, Action<MTJSONObject> refused = null)
        {
            WWW www;
            if (request != null)
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers["Content-Type"] = "application/json";
                www = new WWW(SERVER_URL + command, FileUtil.StringToByteArr(MTJSON.Serialize(request)), headers);
            }
            else
            {
                www = new WWW(SERVER_URL + command);
            }
            yield return www;
            MTJSONObject answer = null;
            if (string.IsNullOrEmpty(www.error) || www.bytes.Length > 0)
            {
                answer = MTJSON.Deserialize(www.text);
            }
            if (answer == null || answer["ok"] == null)
            {
                done(null, Error(www));
            }
            else if (!answer["ok"].b)
            {
                if (refused != null && answer["level"] != null)
                {
                    refused(answer["level"]);
                }
                done(null, answer["error"].s);
            }
            else
            {
                done(answer, null);
            }
        }

        private static string Error(WWW www)
        {
            return string.IsNullOrEmpty(www.error) || www.bytes.Length == 0 ? NETWORK_ERROR : www.error;
        }
    }
}
