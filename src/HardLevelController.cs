/*
 * Decides whether the player's next level gets hard-level treatment and scales coin rewards by
 * that level's configured percentage. One lazily created instance holds the level and the flag,
 * and recomputes them in UpdateCurLevel, which also runs on the user-model server override event
 * subscribed in the constructor. The flag needs the hardlevel bundle present and is off in bonus
 * mode.
 */
using QuabeRex;
using UnityEngine;

public class HardLevelController
{
    private static HardLevelController _instance;
    public const string HardLevelStartBoxPath = "Assets/Art/AbResources/HardLevelLabel/HardLevelStartbox.prefab";
    public const string HardLevelLoadingAnimPath = "Assets/Art/AbResources/HardLevelLabel/HardLevelLoadingAnim.prefab";

    private int _level;
    private bool _shouldShowHardLevel;

    public static HardLevelController Instance
    {
        get
        {
            // The first access also subscribes to the event, so updates flow only after something
            // touches Instance.
            if (_instance == null)
            {
                _instance = new HardLevelController();
            }

            return _instance;
        }
    }

    private HardLevelController()
    {
        EventManager.RegisterEvent(UserModel.ServerOverriderEvent, OnUserModelChange);
    }

    public bool ShouldShowHardLevel()
    {
        return _shouldShowHardLevel;
    }

    public bool NeedIncreaseHardLevelReward()
    {
        if (!Singleton<GameManager>.Instance.CurrLevelStatus.IsMainLevel())
        {
            return false;   
        }
        
        // The rate is a percentage, so only rates above 100 count as a real increase.
        return ShouldShowHardLevel() && HardLevelRewardRate() > 100;
    }
    
    public int HardLevelRewardRate()
    {
        return HardLevelConfig.Instance.GetLevelCoinRewardRateByLevel(_level);
    }

    public float HaradLevelRewardRealRate()
    {
        return HardLevelRewardRate() / 100f;
    }

    public int HardLevelCoinRewardNum(int baseNum, out float ratio)
    {
        ratio = HaradLevelRewardRealRate();
        // Rounds up: base 15 at rate 150 gives ratio 1.5 and 22.5, so 23 coins.
        return Mathf.CeilToInt(baseNum * ratio);
    }

    public void UpdateCurLevel()
    {
        if (Singleton<GameManager>.Instance.User == null)
        {
            return;
        }

        // The level judged is the one after the highest reached.
        _level = Singleton<GameManager>.Instance.User.CurrMaxLevel + 1;
        
        if (BonusDataManager.Instance.isBonus)
        {
            _shouldShowHardLevel = false;
        }
        else
        {
            // Stays false after the bundle arrives until UpdateCurLevel runs again.
            _shouldShowHardLevel = IsHardLevel() && HardLevelResIsReady();
        }
    }

    public void DownloadHardLevelRes()
    {
        if (Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, new string[] { "hardlevel.ab" }))
        {
            Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, new string[] { "hardlevel.ab" });
        }
    }
    
    private void OnUserModelChange()
    {
        if (Singleton<GameManager>.Instance.User != null)
        {
            UpdateCurLevel();
        }
    }

    private bool IsHardLevel()
    {
        return HardLevelConfig.Instance.GetHardType(_level) != LevelHardType.Normal;
    }

    private bool HardLevelResIsReady()
    {
        return !Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, new string[] { "hardlevel.ab" });
    }
}
