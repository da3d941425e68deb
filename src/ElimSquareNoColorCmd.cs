/*
 * Explodes a colourless square bomb in a single blast. The first Update clears the borders in the
 * square of radius _power and eliminates every cell GetAdjacentCells returns, summing their
 * scores. It then plays the effect chosen by power and destroys the bomb view. Update then waits
 * 0.334 s. If a delayed-born element is set, it is shown and the command ends 0.3 s later;
 * otherwise the command ends at once. Rainbow-made cross bombs are fixed at power 1 and use the
 * cross shape. EXTRA_LARGE_POWER adds to the receive delay and has its own sound.
 */
using System.Collections.Generic;
using QuabeRex.Actions;
using UnityEngine;

public class ElimSquareNoColorCmd : BaseCommand
{
    /// <summary>
    /// ElimSquareSquareNoColorCmd sets this power when two cross bombs combine.
    /// </summary>
    protected const int EXTRA_LARGE_POWER = 3;
    protected GridModel _gridModel;
    protected Grid _gridView;
    protected ElementModel _element;
    protected int _power;

    protected Element _view;
    protected float _timeCount;

    private bool _isSecondBombStart;
    private bool _bombDone;
    private int _bombCount;
    private bool _elimDone;
    private ElementModel _delayBornElem;
    private bool doneOutofScreen = false;
    protected int _cornerSize = 1;

    public ElimSquareNoColorCmd(ElementModel element, int power = 1)
    {
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;
        _element = element;
        _power = power;
        _view = _gridView.GetElement(_element);

        // Power is forced to 1 only for cross bombs made by rainbow; a subclass constructor runs
        // after this and can still change it.
        if (_element.isCrossBomb && _element.isMadeByRainbow)
        {
            _power = 1;//Fixed as a cross bomb if it's created by magic box

            return;
        }
    }

    public bool StartSecondBomb()
    {
        // Always returns true and changes no state; this command's single Bomb sets _bombDone by
        // itself.
        return true;
    }

    private bool SetSecondBomb2NormalOutScreen()
    {
        if (_gridModel.IsActiveCell(_element.position.row, _element.position.col))
            return false;

        var curCell = _gridModel.GetCellAt(_element.row, _element.col);
        _delayBornElem = Engine.Instance.GetDelayBornElement(_element);
        if(_delayBornElem == null)
        {
            curCell.ForbidToReceive();
            _element.elimLocker = null;
            _element.hp = 1;
            _element.type = ElementType.Jelly;
            _view.ShowStillAnim();
        }
        else
        {
            curCell.ForbidToReceive();
            _delayBornElem.SetPosition(_element.row, _element.col);
            var delayBornElem = AssetUtility.CreateElement(_delayBornElem, false);
            _gridView.DestroyItem(_view, true);
            _gridView.AddItem(delayBornElem);
            curCell.element = _delayBornElem;
        }

        this.doneOutofScreen = true;

        Done();

        return true;
    }

    public int bombCount
    {
        get { return _bombCount; }
    }

    public bool isSecondBombStart
    {
        get { return _isSecondBombStart; }
    }


    public override void Start()
    {
        base.Start();
        _timeCount = 0;
        _isSecondBombStart = false;
        _bombDone = false;
        _bombCount = 0;
        _elimDone = false;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        if (_isDone)
            return;

        this._timeCount += deltaTime;
        // _bombCount is 0 only before the first tick, so Bomb runs on that tick and _bombDone
        // becomes true.
        if (!_bombDone)
        {
            if (_bombCount == 0)
            {
                Bomb();
            }
            else if (_isSecondBombStart)
            {
                if (this._timeCount >= 0.3f)
                {
                    Bomb();
                }
            }
        }
        else
        {
            if (!_elimDone)
            {
                if (this._timeCount >= 0.334f)
                {
                    _elimDone = true;
                    if (_delayBornElem != null)
                    {
                        NewElementBorn();
                        _timeCount = 0;
                    }
                    else
                    {
                        Done();
                    }
                }
            }
            else if (this._timeCount >= 0.3f)
            {
                Done();
            }
        }
    }

    protected override void Done ()
    {
        LevelController.Current.levelLog.bombExplode++;
        if(doneOutofScreen)
        {
            base.Done();
            return;
        }

        base.Done ();
    }

    private void Bomb ()
    {
        int score = 0;
        Engine engine = Engine.Instance;

        List<BorderModel> border = engine.grid.GetRectBorders(_element.row - _power, _element.row + _power, _element.col - _power, _element.col + _power, true);
        for (int i = 0; i < border.Count; i++)
        {
            engine.EliminateBorder(border[i]);
        }

        // The cross-shape argument is true only for rainbow-made cross bombs. _cornerSize stays 1
        // unless the combined-cross case sets it to 2.
        bool isCrossBomb = _element.isCrossBomb && _element.isMadeByRainbow;

        List<CellModel> areaCells = Engine.Instance.GetAdjacentCells(_element.row, _element.col, _power, 0, null, true, isCrossBomb, _cornerSize);

        bool isLinkSq = _gridView.CheckLinkWithPower(areaCells);

        float eipRecGapTime = GameConfig.SQUARE_EXPLODE_RECV_DELAY;
        // With power 3 the delay becomes SQUARE_EXPLODE_RECV_DELAY + 0.15 s.
        if (_power == EXTRA_LARGE_POWER)
            eipRecGapTime += 0.15f;

        for (int i = 0, imax = areaCells.Count; i < imax; i++)
        {
            var cell = areaCells[i];
            // The score shown is the sum of the EliminateCell results; each call passes the bomb's
            // own cell as the source.
            score += Engine.Instance.EliminateCell(cell, ElimSource.Bomb, false, _gridModel.GetCellAt(_element.row, _element.col));
            Engine.Instance.SetCellRecvDelayTime(cell, eipRecGapTime);
        }

        EffectController.Current.ShowElimScore(_element.row, _element.col, score, _element.color, 6);
        Engine.Instance.StartSideEliminate();

        _bombCount++;
        PlayEffect();
        _bombDone = true;

        _timeCount = 0;
        // The bomb view is destroyed right after the blast, so later ticks only handle timing and
        // the delayed-born element.
        _gridView.DestroyItem(_view, true);

        Engine.Instance.PlayShakeSquareEffect(_element.position);
    }

    private void PlayEffect ()
    {
        if (_bombCount == 2)
        {
            MTActionExtension.RunActions(_view, new MTDelayTime(0.05f), new MTSpineFadeOut(0.01f));
        }

        // The blue single-bomb effect is used only for a power-1 square bomb. Everything else uses
        // the combined effect scaled by power, with a separate sound for EXTRA_LARGE_POWER.
        if(_power == 1 && _element.isSquareBomb)
        {
            EffectController.Current.ShowSBombEffect(ElementColor.Blue, _element.row, _element.col);
            SoundManager.Instance.SquareBombExplode();
        }
        else
        {
            Vector3 pos = new Vector3(_element.col, _element.row, 0);

            EffectController.Current.ShowSquareWithSquare(pos, _element.color, _power);
            if(_power == EXTRA_LARGE_POWER)
                SoundManager.Instance.ExtraLargeBombExplode();
            else
                SoundManager.Instance.LargeBombExplode();

        }
    }

    private void NewElementBorn()
    {
        _delayBornElem.SetPosition(_element.row, _element.col);
        var delayBornElem = AssetUtility.CreateElement(_delayBornElem, false);
        _gridView.AddItem(delayBornElem);
        EffectController.Current.PlayComplexBornEffect(delayBornElem);
    }
}
