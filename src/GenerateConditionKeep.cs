/*
 * Keeps a target element on the board between a minimum and a maximum count while its level target
 * still needs more. Extra spawns are paced against the moves left. Setup binds the level target
 * whose subtype equals the prototype's type and resets the spawn gap. Each generated element then
 * pushes the next allowed spawn _spawnFlag spawns further into the round.
 */
using System;
using UnityEngine;
using QuabeRex;


public class GenerateConditionKeep : IGenerateCondition
{
	ElementPrototype _prototype;
	ItemGenerateCounter _itemCounter;
	WeightedItems _weightedItems;
	
	int _minCountsOnBoard;
	int _maxCountsOnBoard;
	int _spawnFlag;
	int _expectedMoves;
	
	int _spawnFlagCounter;
	TargetModel _targetBond;
	ElementPrototypeHelper _epHelper;


	public GenerateConditionKeep(
		ElementPrototypeHelper epHelper,
		WeightedItems weightedItems,
		ItemGenerateCounter generateCounter,
		ElementPrototype prototype, 
		int minCount, int maxCount, int spawnFlag, int expectedMoves)
	{
		_epHelper = epHelper;
		_weightedItems = weightedItems;
		_itemCounter = generateCounter;

		_prototype = prototype;
		_minCountsOnBoard = minCount;
		_maxCountsOnBoard = maxCount;
		_spawnFlag = spawnFlag;
		_expectedMoves = expectedMoves;

		_targetBond = null;
	}
	
	public bool Setup(bool startDone, bool basedOnSwap)
	{
		SetupPerRound();
		return true;
	}

	private void BindTargetModel()
	{
		var targets = LevelController.Current.level.targets;

		for (int i = 0; i < targets.Count; i++)
		{
			// The first matching target is bound; if none matches, _targetBond stays null until a
			// later SetupPerRound call.
			if (targets[i].type==ItemType.Element && targets[i].subType == (int)_prototype.Type)
			{
				_targetBond = targets[i];
				return;
			}
		}

		MTDebug.LogError("Cant find model to bind!!");
	}

	public bool IsConditionMet()
	{
		int elemOnBoardCount = GetElemCountsOnBoard();
		// Elements already on the board count toward the target. For example, 6 remaining with 6
		// on board gives 0 and stops spawning.
		int remainNum = _targetBond.GetRemainNum() - elemOnBoardCount;
		if (remainNum<=0)
		{
			return false;
		}

		// Below the minimum, spawning skips the gap and pacing checks.
		if (elemOnBoardCount < _minCountsOnBoard)
		{
			return true;
		}
		if (elemOnBoardCount >= _maxCountsOnBoard)
		{
			return false;
		}

		// GenerateElementPrototype raises _spawnFlagCounter, so this enforces the gap between
		// spawns.
		if (_itemCounter.SpawnTotalThisRound < _spawnFlagCounter)
		{
			return false;
		}



		var level = LevelController.Current.level;		
		// Expected remaining need scales with moves left; e.g. numReq 20, moves 15, originalMoves
		// 30, expectedMoves 5 gives 20*10/25 = 8. Equal originalMoves and expectedMoves leaves no
		// pacing window, so spawning proceeds.
		if (level.originalMoves == _expectedMoves)
		{
			return true;
		}
		int expectedElems = (_targetBond.numReq) * (level.moves - _expectedMoves) / (level.originalMoves - _expectedMoves);
		return (remainNum > expectedElems) ;
	}

	private int GetElemCountsOnBoard()
	{
		// Prototypes with a CountedEp are counted under that other prototype's on-board total.
		if (_prototype.CountedEp != null)
		{
			return _itemCounter.countsOnBoard[_prototype.CountedEp];
		}
		else
		{
			return _itemCounter.countsOnBoard[_prototype];			
		}
	}

	public int GetPriority()
	{
		return 450;
	}

	public void SetupPerRound()
	{
		if (_targetBond == null)
			BindTargetModel();

		// The gap threshold resets to _spawnFlag, compared against the round's absolute spawn
		// count.
		_spawnFlagCounter = _spawnFlag;
	}
	
	public ElementPrototype GenerateElementPrototype(GridPosition pos)
	{
		_spawnFlagCounter = _itemCounter.SpawnTotalThisRound + _spawnFlag;
		
		if (_prototype.IsNotSpawnable)
		{
			var classicMapStyle = _epHelper.GetSpawnablePrototypes(_prototype);

			return classicMapStyle[UnityEngine.Random.Range(0, classicMapStyle.Count)];
		}
		else
		{
			return _prototype;
		}
	}

	public void OnDestroy()
	{
	}
}
