/*
 * Holds level item-generation and drop settings as plain classes, each loading from MTJSONObject
 * data in its constructor and writing it back with GetJsonData. Every constructor keeps its
 * defaults on null input and overrides only the keys that are present, so an absent key leaves the
 * default in place. Most writers omit values that are zero, negative or equal to a default, which
 * then come back as defaults on the next read; MultiDropModeConfig and the preset queue write
 * every key instead. Add and Remove methods change the in-memory collections directly.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine.Rendering;

/// <summary>
/// 用于等级事件配置
/// </summary>
public class MultiDropModeConfig
{
    /// <summary>
    /// Read from and written to the "initCount" key, not "initCountDown" as in
    /// ItemGenerateConditionRoundConfig.
    /// </summary>
    public List<int> initCountDown = new List<int>();
    public int minInterval = 0;
    public int maxInterval = 0;
    /// <summary>
    /// Stays 50 unless the JSON carries "maxSpawnPerRound".
    /// </summary>
    public int maxSpawnPerRound = 50;

    /// <summary>
    /// "initCount" may be a list or a single number; a single number becomes a one-element list,
    /// e.g. 3 gives [3] and [2,5] gives [2,5].
    /// </summary>
    public MultiDropModeConfig(Dictionary<string, MTJSONObject> json = null)
    {
        if (json == null)
            return;

        if (json.ContainsKey("initCount"))
        {
            if (json["initCount"].isList)
            {
                List<MTJSONObject> list = json["initCount"].list;
                for (int i = 0; i < list.Count; ++i)
                {
                    initCountDown.Add(list[i].i);
                }
            }
            else
            {
                initCountDown.Add(json["initCount"].i);
            }
        }

        if (json.ContainsKey("minInterval"))
        {
            minInterval = json["minInterval"].i;
        }
        if (json.ContainsKey("maxInterval"))
        {
            maxInterval = json["maxInterval"].i;
        }
        if (json.ContainsKey("maxSpawnPerRound"))
        {
            maxSpawnPerRound = json["maxSpawnPerRound"].i;
        }
    }

    /// <summary>
    /// Writes all four keys unconditionally, and "initCount" always as a list, so a scalar input
    /// such as 3 comes back as [3].
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();

        MTJSONObject counts = MTJSONObject.CreateList();
        for (int i = 0; i < initCountDown.Count; ++i)
        {
            counts.Add(initCountDown[i]);
        }
        json.Add("initCount", counts);

        json.Add("minInterval", minInterval);
        json.Add("maxInterval", maxInterval);
        json.Add("maxSpawnPerRound", maxSpawnPerRound);

        return json;
    }
}

public class InitUnmatchConfig
{    
    /// <summary>
    /// Weight per color; keys are unique, so each color has one weight.
    /// </summary>
    public Dictionary<ElementColor, int> colorWeights = new Dictionary<ElementColor, int>();

    /// <summary>
    /// Accepts two shapes: a dict mapping enum names to weights, parsed with DataUtil.ParseEnum, or
    /// a list of {color, weight} objects whose color is an integer cast to ElementColor. A repeated
    /// color makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public InitUnmatchConfig(MTJSONObject json = null)
    {
        if (json != null)
        {
            if (json.isDict)
            {
                Dictionary<string, MTJSONObject> dictJson = json.dict;
                foreach (var p in dictJson)
                {
                    colorWeights.Add(DataUtil.ParseEnum<ElementColor>(p.Key), p.Value.i);
                }
            }
            else
            {
                List<MTJSONObject> jsonList = json.list;
                for (int i = 0; i < jsonList.Count; ++i)
                {
                    MTJSONObject colorOjbect = jsonList[i];
                    ElementColor color = (ElementColor)colorOjbect["color"].i;
                    int weight = colorOjbect["weight"].i;
                    colorWeights.Add(color, weight);
                }
            }
        }
    }

    /// <summary>
    /// Always writes the list shape, never the dict shape. Colors with weight 0 or less are
    /// dropped, so {Blue:1000, Red:0} becomes a single {color, weight} entry for Blue.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateList();
        foreach (var item in colorWeights)
        {
            MTJSONObject dictData = MTJSONObject.CreateDict();
            int weight = item.Value;
            if (weight <= 0)
                continue;

            dictData.Add("color", (int)item.Key);
            dictData.Add("weight", weight);
            json.Add(dictData);
        }

        return json;
    }

    /// <summary>
    /// Works as a toggle: with any weights present it clears them all; when empty it fills seven
    /// colors with weight 1000 each, so two calls in a row return to empty.
    /// </summary>
    public void Add() {
        if (colorWeights.Count > 0) {
            colorWeights.Clear();
            return;
        }

        colorWeights.Add(ElementColor.Blue, 1000);
        colorWeights.Add(ElementColor.Brown, 1000);
        colorWeights.Add(ElementColor.Green, 1000);
        colorWeights.Add(ElementColor.Yellow, 1000);
        colorWeights.Add(ElementColor.Red, 1000);
        colorWeights.Add(ElementColor.Purple, 1000);
        colorWeights.Add(ElementColor.MagicMirror, 1000);
    }
}

public class ItemGenerateConditionDefaultConfig
{
    /// <summary>
    /// Limits for one element; a fresh instance has maxLimit 0, maxSpawnPerRound 0, maxSpawnTotal
    /// 99999 and reductionRate 100, which the reader keeps for missing keys.
    /// </summary>
    public class DefaultConditionData
    {
        public int maxLimit;
        public int maxSpawnPerRound;
        public int maxSpawnTotal;
        public int reductionRate;

        public DefaultConditionData() {
            maxLimit = 0;
            maxSpawnPerRound = 0;
            maxSpawnTotal = 99999;
            reductionRate = 100;
        }
    }

    /// <summary>
    /// A list of pairs rather than a dictionary, so entry order is kept and the same element may
    /// appear more than once.
    /// </summary>
    public List<KeyValuePair<ElementConfig, DefaultConditionData>> data = new List<KeyValuePair<ElementConfig, DefaultConditionData>>();

    /// <summary>
    /// Each entry must carry an "element" dict, since the Dictionary indexer throws
    /// KeyNotFoundException otherwise; the limit keys are optional.
    /// </summary>
    public ItemGenerateConditionDefaultConfig(List<MTJSONObject> jsonList = null)
    {
        if (jsonList != null)
        {

            for (int i = 0; i < jsonList.Count; ++i)
            {
                Dictionary<string, MTJSONObject> dictJson = jsonList[i].dict;
                ElementConfig elementConfig = new ElementConfig(dictJson["element"].dict);
                DefaultConditionData data = new DefaultConditionData();
                if (dictJson.ContainsKey("maxLimit")) {
                    data.maxLimit = dictJson["maxLimit"].i;
                }
                if (dictJson.ContainsKey("maxSpawnPerRound")) {
                    data.maxSpawnPerRound = dictJson["maxSpawnPerRound"].i;
                }
                if (dictJson.ContainsKey("maxSpawnTotal")) {
                    data.maxSpawnTotal = dictJson["maxSpawnTotal"].i;
                }
                if (dictJson.ContainsKey("reductionRate")) {
                    data.reductionRate = dictJson["reductionRate"].i;
                }

                this.data.Add(new KeyValuePair<ElementConfig, DefaultConditionData>(elementConfig, data));
            }
        }
    }

    /// <summary>
    /// maxLimit and maxSpawnPerRound are written only when positive, and reductionRate only when
    /// not 100. maxSpawnTotal is written whenever it is 0 or more, so the default 99999 is written
    /// too.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject listJson = MTJSONObject.CreateList();
        for (int i = 0; i < data.Count; ++i)
        {
            ElementConfig element = data[i].Key;
            DefaultConditionData conditionData = data[i].Value;
            MTJSONObject dict = MTJSONObject.CreateDict();

            dict.Add("element", element.GetJsonData());
            if (conditionData.maxLimit > 0) {
                dict.Add("maxLimit", conditionData.maxLimit);
            }
            if (conditionData.maxSpawnPerRound > 0) {
                dict.Add("maxSpawnPerRound", conditionData.maxSpawnPerRound);
            }
            if (conditionData.maxSpawnTotal >= 0) {
                dict.Add("maxSpawnTotal", conditionData.maxSpawnTotal);
            }
            if (conditionData.reductionRate != 100) {
                dict.Add("reductionRate", conditionData.reductionRate);
            }
            listJson.Add(dict);
        }

        return listJson;
    }

    /// <summary>
    /// Picks the next element whose weight is positive, counting by how many entries data already
    /// holds, not by which elements those are. With weights {A:5, B:0, C:3} and one entry in data,
    /// A brings the count to 1 (not above 1), B adds nothing, and C brings it to 2, so C is added.
    /// The count rises only on positive weights, so a zero-weight element is never the one added.
    /// </summary>
    public void AddByWeightedItem(WeightedItemsConfig conf) {
        List<ElementConfig> weightsList = new List<ElementConfig>(conf.weights.Keys);
        int i = 0;
        int addCount = 0;
        for (; i < weightsList.Count; ++i) {
            ElementConfig e = weightsList[i];
            if (conf.weights[e] > 0) {
                addCount += 1;
            }

            if (addCount > data.Count) {
                // Adds a new ElementConfig built from the key's fields, so later edits to this
                // entry leave conf's keys unchanged.
                data.Add(new KeyValuePair<ElementConfig, DefaultConditionData>(new ElementConfig(e.type, e.color, e.hp, e.subType), new DefaultConditionData()));
                return;
            }
        }

        // Reached when the positive-weight elements number no more than the current entries; a
        // Jelly/Popcorn element with hp 1 is added instead.
        data.Add(new KeyValuePair<ElementConfig, DefaultConditionData>(new ElementConfig(ElementType.Jelly, ElementColor.Popcorn, 1, 0), new DefaultConditionData()));
    }

    /// <summary>
    /// Indexes at or above Count are ignored; a negative index reaches RemoveAt, which throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void Remove(int index) {
        if (data.Count > index) {
            data.RemoveAt(index);
        }
    }
}

public class ItemGenerateConditionPresetQueueConfig
{
    /// <summary>
    /// Elements in the order read from "presetQueue".
    /// </summary>
    public List<ElementConfig> elements = new List<ElementConfig>();
    /// <summary>
    /// Stays 1 unless the JSON carries "cycleTimes".
    /// </summary>
    public int cycleTimes = 1;

    /// <summary>
    /// "presetQueue" must be a list whose items are dicts, each read as an ElementConfig.
    /// </summary>
    public ItemGenerateConditionPresetQueueConfig(Dictionary<string, MTJSONObject> json = null)
    {
        if (json == null)
            return;

        if (json.ContainsKey("presetQueue"))
        {
            List<MTJSONObject> list = json["presetQueue"].list;
            for (int i = 0; i < list.Count; ++i)
            {
                elements.Add(new ElementConfig(list[i].dict));
            }
        }
        if (json.ContainsKey("cycleTimes"))
        {
            cycleTimes = json["cycleTimes"].i;
        }
    }

    /// <summary>
    /// Writes both keys unconditionally, including an empty "presetQueue" list.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();

        MTJSONObject list = MTJSONObject.CreateList();
        for (int i = 0; i < elements.Count; ++i)
        {
            list.Add(elements[i].GetJsonData());
        }
        json.Add("presetQueue", list);

        json.Add("cycleTimes", cycleTimes);

        return json;
    }

    /// <summary>
    /// Appends a Jelly/Blue element with hp 1 at the end of the queue.
    /// </summary>
    public void Add() {
        elements.Add(new ElementConfig(ElementType.Jelly, ElementColor.Blue, 1, 0));
    }

    /// <summary>
    /// Removes only the last element; returns false and changes nothing when the queue is empty.
    /// </summary>
    public bool Remove() {
        if (elements.Count > 0) {
            elements.RemoveAt(elements.Count - 1);
            return true;
        }
        return false;
    }
}

public class ItemGenerateConditionElimConfig
{
    public ElementConfig element;
    /// <summary>
    /// Read from and written to "maxSpawnPerRound"; maxGeneTotal likewise uses "maxSpawnTotal".
    /// </summary>
    public int maxGenePerRound;
    public int maxGeneTotal;
    public int maxOnBoard;
    public bool continuesElimStop;

    /// <summary>
    /// A Jelly/Blue element, zero limits and a false flag are set first, so null input or missing
    /// keys leave those values.
    /// </summary>
    public ItemGenerateConditionElimConfig(Dictionary<string, MTJSONObject> json = null)
    {
        element = new ElementConfig(ElementType.Jelly, ElementColor.Blue, 1, 0);
        maxGenePerRound = 0;
        maxGeneTotal = 0;
        maxOnBoard = 0;
        continuesElimStop = false;

        if (json == null)
            return;

        if (json.ContainsKey("element"))
        {
            element = new ElementConfig(json["element"].dict);
        }
        if (json.ContainsKey("maxSpawnPerRound"))
        {
            maxGenePerRound = json["maxSpawnPerRound"].i;
        }
        if (json.ContainsKey("maxSpawnTotal"))
        {
            maxGeneTotal = json["maxSpawnTotal"].i;
        }
        if (json.ContainsKey("maxOnBoard"))
        {
            maxOnBoard = json["maxOnBoard"].i;
        }
        if (json.ContainsKey("continuesElimStop"))
        {
            continuesElimStop = json["continuesElimStop"].b;
        }
    }

    /// <summary>
    /// Writes only positive limits and the flag only when true, so zero limits and false are left
    /// for the reader's defaults.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();

        if (element != null)
        {
            json.Add("element", element.GetJsonData());
        }

        if (maxGenePerRound > 0)
        {
            json.Add("maxSpawnPerRound", maxGenePerRound);
        }
        if (maxGeneTotal > 0)
        {
            json.Add("maxSpawnTotal", maxGeneTotal);
        }
        if (maxOnBoard > 0)
        {
            json.Add("maxOnBoard", maxOnBoard);
        }
        if (continuesElimStop) {
            json.Add("continuesElimStop", continuesElimStop);
        }

        return json;
    }
}

public class ItemGenerateConditionKeepConfig
{
    public ElementConfig element;
    public int minOnBoard;
    public int maxOnBoard;
    public int startSpawn;
    public List<int> expectedMoves = new List<int>();

    public ItemGenerateConditionKeepConfig(Dictionary<string, MTJSONObject> json = null)
    {
        // Defaults differ from the other conditions: a MusicNote/Red element and minOnBoard 1.
        element = new ElementConfig(ElementType.MusicNote, ElementColor.Red, 1, 0);
        minOnBoard = 1;
        maxOnBoard = 0;
        startSpawn = 0;

        if (json == null)
            return;

        if (json.ContainsKey("element"))
        {
            element = new ElementConfig(json["element"].dict);
        }
        if (json.ContainsKey("minOnBoard"))
        {
            minOnBoard = json["minOnBoard"].i;
        }
        if (json.ContainsKey("maxOnBoard"))
        {
            maxOnBoard = json["maxOnBoard"].i;
        }
        if (json.ContainsKey("startSpawn"))
        {
            startSpawn = json["startSpawn"].i;
        }
        if (json.ContainsKey("expectedMoves")) {
            List<MTJSONObject> list = json["expectedMoves"].list;
            for (int i = 0; i < list.Count; ++i) {
                expectedMoves.Add(list[i].i);
            }
        }
    }

    /// <summary>
    /// minOnBoard is written only when positive, so a value of 0 is omitted and reads back as the
    /// default 1. expectedMoves is omitted when empty.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();

        if (element != null)
        {
            json.Add("element", element.GetJsonData());
        }

        if (minOnBoard > 0)
        {
            json.Add("minOnBoard", minOnBoard);
        }
        if (maxOnBoard > 0)
        {
            json.Add("maxOnBoard", maxOnBoard);
        }
        if (startSpawn > 0)
        {
            json.Add("startSpawn", startSpawn);
        }
        if (expectedMoves.Count > 0) {
            MTJSONObject list = MTJSONObject.CreateList();
            for (int i = 0; i < expectedMoves.Count; ++i) {
                list.Add(expectedMoves[i]);
            }
            json.Add("expectedMoves", list);
        }

        return json;
    }
}

public class ItemGenerateConditionRoundConfig
{
    public ElementConfig element;
    public List<int> initCountDown = new List<int>();
    public int minInterval;
    public int maxInterval;
    public int maxGenePerRound;
    public int maxGeneTotal;

    /// <summary>
    /// "initCountDown" may be a list or a single number; a single number becomes a one-element
    /// list. maxGenePerRound and maxGeneTotal come from "maxSpawnPerRound" and "maxSpawnTotal".
    /// </summary>
    public ItemGenerateConditionRoundConfig(Dictionary<string, MTJSONObject> json = null)
    {
        element = new ElementConfig(ElementType.Jelly, ElementColor.Blue, 1, 0);
        minInterval = 0;
        maxInterval = 0;
        maxGenePerRound = 0;
        maxGeneTotal = 0;

        if (json == null)
            return;

        if (json.ContainsKey("element"))
        {
            element = new ElementConfig(json["element"].dict);
        }
        if (json.ContainsKey("maxSpawnPerRound"))
        {
            maxGenePerRound = json["maxSpawnPerRound"].i;
        }
        if (json.ContainsKey("maxSpawnTotal"))
        {
            maxGeneTotal = json["maxSpawnTotal"].i;
        }
        if (json.ContainsKey("initCountDown"))
        {
            if (json["initCountDown"].isList)
            {
                List<MTJSONObject> list = json["initCountDown"].list;
                for (int i = 0; i < list.Count; ++i)
                {
                    initCountDown.Add(list[i].i);
                }
            }
            else
            {
                int init = json["initCountDown"].i;
                initCountDown.Add(init);
            }
        }

        if (json.ContainsKey("minInterval"))
        {
            minInterval = json["minInterval"].i;
        }
        if (json.ContainsKey("maxInterval"))
        {
            maxInterval = json["maxInterval"].i;
        }
    }

    /// <summary>
    /// initCountDown is written as a list even when it was read from a single number; limits and
    /// intervals are written only when positive.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();

        if (element != null)
        {
            json.Add("element", element.GetJsonData());
        }

        if (maxGenePerRound > 0)
        {
            json.Add("maxSpawnPerRound", maxGenePerRound);
        }
        if (maxGeneTotal > 0)
        {
            json.Add("maxSpawnTotal", maxGeneTotal);
        }
        if (initCountDown.Count > 0)
        {
            MTJSONObject list = MTJSONObject.CreateList();
            for (int i = 0; i < initCountDown.Count; ++i)
            {
                list.Add(initCountDown[i]);
            }
            json.Add("initCountDown", list);
        }
        if (minInterval > 0)
        {
            json.Add("minInterval", minInterval);
        }
        if (maxInterval > 0)
        {
            json.Add("maxInterval", maxInterval);
        }
        // Logs an error, but still returns the JSON, when exactly one interval bound is 0 or when
        // min exceeds max: 0/5 gives sum 5 and product 0, so it logs; 3/2 logs; 0/0 and 2/5 do
        // not.
        if ((minInterval + maxInterval != 0 && minInterval * maxInterval == 0) || minInterval > maxInterval)
        {
            MTDebug.LogError("wrong minInterval/maxInterval with GenerateConditionRound !!!!");
        }

        return json;
    }
}
