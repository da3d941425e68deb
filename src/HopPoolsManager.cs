/*
 * Sets how many objects each pool should hold for the current place. Map pools keep their
 * configured counts. Level pools are sized from the current level's data. The level config and its
 * grid are loaded into the two fields, and every pool group starts at zero. Each grid cell, each
 * collection and each level target then adds to a group's count or sets it to -1. Finally every
 * pool entry gets its group's count, where -1 means the entry falls back to its configured count.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using System;
using LevelEditor;

/// <summary>
/// 游戏物品池管理器
/// </summary>
public class HopPoolsManager : GameObjectPoolManager
{
    // 当前关的数据 格子配置
    private GridConfig _gridConf;
    // 当前关的数据 关卡配置
    private LevelConfig _levelConf;

    /// <summary>
    /// Forces a reload when the level robot is simulating and has moved on to the next level; in
    /// every other case the base class decides.
    /// </summary>
    protected override bool ForceRefreshReloadCurScene()
    {
        if (LevelRobot.IsSimulating() && LevelRobot.Instance.simNextLevel) { //is sim next level
            return true;
        }
        return base.ForceRefreshReloadCurScene();
    }

    /// <summary>
    /// 动态配置对象池
    /// </summary>
    protected override void DynamicConfigPool()
    {
        base.DynamicConfigPool();
        // Only Level and Map places are resized here; any other place is left as the base call
        // configured it.
        switch (this._curPlace)
        {
            case PoolPlace.Level:
                {
                    DynamicConfigLevelPool();
                    break;
                }
            case PoolPlace.Map:
                {
                    PoolObjConfig[] configs = GetConfig(this._curPlace);
                    foreach (PoolObjConfig conf in configs)
                    {
                        // The map has no per-level data, so each entry's real count is simply its
                        // configured count.
                        conf.countReal = conf.countConfig;
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// 动态配置关卡内使用的对象池
    /// </summary>
    private void DynamicConfigLevelPool()
    {
        // Step.1 计算本关卡用到的物品
        PoolObjConfig[] confs = GetConfig(this._curPlace);
        // Clears every entry's real count first, so an entry that step 2 does not reach holds zero
        // rather than a count left from an earlier level.
        if (confs != null && confs.Length > 0)
        {
            foreach (PoolObjConfig conf in confs)
            {
                conf.countReal = 0;
            }
        }
        Dictionary<PoolGroup, LinkedList<PoolObjConfig>> objGroups = GroupedPool();
        Dictionary<PoolGroup, int> objGroupReal = new Dictionary<PoolGroup, int>();
        // Each pool group starts at zero, so a group nothing in the level uses gets zero objects.
        foreach (PoolGroup poolGroup in Enum.GetValues(typeof(PoolGroup)))
        {
            objGroupReal.Add(poolGroup, 0);
        }
        // Default is -1 from the start, so entries in the Default group always keep their
        // configured count.
        objGroupReal[PoolGroup.Default] = -1;
        // 获取当前关的数据 格子配置
        this.InitCurLevelData();
        // The grid is read only after InitCurLevelData has filled _gridConf and _levelConf.
        List<List<CellConfig>> ctcs = this._gridConf.cells;
        for (int row = 0; row < ctcs.Count; row++)
        {
            for (int col = 0; col < ctcs[row].Count; col++)
            {
                CellConfig ctc = ctcs[row][col];
                // Empty cells add nothing.
                if (ctc == null)
                {
                    continue;
                }
                // 冰层
                if (ctc.addition != null && ctc.addition.type == AdditionType.IceLayer)
                {
                    // One ice object per iced cell; a grid with 4 iced cells gives the Ice group a
                    // count of 4.
                    objGroupReal[PoolGroup.Ice]++;
                }
                // 元件
                if (ctc.element != null)
                {
                    // Most element types add one per cell to their group. Door, TrainCarriage,
                    // Telephone and Piano instead set their group to -1, so any presence in the
                    // level means the configured count is used.
                    switch (ctc.element.type)
                    {
                        case ElementType.FireWork:
                            objGroupReal[PoolGroup.FireWork]++;
                            break;
                        case ElementType.Table:
                            objGroupReal[PoolGroup.Table]++;
                            break;
                        case ElementType.Lamp:
                            objGroupReal[PoolGroup.Lamp]++;
                            break;
                        case ElementType.CuckooClock:
                            objGroupReal[PoolGroup.CuckooClock]++;
                            break;
                        case ElementType.Statue:
                            objGroupReal[PoolGroup.Statue]++;
                            break;
                        case ElementType.Door:
                        case ElementType.TrainCarriage:
                            // Door and TrainCarriage share the Door group.
                            objGroupReal[PoolGroup.Door] = -1;
                            break;
                        case ElementType.Telephone:
                            objGroupReal[PoolGroup.Telephone] = -1;
                            break;
                        case ElementType.Piano:
                            objGroupReal[PoolGroup.Piano] = -1;
                            break;
                        case ElementType.ColorCopier:
                            objGroupReal[PoolGroup.ColorCopier]++;
                            break;
                        case ElementType.Jelly:
                            // Only jelly with the MagicMirror colour is counted; other jelly
                            // colours add nothing.
                            if (ctc.element.color == ElementColor.MagicMirror)
                            {
                                objGroupReal[PoolGroup.MagicMirror]++;
                            }
                            break;
                        case ElementType.Waffle:
                            // Waffle elements are counted in the Book group.
                            objGroupReal[PoolGroup.Book]++;
                            break;
                        case ElementType.MiceBox:
                            objGroupReal[PoolGroup.MiceBox]++;
                            break;
                        case ElementType.CupCake:
                            objGroupReal[PoolGroup.Cake]++;
                            break;
                        case ElementType.AntiqueBox:
                            objGroupReal[PoolGroup.AntiqueBox]++;
                            break;
                        case ElementType.CottonCandy:
                            objGroupReal[PoolGroup.CottonCandy]++;
                            break;
                        case ElementType.Stone:
                            objGroupReal[PoolGroup.Stone]++;
                            break;
                        default:
                            {
                                break;
                            }
                    }
                }
                // 障碍
                if (ctc.obstacle != null)
                {
                    // Only Pretzel and Container obstacles are counted; other obstacle types add
                    // nothing.
                    if (ctc.obstacle.type == ObstacleType.Pretzel)
                    {
                        objGroupReal[PoolGroup.Pretzel]++;
                    }
                    else if (ctc.obstacle.type == ObstacleType.Container)
                    {
                        objGroupReal[PoolGroup.Container]++;
                    }
                }
                // 地砖
                if (ctc.addition != null && ctc.addition.type == AdditionType.Tiles)
                {
                    // Tiles are checked on the same addition as ice, so one cell adds to either
                    // Ice or Tile, never both.
                    objGroupReal[PoolGroup.Tile]++;
                }
            }
        }

        // Each ToyUnicorn collection adds one to the Invelop group.
        for (int i = 0; i < _gridConf.collections.Count; i++) 
        {
            CollectionConfig cc = _gridConf.collections[i];
            if (cc.type == CollectionType.ToyUnicorn)
            {
                objGroupReal[PoolGroup.Invelop]++;
            }
        }

        // TargetConfig
        if (this._levelConf != null && this._levelConf.targets != null && this._levelConf.targets.Count > 0)
        {
            // Targets never add to a count. A RedCarpet or MarkedJelly target switches its group
            // to the configured count, and obstacle targets change nothing.
            foreach (TargetConfig tc in this._levelConf.targets)
            {
                switch (tc.type)
                {
                    case ItemType.Addition:
                        if (tc.subType == (int)AdditionType.RedCarpet)
                        {
                            objGroupReal[PoolGroup.RedCarpet] = -1;
                        }
                        break;
                    case ItemType.Element:
                        if (tc.subType == (int)ElementType.MarkedJelly)
                        {
                            objGroupReal[PoolGroup.MarkedJelly] = -1;
                        }
                        break;
                    case ItemType.Obstacle:
                        break;
                }
            }
        }
        // Step2 将计算好的数量设置进对象池配置中
        foreach (var groupKV in objGroupReal)
        {
            // GroupedPool's result must hold a list for every PoolGroup value, since the
            // dictionary indexer throws on a missing key.
            LinkedList<PoolObjConfig> group = objGroups[groupKV.Key];
            foreach (PoolObjConfig conf in group)
            {
                // The group's value is copied to each entry in the group. With Ice at 4, every Ice
                // entry gets 4; with a value of -1, each entry keeps its own countConfig.
                if (groupKV.Value >= 0)
                {
                    conf.countReal = groupKV.Value;
                }
                else
                {
                    conf.countReal = conf.countConfig;
                }
            }
        }
    }

    private void InitCurLevelData()
    {
        // Index of the seed whose first grid becomes the level grid.
        int seedIdx = 0;
        // A test level set in the level editor takes priority, together with the seed chosen
        // there.
        if (LevelEditorController.testLevelConf != null)
        {
            this._levelConf = LevelEditorController.testLevelConf;
            seedIdx = LevelEditorController.testLevelSeed;
        }
        else
        {
            int currLevel = GameManager.Instance.currLevel;
            this._levelConf = GameConfig.Instance.GetLevel(currLevel);
            // Seeds are loaded on first use from the config named "seeds_" plus the level number,
            // so level 12 reads "seeds_12". If that config has no "seeds" key, an error is logged.
            if (this._levelConf.seeds == null)
            {
                string levelCfgName = "seeds_" + currLevel;
                Dictionary<string, MTJSONObject> dict = GameConfig.Instance.GetConfig(levelCfgName).dict;
                if (dict != null && dict.ContainsKey("seeds"))
                {
                    List<MTJSONObject> seedDicts = dict["seeds"].list;
                    this._levelConf.SetSeeds(seedDicts);
                }
                else
                {
                    MTDebug.LogError("LoadingScene::LoadLevelSeeds: <" + levelCfgName + "> is missing.");
                }
            }
            // Normal play always uses the first seed.
            seedIdx = 0;

        }
        // The grid counted above is the first grid of the chosen seed.
        this._gridConf = this._levelConf.seeds[seedIdx].grids[0];
    }
}
