using System;
using UnityEngine;
using UnityEngine.UI;
using RSG;
using JetBrains.Annotations;

/// <summary>
/// Chooses one of three gold icons by amount.
/// </summary>
public class DailyBonusBoxGoldRewardVisualCtrl : IDisposable
{
  private static int _rangeMin = 39;
  private static int _rangeMax = 99;
  private static string _goldSpriteRecsPath = "Icons/GoldIcon";

  public static Sprite CreateGoldImage(int goldNum)
  {
    Sprite image = Resources.Load<Sprite>(GetGoldImagePath(goldNum));
    if (image == null)
    {
      MTDebug.LogErrorFormat(Color.red, "[DailyBonusBoxGoldRewardVisualCtrl].CreateGoldImage 加载金币奖励图片失败 path={0}", GetGoldImagePath(goldNum));
    }
    return image;
  }

  /// <summary>
  /// 39 or less gives 1, 40 to 99 gives 2, and 100 or more gives 3.
  /// </summary>
  static int GetGoldSpriteID(int goldNum)
  {
    if (goldNum > _rangeMax)
    {
      return 3;
    }

    else if (goldNum <= _rangeMin)
    {
      return 1;
    }

    else
    {
      return 2;
    }
  }

  static string GetGoldImagePath(int goldNum)
  {
    // For example, 50 gold loads "Icons/GoldIcon2" from Resources.
    return _goldSpriteRecsPath + GetGoldSpriteID(goldNum);
  }

  public void Dispose()
  {
    // The icon path is static and shared by every gold icon load, so an instance leaves it as it is.
  }

}
