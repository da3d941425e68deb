/*
 * Combines two striped bombs into a cross blast: the second piece shrinks away over the combine
 * time, and only then does the inherited sweep start, centered on the first piece, with each blast
 * colored by one of the pieces.
 */
using UnityEngine;
using QuabeRex.Actions;

public class ElimStripedStripedCmd : ElimStripedCmd {

	private ElementModel _element2;
	private Element _view2;
	
	private bool _isCombineDone;
	
	public ElimStripedStripedCmd( ElementModel element1, ElementModel element2 ) : base( element1 ) {
		_element2 = element2;
		_view2 = _gridView.GetElement( _element2 );
		
		_bombType = BombType.Cross;
		
		// A second piece of subType 1 colors the horizontal blast and a first piece of subType 2
		// colors the vertical one; otherwise the other piece's color is used.
		_hColor = _element2.subType == 1 ? _element2.color :  _element.color;
		_vColor = _element.subType == 2 ? _element.color :  _element2.color;
	}
	
	public override void Start() {
		_timeCount = 0;
		_isCombineDone = false;
		Combine();
	}
	
	/// <summary>
	/// base.Start is held back until the combine time has elapsed, and the timer is reset so the
	/// sweep counts from zero.
	/// </summary>
	public override void Update(float deltaTime) {
		if( !_isCombineDone ) {
			_timeCount += deltaTime;
			if( _timeCount >= GameConfig.COMPLEX_COMBIN_TIME ) {
				_isCombineDone = true;
				_timeCount = 0;
				base.Start();
			}
			return;
		}
		
		base.Update( deltaTime );
	}
	
	/// <summary>
	/// Together with the base increment this logs two bombs.
	/// </summary>
	protected override void Done() {
		LevelController.Current.levelLog.bombExplode++;
		_gridView.DestroyItem( _view2, true );

		base.Done();
	}
	
	private void Combine() {
		_view2.RunActions( new MTScaleTo( GameConfig.COMPLEX_COMBIN_TIME, 0 ) );

		var pos = new Vector3(_element.col, _element.row, 0);
		EffectController.Current.ShowCommonCombination( pos );
		SoundManager.Instance.LinePlusSmallCombo();
	}
}
