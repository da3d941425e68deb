/*
 * Holds the activity-wide settings read from one config table: a table of inspiration drop
 * probabilities keyed by level, and a starting count of candidate elements. Init must run before
 * GetInspirationDropProbability, because the dictionary is only created there. Calling Init again
 * resets both values before reloading. Only the first row of the first top-level object is read.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class TimeLimitedDecorActivityCommonConf
{
  private static TimeLimitedDecorActivityCommonConf _instance;

  public static TimeLimitedDecorActivityCommonConf Instance {
    get {
      if (_instance == null) {
        _instance = new TimeLimitedDecorActivityCommonConf();
      }
      return _instance;
    }
  }

  /// <summary>
  /// Maps a minimum level to the probability that applies from that level upward; filled by Init.
  /// </summary>
  public Dictionary<int, float> inspirationDropProbability;

  //玩家初始化时自带的候选元素数量
  public int initialInspirationElemCount;

  /// <summary>
  /// Picks the entry with the largest key not above userCurMaxLevel: with 1→0.1, 5→0.3, 10→0.5,
  /// level 7 gives 0.3. Since maxLevel starts at 0, negative keys are never chosen; -1 means no key
  /// applies or the table is empty.
  /// </summary>
  public float GetInspirationDropProbability(int userCurMaxLevel)
  {
    int maxLevel = 0;
    float prob = -1f;
    foreach (KeyValuePair<int, float> pair in inspirationDropProbability) {
      if (userCurMaxLevel >= pair.Key && pair.Key >= maxLevel) {
        maxLevel = pair.Key;
        prob = pair.Value;
      }
    }
    return prob;
  }

  public void Init()
  {
    // Resetting first means a missing table or a missing column leaves an empty table and a count
    // of 0.
    inspirationDropProbability = new Dictionary<int, float>();
    initialInspirationElemCount = 0;
    string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityCommonConf.ToString();
    var config = GameConfig.Instance.GetConfig(configName);
    var jsonDict = config.dict;
    if (jsonDict != null) {
      // More than one top-level object is only logged; whichever object enumerates first is still
      // used.
      if (jsonDict.Count != 1) {
        MTDebug.LogError($"[限时装饰] Init: Config {configName} should has only one object");
      }
      var objEnumerator = jsonDict.GetEnumerator();
      objEnumerator.MoveNext();
      var gsList = objEnumerator.Current.Value.dict;

      if (gsList.Count > 0) {
        objEnumerator = gsList.GetEnumerator();
        objEnumerator.MoveNext();
        var jsonData = objEnumerator.Current.Value.dict;
        MTJSONObject jsonProb = null;
        if (jsonData.TryGetValue("inspirationDropProbability", out jsonProb)) {
          var probDict = jsonProb.dict;
          foreach (var pair in probDict) {
            // Keys must be integer strings; int.Parse throws on anything else, which aborts Init
            // with part of the table filled.
            int key = int.Parse(pair.Key);
            float value = pair.Value.f;
            inspirationDropProbability[key] = value;
          }
        }
        MTJSONObject jsonInitCount = null;
        if (jsonData.TryGetValue("initialInspirationElemCount", out jsonInitCount)) {
          initialInspirationElemCount = jsonInitCount.i;
        }
      } else {
        MTDebug.LogError($"[限时装饰] {configName}表格为空");
      }
    } else {
      MTDebug.LogError($"[限时装饰] {configName}表格为空");
    }
  }
}
