/*
 * Holds one flag saying whether character info has something new to check, and stores it in a JSON
 * dict under "infoChecked". Only the property setter raises CHARACTER_INFO_UPDATED; Reset and
 * deserialization change the flag without any event.
 */
using UnityEngine;
using QuabeRex.Utils;

public class CharacterInfoModel
{
    bool _newInfoToCheck = false;

    public CharacterInfoModel()
    {
    }

    public bool NewInfoToCheck
    {
        get => _newInfoToCheck;
        set
        {
            _newInfoToCheck = value;
            QuabeRex.EventManager.ExecuteEvent(CharacterInfoManager.CHARACTER_INFO_UPDATED);
        }
    }

    public void Reset()
    {
        _newInfoToCheck = false;
    }
    
    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // If the key is missing, the current value is kept.
        _newInfoToCheck = curJson.GetBool("infoChecked", _newInfoToCheck);
    }

    public MTJSONObject SerializeToJson()
    {
        var result = MTJSONObject.CreateDict();
        result.Set("infoChecked", _newInfoToCheck);
        return result;
    }
}
