/*
 * Plays the combination of a square bomb with a striped bomb: the two pieces shrink away,
 * temporary striped-bomb sprites explode, and cells are eliminated in a band three rows tall that
 * sweeps along the row, then in a band three columns wide that sweeps along the column. Start
 * picks which bands run from the bomb kinds and calls Combine for the visuals, while Update does
 * the actual elimination, one step per unit of distance from the center as time passes. The row
 * sweep must finish before the column sweep begins, and both sweeps share the step counter, lane
 * flags and jam source cells, which are reset between them. Done fires once the timer of the last
 * sweep reaches the configured explode time.
 */
using System;
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class ElimSquareStripedCmd:BaseCommand{
	
	private GridModel _gridModel;
	private Grid _gridView;

	/// <summary>
	/// The two combined pieces; both stay null when the command is built from a position.
	/// </summary>
	private ElementModel _element1;
	private ElementModel _element2;
	private Element _view1;
	private Element _view2;

	/// <summary>
	/// Jam source handed in by the caller; it seeds the lanes only when it actually holds jam.
	/// </summary>
	private CellModel _jamSourceCell;

	/// <summary>
	/// Current jam source per lane: 1 to 3 are the three parallel lanes from the low side to the
	/// high side, and minus and plus are the two directions leaving the center.
	/// </summary>
	private CellModel _minus1JamSourceCell;
	private CellModel _minus2JamSourceCell;	
	private CellModel _minus3JamSourceCell;
	private CellModel _plus1JamSourceCell;
	private CellModel _plus2JamSourceCell;
	private CellModel _plus3JamSourceCell;
	
	
	/// <summary>
	/// Seconds since the current phase began; it is reset when the row sweep starts and again when
	/// the column sweep starts.
	/// </summary>
	private float _timeCount;
	/// <summary>
	/// A sweep is running while its start flag is true and its done flag is false; Start sets both
	/// to true to skip a sweep.
	/// </summary>
	private bool _startHElim;
	private bool _startVElim;
	
	/// <summary>
	/// Distance from the center handled by the next sweep step; step 0 is the center line itself.
	/// </summary>
	private int _elimStep;
	private bool _elimHDone;
	private bool _elimVDone;
	
	/// <summary>
	/// Set once a lane meets a block-striped bomb, after which that lane neither eliminates cells
	/// nor removes borders in that direction.
	/// </summary>
	private bool _minus1Done;
	private bool _minus2Done;
	private bool _minus3Done;
	private bool _plus1Done;
	private bool _plus2Done;
	private bool _plus3Done;

	private int _row;
	private int _col;
	
	public ElimSquareStripedCmd( ElementModel element1, ElementModel element2, CellModel jamSourceCell ){
		_gridModel = LevelController.Current.level.currentGrid;
		_gridView = LevelController.Current.currGridView;
		
		_element1 = element1;
		_element2 = element2;
		
		_view1 = _gridView.GetElement( _element1 );
		_view2 = _gridView.GetElement( _element2 );

		_row = _element1.row;
		_col = _element1.col;

		_jamSourceCell = jamSourceCell;
	}
	
	/// <summary>
	/// No pieces or views are set here, so Start runs both sweeps and Combine skips the view
	/// animations.
	/// </summary>
	public ElimSquareStripedCmd( int row, int col ) {
		_gridModel = LevelController.Current.level.currentGrid;
		_gridView = LevelController.Current.currGridView;

		_row = row;
		_col = col;
	}
	
	public override void Start(){
		base.Start();
		
		_timeCount = 0;
		_startHElim = _startVElim = false;
		_elimHDone = _elimVDone = false;

		// Square plus vertical skips the row sweep and square plus horizontal skips the column
		// sweep, by marking that sweep as both started and done.
		if (_element1 != null || _element2 != null) {
			if( ( _element1.isSquareBomb && _element2.isVerticalBomb ) || ( _element2.isSquareBomb && _element1.isVerticalBomb ) ) {
				_startHElim = _elimHDone = true;
			} else if( ( _element1.isSquareBomb && _element2.isHorizontalBomb ) || ( _element2.isSquareBomb && _element1.isHorizontalBomb ) ) {
				_startVElim = _elimVDone = true;
			}
		}
		
		// Combine must run after the flags are set, because it reads them to decide which bomb
		// sprites to form.
		Combine();
	}
	
	public override void Update(float deltaTime){
		base.Update( deltaTime );

		_timeCount += deltaTime;
		
		// The row sweep waits 0.2 s after Start, then restarts the timer so step counting begins
		// at zero.
		if( !_startHElim ) {
			if( _timeCount >= 0.2f ) {
				_startHElim = true;
				_timeCount = 0;
				_elimStep = 0;
				_minus1Done = _minus2Done = _minus3Done = false;
				_plus1Done = _plus2Done = _plus3Done = false;
			} else {
				return;
			}
		}

		// Steps owed are (int)(time × STRIPED_EXPLODE_SPEED) + 1, so step 0 runs on the first
		// frame and a long frame catches up several steps; with a speed of 20 per second and 0.12
		// s elapsed the target is (int)2.4 + 1 = 3, so steps 0 to 2 run.
		if (!_elimHDone) {
			var newElimStep = (int)(_timeCount * GameConfig.STRIPED_EXPLODE_SPEED) + 1;
			while( _elimStep < newElimStep ) {
				ElimCurrHStep();

				if( _elimHDone ) {
					break;
				}
			}
		}

		if( !_elimHDone ) {
			return;
		}
		
		// The 0.6 s counts from the row sweep's reset, so it includes the row sweep's own running
		// time; when the row sweep was skipped it counts from Start. Jam sources, step and lane
		// flags are reset because the row sweep moved them.
		if( !_startVElim ) {
			if( _timeCount >= 0.6f ) {
				_startVElim = true;
				ResetVJamSources();
				_timeCount = 0;
				_elimStep = 0;
				_minus1Done = _minus2Done = _minus3Done = false;
				_plus1Done = _plus2Done = _plus3Done = false;
			} else {
				return;
			}
		}
		
		if (!_elimVDone) {
			var newElimStep = (int)(_timeCount * GameConfig.STRIPED_EXPLODE_SPEED) + 1;
			while( _elimStep < newElimStep ) {
				ElimCurrVStep();

				if( _elimVDone ) {
					break;
				}
			}
		}

		if( !_elimVDone ) {
			return;
		}

		// The timer here counts from the start of the last sweep that ran.
		if( _timeCount >= GameConfig.STRIPED_EXPLODE_TIME ) {
			Done();
		}
	}
	
	/// <summary>
	/// Logs two bombs, one per combined piece.
	/// </summary>
	protected override void Done() {
		LevelController.Current.levelLog.bombExplode+=2;
		_gridView.DestroyItem( _view1, true );
		_gridView.DestroyItem( _view2, true );
		
		base.Done();
	}
	
	/// <summary>
	/// The first piece swells to 1.5× over 0.2 s and then vanishes, the second shrinks to nothing
	/// over the same 0.2 s; column maps to x and row to y for the effect position.
	/// </summary>
	private void Combine() {
		if (_view1 != null) {
			_view1.RunActions( new MTScaleTo( 0.2f, 1.5f ), new MTScaleTo( 0f, 0f ) );
		}

		if (_view2 != null) {
			_view2.RunAction( new MTScaleTo( 0.2f, 0f ) );
		}

		var pos = new Vector3(_col, _row, 0);
		EffectController.Current.ShowCommonCombination( pos );
		SoundManager.Instance.LargePlusSmallCombo();

		// When the row sweep runs, the horizontal sprite is formed first and forms the vertical
		// one itself if that sweep is pending too.
		if (!_startHElim) {
			FormHBomb();
		} else if (!_startVElim) {
			FormVBomb();
		}
	}
	
	/// <summary>
	/// Creates a transparent horizontal bomb sprite above the grid that scales in, explodes after
	/// its 0.2 s spawn, and is destroyed 0.4 s later; cells are eliminated by Update, not here.
	/// </summary>
	private void FormHBomb() {
		ElementModel model = ElementModel.CreateBomb( BombType.Horizontal, ElementColor.None );
		model.SetPosition( _row, _col );
		Element hBomb = AssetUtility.CreateElement( model, false );
		
		hBomb.SetSortingLayer( "AboveGrid" );
		hBomb.gameObject.SetAlpha( 0f );

		var spawnAction = new MTSpawn( new MTScaleTo(0.2f, 2.4f) );
		if (!_startVElim) {
			hBomb.RunActions(
				new MTScaleTo( 0f, 1.3f ),
				spawnAction,
				new MTCallFunc( () => {
						hBomb.ShowAnim("explode", false, 0f, true);
						HBombExplode();
						FormVBomb();
					}),
				new MTDelayTime(0.4f),
				new MTCallFunc( () => {
						UnityEngine.Object.Destroy(hBomb.gameObject);
					})
			);
		} else {
			hBomb.RunActions(
				new MTScaleTo( 0f, 1.3f ),
				spawnAction,
				new MTCallFunc( () => {
						hBomb.ShowAnim("explode", false, 0f, true);
						HBombExplode();
					}),
				new MTDelayTime(0.4f),
				new MTCallFunc( () => {
						UnityEngine.Object.Destroy(hBomb.gameObject);
					})
			);
		}
	}
	
	/// <summary>
	/// One horizontal blast effect per row of the three-row band.
	/// </summary>
	private void HBombExplode() {
		SoundManager.Instance.SquareStripedBombExplode();
		EffectController.Current.ShowHBombEffect( ElementColor.None, _row,_col, 1f, false );
		EffectController.Current.ShowHBombEffect( ElementColor.None, _row + 1,_col, 1f, false );
		EffectController.Current.ShowHBombEffect( ElementColor.None,_row - 1,_col, 1f, false );
	}
	
	/// <summary>
	/// Also resets the jam sources; the column sweep resets them again at its start, after the row
	/// sweep has moved them.
	/// </summary>
	private void FormVBomb() {
		ResetVJamSources();

		ElementModel model = ElementModel.CreateBomb( BombType.Vertical, ElementColor.None );
		model.SetPosition( _row, _col );
		Element vBomb = AssetUtility.CreateElement( model, false );
		
		vBomb.SetSortingLayer( "AboveGrid" );
		vBomb.gameObject.SetAlpha( 0f );

		var spawnAction = new MTSpawn( new MTScaleTo(0.2f, 2.4f) );
		// The leading 0.4 s delay staggers this blast after the horizontal one when it is formed
		// from that sprite's explosion.
		vBomb.RunActions(
			new MTDelayTime(0.4f),
			new MTScaleTo( 0f, 1.3f ),
			spawnAction,
			new MTCallFunc ( () => {
					vBomb.ShowAnim("explode", false, 0f, true);
					VBombExplode();
				}),
			new MTDelayTime(0.4f),
			new MTCallFunc( () => {
					UnityEngine.Object.Destroy(vBomb.gameObject);
				})
		);
	}

	/// <summary>
	/// Without a jammed source cell, lanes 1, 2 and 3 in both directions start from the center-row
	/// cells in columns _col-1, _col and _col+1, matching the column sweep's lanes; with one, every
	/// lane starts from that cell.
	/// </summary>
	private void ResetVJamSources() {
		if (_jamSourceCell == null || !_jamSourceCell.hasJam) {
			_minus1JamSourceCell = _plus1JamSourceCell = Engine.Instance.grid.GetCellAt (_row, _col - 1);
			_minus2JamSourceCell = _plus2JamSourceCell = Engine.Instance.grid.GetCellAt (_row, _col);
			_minus3JamSourceCell = _plus3JamSourceCell = Engine.Instance.grid.GetCellAt (_row, _col + 1);
		} else {
			_minus1JamSourceCell = _minus2JamSourceCell = _minus3JamSourceCell = _plus1JamSourceCell = _plus2JamSourceCell = _plus3JamSourceCell = _jamSourceCell;
		}
	}
	
	/// <summary>
	/// One vertical blast effect per column of the three-column band.
	/// </summary>
	private void VBombExplode() {
		SoundManager.Instance.SquareStripedBombExplode();
		EffectController.Current.ShowVBombEffect( ElementColor.None, _row,_col, 1f, false );
		EffectController.Current.ShowVBombEffect( ElementColor.None, _row,_col + 1, 1f, false );
		EffectController.Current.ShowVBombEffect( ElementColor.None, _row,_col - 1, 1f, false );
	}
	
	/// <summary>
	/// Eliminates the cells at distance _elimStep left and right of the center in rows _row-1, _row
	/// and _row+1; for example with _col = 4 and _elimStep = 2 the left side handles column 2 and
	/// the right side column 6.
	/// </summary>
	private void ElimCurrHStep() {
		bool minusDone = false;
		bool plusDone = false;

		int col = _col - _elimStep;
		minusDone = minusDone || (col < _gridModel.activeRange.minCol);
		if (!minusDone) {
			if (!_minus1Done) {
				// Step 0 uses the seeded source; later steps move the source to the cell just
				// passed toward the center when that cell is usable.
				_minus1Done = !ElimCellAt (_row-1, col, 0, 1, _elimStep == 0 ? _minus1JamSourceCell : UpdateJamSourceCell (ref _minus1JamSourceCell, _row - 1, col + 1));
			}

			if (!_minus2Done) {
				_minus2Done = !ElimCellAt (_row, col, 0, 1, _elimStep == 0 ? _minus2JamSourceCell : UpdateJamSourceCell (ref _minus2JamSourceCell, _row, col + 1));
			}

			if (!_minus3Done) {
				_minus3Done = !ElimCellAt (_row+1, col, 0, 1, _elimStep == 0 ? _minus3JamSourceCell : UpdateJamSourceCell (ref _minus3JamSourceCell, _row + 1, col + 1));
			}
		}
		
		if( !_minus1Done ) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( _row-1, col, Direction.Left ) );
		}
		
		if( !_minus2Done ) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( _row, col, Direction.Left ) );
		}
		
		if( !_minus3Done ) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( _row+1, col, Direction.Left ) );
		}

		// The right side starts at step 1, since step 0 already covered the center column through
		// the left-side code.
		if (_elimStep > 0) {
			col = _col + _elimStep;
			plusDone = plusDone || (col > _gridModel.activeRange.maxCol);
			if( !plusDone ) {
				if( !_plus1Done ) {
					_plus1Done = !ElimCellAt( _row-1, col, 0, -1, UpdateJamSourceCell(ref _plus1JamSourceCell, _row - 1, col - 1) );
				}
				
				if( !_plus2Done ) {
					_plus2Done = !ElimCellAt( _row, col, 0, -1 , UpdateJamSourceCell(ref _plus2JamSourceCell, _row, col - 1));
				}
				
				if( !_plus3Done ) {
					_plus3Done = !ElimCellAt( _row+1, col, 0, -1 , UpdateJamSourceCell(ref _plus3JamSourceCell, _row + 1, col - 1));
				}
			}
		}

		// At step 0 col still holds the center column, so this removes the center cells' right
		// borders for open lanes; later it removes the right borders of the right side's current
		// cells.
		if ((!_plus1Done && _elimStep > 0) || (!_minus1Done && _elimStep == 0)) {
			Engine.Instance.EliminateBorder (Engine.Instance.grid.GetBorder (_row-1, col, Direction.Right));
		}
		
		if( !_plus2Done && _elimStep > 0 || (!_minus2Done && _elimStep == 0) ) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( _row, col, Direction.Right ) );
		}
		
		if( !_plus3Done && _elimStep > 0 || (!_minus3Done && _elimStep == 0) ) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( _row+1, col, Direction.Right ) );
		}

		Engine.Instance.StartSideEliminate();
		Engine.Instance.StartSideShake();

		// The sweep ends only when both sides have left the active range; a blocked lane stops
		// acting but does not end it, and since plusDone stays false at step 0, at least two steps
		// run.
		if( minusDone && plusDone ) {
			_elimHDone = true;
		} else {
			_elimStep++;
		}
	}
	
	/// <summary>
	/// Mirrors the row step turned ninety degrees: distance _elimStep below and above the center
	/// row in columns _col-1, _col and _col+1, with Down borders on the low side and Up borders on
	/// the high side.
	/// </summary>
	private void ElimCurrVStep() {
		bool minusDone = false;
		bool plusDone = false;

		int row = _row - _elimStep;
		minusDone = row < _gridModel.activeRange.minRow;
		if (!minusDone) {
			if (!_minus1Done) {
				_minus1Done = !ElimCellAt (row, _col - 1, 1, 0, _elimStep == 0 ? _minus1JamSourceCell : UpdateJamSourceCell (ref _minus1JamSourceCell, row + 1, _col - 1));
			}

			if (!_minus2Done) {
				_minus2Done = !ElimCellAt (row, _col, 1, 0, _elimStep == 0 ? _minus2JamSourceCell : UpdateJamSourceCell (ref _minus2JamSourceCell, row + 1, _col));
			}
			
			if (!_minus3Done) {
				_minus3Done = !ElimCellAt (row, _col + 1, 1, 0, _elimStep == 0 ? _minus3JamSourceCell : UpdateJamSourceCell (ref _minus3JamSourceCell, row + 1, _col + 1));
			}
		}
		
		if( !_minus1Done ) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( row, _col-1, Direction.Down ) );
		}
		
		if( !_minus2Done ) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( row, _col, Direction.Down ) );
		}
		
		if( !_minus3Done ) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( row, _col+1, Direction.Down ) );
		}

		if (_elimStep > 0) {
			row = _row + _elimStep;
			plusDone = (row > _gridModel.activeRange.maxRow);

			if( !plusDone ) {
				if( !_plus1Done ) {
					_plus1Done = !ElimCellAt( row, _col-1, -1, 0, UpdateJamSourceCell(ref _plus1JamSourceCell, row - 1, _col - 1) );
				}
				
				if( !_plus2Done ) {
					_plus2Done = !ElimCellAt( row, _col, -1, 0 , UpdateJamSourceCell(ref _plus2JamSourceCell, row - 1, _col));
				}
				
				if( !_plus3Done ) {
					_plus3Done = !ElimCellAt( row, _col+1, -1, 0 , UpdateJamSourceCell(ref _plus3JamSourceCell, row - 1, _col + 1));
				}
			}
		}
		
		if ((!_plus1Done && _elimStep > 0) || (!_minus1Done && _elimStep == 0)) {
			Engine.Instance.EliminateBorder (Engine.Instance.grid.GetBorder (row, _col - 1, Direction.Up));
		}
		
		if( !_plus2Done && _elimStep > 0 || (!_minus2Done && _elimStep == 0)) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( row, _col, Direction.Up ) );
		}
		
		if( !_plus3Done && _elimStep > 0 || (!_minus3Done && _elimStep == 0)) {
			Engine.Instance.EliminateBorder( Engine.Instance.grid.GetBorder( row, _col+1, Direction.Up ) );
		}

		Engine.Instance.StartSideEliminate();
		Engine.Instance.StartSideShake();

		if( minusDone && plusDone ) {
			_elimVDone = true;
		} else {
			_elimStep++;
		}
	}
	
	/// <summary>
	/// Returns false when the cell holds a block-striped bomb, which stops the lane after
	/// eliminating this cell; positions with no cell return true so the lane carries on.
	/// </summary>
	private bool ElimCellAt( int row, int col, int rowDir, int colDir, CellModel jamSourceCell ) {
		var model = Engine.Instance.grid;
		CellModel cell = model.GetCellAt(row, col);
		
		// Cells one line off the center shake away from it: a row sweep uses the row offset and a
		// column sweep the column offset, so cells on the center line get a zero vector.
		if( Mathf.Abs( col - _col) == 1 || Mathf.Abs(row - _row) == 1 ){
			float x = colDir == 0 ? (col - _col) : 0;
			float y = rowDir == 0 ? (row - _row) : 0;
			var dir = new Vector2( x, y );
			
			Engine.Instance.TryAddSideShake( new GridPosition( row, col ), new Vector2[]{ dir }, 0.2f, 0.2f );
		}
		
		if( cell == null ) {
			return true;
		}
		
		// The block flag and displayed color are read before EliminateCell runs, so they describe
		// the cell as it was.
		bool retValue = !cell.isBlockStripedBomb;
		
		ElementColor color = cell.showedColor;
		var elimScore = Engine.Instance.EliminateCell( cell, ElimSource.Bomb, false, jamSourceCell, null );
		EffectController.Current.ShowElimScore(cell.row , cell.col, elimScore, color, 1);
		
		// Cells of the 3×3 block around the center get a longer refill delay while the row sweep
		// runs; every other cell, and every cell once the row sweep is done or skipped, gets 0.4
		// s.
		if( _elimHDone || row < _row - 1 || row > _row + 1 || col < _col - 1 || col > _col + 1 ) {
			Engine.Instance.SetCellRecvDelayTime( cell, 0.4f );
		} else {
			Engine.Instance.SetCellRecvDelayTime( cell, 0.70526314f );
		}

		return retValue;
	}

	/// <summary>
	/// Moves the lane's source to the cell at (row, col) only when it exists, is not a shaft and is
	/// enabled, so jam skips over unusable cells; returns the resulting source.
	/// </summary>
	private CellModel UpdateJamSourceCell(ref CellModel jamSourceCell, int row, int col) {
		var cellModel = Engine.Instance.grid.GetCellAt (row, col);
		if (cellModel != null && !cellModel.isShaft && cellModel.enable) {
			jamSourceCell = cellModel;
		}
		
		return jamSourceCell;
	}
}
