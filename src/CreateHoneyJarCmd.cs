using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Throws a new element from a world position onto a target cell along an animated curve. The cell
/// is marked as waiting to receive during the flight. When the curve ends, the element replaces the
/// cell's current element, plays a drop animation and triggers a side shake.
/// </summary>
public class CreateHoneyJarCmd : BaseCommand
{
	private ElementModel _elementModel;
	private CellModel _target;
	private Vector2 _worldStartPos;
	private Element _view;

	public CreateHoneyJarCmd(ElementModel elementModel, CellModel target, Vector2 worldStartPos)
	{
		_elementModel = elementModel;
		_target = target;
		_worldStartPos = worldStartPos;
	}

	public override void Start()
	{
		base.Start();
		_target.WaitToReceive();
		_view = AssetUtility.CreateElement(_elementModel);
		LevelController.Current.currGridView.AddItem(_view);
		Transform parentTrans = EffectController.Current.gridEffectsHolder;
        TransformUtil.AddChild(parentTrans, _view.transform, true);
        _view.transform.position = _worldStartPos;
		_view.transform.localPosition = new Vector3(_view.transform.localPosition.x, _view.transform.localPosition.y, 0);
        // The distance is measured in local grid units, with column as x and row as y, after the
        // view has been parented to the effects holder.
        Vector2 disV = new Vector2(_target.col - _view.transform.localPosition.x, _target.row - _view.transform.localPosition.y);
		// Squared distances from 25 to 250 map to flight times from 0.7 s to 1.2 s. For example,
		// 137.5 maps to 0.5, which gives 0.95 s. The result is clamped outside that range.
		float disF = Mathf.InverseLerp(25f, 250f, disV.sqrMagnitude);
		float hScaleTime = Mathf.Lerp(0.7f, 1.2f, disF);
        AnimCurveInfo info = new AnimCurveInfo(_view.gameObject, disV.x, disV.y, _view.transform.localScale.x, _view.transform.localScale.y, hScaleTime);
		info.endCallBack = () =>
		{
			Done();
		};
		SoundManager.Instance.CreateHoneyJar();
		AnimCurveManager.Current.CurveFlyTo(info, "ThrowFlyCurve");
	}

	protected override void Done()
	{
		Grid grid = LevelController.Current.currGridView;
		Engine engine = Engine.Instance;
		engine.TryAddSideShake(_target.pos, null);
		if(grid != null)
		{
			// The existing element's view is destroyed before its model is replaced.
			grid.DestroyItem(grid.GetElement(_target.element));
		}
		_target.ReplaceElement(_elementModel);
		_elementModel.SetPosition(_target.row, _target.col);
		if (_view != null)
		{
			_view.transform.localScale = Vector3.one;
			_view.ResetPosition();
			_view.isGridMasked = true;
			_view.ShowDroppedAnim(Vector2.down);
		}
		_target.ForbidToReceive();
		engine.StartSideShake();
		base.Done();
	}

	public override string ToString()
	{
		return "CreateHoneyJarCmd";
	}
}
