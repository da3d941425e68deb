/*
 * Eliminates the cells along the row, the column, or both, of a single striped bomb, sweeping
 * outward one step per unit of distance as time passes. Start marks the unused directions done
 * from the bomb type and plays or schedules the blast effect; Update waits out a delay for
 * MagicMirror-colored bombs, runs steps until every direction has stopped, and calls Done once the
 * explode time has passed. A direction stops at the edge of the active range or after a cell
 * holding a block-striped bomb, and a shared position set keeps any cell from being eliminated
 * twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class ElimStripedCmd : BaseCommand {
	/// <summary>
	/// Seconds the blast effect and the sweep wait for a MagicMirror-colored bomb.
	/// </summary>
	public static float MAGIC_MIRROR_DELAY = 0.35f;
	
	protected GridModel _gridModel;
	protected Grid _gridView;
	
	protected ElementModel _element;
	protected Element _view;
	
	protected int _row;
	protected int _col;
	protected BombType _bombType;
	protected ElimSource _elimSource;
	
	/// <summary>
	/// Effect colors of the horizontal and vertical blasts; both start as the bomb color.
	/// </summary>
	protected ElementColor _hColor;
	protected ElementColor _vColor;
	
	private bool _hideEffect;
	
	/// <summary>
	/// Jam source per direction, moved outward by UpdateJamSourceCell as the sweep passes usable
	/// cells.
	/// </summary>
	private CellModel _minusHJamSourceCell;
	private CellModel _plusHJamSourceCell;
	private CellModel _minusVJamSourceCell;
	private CellModel _plusVJamSourceCell;
	
	protected float _timeCount;
	private int _elimStep;
	private bool _elimDone;
	
	private bool _minusColDone;
	private bool _plusColDone;
	private bool _minusRowDone;
	private bool _plusRowDone;
	
	// Use bomb effect delay time instead of eliminating time
	// If this time > 0, don't eliminate board and play bomb effect
	// Once this time < 0, start eliminating and play bomb effect
	private float _bombEffectDelay;
	
	//Prevent the cell is eliminated more than once
	//happend when some cells have blockstripedbomb
	//if the next cell also have blockstripedbomb, vertical line elimination will eliminate the pre cell twice
	//that's not necessary and lead some errors
	private HashSet<GridPosition> _elimCheck;

	/// <summary>
	/// Without a jammed source cell, the bomb's own cell becomes the jam source for all four
	/// directions.
	/// </summary>
	public ElimStripedCmd( int row, int col, BombType bombType, ElementColor bombColor = ElementColor.None, CellModel jamSourceCell = null, bool hideEffect = false, ElimSource elimSource = ElimSource.Bomb ) {
		_gridModel = LevelController.Current.level.currentGrid;
		_gridView = LevelController.Current.currGridView;
		_row = row;
		_col = col;
		_bombType = bombType;
		_elimSource = elimSource;

		_hColor = bombColor;
		_vColor = bombColor;

		if (jamSourceCell == null || !jamSourceCell.hasJam) {
			jamSourceCell = Engine.Instance.grid.GetCellAt (row, col);
		}

		_minusHJamSourceCell = _plusHJamSourceCell = _minusVJamSourceCell = _plusVJamSourceCell = jamSourceCell;
		
		_elimCheck = new HashSet<GridPosition>();
		_hideEffect = hideEffect;
	}
	
	/// <summary>
	/// The element's subType is cast to the bomb type and its color is used for both blasts.
	/// </summary>
	public ElimStripedCmd( ElementModel element ) : this( element.row, element.col,  (BombType) element.subType, element.color )  {
		_element = element;
		_view = _gridView.GetElement( _element );
	}
	
	public override void Start(){
		base.Start();
		
		_timeCount = 0;
		_elimStep = 0;
		_elimDone = false;
		// Marking the unused axis done up front lets the completion check demand all four flags: a
		// vertical bomb never sweeps columns and a horizontal one never sweeps rows.
		_minusColDone = _plusColDone = _bombType == BombType.Vertical;
		_minusRowDone = _plusRowDone = _bombType == BombType.Horizontal;

		PlayElementEffect();
	}
	
	/// <summary>
	/// For a MagicMirror color the effect is deferred by the delay; otherwise the view is hidden at
	/// once unless the bomb is visual-only, and the effect plays now unless hidden.
	/// </summary>
	private void PlayElementEffect() {
		_bombEffectDelay = -1;
		if (_hColor == ElementColor.MagicMirror) {
			// if it's magic mirror color, play "FireworkPillows_eliminate" then play bomb effect in time
			_bombEffectDelay = MAGIC_MIRROR_DELAY;

			if( _element.isDead ) {
				_view.ShowAnim( "FireworkPillows_eliminate", false, 0f, true );
			}
		} else {
			if (_element== null || !_element.notElim) {
				if (_view != null) {
					_view.gameObject.SetActive( false );
				}
			}

			if (!_hideEffect) {
				// if it's the normal color, play bomb effect immediately
				PlayBombEffect( );
			}
		}
	}
	
	public override void Update(float deltaTime){
		base.Update( deltaTime );

		// During the delay Update only counts down; the effect plays on the frame the countdown
		// drops below zero, and sweeping starts on the next frame.
		if (_bombEffectDelay > 0) {
			// delay time
			_bombEffectDelay -= deltaTime;

			if (_bombEffectDelay < 0) {
				// elapsed, play bomb effect
				if (!_hideEffect) {
					PlayBombEffect();
				}
			}

			// if there are still some delay time left, return
			return;
		}

		_timeCount += deltaTime;
		
		if (!_elimDone) {
			// Steps owed are (int)(time × STRIPED_EXPLODE_SPEED) + 1, so step 0, the bomb's own
			// cell, runs on the first frame; at 10 steps per second and 0.25 s elapsed, steps 0 to
			// 2 have run.
			var newElimStep = (int)(_timeCount * GameConfig.STRIPED_EXPLODE_SPEED) + 1;
			while( _elimStep < newElimStep ) {
				ElimCurrStep();
				
				if( _elimDone ) {
					break;
				}
			}
		}

		if( !_elimDone ) {
			return;
		}

		if( _timeCount >= GameConfig.STRIPED_EXPLODE_TIME ) {
			Done();
		}
	}
	
	/// <summary>
	/// A visual-only bomb keeps its element, which becomes a plain jelly with subType 0 instead of
	/// being destroyed.
	/// </summary>
	protected override void Done() {
		LevelController.Current.levelLog.bombExplode ++;

		if( _element == null || !_element.notElim ) {
			if( _view != null ) {
				_gridView.DestroyItem( _view, true );	// the _view is used to show non-eliminate effect, so destroy it here
			}		
		}
		
		// Just a visual effect bomb, not a real eliminate bomb
		if (_element != null && _element.notElim) {
			_element.notElim = false;
			_element.type = ElementType.Jelly;
			_element.subType = 0;
			
		}
		
		base.Done();
	}
	
	protected void PlayBombEffect() {
		if( _bombType == BombType.Cross ) {
			EffectController.Current.ShowHBombEffect( _hColor, _row,_col, 1f, false );
			EffectController.Current.ShowVBombEffect( _vColor, _row,_col, 1f, false );
			SoundManager.Instance.CrossBombExplode();
		} else {
			if( _bombType == BombType.Horizontal ) {
				EffectController.Current.ShowHBombEffect( _hColor,_row,_col, 1f, _element != null && _element.isMadeByRainbow );
			} else if( _bombType == BombType.Vertical ) {
				EffectController.Current.ShowVBombEffect( _vColor,_row,_col, 1f, _element != null && _element.isMadeByRainbow );
			}
			
			SoundManager.Instance.StripedBombExplode();
		}
	}
	
	private void ElimCurrStep() {
		if( _bombType == BombType.Horizontal || _bombType == BombType.Cross ) {
			// At step 0 col is the bomb's column, handled by the minus side; the plus side starts
			// at step 1. A direction is done once it leaves the active range or meets a
			// block-striped bomb.
			int col = _col - _elimStep;
			_minusColDone = _minusColDone || (col < _gridModel.activeRange.minCol);
			if( !_minusColDone ) {
				_minusColDone = !ElimCellAt( _row, col, 0, 1 , _elimStep == 0 ? _minusHJamSourceCell: UpdateJamSourceCell(ref _minusHJamSourceCell, _row, col + 1));
			}
			
			if( !_minusColDone ) {
				Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( _row, col, Direction.Left ) );
			}

			if (_elimStep > 0) {
				col = _col + _elimStep;
				_plusColDone = _plusColDone || (col > _gridModel.activeRange.maxCol);
				
				if( !_plusColDone ) {
					_plusColDone = !ElimCellAt( _row, col, 0, -1, UpdateJamSourceCell(ref _plusHJamSourceCell, _row, col - 1) );
				}
			}

			// Since && binds tighter than ||, this removes the right border of the plus side's
			// cell on later steps and of the bomb's own cell at step 0.
			if( !_plusColDone && _elimStep > 0 || (!_minusColDone && _elimStep == 0) ) {
				Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( _row, col, Direction.Right ) );
			}
		}
		
		if( _bombType == BombType.Vertical || _bombType == BombType.Cross ) {
			int row = _row - _elimStep;
			_minusRowDone = _minusRowDone || (row < _gridModel.activeRange.minRow);
			if( !_minusRowDone ) {
				_minusRowDone = !ElimCellAt( row, _col, 1, 0, _elimStep == 0 ? _minusHJamSourceCell : UpdateJamSourceCell (ref _minusVJamSourceCell, row + 1, _col));
			}

			if( !_minusRowDone ) {
				Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( row, _col, Direction.Down ) );
			}
			
			if (_elimStep > 0) {
				row = _row + _elimStep;
				_plusRowDone = _plusRowDone || (row > _gridModel.activeRange.maxRow);
				if( !_plusRowDone ) {
					_plusRowDone = !ElimCellAt( row, _col, -1, 0, UpdateJamSourceCell(ref _plusVJamSourceCell, row - 1, _col) );
				}
			}

			if( !_plusRowDone && _elimStep > 0 || (!_minusRowDone && _elimStep == 0)) {
				Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( row, _col, Direction.Up ) );
			}
		}
		
		Engine.Instance.StartSideEliminate();
		Engine.Instance.StartSideShake();
		
		// Unlike the square combination, a blocked direction counts as finished here.
		if( _minusRowDone && _plusRowDone && _minusColDone && _plusColDone ) {
			_elimDone = true;
		} else {
			_elimStep++;
		}
	}
	
	/// <summary>
	/// Returns false only for a cell holding a block-striped bomb; missing cells and cells already
	/// handled return true so the direction continues.
	/// </summary>
	private bool ElimCellAt( int row, int col, int rowDir, int colDir, CellModel jamSourceCell ) {
		var model = Engine.Instance.grid;
		CellModel cell = model.GetCellAt(row, col);
		
		if( cell == null ) {
			return true;
		}
		
		GridPosition pos = new GridPosition( row, col );
		// A position handled by the other axis is skipped, so a cross bomb's center cell, reached
		// by both axes at step 0, is eliminated once.
		if( _elimCheck.Contains( pos ) ) {
			return true;
		}
		_elimCheck.Add( pos );
		
		bool retValue = !cell.isBlockStripedBomb;
		
		var dir1 = new Vector2( rowDir, colDir );
		var dir2 = new Vector2( -rowDir, -colDir );
		Engine.Instance.TryAddSideShake( cell.pos, new Vector2[]{ dir1, dir2 }, 0.2f, 0.2f );


		// The visual bomb's own cell is left intact but still shakes and still reports a
		// block-striped bomb.
		if (_element != null && _element.notElim && (row == _row && col == _col)) {
			// this is just a visual bomb, don't eliminate cell, but check block striped bomb
			return retValue;
		}
		
		ElementColor color = cell.showedColor;
		
		var elimScore = Engine.Instance.EliminateCell( cell, _elimSource, false, jamSourceCell, null );
		Engine.Instance.SetCellRecvDelayTime( cell, .4f );
		
		EffectController.Current.ShowElimScore(cell.row , cell.col, elimScore, color, 1);
		
		return retValue;
	}

	/// <summary>
	/// The source moves to the cell at (row, col) only when it exists, is not a shaft and is
	/// enabled; otherwise the previous one is returned.
	/// </summary>
	private CellModel UpdateJamSourceCell(ref CellModel jamSourceCell, int row, int col) {
		var cellModel = Engine.Instance.grid.GetCellAt (row, col);
		if (cellModel != null && !cellModel.isShaft && cellModel.enable) {
			jamSourceCell = cellModel;
		}
		
		return jamSourceCell;
	}
}
