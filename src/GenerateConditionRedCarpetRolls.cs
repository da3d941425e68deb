/*
 * Red carpet rolls are requested when the estimated red carpet on the board falls below a
 * configured minimum. The estimate is the carpet cells on the board plus ten for each roll,
 * counting the rolls found by one board scan per round and the rolls generated this round. With
 * continuesRedCarpetRollsStop set, the estimate must also be below the remaining red carpet rolls
 * target. The per-round scan result lives in static fields shared by every instance. The engine's
 * RoundEnded state clears them through the handler subscribed in the constructor, which OnDestroy
 * removes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenerateConditionRedCarpetRolls : IGenerateCondition
{
    /// <summary>
    /// Each roll counts as ten carpet cells when compared with the minimum.
    /// </summary>
    const int RED_CARPET_COUNT_OF_ROLL = 10;
    int _minRedCarpetOnBoard;
    bool _continuesRedCarpetRollsStop;
    /// <summary>
    /// Static, so every instance shares the roll count from the single board scan per round.
    /// </summary>
    static int _firstCount = 0;
    /// <summary>
    /// Static flag that lets only the first call to GetRedCarpetTotalCount in a round scan the
    /// board for rolls.
    /// </summary>
    static bool _firstCalculateInRound = false;
    ElementPrototypeHelper _epHelper;
    ItemGenerateCounter _generateCounter;
    ElementPrototype _epType;

    public GenerateConditionRedCarpetRolls(ElementPrototypeHelper epHelper, ItemGenerateCounter generateCounter, int minRedCarpetOnBoard, bool continuesRedCarpetRollsStop)
    {
        _epHelper = epHelper;
        _generateCounter = generateCounter;
        _minRedCarpetOnBoard = minRedCarpetOnBoard;
        _continuesRedCarpetRollsStop = continuesRedCarpetRollsStop;
        _epType = _epHelper.GetSharedPrototype(ElementType.RedCarpetRolls, ElementColor.None, 0, 1);
        _firstCalculateInRound = true;

        // The handler stays on the engine's event until OnDestroy removes it.
        Engine.Instance.StateChangeEvent += Reset;
    }

    GridModel CurGridModel
    {
        get
        {
            return LevelController.Current.level.currentGrid;
        }
    }
    #region IGenerateCondition functions
    public bool Setup(bool startDone, bool basedOnSwap)
    {
        return true;
	}

    /// <summary>
    /// Example: minimum 30, 12 carpet cells, 1 roll at round start, none generated gives 12 + 10 =
    /// 22 &lt; 30. The condition is then met, unless the continue-stop flag is set and the
    /// remaining target is 22 or less.
    /// </summary>
    public bool IsConditionMet()
    {
        bool result = false;
        int totalCount = GetRedCarpetTotalCount();
        if (totalCount < _minRedCarpetOnBoard)
        {
            if (!_continuesRedCarpetRollsStop)
            {
                result = true;
            }
            else
            {
                // GetTargetCount returns 0 when no target matches, and then no count can be below
                // it, so the condition is not met.
                int targetCount = GetTargetCount();
                if (totalCount < targetCount)
                {
                    result = true;
                }
            }
        }
        return result;
    }

    int GetRedCarpetTotalCount()
    {
        int total = 0;
        //board's count
        var cells = Engine.Instance.GetActiveCells(CurGridModel, RedCarpetModel.VerifyFilter, false);
        if (null != cells)
        {
            total += cells.Length;
        }
        //roll's count
        if (true == _firstCalculateInRound)
        {
            _firstCalculateInRound = false;
            var rollCells = Engine.Instance.GetActiveCells(CurGridModel, ElementModel.VerifyRedCarpetRollsFilterWithContainer, false);
            if (null != rollCells)
            {
                _firstCount = rollCells.Length;
            }
        }
        // The counter must already hold an entry for this prototype, or the dictionary indexer
        // throws.
        int oriCount = _generateCounter.roundGeneCount[_epType];
        total += (_firstCount + oriCount) * RED_CARPET_COUNT_OF_ROLL;
        return total;        
    }
    
    int GetTargetCount()
    {
        int result = 0;
        List<TargetModel> targetList = LevelController.Current.level.targets;
        foreach (var target in targetList)
        {
            // Only the first matching target is used.
            if (target.EqualItem(ItemType.Addition, (int)AdditionType.RedCarpetRolls, ElementColor.None))
            {
                result = target.GetRemainNum();
                break;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Only RoundEnded clears the cached roll count and rearms the scan; other states are ignored.
    /// </summary>
    void Reset(EngineState state)
    {
        if (EngineState.RoundEnded == state)
        {
            _firstCount = 0;
            _firstCalculateInRound = true;
        }
    }

    public ElementPrototype GenerateElementPrototype(GridPosition pos)
    {
        return _epType;
    }	

	public int GetPriority()
    {
        return ItemGenerator.CON_RED_CARPET_ROLLS;
	}
    public void OnDestroy()
    {
        Engine.Instance.StateChangeEvent -= Reset;
    }
    
    #endregion
}
