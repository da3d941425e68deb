/*
 * Explodes a square bomb twice. The constructor locks the element to itself, sets its hp to 1 and
 * puts it back in its cell. The first Update fires Bomb at once, and the view switches to its
 * secondary look. A second Bomb fires once StartSecondBomb has been called and at least 0.3 s have
 * passed since the first. After the second blast, the cell is either emptied or left waiting for a
 * delayed-born element. That element appears 0.334 s later, and Done follows 0.3 s after it. Done
 * destroys the bomb view and places any delayed-born element in the cell.
 */
using System.Collections.Generic;
using QuabeRex.Actions;
using UnityEngine;

public class ElimSquareCmd : BaseCommand
{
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
    public ElimSquareCmd(ElementModel element, int power = 1)
    {
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;
        _element = element;
        _power = power;
        _view = _gridView.GetElement(_element);
        _element.elimLocker = _element;

        CellModel _cell = _gridModel.GetCellAt(element.row, element.col);
        element.hp = 1;
        _cell.element = element;
    }

    /// <summary>
    /// Returns false until the first blast has happened. Afterwards it flags the second blast. If
    /// the element is outside the active cells, the command ends there instead and the secondary
    /// animation is not replayed.
    /// </summary>
    public bool StartSecondBomb()
    {
        if (_bombCount == 0)
            return false;

        _isSecondBombStart = true;
        if (SetSecondBomb2NormalOutScreen())
        {
            return true;
        };

        _view.ShowSecondrySquare();

        return true;
    }

    /// <summary>
    /// Applies only when the element is outside the active cells. With no delayed-born element, the
    /// bomb becomes an unlocked Jelly with hp 1. Otherwise its view is swapped for a view of the
    /// new element, which is placed in the cell. Either way, the cell is forbidden to receive and
    /// the command ends with no second blast.
    /// </summary>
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
        // Bomb resets _timeCount, so the 0.3 s wait for the second blast is counted from the first
        // blast.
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
                // 0.334 s after the second blast, a delayed-born element is shown and the timer
                // restarts for the final 0.3 s wait; with none, the command ends now.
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

        // The out-of-screen path has already replaced or reused the view, so it skips destroying
        // it.
        if(doneOutofScreen)
        {
            base.Done();
            return;
        }
        _gridView.DestroyItem(_view, true); ;
        if (_delayBornElem != null)
        {
            //Add a rule: when clear square bomb, the new element will drop after gravity for a while ,otherwise new elem will be teleport onto board again.
            CellModel cell = _gridModel.GetCellAt(_element.row, _element.col);
            cell.element = _delayBornElem;
            cell.ForbidToReceive();
        }

        base.Done ();
    }

    private void Bomb ()
    {
        int score = 0;
        Engine engine = Engine.Instance;

        // Borders inside rows row±power and columns col±power are eliminated; power 1 at (3,3)
        // covers rows 2-4 and columns 2-4.
        List<BorderModel> border = engine.grid.GetRectBorders(_element.row - _power, _element.row + _power, _element.col - _power, _element.col + _power, true);
        for (int i = 0; i < border.Count; i++)
        {
            engine.EliminateBorder(border[i]);
        }

        List<CellModel> areaCells = Engine.Instance.GetAdjacentCells(_element.row, _element.col, _power, 0, null, true, true, 1);
        for (int i = 0, imax = areaCells.Count; i < imax; i++)
        {
            var cell = areaCells[i];
            // Each affected cell gets the square-explosion receive delay, which holds back new
            // items for that time.
            Engine.Instance.SetCellRecvDelayTime(cell, GameConfig.SQUARE_EXPLODE_RECV_DELAY);
        }

        EffectController.Current.ShowElimScore(_element.row, _element.col, score, _element.color, 6);
        Engine.Instance.StartSideEliminate();

        _bombCount++;
        PlayEffect();

        // After the first blast, only the view changes. After the second, the cell is either
        // emptied (element unlocked, hp 0, receive delay set) or set to wait for the delayed-born
        // element.
        if (_bombCount == 1)
        {
            _view.ShowSecondrySquare();


        }
        else
        {
            _bombDone = true;
            CellModel curCell = _gridModel.GetCellAt(_element.row, _element.col);
            _delayBornElem = Engine.Instance.GetDelayBornElement(_element);
            if (_delayBornElem == null)
            {
                _element.elimLocker = null;
                _element.hp = 0;
                curCell.element = null;


                Engine.Instance.SetCellRecvDelayTime(curCell, GameConfig.SQUARE_EXPLODE_RECV_DELAY);
            }
            else
            {
                curCell.WaitToReceive();
            }
        }
        _timeCount = 0;
        Engine.Instance.PlayShakeSquareEffect(_element.position);
    }

    private void PlayEffect ()
    {
        // The view fades out 0.05 s after the second blast. Power 1 uses the single-bomb effect;
        // higher power, such as the 2 passed by ElimSquareSquareCmd, uses the combined effect.
        if (_bombCount == 2)
        {
            MTActionExtension.RunActions(_view, new MTDelayTime(0.05f), new MTSpineFadeOut(0.01f));
        }
        if (_power == 1)
        {
            EffectController.Current.ShowSBombEffect(_element.color, _element.row, _element.col);
            SoundManager.Instance.SquareBombExplode();
        }
        else
        {
            Vector3 pos = new Vector3(_element.col, _element.row, 0);
            EffectController.Current.ShowSquareWithSquare(pos, _element.color, _power);
            SoundManager.Instance.SquareSquareBombExplode();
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
