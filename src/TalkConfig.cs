using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// What map characters say, read from the table "TalkConfig" (columns as KeyTalkConfigEnum names
/// them): one row a talk by its id, said by the character obj when it starts one of the
/// animations actions at one of the map points points (no points: anywhere), after delay
/// seconds, as text or as the picture image.
/// </summary>
public class TalkConfig
{
    private const string CONFIG_NAME = "TalkConfig";

    private class Talk
    {
        public TalkItem item;
        public string obj;
        public List<string> actions;
        public List<string> points;
    }

    private static TalkConfig _instance;

    private readonly List<Talk> _talks = new List<Talk>();
    private readonly List<TalkItem> _found = new List<TalkItem>();

    private TalkConfig()
    {
    }

    public static TalkConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TalkConfig();
            }
            return _instance;
        }
    }

    /// <summary>One of the talks that fit, picked at random; null when none does.</summary>
    public TalkItem GetTalkId(string objId, string animName, string pointId)
    {
        _found.Clear();
        foreach (var talk in _talks)
        {
            if (talk.obj == objId && talk.actions.Contains(animName)
                && (talk.points.Count == 0 || talk.points.Contains(pointId)))
            {
                _found.Add(talk.item);
            }
        }
        return _found.Count == 0 ? null : _found[UnityEngine.Random.Range(0, _found.Count)];
    }

    /// <summary>Reads the table again, replacing what was read before.</summary>
    public void Init()
    {
        _talks.Clear();
        MTJSONObject rows = ConfigTableUtil.ReadRows(CONFIG_NAME, false);
        if (rows == null)
        {
            return;
        }
        foreach (var pair in rows.dict)
        {
            MTJSONObject json = pair.Value;
            var talk = new Talk();
            talk.item = new TalkItem();
            talk.item.id = pair.Key;
            talk.item.delay = json.GetFloat(KeyTalkConfigEnum.delay.ToString());
            talk.item.image = json.GetString(KeyTalkConfigEnum.image.ToString(), string.Empty);
            talk.obj = json.GetString(KeyTalkConfigEnum.obj.ToString(), string.Empty);
            talk.actions = ConfigTableUtil.ReadStrings(json, KeyTalkConfigEnum.actions.ToString(), true);
            talk.points = ConfigTableUtil.ReadStrings(json, KeyTalkConfigEnum.points.ToString(), true);
            _talks.Add(talk);
        }
    }
}
