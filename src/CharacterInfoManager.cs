using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton holding, per character id, what finished tasks have unlocked: the character itself and
/// its fun fact ids.
/// </summary>
public class CharacterInfoManager
{

    public Dictionary<string, CharacterInfoDataBasedOnTask> infos;

    private static CharacterInfoManager _current;

    public static string CHARACTER_INFO_UPDATED = "CHARACTER_INFO_UPDATED";

    CharacterInfoManager()
    {
        infos = new Dictionary<string, CharacterInfoDataBasedOnTask>();
    }

    private CharacterInfoConfig Conf
    {
        get
        {
            return CharacterInfoConfig.Current;
        }
    }

    public static CharacterInfoManager Current
    {
        get
        {
            if (_current == null)
            {
                _current = new CharacterInfoManager();
            }
            return _current;
        }
    }

    /// <summary>
    /// Replays every finished task with newly=false, so it rebuilds infos without flagging anything
    /// as new. Calling it again adds no duplicates.
    /// </summary>
    public void UpdateCharacterInfosThroughTask()
    {
        List<string> tasks = QuabeRex.Singleton<GameManager>.Instance.User.GetTasks(TaskStatus.Finish);
        for (int i = 0; i < tasks.Count; ++i )
        {
            OnTaskFinished(tasks[i]);
        }
    }

    // 返回 e.g. <<1, FairyCharacter.id>, FairyCharacter.newCharacterInfoToCheck>


    public Dictionary<int, KeyValuePair<string, bool>> GetKnownCharacterList()
    {
        // Keyed by screenIndex. Two configured characters sharing a screenIndex make Add throw.
        Dictionary<int, KeyValuePair<string, bool>> ret = new Dictionary<int, KeyValuePair<string, bool>> ();
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
     

        foreach (var p in infos)
        {
            string characterId = p.Key;

            // 有可能是个不存在的角色 <stagetask.xls中包含了该角色的故事, 但是karashi.xls中没有该角色>
            if (!Conf.characterInfos.ContainsKey(characterId))
            {
                continue;
            }
            int index = Conf.characterInfos[characterId].screenIndex;
            // Characters with no KnownCharacters entry report no new info.
            bool cciUnKnow = false;
            CharacterInfoModel cim;
            if (user.KnownCharacters.TryGetValue(characterId, out cim))
            {
                cciUnKnow = cim.NewInfoToCheck;
            }

            ret.Add(index, new KeyValuePair<string, bool>(characterId, cciUnKnow));
        }

        return ret;
    }

    /// <summary>
    /// Only when newly is true does this create a KnownCharacters entry and set NewInfoToCheck.
    /// Without a user, nothing is recorded.
    /// </summary>
    public void OnTaskFinished(string taskId, bool newly=false)
    {
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;

        if (user == null)
        {
            return;
        }


        // 匹配character info
        foreach(var iter in Conf.characterInfos)
        {
            CharacterInfoItem cii = iter.Value;
            if (cii.taskId == taskId)
            {
                string characterId = cii.characterId;

                // Guard lets the same task be processed more than once without Add throwing.
                if (!infos.ContainsKey(characterId))
              {
                    CharacterInfoDataBasedOnTask cidbot = new CharacterInfoDataBasedOnTask(characterId);
                    infos.Add(characterId, cidbot);
                }

                if (newly)
                {
                    CharacterInfoModel cim;
                    if (!user.KnownCharacters.TryGetValue(characterId, out cim))
                    {
                        cim = new CharacterInfoModel();
                        user.KnownCharacters.Add(characterId, cim);
                    }
                    cim.NewInfoToCheck = true;
                }                
            }
        }

        // 匹配funfact
        foreach (var iter in Conf.funfacts)
        {
            FunFactItem ffi = iter.Value;

            if (ffi.taskId == taskId)
            {
                string characterId = ffi.characterId;
                CharacterInfoDataBasedOnTask cidbot;
                // A fun fact can unlock a character whose own character-info task is not finished.
                if (!infos.TryGetValue(characterId, out cidbot))
                {
                    cidbot = new CharacterInfoDataBasedOnTask(characterId);
                    infos.Add(characterId, cidbot);
                }

                // Keeps fun fact ids unique when a task is replayed.
                if (!cidbot.funfactsKnown.Contains(ffi.funFactId))
                {
                    cidbot.funfactsKnown.Add(ffi.funFactId);
                }

                if (newly)
                {
                    CharacterInfoModel cim;
                    if (!user.KnownCharacters.TryGetValue(characterId, out cim))
                    {
                        cim = new CharacterInfoModel();
                        user.KnownCharacters.Add(characterId, cim);
                    }
                    cim.NewInfoToCheck = true;
                }
            }
        }
    }
}
