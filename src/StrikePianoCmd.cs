/*
 * Command that reacts to a piano element's hp change: on start it refreshes the view and, at hp 1,
 * makes the model invincible; its first update ends it.
 */
using UnityEngine;

public sealed class StrikePianoCmd : BaseCommand
{
    private ElementModel _pianoModel;
    private ElementPiano _pianoView;

    public StrikePianoCmd(ElementModel elementModel)
    {
        _pianoModel = elementModel;
        // The cast yields null when the element's view is not an ElementPiano, so Start guards the
        // view call.
        _pianoView = LevelController.Current.currGridView.GetElement(_pianoModel) as ElementPiano;
    }

    public override string ToString()
    {
        return "StrikePianoCmd";
    }

    public override void Start()
    {
        base.Start();
        if (_pianoModel.hp != _pianoModel.lastHp
          )
        {
            if (_pianoView != null)
            {
                _pianoView.OnHPChange();
            }

            if (_pianoModel.hp == 1)
            {
                _pianoModel.isInvincible = true;
            }
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Done();
    }
}
