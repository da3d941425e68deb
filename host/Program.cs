// The Unity player's part: loads LauncherScene, then reads commands from standard input or --script F, one a line:
//   frames N | click NAME | drag X1 Y1 X2 Y2 | type NAME TEXT | press TYPE.METHOD [ARG] | scene | quit
// --save DIR sets the save folder (Application.persistentDataPath, GAME_SAVE_DIR); --deeplink URL the link the program
// was opened with (the Android activity's getDeepLinkURL, GAME_DEEPLINK).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using EngineHost;
using UnityEngine;

namespace Host
{
    // host/Scenes.cs registers the scene builders by implementing Register (EngineHost.Scenes.Register per scene).
    internal static partial class SceneSetup
    {
        static partial void Register();

        internal static void RegisterAll() { Register(); }
    }

    internal static class Program
    {
        private const string StartScene = "LauncherScene";

        private static int Main(string[] args)
        {
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save" && i + 1 < args.Length)
                    Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.GetFullPath(args[++i]));
                else if (args[i] == "--script" && i + 1 < args.Length)
                    script = args[++i];
                else if (args[i] == "--deeplink" && i + 1 < args.Length)
                    Environment.SetEnvironmentVariable("GAME_DEEPLINK", args[++i]);
                else
                {
                    Console.Error.WriteLine("usage: Host [--save DIR] [--script FILE] [--deeplink URL]");
                    return 2;
                }
            }
            SceneSetup.RegisterAll();
            Scenes.Load(StartScene);
            using (TextReader input = script != null ? File.OpenText(script) : Console.In)
            {
                string line;
                while ((line = input.ReadLine()) != null && !Player.QuitRequested)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    bool goOn;
                    try { goOn = Execute(line); }
                    catch (Exception e) { Debug.LogException(e); goOn = true; }   // the player keeps running, as Unity does
                    if (!goOn) break;
                }
            }
            Player.Quit();
            return 0;
        }

        // Runs one command; false on quit.
        private static bool Execute(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "quit":
                    return false;
                case "frames":
                    int n;
                    if (words.Length != 2 || !int.TryParse(words[1], out n) || n < 0) { Console.WriteLine("usage: frames N"); break; }
                    Frames.Run(n);
                    break;
                case "scene":
                    Console.Write(Objects.Describe());
                    break;
                case "click":
                    if (rest.Length == 0) { Console.WriteLine("usage: click NAME"); break; }
                    Report(InputFeed.Click(rest), "click " + rest);
                    break;
                case "drag":
                    float[] p = new float[4];
                    bool ok = words.Length == 5;
                    for (int i = 0; ok && i < 4; i++) ok = float.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out p[i]);
                    if (!ok) { Console.WriteLine("usage: drag X1 Y1 X2 Y2"); break; }
                    if (!InputFeed.Drag(p[0], p[1], p[2], p[3])) Console.WriteLine("drag " + rest + ": no UI handler took it (scripts reading Input had the pointer)");
                    break;
                case "type":
                    if (words.Length < 2) { Console.WriteLine("usage: type NAME TEXT"); break; }
                    Report(InputFeed.Type(words[1], rest.Substring(words[1].Length).Trim()), "type " + words[1]);
                    break;
                case "press":
                    if (words.Length < 2) { Console.WriteLine("usage: press TYPE.METHOD [ARG]"); break; }
                    Press(words[1], rest.Substring(words[1].Length).Trim());
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        private static void Report(bool taken, string what)
        {
            if (!taken) Console.WriteLine(what + ": nothing took it");
        }


        // press TYPE.METHOD [ARG]: calls the method on the first active component of that type, else on one of
        // an inactive object of the loaded scenes, as a button's onClick wired in the editor would (a persistent
        // call reaches its target whether or not the target is active).
        private static void Press(string target, string arg)
        {
            int dot = target.LastIndexOf('.');
            if (dot <= 0 || dot == target.Length - 1) { Console.WriteLine("usage: press TYPE.METHOD [ARG]"); return; }
            string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            foreach (Component c in Candidates())
            {
                Type t = c.GetType();
                if (t.Name != typeName && t.FullName != typeName) continue;
                MethodInfo m = FindMethod(t, methodName, arg.Length > 0);
                if (m == null) { Console.WriteLine("press: " + typeName + " has no method " + methodName); return; }
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    object value;
                    if (!Convert(arg, m.GetParameters()[0].ParameterType, out value)) { Console.WriteLine("press: cannot pass '" + arg + "' to " + target); return; }
                    args = new[] { value };
                }
                try { m.Invoke(c, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
            Console.WriteLine("press: no " + typeName);
        }

        private static System.Collections.Generic.IEnumerable<Component> Candidates()
        {
            foreach (GameObject go in Objects.Active())
                foreach (Component c in go.GetComponents<Component>()) yield return c;
            foreach (UnityEngine.Object o in PlayerLoop.FindObjects(typeof(Component), true))
                if (!((Component)o).gameObject.activeInHierarchy) yield return (Component)o;
        }

        private static MethodInfo FindMethod(Type t, string name, bool withArg)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == (withArg ? 1 : 0)) return m;
            return null;
        }

        private static bool Convert(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string)) value = text;
                else if (type.IsEnum) value = Enum.Parse(type, text, true);
                else if (type == typeof(bool)) value = bool.Parse(text);
                else value = System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
