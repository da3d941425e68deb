using System.Collections;
using System.Reflection;
using EngineHost;

/// <summary>A fresh program: the engine's world and the game's event registry as a new start has them.</summary>
internal static class World
{
    internal static void Fresh()
    {
        Player.Reset();
        FieldInfo events = typeof(QuabeRex.EventManager).GetField("_events", BindingFlags.NonPublic | BindingFlags.Static);
        ((IDictionary)events.GetValue(null)).Clear();
    }
}
