/*
 * Runs a two-bomb combination: the second bomb's view shrinks away for
 * GameConfig.COMPLEX_COMBIN_TIME, then the inherited cross blast starts from the first bomb's
 * cell, and the second view is destroyed when it ends.
 */
using UnityEngine;
using QuabeRex.Actions;

public class ElimCrossCrossCmd:Elim8DirectionCmd
{
	private ElementModel _element2;
	private Element _view2;

	private bool _isCombineDone;

	public ElimCrossCrossCmd (ElementModel element1, ElementModel element2) : base(element1)
	{
		_element2 = element2;
		_view2 = _gridView.GetElement(_element2);
		_bombType = BombType.Cross;

		// Example: a red horizontal first bomb and a blue vertical second bomb give a red
		// horizontal and a blue vertical.
		_hColor = (_element2.subType == (int)BombType.Horizontal) ? _element2.color : _element.color;
		_vColor = (_element.subType == (int)BombType.Vertical) ? _element.color : _element2.color;
	}

	public override void Start()
	{
		// base.Start is held back, so no arm runs during the combine phase.
		this._timeCount = 0.0f;
		_isCombineDone = false;
		Combine();
	}

	public override void Update (float deltaTime)
	{
		if (!_isCombineDone)
		{
			this._timeCount += deltaTime;
			if (_timeCount >= GameConfig.COMPLEX_COMBIN_TIME)
			{
				_isCombineDone = true;
				_timeCount = 0.0f;
				// The blast starts here, and this frame runs no step.
				base.Start();
			}
			return;
		}
		base.Update(deltaTime);
	}

	protected override void Done()
	{
		// Counted here and again in the base Done, so one combination adds two explosions.
		LevelController.Current.levelLog.bombExplode++;
		_gridView.DestroyItem(_view2);
		base.Done();
	}

	private void Combine()
	{
		_view2.RunActions(new MTScaleTo(GameConfig.COMPLEX_COMBIN_TIME, 0.0f));
		// Built as (col, row), with the column on x.
		Vector3 targetPos = new Vector3(_element.col,_element.row,0.0f);
		EffectController.Current.ShowCommonCombination(targetPos);
	}
}
