/*
 * Describes the random collectibles of a level. collNumConf maps a key to a count read from the
 * collR JSON, confList holds a CollectRandomConfigUnit parsed from each entry, and presetCollR
 * holds fixed grid positions. ParseConfig separately counts a level's placed collections per key
 * into collSceneConf, and GetJsonData writes collNumConf back in list form.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class CollectRandomConfig {
    public Dictionary<string, int> collNumConf;
    public Dictionary<string, int> collSceneConf;
    public List<CollectRandomConfigUnit> confList;
    public HashSet<GridPosition> presetCollR;

    /// <summary>
    /// Leaves collNumConf null, so GetJsonData returns null until ParseJson runs.
    /// </summary>
    public CollectRandomConfig() {
        this.confList = new List<CollectRandomConfigUnit>();
    }

    public CollectRandomConfig(Dictionary<string, MTJSONObject> jo) {
        this.confList = new List<CollectRandomConfigUnit>();
        this.ParseJson(jo);
    }

    /// <summary>
    /// Counts non-Bear collections per key from CollectionConfig.GetKeyByTypeAndSpan; TryGetValue
    /// leaves num at 0 for a new key. Example: three collections sharing one key raise its count to
    /// 1, 2, then 3. A null list leaves collSceneConf untouched.
    /// </summary>
    public void ParseConfig(List<CollectionConfig> collList) {
        if (collList == null)
            return;
        collSceneConf = new Dictionary<string, int>();
        for (int i = 0; i < collList.Count; i++)
        {
            CollectionConfig conf = collList[i];
            if (conf.type == CollectionType.Bear)
                continue;
            string k = CollectionConfig.GetKeyByTypeAndSpan(conf);
            int num;
            collSceneConf.TryGetValue(k, out num);
            if (collSceneConf.ContainsKey(k)) {
                collSceneConf[k] = num + 1;
            }
            else {
                collSceneConf.Add(k, num + 1);
            }
         }
    }

    public void ParseJson(Dictionary<string, MTJSONObject> json) {
        collNumConf = new Dictionary<string, int>();
        if (json.ContainsKey("collR")) {
            // In list form, each element is a dict and only its first pair is used. Bear entries
            // are counted in collNumConf but kept out of confList. The dict form below keeps every
            // pair without the Bear filter. A key repeated across elements makes Add throw.
            if (json["collR"].isList) {
                List<MTJSONObject> jsonArr = json["collR"].list;
                for (int i = 0; i < jsonArr.Count; i++) {
                    Dictionary<string, MTJSONObject> dict = jsonArr[i].dict;
                    var enumerator = dict.GetEnumerator();
                    while (enumerator.MoveNext()) {
                        collNumConf.Add(enumerator.Current.Key, enumerator.Current.Value.i);
                        CollectRandomConfigUnit conf = new CollectRandomConfigUnit();
                        conf.ParseConf(enumerator.Current.Key, enumerator.Current.Value.i);
                        if (conf.type != CollectionType.Bear)
                        {
                            confList.Add(conf);
                        }
                        // 只取字典中的第一组数据
                        break;
                    }
                }
            }
            else if (json["collR"].isDict) {
                var enumerator = json["collR"].dict.GetEnumerator();
                while (enumerator.MoveNext()) {
                    collNumConf.Add(enumerator.Current.Key, enumerator.Current.Value.i);
                    CollectRandomConfigUnit conf = new CollectRandomConfigUnit();
                    conf.ParseConf(enumerator.Current.Key, enumerator.Current.Value.i);
                    confList.Add(conf);
                }
            }
        }
        if (json.ContainsKey("presetCollR") && json["presetCollR"] != null) {
            List<MTJSONObject> jsonArr = json["presetCollR"].list;
            presetCollR = new HashSet<GridPosition>();
            // presetCollR is a flat list read as consecutive pairs, and j rounds the count down to
            // an even number. Example: 5 values give j = 4, so two positions are made and the last
            // value is dropped.
            for (int i = 0, j = (jsonArr.Count / 2) * 2; i < j; i += 2) {
                presetCollR.Add(new GridPosition(jsonArr[i].i, jsonArr[i + 1].i));
            }
        }
        else {
            presetCollR = null;
        }
    }

    /// <summary>
    /// Always writes the list form, one single-pair dict per collNumConf entry, so a dict-form
    /// source is saved as a list. presetCollR is not written.
    /// </summary>
    public MTJSONObject GetJsonData() {
        if (this.collNumConf == null)
            return null;
        var mainJson = MTJSONObject.CreateDict();
        var listJson = MTJSONObject.CreateList();
        mainJson.Add("collR", listJson);
        var enumerator = this.collNumConf.GetEnumerator();
        while (enumerator.MoveNext()) {
            string key = enumerator.Current.Key;
            int value = enumerator.Current.Value;
            var itemJson = MTJSONObject.CreateDict();
            itemJson.Add(key, value);
            listJson.Add(itemJson);
        }
        return mainJson;
    }
}
