/*
 * An ItemGeneratorManager is built from configuration. A shared prototype helper, weighted items,
 * one counter and an optional multi-drop mode are shared by every generator, and each generator
 * config becomes one ItemGenerator. Each generator's conditions come from its sub-configs, with
 * zero or negative limits mapped to MAX_COUNT as an effectively unlimited value. Board counts are
 * registered only for prototypes that have board limits or dependencies. After all generators
 * exist, every shared prototype gets round and total entries in the counter, which the conditions'
 * dictionary lookups need at generation time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemGeneratorFactory
{
    /// <summary>
    /// Used as "no limit" and as an interval long enough never to elapse in practice.
    /// </summary>
    public const int MAX_COUNT = 99999;
    /// <summary>
    /// Set on each manager build and read by CorrectData when capping music note totals.
    /// </summary>
    List<TargetModel> _targetModels;

    public ItemGeneratorFactory()
    {
    }

    #region Create Methods
    public ItemGeneratorManager CreateItemGeneratorManager(ItemGeneratorManagerConfig mainConf, List<TargetModel> targets)
    {
        bool useNewMethod = mainConf.useNewMethod;
        // Nothing is built unless the config selects the new method.
        if (!useNewMethod)
            return null;

        _targetModels = targets;

        ElementPrototypeHelper epHelper = CreateElementPrototypeHelper();
        WeightedItems wItems = CreateWeightedItems(mainConf.weightedItems, epHelper);

        ItemGenerateCounter counter = new ItemGenerateCounter();
        MultiDropMode dropMode = CreateMultiDropMode(mainConf.multiDrop);

        //need a null block for placing 0
        List<ItemGenerator> gGenerators = new List<ItemGenerator>();
        // The config at position i is stored at index i + 1.
        gGenerators.Add(null);
        List<ItemGeneratorConfig> generatorConfs = mainConf.itemGenerators;
        for (int i = 0; i < generatorConfs.Count; ++i)
        {
            ItemGenerator generator = CreateItemGenerator(epHelper, wItems, counter, dropMode, generatorConfs[i], mainConf.MinRedCarpetOnBoard, mainConf.ContinuesRedCarpetRollsStop);
            gGenerators.Add(generator);
        }

        // Runs after every generator has been built, using the colors collected in the weighted
        // items.
        epHelper.InitAllSpecialTypes(wItems.SharedColors);

        // register elementPrototypes to counter
        counter.RegisterAllElementPrototypes(epHelper.SharedPrototypes);

        ItemGeneratorManager iManager = new ItemGeneratorManager(gGenerators, wItems, counter, dropMode);

        return iManager;
    }

    ElementPrototypeHelper CreateElementPrototypeHelper()
    {
        ElementPrototypeHelper epHelper = new ElementPrototypeHelper();
        return epHelper;
    }

    WeightedItems CreateWeightedItems(WeightedItemsConfig conf, ElementPrototypeHelper epHelper)
    {
        WeightedItems wItems = new WeightedItems();
        wItems.InitElemWeights(conf.weights, epHelper);
        return wItems;
    }

    MultiDropMode CreateMultiDropMode(MultiDropModeConfig conf)
    {
        if (conf == null)
            return null;

        int minI = conf.minInterval;
        int maxI = conf.maxInterval;
        // Both intervals zero turns the repeating interval into MAX_COUNT.
        if (minI == 0 && maxI == 0)
        {
            minI = maxI = MAX_COUNT;
        }
        MultiDropMode dropMode = new MultiDropMode(conf.initCountDown, minI, maxI, conf.maxSpawnPerRound);
        return dropMode;
    }

    ItemGenerator CreateItemGenerator(ElementPrototypeHelper epHelper, WeightedItems wItems, ItemGenerateCounter igCounter, MultiDropMode dropMode,
        ItemGeneratorConfig conf, int minRedCarpetOnBoard, bool continuesRedCarpetRollsStop)
    {
        // Set when the default condition reports an unlimited cup, or any elim condition is both
        // cup and unlimited.
        bool isCup = false;
        List<IGenerateCondition> conditions = new List<IGenerateCondition>();

        GeneratorWeightedItems gwi = null;
        // Without a weight config the default condition receives null.
        if (conf.weightConfig != null)
        {
            gwi = new GeneratorWeightedItems();
            gwi.Init(conf.weightConfig.mode, conf.weightConfig.weights, epHelper);
        }

        if (conf.defaultConfig != null)
        {
            GenerateConditionDefault gCondition = CreateGenerateConditionDefault(epHelper, wItems, igCounter, dropMode,
                conf.defaultConfig, gwi);
            isCup |= gCondition.CupIsUnlimited();
            conditions.Add(gCondition);
        }

        if (conf.presetQueueConfig != null)
        {
            conditions.Add(CreateGenerateConditionItemQueue(epHelper, conf.presetQueueConfig, wItems));
        }

        // The order of adding only matters among equal priorities, since ItemGenerator sorts by
        // priority.
        for (int i = 0; i < conf.roundConfigs.Count; i++)
        {
            conditions.Add(CreateGenerateConditionRoundBased(epHelper, igCounter, conf.roundConfigs[i], wItems));
        }

        for (int i = 0; i < conf.elimConfigs.Count; i++)
        {
            GenerateConditionElim elim = CreateGenerateConditionItemElim(epHelper, igCounter, conf.elimConfigs[i], wItems);
            isCup |= elim.IsCup() && elim.IsUnlimited();
            conditions.Add(elim);
        }

        for (int i = 0; i < conf.keepConfigs.Count; i++)
        {
            conditions.Add(CreateGenerateConditionKeep(epHelper, wItems, igCounter, conf.keepConfigs[i]));
        }

        if (conf.GeneRedCarpetRolls)
        {
            // Added only when the generator enables it and the shared minimum is positive.
            if (minRedCarpetOnBoard > 0)
            {
                conditions.Add(CreateGenerateConditionRedCarpetRolls(epHelper, igCounter, minRedCarpetOnBoard, continuesRedCarpetRollsStop));
            }
        }

        ItemGenerator generator = new ItemGenerator(conditions, conf.generatorID);
        generator.cupIsUnlimited = isCup;
        return generator;
    }

    GenerateConditionItemQueue CreateGenerateConditionItemQueue(ElementPrototypeHelper epHelper,
    ItemGenerateConditionPresetQueueConfig conf,
    WeightedItems wItems)
    {
        List<ElementPrototype> queue = new List<ElementPrototype>();
        for (int i = 0; i < conf.elements.Count; ++i)
            queue.Add(epHelper.GetSharedPrototype(conf.elements[i]));
        GenerateConditionItemQueue presetQueue = new GenerateConditionItemQueue(epHelper, queue, conf.cycleTimes, wItems);
        return presetQueue;
    }

    GenerateConditionKeep CreateGenerateConditionKeep(ElementPrototypeHelper epHelper, WeightedItems wItems, ItemGenerateCounter igCounter,
    ItemGenerateConditionKeepConfig conf)
    {
        // The error is logged on every call, yet the condition is still built and returned.
        BelraNo.LogError("Shouldn't have KeepCondition in Pirate!!!");
        ElementPrototype prototype = epHelper.GetSharedPrototype(conf.element);
        // Board counts are registered for the prototype it counts as, when there is one, otherwise
        // for itself.
        if (prototype.CountedEp != null)
        {
            igCounter.RegisterCountsOnBoard(prototype.CountedEp);
        }
        else
        {
            igCounter.RegisterCountsOnBoard(prototype);
        }
        int maxOnBoard = conf.maxOnBoard > 0 ? conf.maxOnBoard : MAX_COUNT;
        int expectedMove = 0;
        if (conf.expectedMoves.Count > 0)
            expectedMove = conf.expectedMoves [UnityEngine.Random.Range(0, conf.expectedMoves.Count)];
        GenerateConditionKeep keep = new GenerateConditionKeep(epHelper, wItems, igCounter,
            prototype, conf.minOnBoard, maxOnBoard, conf.startSpawn, expectedMove);
        return keep;
    }

    GenerateConditionDefault CreateGenerateConditionDefault(ElementPrototypeHelper epHelper, WeightedItems wItems, ItemGenerateCounter igCounter, MultiDropMode mDropMode,
    ItemGenerateConditionDefaultConfig conf, GeneratorWeightedItems gwi)
    {
        Dictionary<ElementPrototype, int> maxOnBoard = new Dictionary<ElementPrototype, int>();
        Dictionary<ElementPrototype, int> maxSpawnPerRound = new Dictionary<ElementPrototype, int>();
        Dictionary<ElementPrototype, int> maxSpawnTotal = new Dictionary<ElementPrototype, int>();
        Dictionary<ElementPrototype, float> reductionRate = new Dictionary<ElementPrototype, float>();
        for (int i = 0; i < conf.data.Count; ++i)
        {
            ElementConfig elemConf = conf.data[i].Key;
            ItemGenerateConditionDefaultConfig.DefaultConditionData data = conf.data[i].Value;
            ElementPrototype prototype = epHelper.GetSharedPrototype(elemConf);
            // Only a positive maxLimit creates a board limit and registers the board count.
            if (data.maxLimit > 0)
            {
                maxOnBoard.Add(prototype, data.maxLimit);
                igCounter.RegisterCountsOnBoard(prototype);
            }
            if (data.maxSpawnPerRound > 0)
            {
                maxSpawnPerRound.Add(prototype, data.maxSpawnPerRound);
            }
            // Unlike the other limits, zero is kept here, so a zero total cap is stored.
            if (data.maxSpawnTotal >= 0)
            {
                int corectedMaxSpawnTotal = CorrectData(prototype, data.maxSpawnTotal);
                maxSpawnTotal.Add(prototype, corectedMaxSpawnTotal);
            }
            // Percent becomes a fraction, so 50 gives 0.5; exactly 100 adds no entry.
            if (data.reductionRate != 100)
            {
                reductionRate.Add(prototype, data.reductionRate*0.01f);
            }
        }
        GenerateConditionDefault gConDefault = new GenerateConditionDefault(epHelper, maxOnBoard, maxSpawnPerRound, maxSpawnTotal, reductionRate,
            wItems, igCounter, mDropMode, gwi);
        if (mDropMode != null)
        {
            mDropMode.BindGenerateCondition(gConDefault);
        }
        return gConDefault;
    }

    /// <summary>
    /// Only music notes are changed. The total is capped at numReq of the first music note element
    /// target that is lower. Example: a config of 12 with a target needing 8 logs an error and
    /// returns 8.
    /// </summary>
    int CorrectData(ElementPrototype ep, int originalData)
    {
        if (ep.Type != ElementType.MusicNote)
        {
            return originalData;
        }
        List<TargetModel> lists = _targetModels;
        for (int i = 0; i < lists.Count; i++)
        {
            if (lists[i].type == ItemType.Element && lists[i].subType == (int)ElementType.MusicNote &&
                originalData > lists[i].numReq)
            {
                BelraNo.LogError("wrong music note config!!!" + originalData);
                return lists[i].numReq;
            }
        }
        return originalData;
    }
    GenerateConditionRoundBased CreateGenerateConditionRoundBased(ElementPrototypeHelper epHelper, ItemGenerateCounter igCounter,
    ItemGenerateConditionRoundConfig conf, WeightedItems wItems)
    {
        ElementConfig elemId = conf.element;
        ElementPrototype prototype = epHelper.GetSharedPrototype(elemId);

        int minI = conf.minInterval;
        int maxI = conf.maxInterval;
        // Zero or negative caps become MAX_COUNT.
        int maxPerRound = conf.maxGenePerRound > 0 ? conf.maxGenePerRound : MAX_COUNT;
        int maxTotal = conf.maxGeneTotal > 0 ? conf.maxGeneTotal : MAX_COUNT;
        // Both intervals zero means that after the initial countdown the next spawn is MAX_COUNT
        // switches away.
        if (minI == 0 && maxI == 0)
        {
            minI = maxI = MAX_COUNT;
        }
        GenerateConditionRoundBased condition = new GenerateConditionRoundBased(epHelper, prototype, igCounter, wItems,
            conf.initCountDown, minI, maxI, maxPerRound, maxTotal);
        return condition;
    }

    GenerateConditionElim CreateGenerateConditionItemElim(ElementPrototypeHelper epHelper, ItemGenerateCounter igCounter,
    ItemGenerateConditionElimConfig conf,
    WeightedItems wItems)
    {
        ElementPrototype prototype = epHelper.GetSharedPrototype(conf.element);
        igCounter.RegisterCountsOnBoard(prototype);
        // Zero or negative limits become MAX_COUNT, as for round-based conditions.
        int maxPerRound = conf.maxGenePerRound > 0 ? conf.maxGenePerRound : MAX_COUNT;
        int maxTotal = conf.maxGeneTotal > 0 ? conf.maxGeneTotal : MAX_COUNT;
        int maxOnBoard = conf.maxOnBoard > 0 ? conf.maxOnBoard : MAX_COUNT;
        bool continuesStop = conf.continuesElimStop;
        GenerateConditionElim condition = new GenerateConditionElim(epHelper, prototype, igCounter, wItems,
            maxPerRound, maxTotal, maxOnBoard, continuesStop);
        return condition;
    }

    GenerateConditionRedCarpetRolls CreateGenerateConditionRedCarpetRolls(ElementPrototypeHelper epHelper, ItemGenerateCounter generateCounter, int minRedCarpetOnBoard, bool continuesRedCarpetRollsStop)
    {
        ElementPrototype prototype = epHelper.GetSharedPrototype(ElementType.RedCarpetRolls, ElementColor.None, 0, 1);
        GenerateConditionRedCarpetRolls result = new GenerateConditionRedCarpetRolls(epHelper, generateCounter, minRedCarpetOnBoard, continuesRedCarpetRollsStop);
        return result;
    }
    #endregion

    public ItemGeneratorManager CreateTestItemGeneratorManager()
	{
        // Always null.
        return null;
	}

	WeightedItems CreateTestWeightedItems()
	{
		return null;
	}
}
