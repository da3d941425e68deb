/*
 * Checks a raw activity config JSON before it is used. IsValid loads the JSON into one shared
 * ActivityConfig, runs the common check, and then looks up a type-specific check by the config's
 * type string. Types with no registered check pass. Each type-specific check shown logs the reason
 * before returning false, except the branch-level check, which passes the decision on to another
 * config.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 活动配置的合法性校验
/// </summary>
public static class ActivityConfigValidator
{
    /// <summary>
    /// Keyed by ActivityType enum names. The lookup uses the dictionary's default comparer, so it
    /// is case-sensitive, unlike the case-insensitive type match in ActivityConfigDataModel.
    /// </summary>
    private static Dictionary<string, Func<ActivityConfig, bool>> _validatorDict;
    /// <summary>
    /// Reused on every call, so its properties hold the values of the most recently checked JSON.
    /// </summary>
    private static ActivityConfig _tempConfig;
    
    static ActivityConfigValidator()
    {
        _tempConfig = new ActivityConfig();
        _validatorDict = new Dictionary<string, Func<ActivityConfig, bool>>();
        
        _validatorDict.Add(ActivityType.TimeLimitedDecor.ToString(), TimeLimitedDecorActivityValidator);
        _validatorDict.Add(ActivityType.Combination_Sofa_Sale.ToString(), CombinationSaleActivityValidator);
        _validatorDict.Add(ActivityType.Combination_Tea_Sale.ToString(), CombinationSaleActivityValidator);
        _validatorDict.Add(ActivityType.Combination_Clock_Sale.ToString(), CombinationSaleActivityValidator);
        _validatorDict.Add(ActivityType.Combination_Package_Sale.ToString(), CombinationSaleActivityValidator);
        _validatorDict.Add(ActivityType.BranchLevelEvent.ToString(), BranchLevelEventValidator);
        _validatorDict.Add(ActivityType.OpenPresent.ToString(), OpenPresentActivityValidator);
    }
    
    public static bool IsValid(MTJSONObject configJson)
    {
        _tempConfig.DeserializeFromJson(configJson);
        
        if (!CommonValidator(_tempConfig))
        {
            return false;
        }

        Func<ActivityConfig, bool> validator;
        // A type with no registered validator falls through to true.
        if (_validatorDict.TryGetValue(_tempConfig.Type, out validator))
        {
            return validator(_tempConfig);
        }
        
        return true;
    }

    private static bool CommonValidator(ActivityConfig config)
    {
        return true;
    }

    /// <summary>
    /// Requires exactly one house id, and that id must exist in the local time-limited decor house
    /// table.
    /// </summary>
    private static bool TimeLimitedDecorActivityValidator(ActivityConfig config)
    {
        if (config.UnlockHouseIds == null || config.UnlockHouseIds.Length == 0)
        {
            MTDebug.LogError("[限时装饰] 非法活动配置, UnlockHouseIds为空");
            return false;
        }

        if (config.UnlockHouseIds.Length > 1)
        {
            MTDebug.LogError("[限时装饰] 非法活动配置，配置房间超过1个，暂时只支持配置一个, " + String.Join(",", config.UnlockHouseIds));
            return false;
        }
        
        if (TimeLimitedDecorActivityHouseConf.Instance.GetHouseConfById(config.UnlockHouseIds[0]) == null)
        {
            MTDebug.LogError("[限时装饰] 非法活动配置, 本地配置表没有该房间，houseId=" + config.UnlockHouseIds[0]);
            return false;
        }
        return true;
    }

    private static bool CombinationSaleActivityValidator(ActivityConfig config)
    {
        // Checks run in this order and stop at the first failure: the IAP key must be non-empty,
        // then the title key, and then the IAP key must resolve in the game IAP table.
        if (string.IsNullOrEmpty(config.PromotionSaleIAPKey))
        {
            MTDebug.LogError("#新系列促销# 非法活动配置, 促销标题为空");
            return false;
        }

        if (string.IsNullOrEmpty(config.PromotionSaleTitleKey))
        {
            MTDebug.LogError("#新系列促销# 非法活动配置, 为空");
            return false;
        }

        var iapKey = config.PromotionSaleIAPKey;
        if (GameIAPConfig.Instance.GetIAPItemByKey(iapKey) == null)
        {
            MTDebug.LogError("#新系列促销# 非法活动配置, 配置表GameIAPConfig中没有该IAPKey: " + iapKey);
            return false;
        }
        return true;
    }
    
    private static bool BranchLevelEventValidator(ActivityConfig config)
    {
        // The result comes from the beach activity config's level-group check; nothing is logged
        // here.
        return BeachActivityConfig.Current.IsLevelGroupLegal(config.LevelGroup);
    }

    private static bool OpenPresentActivityValidator(ActivityConfig config)
    {
        // Rejects an AwardCount of zero or below.
        if (config.AwardCount <= 0)
        {
            MTDebug.LogError("[连续通关宝箱] 非法活动配置, AwardCount -> " + config.AwardCount);
            return false;
        }
        return true;
    }
}
