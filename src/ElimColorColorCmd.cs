/*
 * Runs a color bomb explosion as a square wave spreading from the first bomb's cell. It covers two
 * color bombs swapped together, a color bomb match, or a single piece. After an opening delay it
 * eliminates the centre cell, then each ring at a growing Chebyshev distance, at a speed set by
 * GameConfig. This continues until the wave passes the farthest edge of the grid's active range,
 * and Done follows once the explosion time has elapsed. The match variant uses its own delay and
 * effect, and counts its match cells as matched rather than bombed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class ElimColorColorCmd : BaseCommand
{
    protected GridModel _gridModel;
    protected Grid _gridView;
    protected ElementModel _colorElem1;
    protected ElementModel _colorElem2;
    protected Element _colorView1;
    protected Element _colorView2;
    protected float _timeCount;
    protected bool _isElimStart;
    protected int _maxRange;
    protected int _elimRange;
    protected MatchInfo _info;
    /// <summary>
    /// Midpoint of the two bombs, used only to place the effects; the wave itself starts at
    /// _elem1Row and _elem1Col.
    /// </summary>
    protected float _centerRow;
    protected float _centerCol;
    protected int _elem1Row;
    protected int _elem1Col;
    protected CellModel _jamSourceCell;

    public ElimColorColorCmd(ElementModel colorElem1, ElementModel colorElem2)
    {
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;
        _colorElem1 = colorElem1;
        _colorElem2 = colorElem2;
        _colorView1 = _gridView.GetElement(_colorElem1);
        _colorView2 = _gridView.GetElement(_colorElem2);
        _elem1Row = _colorElem1.row;
        _elem1Col = _colorElem1.col;
        _centerRow = (_colorElem1.row + _colorElem2.row) * 0.5f;
        _centerCol = (_colorElem1.col + _colorElem2.col) * 0.5f;
        _jamSourceCell = _gridModel.GetCellAt(_colorElem1.row, _colorElem1.col);
    }
	public ElimColorColorCmd(MatchInfo info)
	{
		_gridModel = LevelController.Current.level.currentGrid;
		_gridView = LevelController.Current.currGridView;
		_colorElem1 = info.complexFixedCell.element;
		_colorElem2 = _colorElem1;
		_colorView1 = _gridView.GetElement(_colorElem1);
		_colorView2 = _gridView.GetElement(_colorElem2);
		_info = info;
		_elem1Row = _colorElem1.row;
		_elem1Col = _colorElem1.col;
		_centerRow = (_colorElem1.row + _colorElem2.row) * 0.5f;
		_centerCol = (_colorElem1.col + _colorElem2.col) * 0.5f;
		// The jam source comes from the match cells rather than from the first bomb's cell.
		_jamSourceCell = Engine.Instance.hasJamInCellArrays(info.matchCells);
	}
    /// <summary>
    /// Single-piece variant: there is no second bomb, so the fade in PlayEffect does not run and
    /// Done destroys only the first view.
    /// </summary>
    public ElimColorColorCmd(ElementModel model)
    {
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;
        _elem1Row = model.row;
        _elem1Col = model.col;
        _centerRow = model.row;
        _centerCol = model.col;
        _colorElem1 = model;
        _colorView1 = _gridView.GetElement(_colorElem1);
    }

    public override void Start()
    {
        base.Start();
        _timeCount = 0;
        _isElimStart = false;
        PlayEffect();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _timeCount += deltaTime;

        if (!_isElimStart)
        {
            // Opening delay, which differs for the match variant. StartEliminate resets the timer,
            // so ring 0 is eliminated in the same frame.
            if (_timeCount >= (_info != null ? GameConfig.COLOR_COLOR_EXPLODE_DELAY_MAGIC_MIRROR : GameConfig.COLOR_COLOR_EXPLODE_DELAY))
            {
                StartEliminate();
            }
            else
            {
                return;
            }
        }

        // Rings due so far: a speed of 10 and 0.25 seconds give curRange 3, so rings 0, 1 and 2
        // are eliminated. The loop stops once every ring up to _maxRange is done.
        int curRange = (int)(_timeCount * GameConfig.COLOR_COLOR_EXPLODE_SPEED) + 1;
        while (_elimRange < curRange)
        {
            ElimCurrRange();
            if (_elimRange > _maxRange)
            {
                break;
            }
        }
        if (_elimRange <= _maxRange)
        {
            return;
        }
        // After the last ring, the command still waits for COLOR_COLOR_EXPLODE_TIME to pass since
        // elimination began.
        if (_timeCount >= GameConfig.COLOR_COLOR_EXPLODE_TIME)
        {
            Done();
        }
    }

    protected override void Done()
    {
        // Logs two bomb explosions. Unity's bool test skips views that are null or already
        // destroyed.
        LevelController.Current.levelLog.bombExplode += 2;
        if (_colorView1)
        {
            _gridView.DestroyItem(_colorView1);
        }
        if (_colorView2)
        {
            _gridView.DestroyItem(_colorView2);
        }
        base.Done();
    }

    protected void PlayEffect()
    {
        Vector3 pos = new Vector3(0, 0, 0);
        if (_info != null)
        {
			pos = new Vector3(0, 0 , 0);
			pos.x = _elem1Col;
			pos.y = _elem1Row;

			// 新版彩色炸弹交换魔法镜子
			EffectController.Current.ShowColorWithColorExplosionMagicMirror (pos);
            SoundManager.Instance.ColorColorBombExplode();
            return;
        }
        float delay = 0.5f;
        pos.x = _centerCol;
        pos.y = _centerRow;
        EffectController.Current.ShowColorWithColorCombination(pos);
        EffectController.Current.ShowColorWithColorExplosion(pos);
        pos.z = -0.9f;
        // Fades the bombs only when both views exist.
        if (_colorView1 && _colorView2)
        {
            _colorView1.RunActions(new MTSpineFadeOut(delay * 0.5f));
            pos.z = _colorView2.transform.localPosition.z;
            _colorView2.RunActions(new MTSpineFadeOut(delay * 0.5f));
        }
        SoundManager.Instance.ColorColorBombExplode();
    }

    protected void StartEliminate()
    {
        int row = _elem1Row;
        int col = _elem1Col;
        var activeRange = _gridModel.activeRange;
        // Largest distance from the first bomb to an edge of the active range. Rows 0..8, cols
        // 0..8 and a bomb at row 2, col 3 give dy 6 and dx 5, so rings 0 to 6 run.
        int dy = Mathf.Max(row - activeRange.minRow, activeRange.maxRow - row);
        int dx = Mathf.Max(col - activeRange.minCol, activeRange.maxCol - col);
        _maxRange = Mathf.Max(dy, dx);
        _timeCount = 0;
        _isElimStart = true;
        _elimRange = 0;
    }

    protected void ElimCurrRange()
    {
        int row = _elem1Row;
        int col = _elem1Col;
        if (_elimRange == 0)
        {
            ElimCellAt(row, col);
        }
        else
        {
            int lastRow = row - _elimRange;
            int nextRow = row + _elimRange;
            int lastCol = col - _elimRange;
            int nextCol = col + _elimRange;
            // Ring r holds the cells on the border of the square from (row-r, col-r) to (row+r,
            // col+r), such as 8 cells for r = 1. Positions with no cell are skipped.
            List<CellModel> ringCells = new List<CellModel>();
            for (int r = lastRow; r <= nextRow; r++)
            {
                for (int c = lastCol; c <= nextCol; c++)
                {
                    if (r == lastRow || r == nextRow || c == lastCol || c == nextCol)
                    {
                        CellModel cell = _gridModel.GetCellAt(r, c);
                        if (cell != null)
                        {
                            ringCells.Add(cell);
                        }
                    }
                }
            }
            bool linkPower = _gridView.CheckLinkWithPower(ringCells);
            for (int i = 0; i < ringCells.Count; i++)
            {
                ElimCellAt(ringCells[i].row, ringCells[i].col, linkPower);
            }
        }
        Engine.Instance.StartSideEliminate();
        _elimRange++;
    }

    protected void ElimCellAt(int row, int col, bool linkPower = false)
    {
        // Only active cells are eliminated. The color is read first so the score shows the cell's
        // color before elimination.
        CellModel cell = _gridModel.GetActiveCellAt(row, col);
        if (cell == null)
        {
            return;
        }
        ElementColor color = cell.showedColor;
        int score = 0;
		if (_info != null && _info.matchCells.Contains(cell))
        {
			score = Engine.Instance.EliminateCell(cell, ElimSource.Match, false, _jamSourceCell);
        }
        else
        {
			score = Engine.Instance.EliminateCell(cell, ElimSource.Bomb, false, _jamSourceCell);
        }
        // Refill waits for the rest of the explosion: the time left from now until
        // COLOR_COLOR_EXPLODE_TIME.
        Engine.Instance.SetCellRecvDelayTime(cell, GameConfig.COLOR_COLOR_EXPLODE_TIME - _timeCount);
		EffectController.Current.ShowElimScore(cell.row, cell.col, score, color, 1);
    }
}
