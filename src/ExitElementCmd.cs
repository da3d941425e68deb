/*
 * Sends an element off the grid toward a target slot. Start removes its view from the grid map,
 * moves it under the UI effects holder at z 0 and plays a show animation picked by the cell's
 * direction. After chandelier_anim_Show seconds, FlyToTarget sends both the view and a flying
 * particle along curves to the target index. Update calls Done on its first tick, so the command
 * completes while the view's own actions are still running.
 */
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

public class ExitElementCmd : BaseCommand
{
    private ElementModel _element;
    private Element _view;
    private int _targetIndex;
    /// <summary>
    /// Used twice: as the delay between the show animation and the flight, and as the start offset
    /// of the particle's flight.
    /// </summary>
    private const float chandelier_anim_Show = 0.5f;
    private CellModel _cell;

    public ExitElementCmd(ElementModel element, CellModel cell, int targetIndex)
    {
        _element = element;
        _cell = cell;
        _view = LevelController.Current.currGridView.GetElement(_element);
        _targetIndex = targetIndex;
    }

    public override void Start()
    {
        base.Start();
        // A negative target index ends the command at once and hides the view, so nothing flies.
        if (_targetIndex < 0)
        {
            Done();
            MTDebug.LogError("You may forget to set MusicNote as target");
            _view.gameObject.SetActive(false);
            return;
        }
        _view.ShowStillAnim();
        LevelController.Current.currGridView.RemoveFromMap(_view);
        TransformUtil.AddChild(EffectController.Current.uiEffectsHolder, _view.transform,true);
        TransformUtil.SetPositionZ(_view.transform, 0, true);
        PlayShowAnim();
        _view.RunActions(new MTDelayTime(chandelier_anim_Show), new MTCallFunc(FlyToTarget));
        SoundManager.Instance.MusicExit();
    }
    
    private void PlayShowAnim()
    {
        // Downward is the default. A null cell, or a direction other than left, right or up, keeps
        // it.
        var anim = "show_d";
        if (_cell != null)
        {
            if (_cell.direction == Vector2.left)
            {
                anim = "show_l";
            }
            else if (_cell.direction == Vector2.right)
            {
                anim = "show_r";
            }
            else if (_cell.direction == Vector2.up)
            {
                anim = "show_u";
            }
        }
        _view.ShowAnim(anim);
    }
    
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Done();
    }

    protected override void Done()
    {
        base.Done();
    }

    private void FlyToTarget()
    {
        GameObject anim = AssetUtility.InstantiatePrefab("Effects/Particle/target/Chandelier_Flying");
        anim.transform.SetParent(EffectController.Current.uiEffectsHolder);
        // The particle starts at the view's local x and y with z forced to 0.
        anim.transform.localPosition = new Vector3(_view.transform.localPosition.x, _view.transform.localPosition.y,0);
        // The view flies with no delay. The particle follows on the same curve target after
        // chandelier_anim_Show seconds.
        EffectController.Current.ExitElementFlyToTargetByCurve(_view.gameObject, _targetIndex,0,true);
        EffectController.Current.ExitElementFlyToTargetByCurve(anim, _targetIndex, chandelier_anim_Show, false);
    }

    public override string ToString()
    {
        return "ExitElementCmd";
    }

}
