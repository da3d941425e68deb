/*
 * Decides whether one element prototype may spawn. It allows a spawn only while no matching
 * element was eliminated in the latest switch, and while the per-round, total and on-board caps
 * are not reached. The constructor subscribes four ModelBinder handlers, and OnDestroy removes
 * them. When a match starts, the elements of the matched cells and of their side neighbours are
 * gathered into a shared set. A successful switch then scans that set for a dead matching element,
 * and side eliminations add cells and flag a matching element whose hp fell.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;


public class GenerateConditionElim : IGenerateCondition
{
	/// <summary>
	/// IsUnlimited treats a total cap at or above this value as having no cap.
	/// </summary>
	private const int UNLIMITED_NUM = 99999;
	public const string ON_SWITCH_MATCH = "OnSwitchMatch";
	public const string ON_GRID_STABLE = "OnGridStable";
	public const string ON_START_SIDE_ELIM = "OnStartSideEliminate";
	ElementPrototype _prototype;
	public int maxGenerateCountPerRound;//每回合生产的最大量
	public int maxGenerateCountTotal;//总生产数限制
	public int maxOnBoardCount;//场面上同时存在的该元素最高数量
	/// <summary>
	/// When true, affected elements build up across switches, side eliminations are tracked, and
	/// the set is cleared only when the grid becomes stable.
	/// </summary>
	public bool continuesElimStop = false;

	ItemGenerateCounter _counter;
	/// <summary>
	/// Set by the switch and side-elimination handlers; while true, IsConditionMet refuses to
	/// spawn.
	/// </summary>
	bool _prototypeEliminatedThisRound = false;
	HashSet<ElementModel> _affectedElements;
	WeightedItems _weightedItems;
	ElementPrototypeHelper _epHelper;


	public GenerateConditionElim( ElementPrototypeHelper epHelper, ElementPrototype proto, ItemGenerateCounter counter, WeightedItems wItems, int maxPerRound, int maxTotal, int maxOnBoard, bool contiStop)
	{
		_epHelper = epHelper;
		_prototype = proto;
		_counter = counter;
		this.maxGenerateCountPerRound = maxPerRound;
		this.maxGenerateCountTotal = maxTotal;
		this.maxOnBoardCount = maxOnBoard;
		this.continuesElimStop = contiStop;
		this._prototypeEliminatedThisRound = false;
		_affectedElements = new HashSet<ElementModel>();
		_weightedItems = wItems;

		ModelBinder.BindProp(ON_SWITCH_MATCH, OnNormalSwitchBegan);
		ModelBinder.BindProp(ON_START_SIDE_ELIM, OnStartSideEliminate);
		ModelBinder.BindProp(ON_GRID_STABLE, OnGridStable);
		ModelBinder.BindProp(ModelPropKey.SuccessfulSwitch.ToString(), OnSuccessfulSwitch);
	}
	
	public bool Setup(bool startDone, bool basedOnSwap)
	{
		// Whether this condition applies follows basedOnSwap alone; startDone is ignored.
		return basedOnSwap;
	}

	public void OnDestroy()
	{
		ModelBinder.UnbindProp(ON_SWITCH_MATCH, OnNormalSwitchBegan);
		ModelBinder.UnbindProp(ON_START_SIDE_ELIM, OnStartSideEliminate);
		ModelBinder.UnbindProp(ON_GRID_STABLE, OnGridStable);
		ModelBinder.UnbindProp(ModelPropKey.SuccessfulSwitch.ToString(), OnSuccessfulSwitch);
	}

	public bool IsConditionMet()
	{
		// The on-board cap is checked only when countsOnBoard has an entry for this prototype.
		if (_counter.roundGeneCount[_prototype] >= maxGenerateCountPerRound 
			|| _counter.totalGeneCount[_prototype] >= maxGenerateCountTotal
			|| (_counter.countsOnBoard.ContainsKey(_prototype) && _counter.countsOnBoard[_prototype] >= maxOnBoardCount))
		{
			return false;
		}
		bool condition = !_prototypeEliminatedThisRound;
		// Each passing call adds one to the on-board count here. For example, with a cap of 3 and
		// 2 on board, one call passes and the next is refused.
		if (condition && _counter.countsOnBoard.ContainsKey(_prototype))
			_counter.countsOnBoard[_prototype]++;

		return condition;
	}

	public int GetPriority()
	{
		return 300;
	}
	
	public ElementPrototype GenerateElementPrototype(GridPosition pos)
	{
		if (_prototype.IsNotSpawnable)
		{
			// Non-spawnable prototypes are replaced by a random spawnable one; integer
			// Random.Range excludes its upper bound.
			var classicMapStyle = _epHelper.GetSpawnablePrototypes(_prototype);
			return classicMapStyle[UnityEngine.Random.Range(0, classicMapStyle.Count)];
		}
		else
		{
			return _prototype;
		}
	}

	private void OnSuccessfulSwitch(object value)
	{
		// The flag is recomputed on every successful switch and ends up true only if some
		// collected matching element is now dead.
		this._prototypeEliminatedThisRound = false;

		foreach (var elem in _affectedElements)
		{
			if (_prototype.ShallowMatches(elem.type, elem.color, elem.subType) && elem.isDead)
			{
				this._prototypeEliminatedThisRound = true;
				break;
			}
		}

		// Without continuesElimStop each switch starts with a fresh set; otherwise OnGridStable
		// clears it.
		if (!continuesElimStop)
		{
			_affectedElements.Clear();
		}
	}

	private void OnGridStable (object value)
	{
		if (continuesElimStop)
			_affectedElements.Clear();
	}

	private void OnNormalSwitchBegan(object value)
	{
		var matchInfoList = (List<MatchInfo>)value;

		if (matchInfoList == null)
		{
			return;
		}

		var grid = LevelController.Current.level.currentGrid;
		
		for (int j = 0; j < matchInfoList.Count; j++)
		{			
			var matchInfo = matchInfoList[j];

			for (int k = 0; k < matchInfo.matchCells.Count; k++) 
			{
				var cell = matchInfo.matchCells[k];

				AddCellElement(cell);

				// Matched cells and each active side neighbour are collected, and the set stores
				// each element once.
				var sides = Engine.SIDE_DIRECTIONS;
				for (int k2 = 0, len = sides.Length; k2 < len; k2++)
				{
					var dir = sides[k2];

					// Direction vectors hold the column offset in x and the row offset in y.
					int row = (int)dir.y;
					int col = (int)dir.x;

					CellModel sideCell = grid.GetActiveCellAt(cell.row + row, cell.col + col);
					if (sideCell != null)
						AddCellElement(sideCell);
				}
			}
		}
	}
	private void OnStartSideEliminate(object value)
	{
		// Side eliminations are tracked only in continuesElimStop mode.
		if (!continuesElimStop)
			return;
		
		var cells = (List<CellModel>)value;

		for (int j = 0; j < cells.Count; j++)
		{
			CellModel cell = cells[j];
			if (cell != null)
				AddCellElement(cell);
		}
		// Here a drop in hp is enough, rather than death, and this handler only ever sets the
		// flag, never clears it.
		foreach (var elem in _affectedElements)
		{
			if (_prototype.ShallowMatches(elem.type, elem.color, elem.subType))
			{
				if (elem.hp<elem.lastHp)
				{
					this._prototypeEliminatedThisRound = true;
					break;
				}
			}
		}
	}

	private void AddCellElement(CellModel cell)
	{
		// Empty cells are skipped, so no null element enters the set.
		if (cell.element != null && !_affectedElements.Contains(cell.element))
		{
			_affectedElements.Add(cell.element);
		}
	}
	public bool IsCup()
	{
		return this._prototype.Type == ElementType.CupCake;
	}

	public bool IsUnlimited()
	{
		return (maxGenerateCountTotal >= UNLIMITED_NUM);
	}
}
