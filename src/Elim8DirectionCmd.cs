/*
 * Runs a bomb blast as a timed command: from the bomb cell, arms grow one cell per step along the
 * row, the column or both, and for horizontal and cross bombs also along the four diagonals.
 * Update turns elapsed time into a step count and calls ElimCurrStep until it catches up. Each
 * step clears cells through ElimCellAt, removes borders, and starts the engine's side eliminate
 * and shake passes. An arm ends at the active range edge or at a cell that blocks striped bombs,
 * and elimList keeps any cell from being hit twice. Start must run before Update, and Done fires
 * once the straight arms end and 0.4 s have passed.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class Elim8DirectionCmd:BaseCommand
{
	protected GridModel _gridModel;
	protected Grid _gridView;
	protected ElementModel _element;
	protected Element _view;

	protected int _row;
	protected int _col;
	protected BombType _bombType;
	protected ElementColor _hColor;
	protected ElementColor _vColor;
	/// <summary>
	/// Per-arm jam source cells passed to EliminateCell. The four straight ones start as the
	/// constructor's cell. The diagonal ones start null and take the bomb cell on their first step
	/// if it is usable.
	/// </summary>
	private CellModel _minusHJamSourceCell;
	private CellModel _plusHJamSourceCell;
	private CellModel _minusVJamSourceCell;
	private CellModel _plusVJamSourceCell;

	private CellModel _minusUJamSourceCell;
	private CellModel _plusUJamSourceCell;

	private CellModel _minusDJamSourceCell;
	private CellModel _plusDJamSourceCell;

	protected float _timeCount;

	/// <summary>
	/// Distance from the bomb cell handled next; step 0 is the bomb cell itself.
	/// </summary>
	private int _elimStep;
	private bool _elimDone;
	/// <summary>
	/// An arm's flag turns true once it leaves the active range or hits a cell that blocks striped
	/// bombs, and later steps skip that arm.
	/// </summary>
	private bool _minusColDone;
	private bool _plusColDone;
	private bool _minusRowDone;
	private bool _plusRowDone;

	private bool _minusUpDone;
	private bool _plusUpDone;
	private bool _minusDownDone;
	private bool _plusDownDone;

	/// <summary>
	/// Keys are "row_col". A cell already present is skipped and counts as passable, so the bomb
	/// cell reached by both straight passes is cleared once.
	/// </summary>
	private Dictionary<string, int> elimList;

	public Elim8DirectionCmd(int row, int col, BombType bombType ,ElementColor bombColor = ElementColor.None, CellModel jamSourceCell = null)
	{
		_gridModel = LevelController.Current.level.currentGrid;
		_gridView = LevelController.Current.currGridView;

		_row = row;
		_col = col;
		_bombType = bombType;
		// Color falls back from the given one to the bomb cell's shown color, then to the engine's
		// major color.
		if (bombColor == ElementColor.None)
		{
			bombColor = _gridModel.GetCellAt(_row,_col).showedColor;

			if (bombColor == ElementColor.None)
			{
				bombColor = Engine.Instance.GetMajorColor();
			}
		}
		_hColor = bombColor;
		_vColor = bombColor;

		// Without a jam-carrying source, the bomb's own cell from the engine grid becomes the
		// source.
		if (jamSourceCell == null || !jamSourceCell.hasJam)
		{
			jamSourceCell = Engine.Instance.grid.GetCellAt(row,col);
		}
		_minusHJamSourceCell = _plusHJamSourceCell = _minusVJamSourceCell = _plusVJamSourceCell = jamSourceCell;
	}

	/// <summary>
	/// The element's subType is read as its BombType, and its color as the bomb color.
	/// </summary>
	public Elim8DirectionCmd (ElementModel element) : this(element.row,element.col,(BombType)element.subType,element.color)
	{
		_element = element;
		_view = _gridView.GetElement(_element);
	}

	public override void Start()
	{
		base.Start();
		_timeCount = 0.0f;

		_elimStep = 0;
		_elimDone = false;
		// Vertical bombs pre-close the column arms and horizontal bombs the row arms; a cross bomb
		// starts with all four straight arms open.
		_minusColDone = _plusColDone = _bombType == BombType.Vertical;
		_minusRowDone = _plusRowDone = _bombType == BombType.Horizontal;

		_minusUpDone = _plusUpDone = false;
		_minusDownDone = _plusDownDone = false;

		PlayEffect();
	}

	public override void Update (float deltaTime)
	{
		base.Update(deltaTime);
		_timeCount+=deltaTime;
		if (!_elimDone)
		{
			// About 19 steps per second, with step 0 on the first update: at 0.0 s needStep is 1;
			// at 0.1 s it is (int)1.9 + 1 = 2, so step 1 has run.
			int needStep = (int)(_timeCount*19.0f)+1;
			while(_elimStep<needStep)
			{
				ElimCurrStep();
				// Stop as soon as the straight arms have ended, even if the time would allow more
				// steps.
				if (_elimDone)
				{
					break;
				}
			}
		}
		if (_elimDone)
		{
			// Even a blast that ends on its first step keeps the command alive until 0.4 s have
			// elapsed.
			if (_timeCount >= 0.4f)
			{
				Done();
			}
		}
	}

	protected override void Done()
	{
		LevelController.Current.levelLog.bombExplode++;
		// An element flagged notElim keeps its view and becomes a plain Jelly with subType 0
		// instead of being destroyed.
		if (_element == null || !_element.notElim)
		{
			if (_view != null)
			{
				_gridView.DestroyItem(_view);
			}
		}
		if (_element != null && _element.notElim)
		{
			_element.notElim = false;
			_element.type = ElementType.Jelly;
			_element.subType = 0;
		}
		base.Done();
	}

	protected virtual void PlayEffect()
	{
	
		if (_element == null || !_element.notElim)
		{
			if (_view != null)
			{
				// The view fades after a 0.05 s delay; Done removes it later.
				_view.RunActions(new MTDelayTime(0.05f),new MTSpineFadeOut());
			}

		}
		EffectController.Current.ShowEightDirectionBombEffect(_hColor,_row,_col);
		SoundManager.Instance.CrossBombExplode();
	}

	private void ElimCurrStep ()
	{
		if (_bombType == BombType.Horizontal || _bombType == BombType.Cross)
		{
			// Minus column arm. Step 0 is the bomb cell with the initial source; later steps take
			// their source from the neighbour one column toward the bomb.
			int tempCol = _col - _elimStep;
			_minusColDone = _minusColDone || tempCol<_gridModel.activeRange.minCol;
			if (!_minusColDone)
			{
				_minusColDone = !ElimCellAt(_row,tempCol,0,1,(_elimStep == 0)?_minusHJamSourceCell:UpdateJamSourceCell(ref _minusHJamSourceCell,_row,tempCol+1));
			}
			if (!_minusColDone)
			{
				// While the arm is open, the left border of the cell just hit is removed.
				Engine.Instance.EliminateBorder(Engine.Instance.grid.GetBorder(_row, tempCol, Direction.Left));
			}
			// Diagonals share this step's column, at (row+step, col-step) and (row-step,
			// col-step); for example, step 2 from (5,5) hits (7,3) and (3,3).
			if (_elimStep>0)
			{
				int tempRow = _row + _elimStep;
				_minusUpDone = _minusUpDone || tempRow>_gridModel.activeRange.maxRow;
				if (!_minusUpDone)
				{
					_minusUpDone = !ElimCellAt(tempRow,tempCol,-1,1,UpdateJamSourceCell(ref _minusUJamSourceCell,tempRow-1,tempCol+1));
				}

				tempRow = _row - _elimStep;
				_minusDownDone = _minusDownDone || tempRow<_gridModel.activeRange.minRow;
				if (!_minusDownDone)
				{
					_minusDownDone = !ElimCellAt(tempRow,tempCol,-1,-1,UpdateJamSourceCell(ref _minusDJamSourceCell,tempRow+1,tempCol+1));
				}
			}
			//以便行列拼接底板
			if (!_plusRowDone && _elimStep>0 || !_minusRowDone && _elimStep == 0)
			{
				// At step 0 the minus row flag is checked, which is still open here for a cross
				// bomb. At later steps the plus row flag reflects the previous step's vertical
				// pass. Horizontal bombs never enter.
				Engine.Instance.EliminateBorder(Engine.Instance.grid.GetBorder(_row, tempCol, Direction.Up));
			}


			if (_elimStep>0)
			{
				// The plus column arm and its two diagonals mirror the minus side, taking sources
				// from the neighbour one column back toward the bomb.
				tempCol = _col + _elimStep;
				_plusColDone = _plusColDone || tempCol>_gridModel.activeRange.maxCol;
				if (!_plusColDone)
				{
					_plusColDone = !ElimCellAt(_row,tempCol,0,-1,UpdateJamSourceCell(ref _plusHJamSourceCell,_row,tempCol-1));
				}

				int tempRow = _row + _elimStep;
				_plusUpDone = _plusUpDone || tempRow>_gridModel.activeRange.maxRow;
				if (!_plusUpDone)
				{
					_plusUpDone = !ElimCellAt(tempRow,tempCol,1,1,UpdateJamSourceCell(ref _plusUJamSourceCell,tempRow-1,tempCol-1));
				}

				tempRow = _row - _elimStep;
				_plusDownDone = _plusDownDone || tempRow<_gridModel.activeRange.minRow;
				if (!_plusDownDone)
				{
					_plusDownDone = !ElimCellAt(tempRow,tempCol,1,-1,UpdateJamSourceCell(ref _plusDJamSourceCell,tempRow+1,tempCol-1));
				}
			}
			//以便行列拼接底板
			if (!_plusColDone && _elimStep>0 || !_minusColDone && _elimStep == 0)
			{
				// At step 0 tempCol is still the bomb's column, so this removes the bomb cell's
				// right border.
				Engine.Instance.EliminateBorder(Engine.Instance.grid.GetBorder(_row, tempCol, Direction.Right));
			}


		}
		if (_bombType == BombType.Vertical || _bombType == BombType.Cross)
		{
			// At step 0 the minus row arm revisits the bomb cell, which elimList already holds for
			// cross bombs. It uses the minus horizontal source, which the constructor set equal to
			// the vertical one.
			int tempRow = _row - _elimStep;
			_minusRowDone = _minusRowDone || tempRow<_gridModel.activeRange.minRow;
			if (!_minusRowDone)
			{
				_minusRowDone = !ElimCellAt(tempRow,_col,1,0,(_elimStep == 0)?_minusHJamSourceCell:UpdateJamSourceCell(ref _minusVJamSourceCell,tempRow+1,_col));
			}
			if (!_minusRowDone)
			{
				Engine.Instance.EliminateBorder(Engine.Instance.grid.GetBorder(tempRow, _col, Direction.Down));
			}

			if (_elimStep>0)
			{
				tempRow = _row + _elimStep;
				_plusRowDone = _plusRowDone || tempRow>_gridModel.activeRange.maxRow;
				if (!_plusRowDone)
				{
					_plusRowDone = !ElimCellAt(tempRow,_col,-1,0,UpdateJamSourceCell(ref _plusVJamSourceCell,tempRow-1,_col));
				}


			}
			//以便行列拼接底板
			if (!_plusRowDone && _elimStep>0 || !_minusRowDone && _elimStep == 0)
			{
				// After step 0 tempRow is _row + step, so the upper border of the plus row cell is
				// removed.
				Engine.Instance.EliminateBorder(Engine.Instance.grid.GetBorder(tempRow, _col, Direction.Up));
			}
			
		}
		// Runs once per step, after every arm has queued its cells and shakes.
		Engine.Instance.StartSideEliminate();
		Engine.Instance.StartSideShake();
		// Only the four straight arms decide completion; a diagonal still running when they end
		// stops with them. Start marks the arms that the bomb type does not walk as done.
		if (_minusRowDone && _plusRowDone && _minusColDone && _plusColDone)
		{
			_elimDone = true;
			return;
		}
		_elimStep++;
	}

	/// <summary>
	/// Clears one cell for an arm and returns whether the arm may go on. It returns false only when
	/// the cell blocks striped bombs; missing cells and repeats return true.
	/// </summary>
	private bool ElimCellAt (int row, int col, int rowDir, int colDir, CellModel jamSourceCell)
	{
		GridModel gridModel = Engine.Instance.grid;
		CellModel cell = gridModel.GetCellAt(row,col);
		if (cell == null)
		{
			return true;
		}
		if (elimList == null)
		{
			elimList = new Dictionary<string, int>();
		}
		if (elimList.ContainsKey(row + "_" + col))
		{
			return true;
		}
		else
		{
			elimList.Add(row + "_" + col, 1);
		}

		// A blocking cell is still hit below; only the arm stops after it.
		bool receiveStripedHit = !cell.isBlockStripedBomb;

		// The direction pair and its opposite both feed the side shake.
		Vector2[] hitDir = { new Vector2(rowDir, colDir), new Vector2(-rowDir, -colDir) };
		Engine.Instance.TryAddSideShake(cell.pos, hitDir);
		//对蛋不炸
		if (_element != null && _element.notElim && row == _row && col == _col)
		{
			return receiveStripedHit;
		}
		// Read before EliminateCell, so the score popup shows the color the cell had when hit.
		ElementColor elemColor = cell.showedColor;
		int score = Engine.Instance.EliminateCell(cell,ElimSource.Bomb,false,jamSourceCell);
		Engine.Instance.SetCellRecvDelayTime(cell,0.4f);
		EffectController.Current.ShowElimScore(cell.row, cell.col, score, elemColor);
		return receiveStripedHit;
	}

	/// <summary>
	/// Moves an arm's source to the cell at (row, col), just behind the current one, if it exists,
	/// is not a shaft and is enabled. Otherwise the previous source stays, which carries it across
	/// gaps.
	/// </summary>
	private CellModel UpdateJamSourceCell(ref CellModel jamSourceCell,int row,int col)
	{
		CellModel cell = Engine.Instance.grid.GetCellAt(row,col);
		if (cell != null && !cell.isShaft && cell.enable)
		{
			jamSourceCell = cell;
		}
		return jamSourceCell;
	}
}
