/*
 * Bundles nine cutscene path strings into a serializable value type, one for each pairing of stage
 * (begin, lose, win) with location (house, island, downtown).
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct ToyCarStaticItem
{
  public string beginCutscenePath_House;
  public string beginCutscenePath_Island;
  public string beginCutscenePath_Downtown;
  public string loseCutscenePath_House;
  public string loseCutscenePath_Island;
  public string loseCutscenePath_Downtown;
  public string winCutscenePath_House;
  public string winCutscenePath_Island;
  public string winCutscenePath_Downtown;


  /// <summary>
  /// Arguments run begin, lose, win, each as house, island, downtown; all nine are strings, so
  /// swapped arguments compile and silently swap paths.
  /// </summary>
  public ToyCarStaticItem(string beginHouseValue, string beginIslandValue, string beginDowntownValue, string loseHouseValue, string loseIslandValue, string loseDowntownValue,
                          string winHouseValue, string winIslandValue, string winDowntownValue)
  {
    beginCutscenePath_House = beginHouseValue;
    beginCutscenePath_Island = beginIslandValue;
    beginCutscenePath_Downtown = beginDowntownValue;
    loseCutscenePath_House = loseHouseValue;
    loseCutscenePath_Island = loseIslandValue;
    loseCutscenePath_Downtown = loseDowntownValue;
    winCutscenePath_House = winHouseValue;
    winCutscenePath_Island = winIslandValue;
    winCutscenePath_Downtown = winDowntownValue;
  }
}
