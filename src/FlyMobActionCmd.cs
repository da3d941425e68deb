/*
 * Moves a flying mob element onto a target cell along a path prefab chosen by the flight angle.
 * Start marks the target as waiting to receive, nests the mob view under a new holder object and
 * the path prefab, and plays that prefab's iTweenEvent with the path name and target offset. A
 * delay equal to the tween's time then calls Done and destroys the holder. Done lands the mob and
 * makes the target's element disappear. It then either swaps the source cell with the target or,
 * when there is no source cell, places the mob into the target directly, and finally forbids the
 * target from receiving.
 */
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex.Actions;


public class FlyMobActionCmd : BaseCommand
{
    private ElementModel _flyMob;
    private CellModel _form;
    private CellModel _target;
    private Element _flyMobView;
    
    public FlyMobActionCmd(ElementModel flyMob, CellModel form, CellModel target)
    {
        _flyMob = flyMob;
        _form = form;
        _target = target;
    }

    public override void Start()
    {
        base.Start();
        _target.WaitToReceive();
        _flyMobView = LevelController.Current.currGridView.GetElement(_flyMob);
        if (_flyMobView == null)
        {
            // Without a view the command ends immediately, but Done still applies the full landing
            // logic to the models.
            Done();
            return;
        }
        Transform holder = EffectController.Current.gridEffectsHolder;
        TransformUtil.AddChild(holder, _flyMobView.transform, true);
        Vector3 position = _flyMobView.transform.localPosition;
        position.z = 0f;
        // The offset runs from the mob's local position to the target's column and row, with z set
        // to -10. Its Atan2 gives the flight angle.
        Vector3 delta = new Vector3(_target.col - position.x, _target.row - position.y, -10f);

        float angle = (Mathf.Atan2(delta.y, delta.x) / Mathf.PI * 180f + 360f) % 360f; // always in [0, 360)

        string pathName = "FlyMob_path_m";
        string gameObjectName = "FlyMob_GameObject_m";

        // Below 180 the distance from 90 is measured, otherwise the distance from 270. Within 10
        // degrees the straight path is chosen, under 80 degrees the diagonal one, and otherwise
        // the middle path.
        if (angle < 180f)
        {
            // Example: an offset of (1, 1) gives 45 degrees, which is 45 from 90, so the ru path
            // is used. An offset of (0, 1) gives 90, so the u path. An offset of (-1, 0) gives
            // 180, which is 90 from 270, so the middle path stays.
            angle = Mathf.Abs(angle - 90f);
            if (angle < 10f)
            {
                pathName = "FlyMob_path_u";
                gameObjectName = "FlyMob_GameObject_u";
            }
            else if (angle < 80f)
            {
                pathName = "FlyMob_path_ru";
                gameObjectName = "FlyMob_GameObject_ru";
            }
        }
        else
        {
            angle = Mathf.Abs(angle - 270f);
            if (angle < 10f)
            {
                pathName = "FlyMob_path_d";
                gameObjectName = "FlyMob_GameObject_d";
            }
            else if (angle < 80f)
            {
                pathName = "FlyMob_path_rd";
                gameObjectName = "FlyMob_GameObject_rd";
            }
        }

        

        // The nesting is holder, then path prefab, then mob view. The holder sits at the mob's
        // position, so the prefab and the view start there at local zero.
        GameObject holderSprite = new GameObject();
        GameObject baseSprite = AssetUtility.InstantiatePrefab("Effects/Path/" + gameObjectName);
        TransformUtil.AddChild(holder, holderSprite.transform, false);
        holderSprite.transform.localPosition = position;
        TransformUtil.AddChild(holderSprite.transform, baseSprite.transform, false);
        baseSprite.transform.localPosition = Vector3.zero;
        TransformUtil.AddChild(baseSprite.transform, _flyMobView.transform, false);
        _flyMobView.transform.localPosition = Vector3.zero;

        iTweenEvent com = baseSprite.GetComponent<iTweenEvent>();

        // If the prefab has no iTweenEvent, the time stays 0 and Done is queued with no delay.
        float time = 0.0f;
        if (com != null)
        {
            com.Values["path"] = pathName;
            // The second argument is true when the target lies to the left of the mob.
            com.SetTargetPos(delta, delta.x < 0);
            time = (float)(com.Values["time"]);
            com.Play();
        }
        baseSprite.AddComponent<RotionController>();

        // Done is queued before MTDestroy, so the landing logic runs while the holder still
        // exists.
        holderSprite.RunActions(new MTDelayTime(time), new MTCallFunc(Done),new MTDestroy(0.0f));
        _flyMobView.ShowAnim("flying", true);
        SoundManager.Instance.MonsterFly();
        var flyMobVfx = _flyMobView.GetComponentInChildren<FlyMobAnimParticleController>();
        if (flyMobVfx != null)
        {
            flyMobVfx.OnShowFlyAnim(_flyMob.color,time);
        }
    }

    protected override void Done()
    {
        Grid gridView = LevelController.Current.currGridView;
        Engine engine = Engine.Instance;
        if (_flyMobView != null)
        {
            _flyMobView.UpdateHolder(gridView);
            _flyMobView.ShowAnim("landing");
        }
        SoundManager.Instance.MonsterEat();
        Engine.Instance.TryAddSideShake(_target.pos, null, 0.1f, 0.2f);
        Engine.Instance.ElementDisappear(_target);
        // With a source cell the models are swapped and the source reopens for receiving.
        // Otherwise the mob model is written straight into the target and its position updated.
        if (_form != null)
        {
            engine.SwapCell(_form, _target);
            _form.AllowToReceive();
        }
        else
        {
            _target.ReplaceElement(_flyMob);
            _flyMob.SetPosition(_target.row, _target.col);
        }
        // The target's element is looked up after the swap or replace, so it is the landed mob.
        gridView.GetElement(_target.element).ResetPosition();
        _target.ForbidToReceive();
        Engine.Instance.StartSideShake();
        base.Done();
    }

    public override string ToString()
    {
        return "FlyMobActionCmd";
    }
}
