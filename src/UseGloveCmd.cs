/*
 * Runs the glove prop as a timed command that swaps the elements of two cells. Start plays the
 * sound and a directional glove animation. Update then waits out the glove time and sends both
 * element views flying to each other's positions. Half a second later it swaps the cells in the
 * engine and eliminates any resulting matches, then finishes on the next update.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using System.Timers;
using Timer = System.Timers.Timer;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class UseGloveCmd : BaseCommand
{
    CellModel _targetCell;
    CellModel _sourceCell;

    /// <summary>
    /// _step is 0 while waiting for the glove, 1 while waiting for the fly animation, and 2 or more
    /// to finish; _delay is the countdown for the current step.
    /// </summary>
    int _step;
    float _delay;
    /// <summary>
    /// Keeps the glove sound to at most one play per command.
    /// </summary>
    private bool _soundPlayed = false;

    public UseGloveCmd(CellModel sourceCell, CellModel targetCell)
    {
        _sourceCell = sourceCell;
        _targetCell = targetCell;
    }

    public override void Start()
    {
        base.Start();
        // The first countdown is GameConfig.PROP_GLOVE_TIME, so the elements only start moving
        // after that time.
        _delay = GameConfig.PROP_GLOVE_TIME;

        PlayGloveAnim();
    }


    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        switch (_step)
        {
            case 0:
                _delay -= deltaTime;
                if (_delay < 0)
                {
                    StartChange();
                    // This assignment overrides the increment inside StartChange, so the next
                    // phase is always step 1.
                    _step = 1;
                    _delay = 0.5f;
                }
                break;
            case 1:
                _delay -= deltaTime;
                if (_delay < 0)
                {
                    DoChange();
                    _step = 2;
                }
                break;
            default:
                // Step 2 is set in the same update that calls DoChange, so Done runs on the
                // following update.
                Done();
                break;
        }
    }

    void PlaySound()
    {
        if (_soundPlayed)
        {
            return;
        }

        _soundPlayed = true;
        SoundManager.Instance.UsePropGlove();
    }


    void PlayGloveAnim()
    {
        PlaySound();

        GameObject objAnimGlove = null;
        GameObject parent = new GameObject("parent");

        string gloveMoveAnimName = string.Empty;
        // Rows are compared before columns, so only a pair in the same row uses a column-based
        // suffix. Identical cells leave the suffix empty.
        if (_sourceCell.row > _targetCell.row)
        {
            gloveMoveAnimName = "d";
        }
        else if (_sourceCell.row < _targetCell.row)
        {
            gloveMoveAnimName = "u";
        }
        else if (_sourceCell.col > _targetCell.col)
        {
            gloveMoveAnimName = "r";
        }
        else if (_sourceCell.col < _targetCell.col)
        {
            gloveMoveAnimName = "l";
        }
        objAnimGlove = AssetUtility.CreateUsePropAnim("item4", "strike_" + gloveMoveAnimName);

        float gloveDestroyTime = 1.5f;
        float _z = 0;

        objAnimGlove.transform.SetParent(parent.transform);
        // The glove is destroyed after 1.5 s and its wrapper parent after 3 s, so the parent
        // outlives its child.
        parent.RunActions(new MTDelayTime(3), new MTDestroy(0f));
        objAnimGlove.RunActions(new MTDelayTime(gloveDestroyTime), new MTDestroy(0f));
        Transform holder = EffectController.Current.gridEffectsHolder;
        Transform tranGlove = objAnimGlove.transform;
        tranGlove.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        tranGlove.localPosition = new Vector3(_sourceCell.col, _sourceCell.row, _z);

        parent.transform.SetParent(holder);
        parent.transform.localScale = Vector3.one;
        parent.transform.localPosition = Vector3.zero;
    }

    void StartChange()
    {
        Element sourceElement = LevelController.Current.GetElementView(_sourceCell.row, _sourceCell.col);
        Element targetElement = LevelController.Current.GetElementView(_targetCell.row, _targetCell.col);

        // The effect sits halfway between the two cells and is rotated 90 degrees when they share
        // a column. For example, columns 2 and 3 in one row give x 2.5.
        float middleOfCol = (_sourceCell.col + _targetCell.col) / 2.0f;
        float middleOfRow = (_sourceCell.row + _targetCell.row) / 2.0f;

        Vector3 pos = new Vector3(middleOfCol, middleOfRow);

        float angle = _sourceCell.col == _targetCell.col ? 90 : 0;

        EffectController.Current.ShowEffectAndDestroy("Effects/Particle/brick_change/brick_move", pos, 0, 0.5f, 1.0f, null, null, angle);


        Vector3 sourceElementPos = sourceElement.transform.localPosition;
        Vector3 targetElementPos = targetElement.transform.localPosition;
        // Each view flies by the offset between the two views, in opposite directions. Its end
        // callback snaps it onto the other view's start position, which was captured before either
        // curve began.
        Vector3 moveOffset = targetElement.transform.localPosition - sourceElement.transform.localPosition;


        AnimCurveInfo curveInfoSource = new AnimCurveInfo(
            sourceElement.gameObject,
            moveOffset.x,
            moveOffset.y,
            sourceElement.transform.localScale.x,
            sourceElement.transform.localScale.y,
            0.2333f
        );

        curveInfoSource.endCallBack = () =>
        {
            sourceElement.transform.SetPositionXY(targetElementPos.x, targetElementPos.y, true);
        };
        AnimCurveManager.Current.CurveFlyTo(curveInfoSource, "GloveMoveElementCurve");



        AnimCurveInfo curveInfoTarget = new AnimCurveInfo(
            targetElement.gameObject,
            -moveOffset.x,
            -moveOffset.y,
            targetElement.transform.localScale.x,
            targetElement.transform.localScale.y,
            0.2333f
        );

        curveInfoTarget.endCallBack = () =>
        {
            targetElement.transform.SetPositionXY(sourceElementPos.x, sourceElementPos.y, true);
        };
        AnimCurveManager.Current.CurveFlyTo(curveInfoTarget, "GloveMoveElementCurve");

        _step++;
    }

    void DoChange()
    {
        // The swap check runs before SwapCell changes the cells. When it returns null, the cells
        // are still swapped but no matches are eliminated.
        SwapablePair swap = Engine.Instance.TrySwapping(_sourceCell, _targetCell);

        Engine.Instance.isStable = false;
        Engine.Instance.SwapCell(_sourceCell, _targetCell, true, true);

        if (swap != null)
        {
            // Gathers the match info from both sides of the swap, skipping null sides. It reports
            // them through OnSwitchMatch and then eliminates them.
            List<MatchInfo> allMatchInfos = new List<MatchInfo>();
            if (swap.activeMatchInfo != null)
            {
                allMatchInfos.Add(swap.activeMatchInfo);
            }
            if (swap.passiveMatchInfo != null)
            {
                allMatchInfos.Add(swap.passiveMatchInfo);
            }
            ModelBinder.OnPropChanged("OnSwitchMatch", allMatchInfos, 0f);

            Engine.Instance.EliminateMatches(allMatchInfos);
        }
    }

    protected override void Done()
    {
        base.Done();
    }
}
