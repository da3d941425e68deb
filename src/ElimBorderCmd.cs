/*
 * Eliminating a border completes in the first Update: Done removes the border's view when the
 * model allows removal, otherwise replays its "still" animation.
 */
using UnityEngine;

public class ElimBorderCmd: BaseCommand {
    private BorderModel _model;

    public ElimBorderCmd(BorderModel border) {
        _model = border;
    }

    public override void Start() {
        base.Start();
    }

    public override void Update(float deltaTime) {
        base.Update(deltaTime);
        Done();
    }

    protected override void Done() {
         Grid grid = LevelController.Current.currGridView;
         // The view is looked up before the check, but it is only used in the branch that keeps
         // the border.
         var view = grid.GetBorderView(_model);
         if(_model.CanRemove) {
            grid.RemoveBorderView(_model, true);
         }
         else {
             view.ShowAnim("still", false, 0);
         }
         base.Done();
    }

    public override string ToString() {
        return "ElimBorderCmd";
    }
}
