/*
 * Creates a temporary element view at an element's grid position and flies it to the center of a
 * plank. On landing it destroys the view, adds a target to the plank view unless the plank model
 * is invincible, and finishes the command. The flight begins in the constructor rather than in
 * Start.
 */
using UnityEngine;
using QuabeRex.Utils;

public class CollectElementForPlank : BaseCommand
{
    private ElementModel _elementModel;
    private PlankModel _plankModel;
    private Element _flyView;
    private PlankView _targetView;

    public CollectElementForPlank(ElementModel element, PlankModel plank)
    {
        _elementModel = element;
        _plankModel = plank;
        _targetView = LevelController.Current.currGridView.GetPlank(plank);

        //process jelly view
        if (_elementModel.type == ElementType.BakeEventElement)
        {
            _elementModel.type = ElementType.Jelly;
            _flyView = AssetUtility.CreateElement(_elementModel, false);
            _elementModel.type = ElementType.BakeEventElement;
        }
        else if (_elementModel.type == ElementType.MarkedJelly && _plankModel.TargetType == ElementType.Jelly)
        {
            _elementModel.type = ElementType.Jelly;
            _flyView = AssetUtility.CreateElement(_elementModel, false);
            _elementModel.type = ElementType.MarkedJelly;
        }
        else
        {
            _flyView = AssetUtility.CreateElement(_elementModel, false);
        }

        _flyView.transform.SetParent(_targetView.transform.parent);
        Fly();
    }

    void Fly()
    {
        Vector3 fromP = new Vector3(_elementModel.col, _elementModel.row, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());
        _flyView.transform.localPosition = fromP;

        if(_plankModel.TargetType == ElementType.MarkedJelly)
        {
            _flyView.ShowAnim("flying", false);
        }

        // This is the plank center: col 2 with colSpan 3 gives 2 + 2 * 0.5 = 3.
        Vector3 targetP = new Vector3(_plankModel.col + (_plankModel.colSpan - 1) * 0.5f, _plankModel.row + (_plankModel.rowSpan - 1) * 0.5f, 0);
        Vector3 offsetP = new Vector3(targetP.x - fromP.x, targetP.y - fromP.y, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());

        // The squared grid distance maps linearly onto 0.7 to 1.5 s, clamped at 1 and 120. For
        // example, 3 rows and 4 columns give 25, so t = 24/119 ≈ 0.20 and the duration is ≈ 0.86
        // s.
        float distance = new Vector2(_targetView.row - _flyView.row, _targetView.col - _flyView.col).sqrMagnitude;
        float t = Mathf.InverseLerp(1f, 120f, distance);
        float duration = Mathf.Lerp(0.7f, 1.5f, t);

        AnimCurveInfo info = new AnimCurveInfo(_flyView.gameObject, offsetP.x, offsetP.y, 1f, 1f, duration);
        info.endCallBack = () =>
        {
            // Sorting is reset to Default/0 before the view is handed to DestroyItem.
            if(_flyView != null && _flyView.gameObject != null)
            {
                _flyView.gameObject.SetSortingLayer("Default");
                _flyView.gameObject.SetSortingOrder(0);
            }
            LevelController.Current.currGridView.DestroyItem(_flyView, true);
            if(_targetView != null && _targetView.model != null && !_targetView.model.isInvincible)
            {
                _targetView.AddTarget();
            }
            Done();
        };
        _flyView.gameObject.SetSortingLayer("AboveGrid");
        _flyView.gameObject.SetSortingOrder(-30);
        AnimCurveManager.Current.CurveFlyTo(info, "LawnmowerCollectJellyCurve");
    }

}
