using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The map characters' move animation sets, read from the table "CharactorMoveAnimConfig", one
/// row a set by its id with the columns walkAnim, runAnim, climbStairsAnim, decenStairsAnim,
/// walkSpeed, runSpeed, defaultSpeed. A character moves with the sets that CharactorConfig gives
/// it (defaultWalk and walks).
/// </summary>
public class CharactorMoveAnimConfig
{
    private const string CONFIG_NAME = "CharactorMoveAnimConfig";

    private static CharactorMoveAnimConfig _instance;

    private readonly Dictionary<string, CharactorMoveAnimConfigItem> _items = new Dictionary<string, CharactorMoveAnimConfigItem>();

    private CharactorMoveAnimConfig()
    {
    }

    public static CharactorMoveAnimConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharactorMoveAnimConfig();
            }
            return _instance;
        }
    }

    public CharactorMoveAnimConfigItem GetAnimItem(string charactorId, string moveAnim)
    {
        CharactorMoveAnimConfigItem item;
        if (moveAnim != null && _items.TryGetValue(moveAnim, out item))
        {
            return item;
        }
        MTDebug.LogError("[CharactorMoveAnimConfig] no move animations " + moveAnim + " for " + charactorId);
        return null;
    }

    /// <summary>Whether the character's animator state is one of its move animations.</summary>
    public bool IsMove(string charactorId, AnimatorStateInfo state)
    {
        string moveAnim;
        return IsMoveReturnAnim(charactorId, state, out moveAnim);
    }

    /// <summary>As IsMove, and gives the id of the set the state belongs to.</summary>
    public bool IsMoveReturnAnim(string charactorId, AnimatorStateInfo state, out string moveAnim)
    {
        moveAnim = string.Empty;
        CharactorConfigItem charactor = CharactorConfig.Current.GetItem(charactorId, false);
        if (charactor == null)
        {
            return false;
        }
        if (IsSetMove(charactor.defaultWalk, state))
        {
            moveAnim = charactor.defaultWalk;
            return true;
        }
        foreach (string walk in charactor.walks)
        {
            if (IsSetMove(walk, state))
            {
                moveAnim = walk;
                return true;
            }
        }
        return false;
    }

    private bool IsSetMove(string moveAnim, AnimatorStateInfo state)
    {
        CharactorMoveAnimConfigItem item;
        return !string.IsNullOrEmpty(moveAnim) && _items.TryGetValue(moveAnim, out item) && item.IsMove(state);
    }

    /// <summary>Reads the table again, replacing what was read before.</summary>
    public void Init(bool loadFormConfFile = false)
    {
        _items.Clear();
        MTJSONObject rows = ConfigTableUtil.ReadRows(CONFIG_NAME, loadFormConfFile);
        if (rows == null)
        {
            return;
        }
        foreach (var pair in rows.dict)
        {
            MTJSONObject json = pair.Value;
            var item = new CharactorMoveAnimConfigItem(pair.Key);
            item.walkAnim = json.GetString("walkAnim", string.Empty);
            item.runAnim = json.GetString("runAnim", string.Empty);
            item.ClimbStairsAnim = json.GetString("climbStairsAnim", string.Empty);
            item.DecenStairsAnim = json.GetString("decenStairsAnim", string.Empty);
            item.walkSpeed = json.GetFloat("walkSpeed");
            item.runSpeed = json.GetFloat("runSpeed");
            item.defaultSpeed = json.GetFloat("defaultSpeed");
            _items.Add(item.id, item);
        }
    }
}
