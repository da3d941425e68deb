using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Recolours the element on a dye rug cell to the rug's colour. Start plays the old view's explode
/// animation and a colour-specific particle effect. After 0.167 s the old view is replaced by a new
/// one in the new colour, which plays its bomb animation. After 0.4 s more, the new view settles
/// into its still animation and the command ends.
/// </summary>
public class DyeRugTakeEffectCmd : BaseCommand
{
    private static float EXPLODE_TIME = 0.167f;
    private static float DONE_DELAY = 0.4f;
    private static float PARTICLE_EFFECT_TIME = 1.3f;
    private CellModel _targetCell;
    private Grid _grid;
    private Element _oldView;
    private Element _newView;
    private ElementColor _colorToDye;
    private ElementModel _element;

    private float timeCount;
    private int step;

    public DyeRugTakeEffectCmd(CellModel cellWithDyeRug)
    {
        _targetCell = cellWithDyeRug;
        _grid = LevelController.Current.currGridView;
        // The colour and element are captured here, so later steps use these even if the cell
        // changes.
        _colorToDye = _targetCell.dyeRug.color;
        _element = _targetCell.element;
        timeCount = 0f;
        step = 1;
    }
    public override void Start()
    {
        base.Start();
        _oldView = _grid.GetElement(_element);
        _oldView.ShowAnim("explode", false, 0, true);
        // The prefab name is built from the colour's integer value.
        string fileName = "dye_rug_" + (int)_colorToDye;
        var part = AssetUtility.InstantiatePrefab("Effects/Particle/dye_rug/" + fileName);
        AddParAndDestroy(part, PARTICLE_EFFECT_TIME);
    }
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        timeCount += deltaTime;
        switch (step)
        {
            case 1:
                if (timeCount > EXPLODE_TIME)
                {
                    ElimAnimFinished();
                    step++;
                    timeCount = 0f;
                }
                break;
            case 2:
                if (timeCount > DONE_DELAY)
                {
                    Done();
                }
                break;
        }
    }

    void ElimAnimFinished()
    {
        // Step 1 always runs before Done, so _newView is set by the time Done shows its still
        // animation.
        _grid.DestroyItem(_oldView);
        _element.color = _colorToDye;
        _newView = AssetUtility.CreateElement(_element);
        _grid.AddItem(_newView);
        _newView.ShowBombAnim();
    }

    void AddParAndDestroy(UnityEngine.GameObject par, float duration)
    {
        Transform parentTrans = EffectController.Current.gridEffectsHolder;
        Transform partTrans = par.transform;
        // The effect is placed at the element's cell, using column as x and row as y, and removes
        // itself after the given duration.
        partTrans.localPosition = new Vector3(_element.col, _element.row, 0);
        partTrans.gameObject.RunActions(new MTDelayTime(duration), new MTDestroy());
        TransformUtil.AddChild(parentTrans, partTrans, false);
    }

    protected override void Done()
    {
        _newView.ShowStillAnim();
        base.Done();
    }
}
