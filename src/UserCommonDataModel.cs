/*
 * Keeps per-user tutorial and prop-popup records: two bool flags, a set of completed tutorial
 * group names, and a set of system ids whose prop box has been shown. Both sets are saved as JSON
 * string lists under LEVEL_TUTOR_KEY and PROP_BOX_SHOWED_LIST. On load a set is replaced only when
 * its key holds a list. Two static methods edit raw saved JSON before it is loaded, appending
 * tutorial names and prop ids derived from the saved level. SetUserModel and ChangeUID do nothing
 * here.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class UserCommonDataModel : IDataModel {
    public const string MAIN_KEY = "commonData";

    public bool HasPassBroomTutorial = false;
    public bool HasPassGloveTutorial = false;
    /// <summary>
    /// HashSets, so the same name or id added twice is stored once.
    /// </summary>
    private HashSet<string> _completeLevelTutor = new HashSet<string>();
    private HashSet<string> _completedPropBox = new HashSet<string>();

    /// <summary>
    /// A null or empty name is logged and not recorded.
    /// </summary>
    public void TutorComplete(string tutorGroupName) {
        if (string.IsNullOrEmpty(tutorGroupName)) {
            MTDebug.LogError("完成的新手名错误");
            return;
        }
        _completeLevelTutor.Add(tutorGroupName);
    }

    public bool IsTutorCompleted(string tutorGroupName) {
        if (string.IsNullOrEmpty(tutorGroupName)) {
            MTDebug.LogError("完成的新手名错误");
            return false;
        }
        return _completeLevelTutor.Contains(tutorGroupName);
    }

    /// <summary>
    /// Maps three prop types to tutorial names held in the same set as level tutorials; any other
    /// type returns false.
    /// </summary>
    public bool IsPropTutorCompleted(PropsType type) {
        switch (type)
        {
        case PropsType.Spoon:
            return IsTutorCompleted("Spoon");
        case PropsType.Glove:
            return IsTutorCompleted("Glove");
        case PropsType.Broom:
            return IsTutorCompleted("Broom");
        default:
            return false;
        }
    }

    /// <summary>
    /// Marks the matching prop tutorial as complete; other types are ignored.
    /// </summary>
    public void UsePropForMarkTutor(PropsType type) {
        switch (type)
        {
        case PropsType.Spoon:
            TutorComplete("Spoon");
            break;
        case PropsType.Glove:
            TutorComplete("Glove");
            break;
        case PropsType.Broom:
            TutorComplete("Broom");
            break;
        default:
            break;
        }
    }

    public bool IsPropBoxShowed(string systemId) {
        if (string.IsNullOrEmpty(systemId)) {
            MTDebug.LogError("道具获得ID错误");
            return false;
        }
        return _completedPropBox.Contains(systemId);
    }

    /// <summary>
    /// Unlike the other entry points, an empty id is logged but still added, because nothing
    /// returns after the log.
    /// </summary>
    public void PropBoxShowed(string systemId) {
        if (string.IsNullOrEmpty(systemId)) {
            MTDebug.LogError("道具获得ID错误");
        }
        _completedPropBox.Add(systemId);
    }

    // 更换uid时执行，为了不出错
    public void ChangeUID() {

    }
    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        // Null or non-dictionary input leaves all state unchanged, and each missing bool keeps its
        // current value.
        if (jsonData == null || !jsonData.isDict) {
            return;
        }
        HasPassBroomTutorial = jsonData.GetBool("HasPassBroomTutorial", HasPassBroomTutorial);
        HasPassGloveTutorial = jsonData.GetBool("HasPassGloveTutorial", HasPassGloveTutorial);
        ParseLevelTutorData(jsonData);
        ParsePropBoxData(jsonData);
    }

    public const string LEVEL_TUTOR_KEY = "levelPassedTutor";

    void ParseLevelTutorData(MTJSONObject jsonData) {
        MTJSONObject json = jsonData.Get(LEVEL_TUTOR_KEY);
        if (json == null) {
            MTDebug.LogError("UserCommonDataModel 没有 新手数据");
            return;
        }
        if (!json.isList) {
            MTDebug.LogError("UserCommonDataModel 新手数据 不是数组");
            return;
        }

        // A fresh set means loaded names replace the current ones instead of merging with them.
        // When the key is missing or not a list, the method returns earlier and the old set stays.
        _completeLevelTutor = new HashSet<string>();
        for (int i = 0; i < json.list.Count; ++i) {
            var subJson = json.list[i];
            _completeLevelTutor.Add(subJson.s);
        }
    }

    public const string PROP_BOX_SHOWED_LIST = "propBoxShowedList";
    void ParsePropBoxData(MTJSONObject jsonData) {
        MTJSONObject json = jsonData.Get(PROP_BOX_SHOWED_LIST);
        if (json == null) {
            MTDebug.LogError("UserCommonDataModel 没有 道具弹出纪录");
            return;
        }
        if (!json.isList) {
            MTDebug.LogError("UserCommonDataModel 道具弹出纪录 不是数组");
            return;
        }

        // Same replace-on-load rule as the level tutorial set.
        _completedPropBox = new HashSet<string>();
        for (int i = 0; i < json.list.Count; ++i) {
            var subJson = json.list[i];
            _completedPropBox.Add(subJson.s);
        }
    }
    public string GetMainKey() {
        return MAIN_KEY;
    }

    public DataModelPriority GetPriority() {
        return DataModelPriority.Low;
    }

    public void Reset() {
        HasPassBroomTutorial = false;
        HasPassGloveTutorial = false;
        _completeLevelTutor = new HashSet<string>();
        _completedPropBox = new HashSet<string>();
    }

    /// <summary>
    /// List order follows HashSet enumeration, so it is not guaranteed to match insertion order.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        MTJSONObject jsonData = MTJSONObject.CreateDict();
        jsonData.Add("HasPassBroomTutorial", HasPassBroomTutorial);
        jsonData.Add("HasPassGloveTutorial", HasPassGloveTutorial);
        {
            MTJSONObject json = MTJSONObject.CreateList();
            foreach (var item in _completeLevelTutor) {
                json.Add(item);
            }
            jsonData.Add(LEVEL_TUTOR_KEY, json);
        }
        {
            MTJSONObject json = MTJSONObject.CreateList();
            foreach (var item in _completedPropBox) {
                json.Add(item);
            }
            jsonData.Add(PROP_BOX_SHOWED_LIST, json);
        }
        return jsonData;
    }

    public void SetUserModel(UserModel user)
    {
    }

    // 根据用户数据修正新手数据，跳过己通过的新手引导
    public static void UpdateLevelCompletedTutor(ref MTJSONObject curJson) {
        // The common-data dictionary and tutorial list are created when absent, so the appends
        // below always have a target.
        MTJSONObject commonDataJson = curJson.Get(UserCommonDataModel.MAIN_KEY);
        if (commonDataJson == null) {
            commonDataJson = MTJSONObject.CreateDict();
            curJson.Add(UserCommonDataModel.MAIN_KEY, commonDataJson);
        }
        MTJSONObject tutorDataJson = commonDataJson.Get(LEVEL_TUTOR_KEY);
        if (tutorDataJson == null) {
            tutorDataJson = MTJSONObject.CreateList();
            commonDataJson.Add(LEVEL_TUTOR_KEY, tutorDataJson);
        }
        if (!tutorDataJson.isList) {
            MTDebug.LogError("UserCommonDataModel 新手数据 升级 不是数组");
            return;
        }

        // Adds nothing unless both the saved level status and the passed-tutorial list exist; the
        // level defaults to 1.
        var levelStatus = curJson.Get("levelStatus");
        var passedTutor = curJson.Get("passedTutorIndex");
        if(levelStatus != null && passedTutor != null) {
            int curLevel = levelStatus.GetInt("level", 1);
            // 是否有该关卡的新手管理器
            bool hasTutorThisLevel = false;
            // Checks whether the current level number appears in the list of integer levels.
            List<MTJSONObject> arrTutorLevel = passedTutor.list;
            for(int i = 0; i < arrTutorLevel.Count; i++)
            {
                int hasLevel = arrTutorLevel[i].i;
                if (hasLevel == curLevel) {
                    hasTutorThisLevel = true;
                    break;
                }
            }

            // Each key is treated as a level index one below its level number, so key k belongs to
            // level k+1. For curLevel 5, the names for keys 0 to 3 are appended, and the name for
            // key 4 only if 5 is in passedTutorIndex.
            Dictionary<int, string> dicNewServerElementTutor = TutorManager.Instance.levelSceneElementTypeDict;
            // 查找小于等于当前关卡的数据
            foreach(var tutorLevel in dicNewServerElementTutor.Keys)
            {
                // 如果是小于当前关卡的，直接完成
                if (tutorLevel + 1 < curLevel) {
                    // Existing entries are not checked, so duplicates can be appended;
                    // ParseLevelTutorData collapses them into the set on load.
                    tutorDataJson.Add(dicNewServerElementTutor[tutorLevel]);
                }
                // 如果是等于当前关卡的，判断该关是否需要跳过
                else if (hasTutorThisLevel && (tutorLevel + 1) == curLevel) {
                    tutorDataJson.Add(dicNewServerElementTutor[tutorLevel]);
                }
            }
        }
    }

    // 根据等级修正道具显示信息
	public static void UpdateCompeletedPropBoxInfo(ref MTJSONObject curJson) {
        // Creates the containers as the tutorial method does, then appends prop ids by level
        // threshold: Spoon from 11, Stripe from 13, Square from 16, ColorBomb from 18. For
        // example, level 16 adds Spoon, Stripe and Square. Without level status nothing is
        // appended, and duplicates collapse when ParsePropBoxData loads them.
        MTJSONObject commonDataJson = curJson.Get(UserCommonDataModel.MAIN_KEY);
        if (commonDataJson == null) {
            commonDataJson = MTJSONObject.CreateDict();
            curJson.Add(UserCommonDataModel.MAIN_KEY, commonDataJson);
        }
        MTJSONObject propDataJson = commonDataJson.Get(PROP_BOX_SHOWED_LIST);
        if (propDataJson == null) {
            propDataJson = MTJSONObject.CreateList();
            commonDataJson.Add(PROP_BOX_SHOWED_LIST, propDataJson);
        }
        if (!propDataJson.isList) {
            MTDebug.LogError("UserCommonDataModel 道具获得弹窗 升级 不是数组");
            return;
        }

        // 根据等级调整
        var levelStatus = curJson.Get("levelStatus");
        if (levelStatus != null) {
            int curLevel = levelStatus.GetInt("level", 1);
            if (curLevel >= 13) {
                propDataJson.Add(UserModel.GetSystemId(SysteItemType.StartProp, StartPropType.Stripe));
            }
            if (curLevel >= 16) {
                propDataJson.Add(UserModel.GetSystemId(SysteItemType.StartProp, StartPropType.Square));
            }
            if (curLevel >= 18) {
                propDataJson.Add(UserModel.GetSystemId(SysteItemType.StartProp, StartPropType.ColorBomb));
            }
            if (curLevel >= 11) {
                propDataJson.Add(UserModel.GetSystemId(SysteItemType.Prop, PropsType.Spoon));
            }
        }
        
    }
    
}
