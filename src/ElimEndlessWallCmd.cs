/*
 * Plays a one-shot strike animation on the element's view, queues a looping still animation after
 * it, plays the harp sound unless the target index is -1, and finishes within Start.
 */
using UnityEngine;
using Spine.Unity;

public class ElimEndlessWallCmd : BaseCommand
{
    private ElementModel _model;
    private Element _view;
    private int _targetIndex;

    public ElimEndlessWallCmd(ElementModel eModel, int targetIndex)
    {
        _model = eModel;
        _view = LevelController.Current.currGridView.GetElement(_model); 
        _targetIndex = targetIndex; 
    }

    public override void Start()
    {
        base.Start();

        _view.ShowAnim("strike", false, 0, true);
        _view.AddAnim("still", true, 0);

        if (_targetIndex != -1) {
             SoundManager.Instance.HarpElim();
        }
        Done();
    }
}
