/*
 * A cuckoo clock element reacts to a real HP change with an animation and sound chosen by the new
 * HP: close at 2, open at 1, elimination at 0. It then runs the base HP handling only after that
 * animation's length, through a tagged action sequence. Click animations are suppressed while
 * "open" is playing.
 */
using QuabeRex.Actions;
using UnityEngine;

public class ElementCuckooClock : Element
{
    public const string SKIN_NAME_SILENT = "open_1";

    public override void ShowClickAnim()
    {
        if (anim.AnimationName == "open") return;
        base.ShowClickAnim();
    }

    public override void OnHPChange()
    {
        if (model.lastHp != model.hp)
        {
            // The delays are 0.767 s for close, 1.333 s for open and 15/30 = 0.5 s for
            // elimination. Any other HP keeps 0, so the base call still goes through the sequence
            // but without waiting.
            float delay = 0;
            if(_model.hp == 2)
            {
                ShowAnim("close", false);
                delay = 0.767f;
                SoundManager.Instance.PlaySoundCuckoo(SoundManager.CuckooSoundType.Close);
            }
            else if(_model.hp == 1)
            {
                ShowAnim("open", false);
                delay = 1.333f;
                SoundManager.Instance.PlaySoundCuckoo(SoundManager.CuckooSoundType.Open);
            }
            else if(_model.hp == 0)
            {
                SoundManager.Instance.PlaySoundCuckoo(SoundManager.CuckooSoundType.Clear);
                ShowElimAnim();
                delay = 15f / 30;
            }

            EffectController.Current.PlayElimElementEffect(this);

            // The sequence carries OnHpChangeTag so this deferred base call can be identified
            // among the object's running actions.
            _onHpChangeLater = true;
            MTSequence callSequence = new MTSequence(new MTDelayTime(delay), new MTCallFunc(CallBaseOnHPChange));
            callSequence.Tag = OnHpChangeTag;
            gameObject.RunAction(callSequence);
        }
    }
}
