/*
 * Turns the element on a color-copier cell into a jelly of the given color. Start plays the mirror
 * animation and effects, swaps the model in the engine and adds a view for the new jelly. After
 * 0.35 s of Updates, Done destroys the old copier view.
 */
using UnityEngine;
using QuabeRex.Utils;

public class ConvertColorCopierCmd : BaseCommand
{
    private CellModel _colorCopierCell;
    private Grid _gridView;
    private float _timeCount;
    private Element colorCopierView;

    private ElementColor _targetColor;

    public ConvertColorCopierCmd(CellModel cell, ElementColor color)
    {
        _colorCopierCell = cell;

        _gridView = LevelController.Current.currGridView;
        _targetColor = color;
    }

    public override void Start()
    {
        base.Start();
        ElementModel eleModel = _colorCopierCell.element;
        colorCopierView = _gridView.GetElement(eleModel);
        colorCopierView.ShowAnim("Mirror_change", false);
        SoundManager.Instance.MirrorTransform();

        // The engine swap happens before the new jelly's view is created and added to the grid.
        ElementModel targetEle = new ElementModel(ElementType.Jelly, 0, _targetColor, 1, 1, 1);
        Engine.Instance.ReplaceElement(eleModel, targetEle, false);
        Element eView = AssetUtility.CreateElement(targetEle, !GridCamera.current.viewport.IsIn(targetEle.range));
        _gridView.AddItem(eView);
        eView.ShowAnim("change", false);
        // The old view keeps playing its change animation for this long beside the new one before
        // Done removes it.
        _timeCount = 0.35f;

        Vector2 position = new Vector2(eleModel.col, eleModel.row);
        EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Mirror/Mirror_1", position);
        EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Mirror/Mirror_2", position);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _timeCount -= deltaTime;
        if(_timeCount < 0f)
        {
            Done();
        }
    }

    protected override void Done()
    {
        _gridView.DestroyItem(colorCopierView, true);
        base.Done();
    }
}
