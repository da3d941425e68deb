/*
 * Holds level-cell data plus the character and fun-fact tables. CellConfig gathers everything that
 * can sit on one grid cell and converts it to and from MTJSONObject, writing only values that
 * differ from their unset defaults. NozzleConfig is a value-type part that uses a notNull flag in
 * place of null. CharacterInfoConfig is a lazily created shared instance whose Init fills
 * characterInfos, characterList and funfacts from two GameConfig tables, building a
 * CharacterInfoItem or FunFactItem from each entry. CheckTaskUnlock should run after Init and
 * after TaskConfig has loaded, since it cross-checks those tables against tasks.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

/*
 * 由多种要素组成的单个格子的配置信息
 */
public class CellConfig
{
    /// <summary>
    /// The reference parts below are non-null after the parameterless constructor. The JSON
    /// constructor leaves a part null when its key is missing, and GetJsonData skips null parts.
    /// </summary>
    public AdditionConfig addition;
    public ElementConfig element;
    public ObstacleConfig obstacle;
    public ConveyorConfig conveyor;
    public DyeRugConfig dyeRug;
    public RoadNodeConfig roadNode;
    public bool isShaft = false;
    /// <summary>
    /// -1 means the cell is not a generator.
    /// </summary>
    public int generatorId = -1;
    public int teleporterId = 0;
    public bool isFill = false;
    public Vector2 direction = Vector2.zero;
    /// <summary>
    /// enable starts false here and in the parameterless constructor, but the JSON constructor sets
    /// it true when the key is missing.
    /// </summary>
    public bool enable = false;
    public bool isExit = false;
    public bool hasJam = false;
    /// <summary>
    /// For cameraTarget, cameraTargetOffset and cameraMoveToId, 0 means unset; cameraWaterLevel
    /// uses -1. GetJsonData saves the offset, the water level and a false enable only while
    /// cameraTarget is above 0.
    /// </summary>
    public int cameraTarget = 0;
    public int cameraTargetOffset = 0;
    public int cameraMoveToId = 0;
    public int cameraWaterLevel = -1;
    /// <summary>
    /// nozzle is a struct and is never null; its notNull flag decides whether GetJsonData writes
    /// it.
    /// </summary>
    public NozzleConfig nozzle;
    public CurtainConfig curtain;
    public PlankConfig plank;
    
    /// <summary>
    /// Builds a blank, editable cell. Each reference part gets an empty instance, except nozzle,
    /// which keeps its struct default with notNull false. hasJam stays false from its initializer.
    /// </summary>
    public CellConfig()
    {
        this.addition = new AdditionConfig();
        this.element = new ElementConfig();
        this.obstacle = new ObstacleConfig();
        this.conveyor = new ConveyorConfig();
        dyeRug = new DyeRugConfig();
        roadNode = new RoadNodeConfig();
        curtain = new CurtainConfig();
        this.plank = new PlankConfig();

        this.isShaft = false;
        this.isFill = false;
        this.direction = Vector2.zero;
        this.enable = false;

        this.generatorId = -1;
        this.teleporterId = 0;
        this.isExit = false;
        this.cameraTarget = 0;
        this.cameraTargetOffset = 0;
        this.cameraMoveToId = 0;
        this.cameraWaterLevel = -1;
    }

    /// <summary>
    /// Reads one cell from a JSON dictionary. Some key names differ from field names: teleporterId
    /// comes from teleId and hasJam from Jam.
    /// </summary>
    public CellConfig(Dictionary<string, MTJSONObject> json)
    {
        // 支持在JSON中不填写部分Cell配置的功能
        if (json.ContainsKey("addition"))
        {
            // Each part is parsed from its own nested dictionary. Unlike the parameterless
            // constructor, an absent key leaves the part null.
            this.addition = new AdditionConfig(json["addition"].dict);
        }
        else
        {
            this.addition = null;
        }
        if (json.ContainsKey("element"))
        {
            this.element = new ElementConfig(json["element"].dict);
        }
        else
        {
            this.element = null;
        }
        if (json.ContainsKey("obstacle"))
        {
            this.obstacle = new ObstacleConfig(json["obstacle"].dict);
        }
        else
        {
            this.obstacle = null;
        }

        // 若不存在该字段，赋默认值
        if (json.ContainsKey("isShaft"))
        {
            this.isShaft = json["isShaft"].b;
        }
        else
        {
            this.isShaft = false;
        }
        if (json.ContainsKey("teleId"))
        {
            this.teleporterId = json["teleId"].i;
        }
        else
        {
            this.teleporterId = 0;
        }
        if (json.ContainsKey("isFill"))
        {
            this.isFill = json["isFill"].b;
        }
        else
        {
            this.isFill = false;
        }
        if (json.ContainsKey("direction"))
        {
            // direction is stored as an int. DirectionUtil.intToV2 turns it into a Vector2 here,
            // and GetJsonData converts it back with v2ToInt.
            this.direction = DirectionUtil.intToV2(json["direction"].i);
        }
        else
        {
            this.direction = Vector2.zero;
        }
        if (json.ContainsKey("enable"))
        {
            this.enable = json["enable"].b;
        }
        else
        {
            // A missing enable key means the cell is enabled.
            this.enable = true;
        }
        if (json.ContainsKey("generatorId"))
        {
            this.generatorId = json["generatorId"].i;
            // This check depends on direction having been read above. A generator with no
            // direction, or one that decoded to Vector2.zero, faces down. Because down is not
            // zero, GetJsonData will then save it explicitly.
            if (this.direction == Vector2.zero)
            {
                this.direction = Vector2.down;
            }
        }
        else
        {
            this.generatorId = -1;
        }
        if (json.ContainsKey("isExit"))
        {
            this.isExit = json["isExit"].b;
        }
        else
        {
            this.isExit = false;
        }
        // The JSON key is Jam, not hasJam.
        if (json.ContainsKey("Jam"))
        {
            this.hasJam = json["Jam"].b;
        }
        else
        {
            this.hasJam = false;
        }
        if (json.ContainsKey("cameraTarget"))
        {
            this.cameraTarget = json["cameraTarget"].i;
        }
        else
        {
            this.cameraTarget = 0;
        }

        if (json.ContainsKey("cameraMoveToId"))
        {
            this.cameraMoveToId = json["cameraMoveToId"].i;
        }
        else
        {
            this.cameraMoveToId = 0;
        }

        if (json.ContainsKey("cameraTargetOffset"))
        {
            this.cameraTargetOffset = json["cameraTargetOffset"].i;
        }
        else
        {
            this.cameraTargetOffset = 0;
        }
        if (json.ContainsKey("cameraWaterLevel"))
        {
            this.cameraWaterLevel = json["cameraWaterLevel"].i;
        }
        else
        {
            this.cameraWaterLevel = -1;
        }
        if (json.ContainsKey("conveyor"))
        {
            conveyor = new ConveyorConfig(json["conveyor"].dict);
        }
        else
        {
            conveyor = null;
        }

        if (json.ContainsKey("roadNode"))
        {
            roadNode = new RoadNodeConfig(json["roadNode"].dict);
        }
        else
        {
            roadNode = null;
        }

        if (json.ContainsKey("dyeRug"))
        {
            // dyeRug is stored as a bare int rather than a nested object, which matches the color
            // cast in GetJsonData.
            dyeRug = new DyeRugConfig(json["dyeRug"].i);
        }
        else
        {
            dyeRug = null;
        }

        // nozzle also accepts an explicit null value. Either way a struct is assigned, and the
        // parameterless one has notNull false.
        if (json.ContainsKey("nozzle") && json["nozzle"] != null)
        {
            nozzle = new NozzleConfig(json["nozzle"].dict);
        }
        else
        {
            nozzle = new NozzleConfig();
        }

        if (json.ContainsKey("curtain"))
        {
            curtain = new CurtainConfig(json["curtain"].dict);
        }
        else
        {
            curtain = null;
        }

        if (json.ContainsKey("plank"))
        {
            plank = new PlankConfig(json["plank"].dict);
        }
        else
        {
            plank = null;
        }
    }

    /// <summary>
    /// Writes only non-default data: null parts are skipped, flags only when true, and numbers only
    /// when they differ from their unset value. Example: a JSON-loaded cell with only generatorId 3
    /// and no direction gives {direction: v2ToInt(down), generatorId: 3}.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject jo = MTJSONObject.CreateDict();
        if (this.addition != null)
        {
            jo.Add("addition", this.addition.GetJsonData());
        }
        if (this.element != null)
        {
            jo.Add("element", this.element.GetJsonData());
        }
        if (this.obstacle != null)
        {
            jo.Add("obstacle", this.obstacle.GetJsonData());
        }
        if(this.conveyor != null)
        {
            jo.Add("conveyor", this.conveyor.GetJsonData());
        }
        if(this.roadNode != null)
        {
            jo.Add("roadNode", this.roadNode.GetJsonData());
        }
        if(this.dyeRug != null)
        {
            // Only the rug's color is kept, cast to int.
            jo.Add("dyeRug", (int)this.dyeRug.color);
        }
        if(this.curtain != null)
        {
            jo.Add("curtain", curtain.GetJsonData());
        }

        if (plank != null)
        {
            jo.Add("plank", plank.GetJsonData());
        }

        if (this.isShaft)
        {
            jo.Add("isShaft", true);
        }
        // Only positive ids are written, so 0 or a negative id reads back as 0.
        if (this.teleporterId > 0)
        {
            jo.Add("teleId", this.teleporterId);
        }
        if (this.isFill)
        {
            jo.Add("isFill", true);
        }
        if (this.direction != Vector2.zero)
        {
            jo.Add("direction", DirectionUtil.v2ToInt(this.direction));
        }
        // Any value other than -1 is written, including 0.
        if (this.generatorId != -1)
        {
            jo.Add("generatorId", this.generatorId);
        }
        
        // Written whenever either nozzle key was present on load; both position and direction are
        // then saved.
        if(this.nozzle.notNull)
        {
            jo.Add("nozzle", nozzle.GetJsonData());
        }

        if(this.isExit)
        {
            jo.Add("isExit", this.isExit);
        }

        if(this.hasJam)
        {
            jo.Add("Jam", this.hasJam);
        }

        if (this.cameraTarget > 0)
        {
            jo.Add("cameraTarget", this.cameraTarget);
            // This is the only place enable is written as false, so a disabled cell with no camera
            // target saves no enable key.
            if (!this.enable)
            {
                jo.Add("enable", this.enable);
            }
            if (this.cameraTargetOffset > 0)
            {
                jo.Add("cameraTargetOffset", this.cameraTargetOffset);
            }
            if(cameraWaterLevel > -1)
            {
                jo.Add("cameraWaterLevel", this.cameraWaterLevel);
            }
        }
        if (this.cameraMoveToId > 0)
        {
            jo.Add("cameraMoveToId", this.cameraMoveToId);
        }
        // A cell with nothing else to save still writes enable true. With enable false and no
        // other data, the result is an empty object.
        if (jo.dict.Count == 0 && this.enable)
        {
            jo.Add("enable", true);
        }
        return jo;
    }
    
}

/// <summary>
/// Value type for a cell's nozzle. notNull becomes true if the source dictionary has position or
/// direction; it stays false for a null dictionary and for the parameterless default.
/// </summary>
public struct NozzleConfig
{
    public int position;
    public int direction;
    public bool notNull;
    /// <summary>
    /// Each field falls back to 0 when its key is absent; a null dictionary yields all zeros.
    /// </summary>
    public NozzleConfig(Dictionary<string, MTJSONObject> jo)
    {
        notNull = false;
        this.position = 0;
        this.direction = 0;

        if (jo != null && jo.ContainsKey("position"))
        {
            position = jo["position"].i;
            notNull = true;
        }

        if (jo != null && jo.ContainsKey("direction"))
        {
            direction = jo["direction"].i;
            notNull = true;
        }
    }

    /// <summary>
    /// Always writes both fields, even if only one was in the source.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject item = MTJSONObject.CreateDict();
        item.Add("position", this.position);
        item.Add("direction", this.direction);
        return item;
    }
}

/// <summary>
/// Current creates the shared instance on first read. The constructor is public, so separate
/// instances can also be made.
/// </summary>
public class CharacterInfoConfig
{
    #region 单例
    private static CharacterInfoConfig _instance;

    public static CharacterInfoConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharacterInfoConfig();
            }
            return _instance;
        }
    }
    public CharacterInfoConfig()
    {
        characterInfos = new Dictionary<string, CharacterInfoItem>();
        funfacts = new Dictionary<string, FunFactItem>();
    }
#endregion
    /// <summary>
    /// Reads characters from fileNames[0] and fun facts from fileNames[1]. Each read replaces its
    /// own collections, so calling Init again reloads them.
    /// </summary>
    public void Init()
    {
        ReadCharacterInfo(CharacterInfoEnums.fileNames[0]);
        ReadFunFacts(CharacterInfoEnums.fileNames[1]);
    }


    public  Dictionary<string, CharacterInfoItem> characterInfos;
    public  List<CharacterInfoItem> characterList = new List<CharacterInfoItem>();
    /// <summary>
    /// Only the first outer entry is read; an outer count other than one is logged but not fatal.
    /// Items keep enumeration order in characterList, and that order also sets screenIndex (first
    /// item 0, next 1, and so on). A repeated characterId makes Dictionary.Add throw.
    /// </summary>
    void ReadCharacterInfo(string conf)
    {
        characterInfos = new Dictionary<string, CharacterInfoItem>();
        characterList.Clear();

        Dictionary<string, MTJSONObject> dict = GameConfig.Instance.GetConfig(conf).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("CharacterInfoConfig::Init: Config should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator enumer1 = dict.GetEnumerator();
            enumer1.MoveNext();
            Dictionary<string, MTJSONObject> levelDict = enumer1.Current.Value.dict;
            if (levelDict.Count > 0)
            {
                enumer1 = levelDict.GetEnumerator();
                int index = 0;
                while (enumer1.MoveNext())
                {
                    CharacterInfoItem item = new CharacterInfoItem(enumer1.Current.Value.dict, index);
                    characterInfos.Add(item.characterId, item);
                    characterList.Add(item);
                    index++;
                }
            }
            else
            {
                MTDebug.LogError("CharacterInfoConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("CharacterInfoConfig::Init: Config is null.");
        }
    }

    public Dictionary<string, FunFactItem> funfacts;
    /// <summary>
    /// Same layout as ReadCharacterInfo, keyed by funFactId; a repeated id makes Add throw.
    /// </summary>
    void ReadFunFacts(string conf)
    {
        funfacts = new Dictionary<string, FunFactItem>();

        Dictionary<string, MTJSONObject> dict = GameConfig.Instance.GetConfig(conf).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("FunFactConfig::Init: Config should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator enumer1 = dict.GetEnumerator();
            enumer1.MoveNext();
            Dictionary<string, MTJSONObject> levelDict = enumer1.Current.Value.dict;
            if (levelDict.Count > 0)
            {
                enumer1 = levelDict.GetEnumerator();
                while (enumer1.MoveNext())
                {
                    FunFactItem item = new FunFactItem(enumer1.Current.Value.dict);
                    funfacts.Add(item.funFactId, item);
                }
            }
            else
            {
                MTDebug.LogError("FunFactConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("FunFactConfig::Init: Config is null.");
        }
    }
    /// <summary>
    /// Only logs and changes nothing. For each character and fun fact, the referenced task must
    /// exist and must list the entry's key in UnLockCharactors or UnlockFunFacts.
    /// </summary>
    public void CheckTaskUnlock()
    {
        // 检查解锁人物配置是否正确
        foreach (KeyValuePair<string, CharacterInfoItem> charactor in characterInfos)
        {
            TaskItem item = TaskConfig.Current.GetItem(charactor.Value.taskId);
            if (item == null)
            {
                MTDebug.LogError("人物解锁人物配置错误(找不到Task)：" + charactor.Key + " " + charactor.Value.taskId);
            }
            else if (item.UnLockCharactors == null || item.UnLockCharactors.Length == 0)
            {
                MTDebug.LogError("人物解锁人物配置错误(Task未配置解锁)：" + charactor.Key + " " + charactor.Value.taskId);
            }
            else
            {
                // Ids are matched by exact string equality.
                bool isHave = false;
                foreach (string unLock in item.UnLockCharactors)
                {
                    if (unLock == charactor.Key)
                    {
                        isHave = true;
                        break;
                    }
                }
                if (!isHave)
                {
                    MTDebug.LogError("人物解锁人物配置错误(Task未配置解锁)：" + charactor.Key + " " + charactor.Value.taskId);
                }
            }
        }

        // 检查解锁趣事配置是否正确
        foreach (KeyValuePair<string, FunFactItem> funfact in funfacts)
        {
            TaskItem item = TaskConfig.Current.GetItem(funfact.Value.taskId);
            if (item == null)
            {
                MTDebug.LogError("人物解锁趣事配置错误(找不到Task)：" + funfact.Key + " " + funfact.Value.taskId);
            }
            else if (item.UnlockFunFacts == null || item.UnlockFunFacts.Length == 0)
            {
                MTDebug.LogError("人物解锁趣事配置错误(找不到Task)：" + funfact.Key + " " + funfact.Value.taskId);
            } else
            {
                bool isHave = false;
                foreach (string funfactId in item.UnlockFunFacts)
                {
                    if (funfactId == funfact.Key)
                    {
                        isHave = true;
                        break;
                    }
                }
                if (!isHave)
                {
                    MTDebug.LogError("人物解锁趣事配置错误(Task未配置解锁)：" + funfact.Key + " " + funfact.Value.taskId);
                }
            }
        }
    }
}



public class CharacterInfoItem
{
    public string characterId;
    public string name;
    public string fullName;
    public string relationship;
    public string biography;
    public int screenIndex;
    public string taskId;
    /// <summary>
    /// Every listed key must be present, because the Dictionary indexer throws KeyNotFoundException
    /// otherwise. The keys are the KeyCharacterInfoEnum member names, and index becomes
    /// screenIndex.
    /// </summary>
    public CharacterInfoItem(Dictionary<string, MTJSONObject> v, int index)
    {
        characterId = v[KeyCharacterInfoEnum.CharacterId.ToString()].s;
        name = v[KeyCharacterInfoEnum.Name.ToString()].s;
        fullName = v[KeyCharacterInfoEnum.FullName.ToString()].s;
        relationship = v[KeyCharacterInfoEnum.Relationship.ToString()].s;
        biography = v[KeyCharacterInfoEnum.Biography.ToString()].s;
        taskId = v[KeyCharacterInfoEnum.TaskID.ToString()].s;
        screenIndex = index;
    }

    public override string ToString()
    {
        return string.Format("[CharacterInfoItem]{0}", characterId);
    }
}


public class FunFactItem
{
    public string funFactId;
    public string characterId;
    public string text;
    public string taskId;

    /// <summary>
    /// All four KeyFunFactsEnum keys are required, for the same reason.
    /// </summary>
    public FunFactItem(Dictionary<string, MTJSONObject> v)
    {
        funFactId = v[KeyFunFactsEnum.FunFactID.ToString()].s;
        characterId =  v[KeyFunFactsEnum.CharacterID.ToString()].s;
        text = v[KeyFunFactsEnum.Text.ToString()].s;
        taskId = v[KeyFunFactsEnum.TaskID.ToString()].s;
    }
}
