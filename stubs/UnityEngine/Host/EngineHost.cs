// What the host program and the tests need from the UnityEngine stand-in beyond Unity's own API (src/ never
// imports this namespace): scene builders by name, running frames, finding and listing the active objects,
// and resetting the engine between tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EngineHost
{
    /// <summary>The scenes: a builder a name makes the scene's root objects when the scene loads.</summary>
    public static class Scenes
    {
        /// <summary>Registers (or replaces) the builder of a scene; SceneManager.LoadScene(name) runs it.</summary>
        public static void Register(string name, Action build) { SceneBuilders.Register(name, build); }

        public static bool IsRegistered(string name) { return SceneBuilders.Has(name); }

        /// <summary>Loads the scene now (Single), as the player loads its first scene; says so when no builder is registered.</summary>
        public static void Load(string name) { PlayerLoop.LoadSceneNow(name); }

        public static string ActiveName { get { return SceneManager.GetActiveScene().name; } }
    }

    /// <summary>The frame loop: each frame advances time by a fixed step.</summary>
    public static class Frames
    {
        /// <summary>Seconds a frame (default 1/30).</summary>
        public static float Step
        {
            get { return Time.s_Step; }
            set { Time.s_Step = value; }
        }

        public static int Count { get { return Time.frameCount; } }

        public static void Run(int n)
        {
            for (int i = 0; i < n && !PlayerLoop.s_QuitRequested; i++) PlayerLoop.RunFrame();
        }
    }

    /// <summary>The active objects of the loaded scenes.</summary>
    public static class Objects
    {
        /// <summary>The active object of that name, or of that path (a/b/c, /root/child).</summary>
        public static GameObject Find(string nameOrPath) { return GameObject.Find(nameOrPath); }

        /// <summary>Every active object, roots in order, each followed by its active children.</summary>
        public static List<GameObject> Active()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform root in PlayerLoop.s_Roots.ToArray()) Collect(root, list);
            return list;
        }

        private static void Collect(Transform t, List<GameObject> list)
        {
            if (!t.gameObject.activeSelf || t.m_Destroyed) return;
            list.Add(t.gameObject);
            foreach (Transform c in t.m_Children.ToArray()) Collect(c, list);
        }

        /// <summary>The text a component shows, if it has a string property named text (Text, InputField, TextMesh ...).</summary>
        public static string TextOf(Component c)
        {
            PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public, null, typeof(string), Type.EmptyTypes, null);
            if (p == null || !p.CanRead) return null;
            try { return (string)p.GetValue(c, null); }
            catch (TargetInvocationException) { return null; }
        }

        /// <summary>The active objects as an indented tree, with their components (a Toggle's state) and shown texts, one object a line;
        /// a UI object off the screen says so (out of view).</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("scene ").Append(SceneManager.GetActiveScene().name).Append(", frame ").Append(Time.frameCount).Append('\n');
            Camera main = Camera.main;
            if (main != null)
            {
                Vector3 p = main.transform.position;
                sb.Append("camera ").Append(main.name).Append(" at (").Append(Number(p.x)).Append(", ").Append(Number(p.y)).Append(", ").Append(Number(p.z))
                    .Append("), orthographicSize ").Append(Number(main.orthographicSize)).Append('\n');
            }
            foreach (Transform root in PlayerLoop.s_Roots.ToArray()) Describe(root, 0, sb);
            return sb.ToString();
        }

        /// <summary>Whether a UI object's rect lies wholly off the screen (as a list's row parked aside), or an object is
        /// flattened to nothing (world scale zero on an axis), where no player sees it.</summary>
        public static bool OutOfView(Transform t)
        {
            Vector3 scale = t.lossyScale;
            if (scale.x == 0f || scale.y == 0f) return true;
            RectTransform rect = t as RectTransform;
            Canvas canvas = rect == null ? null : t.GetComponentInParent<Canvas>();
            if (canvas == null) return false;
            canvas.rootCanvas.FitToScreen();
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Camera camera = canvas.eventCamera;
            Vector3 min = camera == null ? corners[0] : camera.WorldToScreenPoint(corners[0]);
            Vector3 max = camera == null ? corners[2] : camera.WorldToScreenPoint(corners[2]);
            return min.x > Screen.width || max.x < 0 || min.y > Screen.height || max.y < 0;
        }
        private static string Number(float f) { return f.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture); }

        private static void Describe(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeSelf || t.m_Destroyed) return;
            sb.Append(' ', depth * 2).Append(t.name).Append(" [");
            List<string> texts = new List<string>();
            bool first = true;
            foreach (Component c in t.gameObject.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                if (!first) sb.Append(", ");
                first = false;
                sb.Append(c.GetType().Name);
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled) sb.Append("(disabled)");
                UnityEngine.UI.Toggle toggle = c as UnityEngine.UI.Toggle;
                if (toggle != null) sb.Append(toggle.isOn ? "(on)" : "(off)");
                // the material a skinned mesh wears (a map character's skin)
                SkinnedMeshRenderer skinned = c as SkinnedMeshRenderer;
                if (skinned != null && skinned.sharedMaterial != null) sb.Append('(').Append(skinned.sharedMaterial.name).Append(')');
                string text = TextOf(c);
                if (!string.IsNullOrEmpty(text)) texts.Add(c.GetType().Name + ".text=\"" + text.Replace("\n", "\\n") + "\"");
            }
            sb.Append(']');
            if (OutOfView(t) && (t.parent == null || !OutOfView(t.parent))) sb.Append(" (out of view)");
            // where a thing that walks or plays states stands (map characters, animals, the map's walkers: the game's MapNPCObject)
            if (t.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>() != null || t.gameObject.GetComponent<Animator>() != null
                || t.gameObject.m_Components.Exists(c => c.GetType().Name == "MapNPCObject"))
                sb.Append(" at (").Append(Number(t.position.x)).Append(", ").Append(Number(t.position.y)).Append(", ").Append(Number(t.position.z)).Append(')');
            foreach (string s in texts) sb.Append(' ').Append(s);
            sb.Append('\n');
            foreach (Transform c in t.m_Children.ToArray()) Describe(c, depth + 1, sb);
        }
    }

    /// <summary>The player as a whole: quitting, pausing, what was logged, a fresh start between tests.</summary>
    public static class Player
    {
        public static bool QuitRequested { get { return PlayerLoop.s_QuitRequested; } }

        /// <summary>Errors, assertions and exceptions logged since the last reset.</summary>
        public static int ErrorCount { get { return Debug.s_ErrorCount; } }

        /// <summary>Addresses given to Application.OpenURL (nothing is opened).</summary>
        public static IList<string> OpenedUrls { get { return PlayerLoop.s_OpenedUrls.AsReadOnly(); } }

        /// <summary>Quits as the player does: OnApplicationQuit on the active scripts, PlayerPrefs saved.</summary>
        public static void Quit() { PlayerLoop.Quit(); }

        /// <summary>OnApplicationPause(paused) on the active scripts, as when the app goes to or comes back from the background.</summary>
        public static void Pause(bool paused) { PlayerLoop.SendToAll("OnApplicationPause", paused); }

        /// <summary>Forgets every object, scene, coroutine, timer, loaded asset and logged error; the scene builders stay registered.</summary>
        public static void Reset() { PlayerLoop.Reset(); }
    }
}
