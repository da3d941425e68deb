/*
 * Builds the play state of a level from its config. It picks the seed variant, creates grid
 * models, generators, an optional item generator manager and fish target finder, and turns config
 * targets into target models whose required counts may be raised by scanning the grids. During
 * play it holds moves, stars and score, whose setters notify ModelBinder only on a real change,
 * and it answers target lookups, counts and completion ratios. Elements come from the item
 * generator manager when the seed configured one, or otherwise from the per-cell generator on the
 * current grid, so SetCurrentGrid must run before GenerateElement. OnDestroy releases the item
 * generator manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;


public class LevelModel
{
    /// <summary>
    /// Starting count for clocks made by GenerateOneElement and the threshold for the
    /// MOVES_LESSTHAN_CLOCK event; it stays -1 until something sets it.
    /// </summary>
    public int maxClockCountDownNumber = -1;
    public int id;
    public int seedId;
    public bool isShowDirection;
    public bool keepBombsToNextBoard;
    public List<TargetModel> targets;
    public List<GridModel> grids;
    public List<PropsType> _propsInLvList;

    private int _moves;
    private int _stars;
    private int _score;

    public const string MOVES_LESSTHAN_CLOCK = "Moves_Lessthan_Clock";
    /// <summary>
    /// Latch so MOVES_LESSTHAN_CLOCK fires at most once for the life of this model; nothing here
    /// resets it.
    /// </summary>
    private bool _movesLessThanMaxClockCount = false;

    private GridModel _currGrid;
    /// <summary>
    /// Starts empty, so the loops in AddExtraColors, AverageColors and GenerateElement run zero
    /// times when the seed has no generators.
    /// </summary>
    private List<GeneratorModel> generators = new List<GeneratorModel>();
    /// <summary>
    /// Holds the last gift-type generator in the seed list, or null if there is none.
    /// </summary>
    private GeneratorModel giftGenerator;
    public LevelGenerateWeightModel levelGeneratorModels;

    private ItemGeneratorManager _itemGeneratorManager;
    public FishTargetFinderModel fishTargetModel;
    /// <summary>
    /// Stays null unless the seed's unmatch config has at least one color weight.
    /// </summary>
    public Dictionary<ElementColor, int> confUnmatchColors;

    /// <summary>
    /// Queue of flymob colors still to hand out. It is filled and shuffled at construction and
    /// drained from the front by CreateFlyMob.
    /// </summary>
    private List<ElementColor> flyMobCreateList;
    private int _originalMoves;

    public LevelModel(LevelConfig conf, int seedId = 0)
    {
        id = conf.id;
        _moves = conf.moves;
        // Reads back through the moves getter, so it equals conf.moves. conf.moves goes into the
        // field directly, so the setter's cap of 99 is not applied here.
        _originalMoves = moves;
        _stars = 0;
        _score = 0;
        isShowDirection = conf.isShowDirection;
        keepBombsToNextBoard = conf.keepBombsToNextBoard;
        targets = new List<TargetModel>(conf.targets.Count);

        // Targets typed ItemType.None are dropped, so targets can be shorter than conf.targets and
        // indexes into the two lists need not line up.
        for (int i = 0; i < conf.targets.Count; i++)
        {
            if (conf.targets[i].type == ItemType.None)
            {            
                continue;
            }
            targets.Add(new TargetModel(conf.targets[i]));
        }

        _propsInLvList = conf._propInLvList;
    
        SeedConfig seed = null;

        // Scans every seed without breaking, so if several share a seedId the last one wins.
        for (int i = 0, num = conf.seeds.Count; i < num; ++i)
        {
            if (conf.seeds[i].seedId == seedId)
            {
                seed = conf.seeds[i];
            }
        }

        // An unknown seedId falls back to the first seed, and this.seedId then reports that seed's
        // id. An empty seed list makes this index throw.
        if (seed == null)
        {
            seed = conf.seeds[0];
        }

        this.seedId = seed.seedId;

        List<GridConfig> srcGrids = seed.grids;
        grids = new List<GridModel>(srcGrids.Count);

        if(seed.levelGenerator != null)
        {
            levelGeneratorModels = new LevelGenerateWeightModel(seed.levelGenerator);
            // Also hands the weight model to the AI singleton, so constructing a level has this
            // side effect.
            QuabeRex.Singleton<AI>.Instance.SetLevelGenerate(levelGeneratorModels);
        }

        for (int i = 0; i < srcGrids.Count; ++i)
        {
            // Each grid gets the seed's random collection before its cell collections are reset.
            GridModel grid = GridModel.Create(srcGrids[i]);
            grid.SetRandomCollection(seed.collR);
            grid.ResetCellCollections();
            grids.Add(grid);
        }

        if(seed.fishTargetFinder != null)
        {
            fishTargetModel = new FishTargetFinderModel(seed.fishTargetFinder);
		}

        if(seed.itemGeneratorManager != null)
        {
			ItemGeneratorFactory factory = new ItemGeneratorFactory();
			// The factory receives the already filtered targets.
			_itemGeneratorManager = factory.CreateItemGeneratorManager(seed.itemGeneratorManager, this.targets);
        }

        if (seed.initUnmatchConf != null && seed.initUnmatchConf.colorWeights.Count > 0)
        {
            confUnmatchColors = seed.initUnmatchConf.colorWeights;
		}
       
        if (seed.generators != null)
        {
            generators = new List<GeneratorModel>();
            for (int i = 0; i < seed.generators.Count; i++)
            {
                GeneratorModel model = new GeneratorModel(seed.generators[i]);

                generators.Add(model);

                if (model.isGift())
                {
                    giftGenerator = model;
                }
            }
        }

        flyMobCreateList = new List<ElementColor>();
        // Runs after the grids exist, because dynamic target counts and flymob counts are found by
        // scanning them.
        for (int i = 0; i < this.targets.Count; i++)
        {
            TargetModel target = this.targets[i];
            if (target.isDynamic)
            {
                // A dynamic target's required count grows by the matching items found on each
                // grid; for example, two grids holding 6 and 4 add 10.
                for (int k = 0; k < grids.Count; k++)
                {
                    target.AddNumReq(CountTargetInGrid(target, grids[k]));
                }
            }

            if (target.type == ItemType.Element && target.subType == (int)ElementType.Flymob)
            {
                MTDebug.LogError("[gartatix]Flymob not support currently!");

                // Flymobs still to spawn are numReq minus those already placed on the grids; for
                // example, numReq 10 with 4 on the boards queues 6 entries of the target color.
                // The early break stops only at exactly zero, and a negative result queues
                // nothing.
                int totalFlyMob = target.numReq;
                for (int k = 0; k < grids.Count; k++)
                {
                    totalFlyMob -= CountTargetInGrid(target, grids[k]);
                    if (totalFlyMob == 0)
                    {
                        break;
                    }
                }

                for (int k = 0; k < totalFlyMob; k++)
                {
                    flyMobCreateList.Add(target.color);
                }
            }
        }

        // Shuffled so that CreateFlyMob hands out colors in random order.
        flyMobCreateList.RandomShuffle();
    }

    public ItemGeneratorManager ItemGeneratorManager
    {
        get
        {
            return _itemGeneratorManager;
        }
    }

    /// <summary>
    /// Pops the front of the queue and returns ElementColor.None when the queue is empty.
    /// </summary>
    public ElementColor CreateFlyMob()
    {
        ElementColor color = ElementColor.None;
        if (flyMobCreateList != null && flyMobCreateList.Count > 0)
        {
            color = flyMobCreateList[0];
            flyMobCreateList.RemoveAt(0);
        }
        return color;
    }

    public int moves
    {
        set
        {
            // Values above 99 are capped, so 120 becomes 99. An unchanged value returns before any
            // event is sent.
            int targetValue = Mathf.Min(value, 99);
            if (_moves == targetValue) { return; }
            int curMoves = _moves;
            _moves = targetValue;
            // The instant view update is sent only when moves go down; an increase only reaches
            // the ModelBinder notification below.
            if (curMoves > _moves)
            {
                QuabeRex.EventManager.ExecuteEvent<int>(LevelTopBar.LEVEL_MOVES_VIEW_UPDATE_INSTANT, _moves);
            }
            ModelBinder.OnPropChanged(ModelPropKey.LevelMoves.ToString(), _moves);
            // Fires once, when moves first drop below maxClockCountDownNumber. With a threshold of
            // 5 and moves going from 6 to 4, it fires at 4 and never again.
            if (_moves < this.maxClockCountDownNumber && !_movesLessThanMaxClockCount)
            {
                _movesLessThanMaxClockCount = true;
                EventManager.ExecuteEvent(MOVES_LESSTHAN_CLOCK);
            }
        }
        get
        {
            return _moves;
        }
    }

    public int originalMoves
    {
        get
        {
            return _originalMoves;
        }
    }

    public int costMoves
    {
        get
        {
            // For example, 25 at the start and 18 now gives 7. Raising moves above the start makes
            // it negative.
            return _originalMoves - _moves;
        }
    }

    public int stars
    {
        set
        {
            // Equal values return early, so bindings are notified only on a real change; score
            // below works the same way.
            if (_stars == value) { return; }
            _stars = value;
            ModelBinder.OnPropChanged(ModelPropKey.LevelStars.ToString(), _stars);
        }
        get
        {
            return _stars;
        }
    }

    public int score
    {
        set
        {
            if (_score == value) { return; }
            _score = value;
            ModelBinder.OnPropChanged(ModelPropKey.LevelScore.ToString(), _score);
        }
        get
        {
            return _score;
        }
    }

    public GridModel currentGrid
    {
        get
        {
            return _currGrid;
        }
    }

    public bool isComplete
    {
        get
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (!targets[i].isComplete)
                {
                    return false;
                }
            }
            // A level with no targets is never complete, even though the loop finds nothing
            // unfinished.
            return !(targets.Count == 0);
        }
    }

    public void CheatWin()
    {
        for (int i = 0; i < targets.Count; ++i)
        {
            targets[i].SetCheatWin();
        }
    }

    public string GetRemainTargetStr()
    {
        // Adds one entry per target in list order, each followed by a comma, so two targets give a
        // string such as "3,0,".
        string str = string.Empty;
        for (int i = 0; i < targets.Count; i++)
        {
            TargetModel t = targets[i];
            str += t.GetRemain() + ",";
        }
        return str;
    }

    public int GetRemainTargetClimberNum()
    {
        int num = 0;
        for (int i = 0; i < targets.Count; i++)
        {
            TargetModel t = targets[i];
            // Only element targets of subtype Climber are summed; all other targets are ignored.
            if (t.type == ItemType.Element && t.subType == (int)ElementType.Climber)
            {
                num += t.GetRemainNum();
            }
        }

        return num;
    }

    public void AddExtraColors()
    {
        for (int i = 0; i < generators.Count; i++)
        {
            GeneratorModel generator = generators[i];
            generator.AddExtraCorlor();
        }
    }

    public void AverageColors()
    {
        for (int i = 0; i < generators.Count; i++)
        {
            GeneratorModel generator = generators[i];
            generator.AverageJellyColor();
        }
    }

    public void SetCurrentGrid(int index)
    {
        // An index out of range is ignored, and the current grid stays as it was.
        if (index < 0 || index >= grids.Count) return;
        _currGrid = grids[index];
    }

    public int GetTargetIndexByItem(ItemType type, int subType, ElementColor color = ElementColor.None)
    {
        // UndyingTile items match Tile targets.
        if (subType == (int)ElementType.UndyingTile)
        {
            subType = (int)ElementType.Tile;
        }

        // The first matching target wins; the result is -1 when none matches.
        for (int i = 0; i < targets.Count; ++i)
        {
            TargetModel t = targets[i];
            if (t.EqualItem(type, subType, color))
            {
                return i;
            }
        }

        return -1;
    }

    public TargetModel GetTargetModelByItem(ItemType type, int subType, ElementColor color = ElementColor.None)
    {
        int index = GetTargetIndexByItem(type, subType, color);
        // Returns null when no target matches.
        if (index < 0)
        {
            return null;
        }

        return targets[index];
    }

    public int CheckThenGetRemainNumOfTarget(ItemType type, int subType, ElementColor color = ElementColor.None)
    {
        int index = GetTargetIndexByItem(type, subType, color);
        // NeedCollect, NeedCollectBottom and TeleportStart items with no target of their own are
        // counted against the Jelly target of the same color.
        if (index == -1 && type == ItemType.Element)
        {
            if (subType == (int)ElementType.NeedCollect || subType == (int)ElementType.NeedCollectBottom || subType == (int)ElementType.TeleportStart)
            {
                index = this.GetTargetIndexByItem(ItemType.Element, (int)ElementType.Jelly, color);
            }
        }

        if (index > -1)
        {
            return targets[index].GetRemainNum();
        }

        // Returns -1 when there is no target at all, which callers can tell apart from a target
        // with zero left.
        return -1;
    }

    public int GetRemainTargetsAll()
    {
        int sum = 0;

        for (int i = 0; i < targets.Count; ++i)
        {
            TargetModel t = targets[i];
            sum += t.GetRemainNum();
        }

        return sum;
    }

    public int GetReqTargetsAll()
    {
        int sum = 0;

        for (int i = 0; i < targets.Count; ++i)
        {
            TargetModel t = targets[i];
            sum += t.numReq;
        }

        return sum;
    }

    public float GetTargetCompletePercentageAll()
    {
        int remain = GetRemainTargetsAll();
        int all = GetReqTargetsAll();
        // With no required items this returns 0 instead of dividing by zero.
        if (all <= 0)
        {
            return 0;
        }

        // For example, 5 remaining of 20 required gives 1 - 0.25 = 0.75.
        return 1.0f - (remain * 1.0f/ all);
    }

    public float GetRemainPercentageTargetsAll()
    {
        int sumReq = 0;
        int sumRemain = 0;

        for (int i = 0; i < targets.Count; ++i)
        {
            TargetModel t = targets[i];
            sumReq += t.numReq;
            sumRemain += t.GetRemainNum();
        }
        // Uses the same zero guard; otherwise it returns the fraction still open, so 5 of 20 gives
        // 0.25.
        if(sumReq == 0)
        {
            return 0;
        }
        return sumRemain * 1.0f / sumReq;
    }

    public int TryAddElimItemToTargets(ItemType type, int subType, ElementColor color = ElementColor.None)
    {
        int index = GetTargetIndexByItem(type, subType, color);
        // Uses the same Jelly fallback as CheckThenGetRemainNumOfTarget, so both methods resolve
        // an item to the same target.
        if (index == -1 && type == ItemType.Element)
        {
            if (subType == (int)ElementType.NeedCollect || subType == (int)ElementType.NeedCollectBottom || subType == (int)ElementType.TeleportStart)
            {
                index = this.GetTargetIndexByItem(ItemType.Element, (int)ElementType.Jelly, color);
            }
        }

        // Each call counts one eliminated item. The index, or -1, is returned so the caller knows
        // which target changed.
        if (index != -1)
        {
            targets[index].AddNumElim(1);
            Debug.Log("[WellaTro] Add Num Elim " + type + subType + color);
		}

        return index;
    }

    public bool TryAddReqItemToTargets(ItemType type, int subType, ElementColor color = ElementColor.None)
    {
        int index = GetTargetIndexByItem(type, subType, color);
        // Only dynamic targets have their required count raised; static ones return false.
        if (index != -1 && targets[index].isDynamic)
        {
            targets[index].AddNumReq(1);
            return true;
        }
        return false;
    }

    public bool TryReduceReqItemToTargets(ItemType type, int subType, ElementColor color = ElementColor.None)
    {
        int index = GetTargetIndexByItem(type, subType, color);
        if (index != -1 && targets[index].isDynamic)
        {
            // Uses the same lookup as TryAddReqItemToTargets but lowers the count by one.
            targets[index].AddNumReq(-1);
            return true;
        }
        return false;
    }

    public ElementModel GenerateElement(GridPosition bornPos)
    {
        int row = bornPos.row;
        int col = bornPos.col;
        // Reads from _currGrid, so SetCurrentGrid must have been called first.
        CellModel gCell = _currGrid.GetCellAt(row, col);
        // Only a cell with an enabled generator produces anything; every other case returns null.
        if (gCell != null && gCell.HasGenerator() && gCell.generatorEnable)
        {
            int gid = gCell.generatorId;

            GeneratorModel generator = null;

            if (generators != null)
            {
                // Searches linearly for the generator with the cell's generatorId and uses the
                // first match.
                for (int i = 0; i < generators.Count; i++)
                {
                    if (generators[i].generatorId == gid)
                    {
                        generator = generators[i];
                        break;
                    }
                }
            }

            if (generator != null)
            {
                return generator.GenerateElement();
            }
            // A generatorId that matches no generator logs an error and returns null.
            MTDebug.LogError(string.Format("Generate error. gid:{0}, row:{1}, col:{2}", gid, row, col));
        }
        return null;
    }

    public ElementModel GenerateOneElement(CellModel gCell)
    {
        // When the seed configured an item generator manager, it takes over; otherwise the
        // per-cell generators are used through GenerateElement.
        if(_itemGeneratorManager != null)
        {
            if (gCell.generatorEnable)
            {
                ElementModel model = _itemGeneratorManager.GenerateElementModel(gCell.generatorId, gCell.pos);
                // Clocks take their count from maxClockCountDownNumber, so they start at -1 if it
                // was never set.
                if (model != null && model.type == ElementType.Clock)
                {
                    // initial the clock count
                    model.subType = this.maxClockCountDownNumber;
                }
                return model;
            }
            else
            {
                // A cell with a disabled generator yields no element.
                return null;
			}
        }
        else
        {
            return this.GenerateElement(gCell.pos);
        }
    }

    public void SetupGenerators(bool swapDone, bool startDone)
    {
        // Does nothing when there is no item generator manager.
        if (_itemGeneratorManager != null)
        {
            _itemGeneratorManager.Setup(swapDone, startDone);
        }
    }

    public ElementModel GenerateGiftElement()
    {
        // Logs an error and returns null when the seed had no gift generator.
        if (giftGenerator == null)
        {
            MTDebug.LogError("The gift generator is NULL. Lv: " + id);
            return null;
        }
        return giftGenerator.GenerateElement();
    }

    /// <summary>
    /// Gives a random color from the level weight model to every available cell element within
    /// grid.range that can be dyed and has no color yet; elements that already have a color keep
    /// it. It relies on levelGeneratorModels, which is set only when the seed has a level
    /// generator.
    /// </summary>
    private void CheckColorForCells(GridModel grid)
    {
        GridRange gr = grid.range;

        for (int row = gr.minRow; row <= gr.maxRow; row++)
        {
            for (int col = gr.minCol; col <= gr.maxCol; col++)
            {
                CellModel cm = grid.GetCellAt(row, col);
                if (cm == null || !cm.available || cm.element == null || !cm.element.CanDyeing() || cm.element.color != ElementColor.None)
                {
                    continue;
                }

                ElementColor color = levelGeneratorModels.CreateRandomColor();
                cm.element.color = color;
            }
        }
    }

    /// <summary>
    /// Counts how many items on one grid match a target; the constructor uses the count to raise
    /// dynamic targets and to find how many flymobs are missing. Element, Addition, Obstacle and
    /// Jam targets scan rows 0 to rowSpan-1 and columns 0 to colSpan-1 and skip null cells; other
    /// target types give 0.
    /// </summary>
    private int CountTargetInGrid(TargetModel target, GridModel grid)
    {
        int resultNum = 0;
        bool blnAddHpNum = false;

        if (target.type == ItemType.Collection)
        {
            List<CollectionModel> reSortCas = grid.collections;
            // Each collection on the grid counts as one, whatever its kind.
            for (int i = 0; i < reSortCas.Count; i++)
            {
                resultNum++;
            }
        }
        else if (target.type == ItemType.Element)
        {
            // Jelly targets count hit points, so a jelly with hp 2 adds 2.
            if (target.subType == (int)ElementType.Jelly)
            {
                blnAddHpNum = true;
            }
            for (int rOffset = 0; rOffset < grid.rowSpan; rOffset++)
            {
                for (int colOffset = 0; colOffset < grid.colSpan; colOffset++)
                {
                    CellModel cm = grid.GetCellAt(rOffset, colOffset);
                    if (cm == null)
                    {
                        continue;
                    }
                    ElementModel em = cm.element;

                    // An element hidden in a container is counted in place of the cell's own
                    // element.
                    if (cm.HasContainer() && cm.obstacle.hidenElement != null)
                    {
                        em = cm.obstacle.hidenElement;
					}

                    if (em != null && target.subType == (int)em.type && target.color == em.color)
                    {
                        // Multi-cell elements count only at their anchor cell, so a table spanning
                        // four cells adds 1.
                        if (em.type == ElementType.Table || em.type == ElementType.Door || em.type == ElementType.Umbrella || em.type == ElementType.PillowBag || em.type == ElementType.Piano)
                        {
                            if (cm.IsBigElementCellAnchor())
                            {
                                resultNum++;
                            }
                        }
                        else if(em.type == ElementType.TrainCarriage)
                        {
                            // A train carriage sets the count to 1 instead of adding to it, so a
                            // grid reports at most one for this target.
                            resultNum = 1;
						}
                        else
                        {
                            resultNum += (blnAddHpNum ? em.hp : 1);
                        }
                    }
                }
            }
        }
        else if (target.type == ItemType.Addition)
        {
            // Double jelly additions count their hp; every other addition counts 1 per cell.
            if (target.subType == (int)AdditionType.DoubleJelly)
            {
                blnAddHpNum = true;
            }
            for (int rOffset = 0; rOffset < grid.rowSpan; rOffset++)
            {
                for (int colOffset = 0; colOffset < grid.colSpan; colOffset++)
                {
                    CellModel cm = grid.GetCellAt(rOffset, colOffset);
                    if (cm == null)
                    {
                        continue;
                    }
                    if (cm.addition != null && target.subType == (int)cm.addition.type)
                    {
                        resultNum += (blnAddHpNum ? cm.addition.hp : 1);
                    }
                }
            }
        }
        else if (target.type == ItemType.Obstacle)
        {
            for (int rOffset = 0; rOffset < grid.rowSpan; rOffset++)
            {
                for (int colOffset = 0; colOffset < grid.colSpan; colOffset++)
                {
                    CellModel cm = grid.GetCellAt(rOffset, colOffset);
                    if (cm == null)
                    {
                        continue;
                    }
                    // Each matching obstacle counts as one per cell.
                    if (cm.obstacle != null && target.subType == (int)cm.obstacle.type)
                    {
                        resultNum += (blnAddHpNum ? cm.obstacle.hp : 1);
                    }
                }
            }
        }
        else if (target.type == ItemType.Jam)
        {
            for (int rOffset = 0; rOffset < grid.rowSpan; rOffset++)
            {
                for (int colOffset = 0; colOffset < grid.colSpan; colOffset++)
                {
                    CellModel cm = grid.GetCellAt(rOffset, colOffset);
                    if (cm == null)
                    {
                        continue;
                    }
                    // Each cell whose CanJam is true counts as one.
                    if (cm.CanJam)
                    {
                        resultNum++;
                    }
                }
            }
        }

        return resultNum;
    }

    public void OnDestroy()
    {
        // Only the item generator manager needs releasing.
        if(_itemGeneratorManager != null)
        {
			_itemGeneratorManager.OnDestroy();
		}
    }
}
