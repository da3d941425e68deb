using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Bonus levels: once the player has passed every opened main level, the next level played is a bonus
/// level, the opened levels replayed in turn. Passing one sends a bird, picked by the weights of the
/// table "BirdsWeights" (or the one a cheat assigned), whose row of "LevelEndBonus" gives the reward
/// and the cutscene that brings it; the bonus box then waits on the map (GameBonusBoxState 1) until
/// the player enters it, which grants the reward and plays the cutscene. The level and the waiting box
/// are kept in the player's prefs.
/// </summary>
public class BonusDataManager
{
    private const string PREF_LEVEL = "BonusDataManager.level";
    private const string PREF_BOX_STATE = "BonusDataManager.boxState";
    private const string PREF_BIRD = "BonusDataManager.bird";

    private static BonusDataManager _instance;

    private readonly Dictionary<string, KeyValuePair<List<string>, string>> _birdBonus = new Dictionary<string, KeyValuePair<List<string>, string>>();
    private readonly List<KeyValuePair<string, int>> _birdWeights = new List<KeyValuePair<string, int>>();
    private LevelStatus _bonusLevelStatus;
    private string _assignedBird;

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

    /// <summary>The reward of the bird that the last bonus level passed sent.</summary>
    public List<SystemAwardItem> AwardList { get; private set; }

    /// <summary>1 while a bonus box waits to be entered, else 0.</summary>
    public int GameBonusBoxState
    {
        get { return PlayerPrefs.GetInt(PREF_BOX_STATE, 0); }
        private set { PlayerPrefs.SetInt(PREF_BOX_STATE, value); }
    }

    /// <summary>Whether the player has no main level left to play, so that the next one is a bonus level.</summary>
    public bool isBonus
    {
        get
        {
            UserModel user = GameManager.Instance.User;
            return user != null && user.CurrMaxLevel >= LevelSetConfig.Current.MaxOpenedLevel;
        }
    }

    public LevelStatus BonusLevelStatus
    {
        get
        {
            if (_bonusLevelStatus == null || _bonusLevelStatus.Level != GetBonusLevel())
            {
                _bonusLevelStatus = new LevelStatus(GameManager.Instance.User, GetBonusLevel(), LevelGroupType.Bonus);
            }
            return _bonusLevelStatus;
        }
    }

    private BonusDataManager()
    {
        AwardList = new List<SystemAwardItem>();
    }

    /// <summary>Reads the tables again, and the reward of a box that still waits.</summary>
    public void Init()
    {
        _birdBonus.Clear();
        _birdWeights.Clear();
        MTJSONObject rows = ConfigTableUtil.ReadRows(LevelEndBonusEnumsFileEnum.LevelEndBonus.ToString(), false);
        if (rows != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in rows.dict)
            {
                List<string> reward = ConfigTableUtil.ReadStrings(row.Value, KeyLevelEndBonusEnum.Reward.ToString(), true);
                string cutscene = row.Value.GetString(KeyLevelEndBonusEnum.Cutscene.ToString(), string.Empty);
                _birdBonus[row.Key] = new KeyValuePair<List<string>, string>(reward, cutscene);
            }
        }
        rows = ConfigTableUtil.ReadRows(LevelEndBonusEnumsFileEnum.BirdsWeights.ToString(), false);
        if (rows != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in rows.dict)
            {
                string bird = row.Value.GetString(KeyBirdsWeightsEnum.BirdsName.ToString(), row.Key);
                _birdWeights.Add(new KeyValuePair<string, int>(bird, row.Value.GetInt(KeyBirdsWeightsEnum.Weights.ToString(), 0)));
            }
        }
        AwardList = GameBonusBoxState == 1 ? MakeAwards(PlayerPrefs.GetString(PREF_BIRD, string.Empty)) : new List<SystemAwardItem>();
    }

    /// <summary>The bonus level to play: the opened main levels in turn, from the first.</summary>
    public int GetBonusLevel()
    {
        int level = PlayerPrefs.GetInt(PREF_LEVEL, 1);
        return level < 1 || level > LevelSetConfig.Current.MaxOpenedLevel ? 1 : level;
    }

    /// <summary>The bonus level was won: the next one comes up and a bird brings its bonus box.</summary>
    public void PassBonusLevel(int level)
    {
        PlayerPrefs.SetInt(PREF_LEVEL, level >= LevelSetConfig.Current.MaxOpenedLevel ? 1 : level + 1);
        string bird = string.IsNullOrEmpty(_assignedBird) ? PickBird() : _assignedBird;
        _assignedBird = null;
        PlayerPrefs.SetString(PREF_BIRD, bird);
        AwardList = MakeAwards(bird);
        GameBonusBoxState = 1;
    }

    /// <summary>On the map: shows the bonus box that waits, if one does.</summary>
    public void CheckBonusState()
    {
        if (GameBonusBoxState == 1)
        {
            PopupPanelManager.Current.ShowGameBonusBoxUI();
        }
    }

    /// <summary>Enters the waiting bonus box: grants its reward and plays the bird's cutscene, which shows it.</summary>
    public void CutsceneEnterBonus()
    {
        if (GameBonusBoxState != 1)
        {
            return;
        }
        GameBonusBoxState = 0;
        foreach (SystemAwardItem item in AwardList)
        {
            GameManager.Instance.User.GetAward(item, TrackGotSource.PassLevel);
        }
        KeyValuePair<List<string>, string> bonus;
        if (_birdBonus.TryGetValue(PlayerPrefs.GetString(PREF_BIRD, string.Empty), out bonus) && !string.IsNullOrEmpty(bonus.Value))
        {
            CutsceneManager.Current.Play(bonus.Value, CutsceneStartType.Event, true, false);
        }
    }

    /// <summary>The bird that the next bonus level passed sends (a BirdType name).</summary>
    public void Cheat_ASSIGN_BIRD_TYPE(string birdType)
    {
        BirdType type;
        if (Enum.TryParse(birdType, true, out type))
        {
            _assignedBird = type.ToString();
        }
        else
        {
            MTDebug.LogError("[BonusDataManager] no bird type " + birdType);
        }
    }

    private string PickBird()
    {
        int total = 0;
        foreach (KeyValuePair<string, int> bird in _birdWeights)
        {
            total += Math.Max(0, bird.Value);
        }
        if (total <= 0)
        {
            return _birdWeights.Count > 0 ? _birdWeights[0].Key : string.Empty;
        }
        int roll = MTRandom.GetRandomInt(0, total - 1);
        foreach (KeyValuePair<string, int> bird in _birdWeights)
        {
            roll -= Math.Max(0, bird.Value);
            if (roll < 0)
            {
                return bird.Key;
            }
        }
        return _birdWeights[_birdWeights.Count - 1].Key;
    }

    private List<SystemAwardItem> MakeAwards(string bird)
    {
        List<SystemAwardItem> awards = new List<SystemAwardItem>();
        KeyValuePair<List<string>, string> bonus;
        if (_birdBonus.TryGetValue(bird, out bonus))
        {
            foreach (string text in bonus.Key)
            {
                awards.Add(new SystemAwardItem(text, TrackGotSource.PassLevel));
            }
        }
        return awards;
    }
}
