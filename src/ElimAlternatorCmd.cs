/*
 * An invincible alternator only plays its "nothing" animation instead of the normal elimination
 * start; in both cases the command finishes in its first Update.
 */
using UnityEngine;

public class ElimAlternatorCmd : ElimElementCmd {
    public ElimAlternatorCmd(ElementModel elem, int index)
        : base(elem, index) {
    }

    public override void Start() {
        if (_element.isInvincible) {
            _view.ShowAnim(_view.AnimPrefix + "nothing", false, 0f, true);
        }
        else {
            base.Start();
        }   

    }

    public override void Update(float deltaTime) {
        base.Update(deltaTime);
        Done();
    }
}
