using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The effect that an animation event's string asks for: "EffectPath|follow|x,y,z|existTime", where
/// follow is 1 or true for an effect that moves with the animated object, x,y,z its local position and
/// existTime the seconds before it is destroyed. Parts left out keep their defaults.
/// </summary>
public class AnimationEventParam
{
    public string EffectPath = "";
    public bool isFllow;
    public Vector3 Pos = Vector3.zero;
    public float existTime = 1f;

    public static AnimationEventParam GenerateAnimationEventItem(string param)
    {
        AnimationEventParam item = new AnimationEventParam();
        if (string.IsNullOrEmpty(param))
        {
            return item;
        }
        string[] parts = param.Split('|');
        item.EffectPath = parts[0].Trim();
        if (parts.Length > 1)
        {
            string follow = parts[1].Trim();
            item.isFllow = follow == "1" || string.Equals(follow, "true", StringComparison.OrdinalIgnoreCase);
        }
        if (parts.Length > 2)
        {
            string[] xyz = parts[2].Split(',');
            float[] v = new float[3];
            for (int i = 0; i < xyz.Length && i < 3; i++)
            {
                float.TryParse(xyz[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]);
            }
            item.Pos = new Vector3(v[0], v[1], v[2]);
        }
        if (parts.Length > 3)
        {
            float time;
            if (float.TryParse(parts[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out time))
            {
                item.existTime = time;
            }
        }
        return item;
    }
}
