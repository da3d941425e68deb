// Stand-in for UnityEngine.Gizmos: editor scene-view drawing; keeps the colour set and draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        static Gizmos() { color = Color.white; }

        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
