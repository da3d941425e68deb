/*
 * Flies a jelly-looking copy of a collected element from its cell to a lawnmower view, shifted by
 * the view's jellyFlyOffset. On arrival it destroys the copy, adds a target to the lawnmower
 * unless its model is invincible, shakes the curtain on the lawnmower's cell and finishes. The
 * flight starts from the constructor.
 */
using UnityEngine;
using QuabeRex.Utils;

public class CollectJellyForLawnmower : BaseCommand
{
    private ElementModel _elementModel;
    private ElementModel _lawnmowerModel;
    private Element _flyView;
    private ElementLawnmower _targetView;

    public CollectJellyForLawnmower(ElementModel element, ElementModel lawnmower)
    {
        _elementModel = element;
        _lawnmowerModel = lawnmower;
        _targetView = LevelController.Current.currGridView.GetElement(lawnmower) as ElementLawnmower;

        //process jelly view
        if (_elementModel.type == ElementType.BakeEventElement) {
            _elementModel.type = ElementType.Jelly;
            _flyView = AssetUtility.CreateElement(_elementModel, false);
            _elementModel.type = ElementType.BakeEventElement;
        } else if(_elementModel.type == ElementType.MarkedJelly){
			_elementModel.type = ElementType.Jelly;
			_flyView = AssetUtility.CreateElement(_elementModel, false);
			_elementModel.type = ElementType.MarkedJelly;
        }else{
			_flyView = AssetUtility.CreateElement(_elementModel, false);
		}

        _flyView.transform.SetParent(_targetView.transform.parent);
        Fly();
    }

    void Fly()
    {
        Vector3 fromP = new Vector3(_elementModel.col, _elementModel.row, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());
        _flyView.transform.localPosition = fromP;

        // The lawnmower's own col and row are used with no span centering, plus jellyFlyOffset.
        Vector3 targetP = new Vector3(_lawnmowerModel.col, _lawnmowerModel.row, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect()) + _targetView.jellyFlyOffset;
        Vector3 offsetP = new Vector3(targetP.x - fromP.x, targetP.y - fromP.y, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());

        // This uses the same timing curve: a squared distance of 1 or less gives 0.7 s, and 120 or
        // more gives 1.5 s.
        float distance = new Vector2(_targetView.row - _flyView.row, _targetView.col - _flyView.col).sqrMagnitude;
        float t = Mathf.InverseLerp(1f, 120f, distance);
        float duration = Mathf.Lerp(0.7f, 1.5f, t);

        AnimCurveInfo info = new AnimCurveInfo(_flyView.gameObject, offsetP.x, offsetP.y, 1f, 1f, duration);
        info.endCallBack = () =>
        {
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
            CellModel cell = LevelController.Current.currGridView.model.GetCellAt(_lawnmowerModel.position);
            LevelController.Current.currGridView.ShakeCurtain(cell);
            Done();
        };
        // The copy is drawn on the AboveGrid layer during the flight. The end callback restores
        // Default/0 before destroying it.
        _flyView.gameObject.SetSortingLayer("AboveGrid");
        _flyView.gameObject.SetSortingOrder(-30);
        AnimCurveManager.Current.CurveFlyTo(info, "LawnmowerCollectJellyCurve");
    }
}
