/*
 * Holds an editable model of item-generator settings that is read from and written back to
 * MTJSONObject trees. ItemGeneratorManagerConfig owns a list of ItemGeneratorConfig entries plus
 * weighted-item, multi-drop and red-carpet settings. Each ItemGeneratorConfig owns its generation
 * conditions and an optional GeneratorWeightedItemsConfig. Each constructor here accepts null for
 * an empty object and reads only the keys that are present, and each GetJsonData writes the data
 * back. The Add and Remove helpers change lists and single slots one step at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class ItemGeneratorManagerConfig
{
    public List<ItemGeneratorConfig> itemGenerators;
    public WeightedItemsConfig weightedItems = new WeightedItemsConfig();
    /// <summary>
    /// Stays null unless the JSON has a multiDrop key or AddMultiDrop is called. While null, the
    /// key is left out of GetJsonData.
    /// </summary>
    public MultiDropModeConfig multiDrop = null;
    public bool useNewMethod;
    public int MinRedCarpetOnBoard { get; private set; }
    public bool ContinuesRedCarpetRollsStop { get; private set; }

    public ItemGeneratorManagerConfig(Dictionary<string, MTJSONObject> json = null)
    {
        itemGenerators = new List<ItemGeneratorConfig>();

        // Every key is optional. Absent keys keep the field defaults: false, 0, an empty generator
        // list and an empty WeightedItemsConfig.
        if (json != null)
        {
            if (json.ContainsKey("UseNewMethod"))
                useNewMethod = json["UseNewMethod"].b;

            if (json.ContainsKey("itemGenerators"))
            {
                List<MTJSONObject> list = json["itemGenerators"].list;
                for (int i = 0; i < list.Count; i++)
                {
                    itemGenerators.Add(new ItemGeneratorConfig(list[i].dict));
                }
            }
            if (json.ContainsKey("weightedItems"))
                weightedItems = new WeightedItemsConfig(json["weightedItems"].list);

            if (json.ContainsKey("multiDrop"))
                multiDrop = new MultiDropModeConfig(json["multiDrop"].dict);

            if (json.ContainsKey("minRedCarpetOnBoard"))
                MinRedCarpetOnBoard = json["minRedCarpetOnBoard"].i;

            if (json.ContainsKey("continuesRedCarpetRollsStop"))
                ContinuesRedCarpetRollsStop = json["continuesRedCarpetRollsStop"].b;
        }
    }

    public MTJSONObject GetJsonData()
    {
        var ret = MTJSONObject.CreateDict();

        ret.Add("UseNewMethod", useNewMethod);

        // Generators are written only when there is at least one. weightedItems, UseNewMethod and
        // both red-carpet values are always written, so a round trip adds those keys even when the
        // source lacked them.
        if (itemGenerators.Count > 0)
        {
            var list = MTJSONObject.CreateList();
            for (var i = 0; i < itemGenerators.Count; i++)
            {
                list.Add(itemGenerators[i].GetJsonData());
            }

            ret.Add("itemGenerators", list);
        }

        ret.Add("weightedItems", weightedItems.GetJsonData());

        if (multiDrop != null)
            ret.Add("multiDrop", multiDrop.GetJsonData());

        ret.Add("minRedCarpetOnBoard", MinRedCarpetOnBoard);
        ret.Add("continuesRedCarpetRollsStop", ContinuesRedCarpetRollsStop);

        return ret;
    }


    public void AddGenerator()
    {
        ItemGeneratorConfig config = new ItemGeneratorConfig();
        // IDs follow the list length, so with two generators the new one gets 3. RemoveGenerator
        // drops the last entry, so adding after a removal reuses that ID. Each new generator
        // starts with a default condition.
        config.generatorID = itemGenerators.Count + 1;
        config.AddGeneratorCondition("default");

        itemGenerators.Add(config);
    }

    public bool RemoveGenerator()
    {
        if (itemGenerators.Count > 0)
        {
            // Always removes the newest generator, and returns false only when the list is empty.
            itemGenerators.RemoveAt(itemGenerators.Count - 1);
            return true;
        }
        return false;
    }

    public bool AddMultiDrop()
    {
        if (multiDrop == null)
        {
            multiDrop = new MultiDropModeConfig();
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool RemoveMultiDrop()
    {
        if (multiDrop == null)
        {
            return false;
        }
        else
        {
            multiDrop = null;
            return true;
        }
    }
}

public class ItemGeneratorConfig
{
    public int generatorID;
    public bool GeneRedCarpetRolls { get; private set; }
    public ItemGenerateConditionPresetQueueConfig presetQueueConfig;
    public ItemGenerateConditionDefaultConfig defaultConfig;
    public List<ItemGenerateConditionElimConfig> elimConfigs;
    public List<ItemGenerateConditionRoundConfig> roundConfigs;
    public List<ItemGenerateConditionKeepConfig> keepConfigs;
    public GeneratorWeightedItemsConfig weightConfig;
    public ItemGeneratorConfig(Dictionary<string, MTJSONObject> json = null)
    {
        // The three condition lists are created before the null check, so they are non-null even
        // for an empty config. defaultConfig, presetQueueConfig and weightConfig stay null until
        // their key appears.
        elimConfigs = new List<ItemGenerateConditionElimConfig>();
        roundConfigs = new List<ItemGenerateConditionRoundConfig>();
        keepConfigs = new List<ItemGenerateConditionKeepConfig>();

        if (json == null)
            return;

        if (json.ContainsKey("generatorID"))
            generatorID = json["generatorID"].i;

        if (json.ContainsKey("geneRedCarpetRolls"))
            GeneRedCarpetRolls = json["geneRedCarpetRolls"].b;

        if (json.ContainsKey("geneConditionDefault"))
            defaultConfig = new ItemGenerateConditionDefaultConfig(json["geneConditionDefault"].list);

        if (json.ContainsKey("geneConditionPresetQueue"))
            presetQueueConfig = new ItemGenerateConditionPresetQueueConfig(json["geneConditionPresetQueue"].dict);

        if (json.ContainsKey("geneConditionElim"))
        {
            List<MTJSONObject> list = json["geneConditionElim"].list;
            for (int i = 0; i < list.Count; i++)
            {
                elimConfigs.Add(new ItemGenerateConditionElimConfig(list[i].dict));
            }
        }
        if (json.ContainsKey("geneConditionRound"))
        {
            List<MTJSONObject> list = json["geneConditionRound"].list;
            for (int i = 0; i < list.Count; i++)
            {
                roundConfigs.Add(new ItemGenerateConditionRoundConfig(list[i].dict));
            }
        }
        if (json.ContainsKey("geneConditionKeep"))
        {
            List<MTJSONObject> list = json["geneConditionKeep"].list;
            for (int i = 0; i < list.Count; i++)
            {
                keepConfigs.Add(new ItemGenerateConditionKeepConfig(list[i].dict));
            }
        }
        if (json.ContainsKey("generatorWeights"))
            weightConfig = new GeneratorWeightedItemsConfig(json["generatorWeights"].dict);
    }

    public MTJSONObject GetJsonData()
    {
        var ret = MTJSONObject.CreateDict();

        ret.Add("generatorID", generatorID);
        // GeneRedCarpetRolls has a private setter, so its value comes only from the source JSON,
        // and it is always written back.
        ret.Add("geneRedCarpetRolls", GeneRedCarpetRolls);

        if (defaultConfig != null)
            ret.Add("geneConditionDefault", defaultConfig.GetJsonData());

        if (presetQueueConfig != null)
            ret.Add("geneConditionPresetQueue", presetQueueConfig.GetJsonData());

        if (elimConfigs.Count > 0)
        {
            MTJSONObject list = MTJSONObject.CreateList();
            for (int i = 0; i < elimConfigs.Count; i++)
            {
                list.Add(elimConfigs[i].GetJsonData());
            }
            ret.Add("geneConditionElim", list);
        }

        if (roundConfigs.Count > 0)
        {
            MTJSONObject list = MTJSONObject.CreateList();
            for (int i = 0; i < roundConfigs.Count; i++)
            {
                list.Add(roundConfigs[i].GetJsonData());
            }
            ret.Add("geneConditionRound", list);
        }
        if (keepConfigs.Count > 0)
        {
            MTJSONObject list = MTJSONObject.CreateList();
            for (int i = 0; i < keepConfigs.Count; i++)
            {
                list.Add(keepConfigs[i].GetJsonData());
            }
            ret.Add("geneConditionKeep", list);
        }

        if (weightConfig != null)
            ret.Add("generatorWeights", weightConfig.GetJsonData());

        return ret;
    }

    /// <summary>
    /// default and presetQueue are single slots that refuse a second instance by returning false.
    /// elim, round and keep append a new empty entry on every call. Any other name returns false.
    /// </summary>
    public bool AddGeneratorCondition(string name)
    {
        switch (name)
        {
            case "default":
                if (defaultConfig != null)
                {
                    return false;
                }
                else
                {
                    defaultConfig = new ItemGenerateConditionDefaultConfig();
                    return true;
                }
            case "presetQueue":
                if (presetQueueConfig != null)
                {
                    return false;
                }
                else
                {
                    presetQueueConfig = new ItemGenerateConditionPresetQueueConfig();
                    return true;
                }
            case "elim":
                elimConfigs.Add(new ItemGenerateConditionElimConfig());
                return true;
            case "round":
                roundConfigs.Add(new ItemGenerateConditionRoundConfig());
                return true;
            case "keep":
                keepConfigs.Add(new ItemGenerateConditionKeepConfig());
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Clearing default or presetQueue reports true even when the slot was already null. The list
    /// kinds remove their last entry and report false when empty.
    /// </summary>
    public bool RemoveGeneratorCondition(string name)
    {
        switch (name)
        {
            case "default":
                defaultConfig = null;
                return true;
            case "presetQueue":
                presetQueueConfig = null;
                return true;
            case "elim":
                if (elimConfigs.Count > 0)
                {
                    elimConfigs.RemoveAt(elimConfigs.Count - 1);
                    return true;
                }
                else
                {
                    return false;
                }
            case "round":
                if (roundConfigs.Count > 0)
                {
                    roundConfigs.RemoveAt(roundConfigs.Count - 1);
                    return true;
                }
                else
                {
                    return false;
                }
            case "keep":
                if (keepConfigs.Count > 0)
                {
                    keepConfigs.RemoveAt(keepConfigs.Count - 1);
                    return true;
                }
                else
                {
                    return false;
                }
            default:
                return false;
        }
    }
}

public class GeneratorWeightedItemsConfig
{
    public int mode;
    /// <summary>
    /// Keyed by ElementConfig objects, so key equality depends on ElementConfig. Dictionary.Add
    /// throws if an equal key is already present.
    /// </summary>
    public Dictionary<ElementConfig, int> weights;
    public GeneratorWeightedItemsConfig(Dictionary<string, MTJSONObject> json = null)
    {
        mode = 0;
        weights = new Dictionary<ElementConfig, int>();

        if (json != null)
        {
            if (json.ContainsKey("elemWeights"))
            {
                var list = json["elemWeights"].list;
                for (var i = 0; i < list.Count; i++)
                {
                    MTJSONObject item = list[i];
                    ElementConfig element = new ElementConfig(item["element"].dict);
                    int weight = item["weight"].i;
                    weights.Add(element, weight);
                }
            }

            if (json.ContainsKey("mode"))
                mode = json["mode"].i;
        }
    }

    public MTJSONObject GetJsonData()
    {
        var ret = MTJSONObject.CreateDict();

        ret.Add("mode", mode);

        var temp_weights = MTJSONObject.CreateList();
        var it = weights.GetEnumerator();
        while (it.MoveNext())
        {
            var obj = MTJSONObject.CreateDict();
            var weight = it.Current.Value;
            // Entries with weight 0 or below are dropped, so after a write and reload they are
            // gone from weights; for example, {A:5, B:0} is written as a single A entry.
            // elemWeights itself is always written, even when empty.
            if (weight > 0)
            {
                obj.Add("element", it.Current.Key.GetJsonData());
                obj.Add("weight", weight);
                temp_weights.Add(obj);
            }
        }
        ret.Add("elemWeights", temp_weights);

        return ret;
    }
}
