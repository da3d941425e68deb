using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The bonus level that a cutscene opens on the main map. Init reads the LevelEndBonus table (its
/// Reward and Cutscene columns); CheckBonusState marks the bonus box pending (state 1) when a bonus
/// level is set and not yet entered; CutsceneEnterBonus plays the bonus cutscene and makes the bonus
/// level current (isBonus) until PassBonusLevel ends it. A build with no bonus table never has a
/// bonus level (level 0).
/// </summary>
public class BonusDataManager
{
    private static BonusDataManager _instance;

    public static BonusDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BonusDataManager();
            }
            return _instance;
        }
    }

    public List<SystemAwardItem> AwardList = new List<SystemAwardItem>();
    public bool isBonus;
    public int GameBonusBoxState;

    private string _cutscene = string.Empty;
    private string _birdType = string.Empty;
    private int _bonusLevel;
    private LevelStatus _bonusLevelStatus;

    public LevelStatus BonusLevelStatus
    {
        get
        {
            if (_bonusLevelStatus == null || _bonusLevelStatus.Level != _bonusLevel)
            {
                _bonusLevelStatus = new LevelStatus(Singleton<GameManager>.Instance.User, _bonusLevel, LevelGroupType.Bonus);
            }
            return _bonusLevelStatus;
        }
    }

    public void Init()
    {
        AwardList.Clear();
        _cutscene = string.Empty;
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(LevelEndBonusEnumsFileEnum.LevelEndBonus.ToString());
        if (config == null || config.dict == null)
        {
            return;
        }
        foreach (MTJSONObject table in config.dict.Values)
        {
            if (table.dict == null)
            {
                continue;
            }
            foreach (KeyValuePair<string, MTJSONObject> row in table.dict)
            {
                int level;
                if (!int.TryParse(row.Key, out level) || row.Value.dict == null)
                {
                    continue;
                }
                MTJSONObject reward;
                if (row.Value.dict.TryGetValue(KeyLevelEndBonusEnum.Reward.ToString(), out reward) && !string.IsNullOrEmpty(reward.s))
                {
                    foreach (string text in reward.s.Split(','))
                    {
                        AwardList.Add(new SystemAwardItem(text.Trim(), TrackGotSource.none));
                    }
                }
                MTJSONObject cutscene;
                if (row.Value.dict.TryGetValue(KeyLevelEndBonusEnum.Cutscene.ToString(), out cutscene) && cutscene.s != null)
                {
                    _cutscene = cutscene.s;
                }
                _bonusLevel = level;
                return;
            }
        }
    }

    public int GetBonusLevel()
    {
        return _bonusLevel;
    }

    public void CheckBonusState()
    {
        if (_bonusLevel > 0 && !isBonus && !BonusLevelStatus.IsPass)
        {
            GameBonusBoxState = 1;
        }
    }

    public void CutsceneEnterBonus()
    {
        GameBonusBoxState = 0;
        isBonus = true;
        if (!string.IsNullOrEmpty(_cutscene) && CutsceneManager.Current != null)
        {
            CutsceneManager.Current.Play(_cutscene, CutsceneStartType.Event, true);
        }
    }

    public void PassBonusLevel(int level)
    {
        if (level != _bonusLevel)
        {
            return;
        }
        isBonus = false;
        GameBonusBoxState = 0;
    }

    public void Cheat_ASSIGN_BIRD_TYPE(string birdType)
    {
        _birdType = birdType;
    }
}
