using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class TimeLimitedDecorActivityFeedbackConf
{
  private List<float> _progressList;
  private List<List<string>> _contentList;

  private static TimeLimitedDecorActivityFeedbackConf _instance;

  public static TimeLimitedDecorActivityFeedbackConf Current {
    get {
      if (_instance == null) {
        _instance = new TimeLimitedDecorActivityFeedbackConf();
      }

      return _instance;
    }
  }

  public void Init()
  {
    string configName = "TLDActivityFeedBack";
    var config = GameConfig.Instance.GetConfig(configName);
    var jsonDict = config.dict;
    if (jsonDict != null) {
      if (jsonDict.Count != 1) {
        MTDebug.LogError($"[限时装饰] Init: Config {configName} should has only one object");
      }
      var objEnumerator = jsonDict.GetEnumerator();
      objEnumerator.MoveNext();
      var gsList = objEnumerator.Current.Value.dict;

      if (gsList.Count > 0) {
        _progressList = new List<float>();
        _contentList = new List<List<string>>();
        objEnumerator = gsList.GetEnumerator();
        while (objEnumerator.MoveNext()) {
          var jsonData = objEnumerator.Current.Value.dict;
          // The progress thresholds are expected in ascending order. Index i in _progressList
          // pairs with index i in _contentList.
          _progressList.Add(jsonData["roomProgress"].f);
          List<string> contentItems = new List<string>();
          // A cell may hold either a list of language keys or a single key.
          if (jsonData["FeedBackContent"].isList) {
            var list = jsonData["FeedBackContent"].list;
            for (int i = 0; i < list.Count; i++) {
              contentItems.Add(list[i].s);
            }
          } else {
            contentItems.Add(jsonData["FeedBackContent"].s);
          }
          _contentList.Add(contentItems);
        }
      } else {
        MTDebug.LogError($"[限时装饰] {configName}表格为空");
      }
    } else {
      MTDebug.LogError($"[限时装饰] {configName}表格为空");
    }
  }

  /// <summary>
  /// Index = one before the first threshold above the progress value. With thresholds 0.2,
  /// 0.5, 1.0: progress 0.3 gives index 0, and 0.6 gives index 1. Text is returned only when the
  /// current index differs from the previous one.
  /// </summary>
  public string GetFeedbackContent(float lastProgress, float currentProgress)
  {
    if (_contentList == null || _progressList == null) {
      return string.Empty;
    }
    int lastIndex = _progressList.Count - 1;
    int curIndex = _progressList.Count - 1;
    for (int i = 0; i < _progressList.Count; i++) {
      // A lastProgress at or above every threshold leaves lastIndex at the last entry.
      if (_progressList[i] > lastProgress) {
        lastIndex = i - 1;
        break;
      }
    }
    for (int i = 0; i < _progressList.Count; i++) {
      if (_progressList[i] > currentProgress) {
        curIndex = i - 1;
        break;
      }
    }
    // Progress at or above every threshold maps to the last entry. Progress below the first
    // threshold gives -1, because i - 1 is -1 in that case, and no text is returned.
    if (lastIndex == curIndex || curIndex < 0 || curIndex >= _contentList.Count) {
      return string.Empty;
    }
    var contents = _contentList[curIndex];
    if (contents == null || contents.Count == 0) {
      MTDebug.LogError("[TimeLimitedDecorActivityFeedbackConf]装饰文本为空，index : " + curIndex);
      return string.Empty;
    }
    // A random key is chosen from the list and then translated.
    var rindex = MTRandom.GetRandomInt(0, contents.Count - 1);
    return LangConfig.Current.GetLangByKey(contents[rindex]);
  }
}
