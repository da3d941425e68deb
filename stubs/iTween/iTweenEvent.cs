// Stands in for iTweenEvent (iTween's inspector-configured tween component), as the game uses it:
// Values names the tween's arguments, SetTargetPos (the game's own addition) aims the move at a
// position, and Play starts it with iTween. Values starts with iTween's default time of 1 second.
// Named paths come from path objects that are not here, so a move goes straight to its target and
// the mirror flag of SetTargetPos has no path to mirror.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
    public enum TweenType
    {
        MoveTo
    }

    public TweenType type = TweenType.MoveTo;

    [System.NonSerialized]
    public Dictionary<string, object> Values = new Dictionary<string, object> { { "time", 1f } };

    internal bool mirrored;

    public void SetTargetPos(Vector3 position, bool mirror)
    {
        Values["position"] = position;
        mirrored = mirror;
    }

    public void Play()
    {
        var args = new Hashtable();
        foreach (KeyValuePair<string, object> pair in Values)
        {
            args[pair.Key] = pair.Value;
        }
        if (!args.ContainsKey("position"))
        {
            args["position"] = transform.position;
        }
        iTween.MoveTo(gameObject, args);
    }
}

// Stands in for iTweenEvent's table of the arguments each tween type takes, and their types.
public static class EventParamMappings
{
    public static readonly Dictionary<iTweenEvent.TweenType, Dictionary<string, System.Type>> mappings =
        new Dictionary<iTweenEvent.TweenType, Dictionary<string, System.Type>>
        {
            {
                iTweenEvent.TweenType.MoveTo, new Dictionary<string, System.Type>
                {
                    { "position", typeof(Vector3) },
                    { "path", typeof(string) },
                    { "time", typeof(float) },
                    { "delay", typeof(float) },
                    { "easetype", typeof(iTween.EaseType) },
                    { "looptype", typeof(iTween.LoopType) },
                    { "islocal", typeof(bool) }
                }
            }
        };
}
