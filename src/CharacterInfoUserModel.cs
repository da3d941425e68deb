/*
 * Keeps, per character ID, which fun facts a user has unlocked and whether that character has
 * unseen info, and saves it as a JSON dictionary under the characterInfos key. Unlocks arrive
 * through UnlockCharactors and UnlockFunFacts, where each fact ID is mapped to its character
 * through CharacterInfoConfig and that character is created first if needed. DeserializeFromJson
 * loads saved entries, then, when marker keys are present, replays unlocks from finished tasks and
 * active events and removes listed facts stored under the wrong character. SetUserModel must be
 * called before either serialization direction, since both read _userModel.CurrUser.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class CharacterInfoUserModel : IDataModel
{
    /// <summary>
    /// Marker keys that may sit beside character entries in the incoming JSON; DeserializeFromJson
    /// removes each one it finds and uses its presence to run the task replay, the event replay and
    /// the correction pass respectively.
    /// </summary>
    public static string UPDATE_JSON_TAG = "updateJson";
    public static string UPDATE_EVENT_JSON_TAG = "update_event_json_tag";
    public static string UPDATE_JSON_CORRECT_DATA = "update_event_correct_tag";

    /// <summary>
    /// Per-character state, serialized as a dictionary holding the UFF list of fact IDs and the
    /// infoChecked flag.
    /// </summary>
    public class CharacterItemModel
    {
        UserModel _userModel;
        string _charactorId = string.Empty;

        List<string> _unlockedFunFacts = new List<string>();
        bool _newInfoToCheck;
        public CharacterItemModel(UserModel user, string id, bool showNitice)
        {
            _userModel = user;
            _charactorId = id;
            _newInfoToCheck = showNitice;
            _unlockedFunFacts = new List<string>();
        }

        public string charactorId
        {
            get { return _charactorId; }
        }

        public List<string> unlockedFunFacts
        {
            get { return _unlockedFunFacts; }
        }


        public bool NewInfoToCheck
        {
            get
            {
                return _newInfoToCheck;
            }
            set
            {
                _newInfoToCheck = value;
            }
        }

        /// <summary>
        /// A repeated ID changes nothing, not even the flag; for a new fact the flag is OR-ed with
        /// checkedInfo, so false never clears it. Example: flag true plus UnlockFunFact("X", false)
        /// leaves true; flag false plus true sets it.
        /// </summary>
        public void UnlockFunFact(string funFactId, bool checkedInfo)
        {
            if (!_unlockedFunFacts.Contains(funFactId))
            {
                NewInfoToCheck |= checkedInfo;
                _unlockedFunFacts.Add(funFactId);
            }
        }

        #region DataModel methods

        public MTJSONObject SerializeToJson(UserDataSerializeType type)
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            MTJSONObject funFacts = MTJSONObject.CreateList();
            foreach (string fact in unlockedFunFacts)
            {
                funFacts.Add(fact);
            }

            json.Add(SERIALIZE_KEY_FUN_FACTS, funFacts);
            json.Add(SERIALIZE_KEY_NEW_INFO, _newInfoToCheck);
            return json;
        }


        /// <summary>
        /// Appends stored IDs without the duplicate check of UnlockFunFact; a missing infoChecked
        /// key keeps the current flag.
        /// </summary>
        public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
        {
            MTJSONObject funFacts = null;
            if (jsonData.TryGet(SERIALIZE_KEY_FUN_FACTS, out funFacts))
            {
                for (int i = 0; i < funFacts.count; i++)
                {
                    string factId = funFacts[i].s;

                    _unlockedFunFacts.Add(factId);
                }
            }
            _newInfoToCheck = jsonData.GetBool(SERIALIZE_KEY_NEW_INFO, _newInfoToCheck);
        }


        #endregion
    }

    UserModel _userModel;

    // states
    Dictionary<string, CharacterItemModel> _unlockedCharacters = new Dictionary<string, CharacterItemModel>();

    /// <summary>
    /// GetMainKey returns this key; the two private keys name the fields inside each character
    /// entry.
    /// </summary>
    public const string SERIALIZE_KEY_MAIN = "characterInfos";
    private const string SERIALIZE_KEY_NEW_INFO = "infoChecked";
    private const string SERIALIZE_KEY_FUN_FACTS = "UFF";

    /// <summary>
    ///该为原始人物和犯错的日志信息， 采用检测userdata 体内的日志校正
    ///R20 Version. 将所有的
    ///FF138,139,140,141,142,143,144,145,146,147,148,149 全换成第一章相关任务完成出现的对应人物信息FF93－128
    /// </summary>
    private string[] _r20FixedErrorData = new string[] { "FF138", "FF139", "FF140", "FF141", "FF142", "FF143", "FF144", "FF145", "FF146", "FF147", "FF148", "FF149" };
    /// <summary>
    /// 该为原始人物和犯错的日志信息， 采用检测userdata 体内的日志校正
    /// </summary>
    private string[] _r20FixedErrorTask = new string[]
    {
        "T_IMEntranceInvestigateMysteriousFigure", "T_IMEntranceGreetBosworth",
        "T_IMEntranceCleanMansionEntrance", "T_IMEntranceFollowWilliam",
        "T_IWilliamsRoomCleanRoom", "T_IWilliamsRoomClearRunway",
        "T_IWilliamsRoomGatherParts3"
    };



    public CharacterInfoUserModel()
    {
    }

    public Dictionary<string, CharacterItemModel> unlockedCharacters
    {
        get { return _unlockedCharacters; }
    }


    /// <summary>
    /// Returns null when the character is not unlocked.
    /// </summary>
    public CharacterItemModel GetCharacterById(string cId)
    {
        CharacterItemModel model = null;
        _unlockedCharacters.TryGetValue(cId, out model);
        return model;
    }


    public void ChangeUID()
    {
        
    }

    // string 为charactorId, 不能为空， list string 为可为空，并且可重复（重复只记录一次）
    public void UnlockCharactors(params string[] charactorIds)
    {
        // Public unlocks flag newly created characters as having unseen info; characters already
        // present keep their flag.
        UnlockCharactorsWithCheck(true, charactorIds);
    }
    /// <summary>
    /// Null or empty input does nothing; an ID repeated within one call is added once.
    /// </summary>
    private void UnlockCharactorsWithCheck(bool checkedInfo, params string[] charactorIds)
    {
        if (charactorIds == null || charactorIds.Length == 0)
            return;
        foreach (var charId in charactorIds)
        {
            if (!_unlockedCharacters.ContainsKey(charId))
            {
                _unlockedCharacters.Add(charId, new CharacterItemModel(_userModel, charId, checkedInfo));
            }
        }
    }

    public void UnlockFunFacts(params string[] funFactIds)
    {
        UnlockFunFactsWithCheck(true, funFactIds);
    }

    /// <summary>
    /// Fact IDs missing from CharacterInfoConfig are ignored. The owning character is created
    /// through UnlockCharactors, which passes true, before the fact itself is added with
    /// checkedInfo.
    /// </summary>
    private void UnlockFunFactsWithCheck(bool checkedInfo, params string[] funFactIds)
    {
        if (funFactIds == null)
        {
            return;
        }
        if (funFactIds.Length == 0)
            return;
        foreach (var funfactId in funFactIds)
        {
            FunFactItem funfact = null;
            if (CharacterInfoConfig.Current.funfacts.TryGetValue(funfactId, out funfact))
            {
                UnlockCharactors(funfact.characterId);
                CharacterItemModel model = null;
                if (_unlockedCharacters.TryGetValue(funfact.characterId, out model))
                {
                    model.UnlockFunFact(funfact.funFactId, checkedInfo);
                }
            }
        }
    }
    #region DataModel methods

    /// <summary>
    /// Returns null when CurrUser tests false; otherwise maps each character ID to its entry JSON.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (!_userModel.CurrUser) return null;
        MTJSONObject json = MTJSONObject.CreateDict();

        Dictionary<string, CharacterItemModel>.Enumerator e = _unlockedCharacters.GetEnumerator();
        while (e.MoveNext())
        {
            json.Add(e.Current.Key, e.Current.Value.SerializeToJson(type));
        }

        return json;
    }


    /// <summary>
    /// Order matters: marker keys are stripped first so the entry loop does not read them as
    /// character IDs, ServerOverride clears state, entries load, and only then do the replay and
    /// correction passes run on the loaded data.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (!_userModel.CurrUser) return;

        if (jsonData != null)
        {
            bool updateTaskData = jsonData.dict.ContainsKey(UPDATE_JSON_TAG);
            if (updateTaskData)
            {
                jsonData.dict.Remove(UPDATE_JSON_TAG);
            }

            bool updateEventData = jsonData.dict.ContainsKey(UPDATE_EVENT_JSON_TAG);
            if (updateEventData)
            {
                jsonData.dict.Remove(UPDATE_EVENT_JSON_TAG);
            }

            bool correctData = jsonData.dict.ContainsKey(UPDATE_JSON_CORRECT_DATA);
            if (correctData)
            {
                jsonData.dict.Remove(UPDATE_JSON_CORRECT_DATA);
            }

            // Other load types keep current characters, and entries are then inserted with Add,
            // which requires their IDs not to be present yet.
            if (type == UserDataDeserializeType.ServerOverride)
            {
                Reset();
            }

            var dictionnaryData = jsonData.dict.GetEnumerator();
            while (dictionnaryData.MoveNext())
            {
                string charId = dictionnaryData.Current.Key;
                CharacterItemModel model = new CharacterItemModel(_userModel, charId, false);
                model.DeserializeFromJson(dictionnaryData.Current.Value, type);

                _unlockedCharacters.Add(charId, model);
            }

            // Replays each finished task's unlock lists with checkedInfo false, so facts added
            // here do not raise the unseen flag.
            if (updateTaskData)
            {
                List<string> doneTasks = _userModel.GetTasks(TaskStatus.Finish);
                foreach (var taskId in doneTasks)
                {
                    TaskItem task = TaskConfig.Current.GetItem(taskId);
                    UnlockCharactorsWithCheck(false, task.UnLockCharactors);
                    UnlockFunFactsWithCheck(false, task.UnlockFunFacts);
                }
            }

            // For each event whose conditions are all active, unlocks through the public methods,
            // so new items are flagged unseen; a list whose first entry is empty counts as no
            // unlocks.
            if (updateEventData)
            {
                List<EventConfigItem> events = EventConfig.Current.Items;
                for (int i = 0; i < events.Count; i++)
                {
                    if (_userModel.IsAllActive(events[i].conditions, new List<string>()))
                    {
                        if (events[i].unlockCharactors.Length > 0 && !string.IsNullOrEmpty(events[i].unlockCharactors[0]))
                        {
                            UnlockCharactors(events[i].unlockCharactors);
                        }
                        if (events[i].unlockFacts.Length > 0 && !string.IsNullOrEmpty(events[i].unlockFacts[0]))
                        {
                            UnlockFunFacts(events[i].unlockFacts);
                        }
                    }
                }
            }

            // For each listed fact ID held by a character other than the one CharacterInfoConfig
            // assigns it to, the ID is removed from that character. Example: a fact configured for
            // character A but stored under both A and B is removed from B only.
            if (correctData)
            {
                bool removedWrongFacts = false;
                foreach (CharacterItemModel model in _unlockedCharacters.Values)
                {
                    if (model != null && model.unlockedFunFacts != null && model.unlockedFunFacts.Count > 0)
                    {
                        foreach (string factId in _r20FixedErrorData)
                        {
                            if (model.unlockedFunFacts.Contains(factId))
                            {
                                FunFactItem funfact = null;
                                CharacterInfoConfig.Current.funfacts.TryGetValue(factId, out funfact);
                                if (funfact != null && funfact.characterId != model.charactorId)
                                {
                                    model.unlockedFunFacts.Remove(factId);
                                    removedWrongFacts = true;
                                }
                            }
                        }
                    }
                }

                // Only after a removal are the listed finished tasks replayed with false,
                // re-adding their facts under the configured characters; unfinished tasks or tasks
                // absent from TaskConfig are skipped.
                if (removedWrongFacts)
                {
                    List<string> doneTasks = _userModel.GetTasks(TaskStatus.Finish);
                    foreach (string taskId in _r20FixedErrorTask)
                    {
                        if (doneTasks.Contains(taskId))
                        {
                            TaskItem task = TaskConfig.Current.GetItem(taskId);
                            if (task != null)
                            {
                                UnlockCharactorsWithCheck(false, task.UnLockCharactors);
                                UnlockFunFactsWithCheck(false, task.UnlockFunFacts);
                            }
                        }
                    }
                }
            }
        }
    }

    public string GetMainKey()
    {
        return SERIALIZE_KEY_MAIN;
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    /// <summary>
    /// Clears every character; run at the start of a ServerOverride load.
    /// </summary>
    public void Reset()
    {
        _unlockedCharacters.Clear();
    }
    #endregion

    public void SetUserModel(UserModel user)
    {
        _userModel = user;
    }
}
