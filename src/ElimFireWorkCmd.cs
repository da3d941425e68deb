/*
 * Eliminates a firework element by firing up to three missiles at scored grid cells. Update runs a
 * short timeline only when the element's hp was zero at Start: it waits out the strike animation,
 * shows a launch effect, waits briefly, then picks targets and launches. Otherwise no stage is
 * armed and the command ends on its first Update. A static dictionary counting missiles in flight
 * per cell is shared by every instance, so fireworks running at the same time spread their shots.
 * Each arrival eliminates its cell, shows the score and lowers both that count and this command's
 * flying count, which Done waits on.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Spine.Unity;

public class ElimFireWorkCmd : ElimElementCmd
{
    /// <summary>
    /// Maps each targeted cell to the number of missiles heading for it. OnMissileDeparted adds to
    /// it, OnMissileArrived decrements or removes the entry, and ClearMarkedCells empties it.
    /// </summary>
    protected static Dictionary<CellModel, int> staticMarkedCells = new Dictionary<CellModel, int>();
    /// <summary>
    /// Added when no missile targets a cell, so an untouched cell outranks a marked one unless the
    /// finder priorities differ by more than 2000.
    /// </summary>
    private const int UNTOUCHED_CELL_BONUS = 2000;
    private const int DEFAULT_MISSILE_NUM = 3;
    private int _flyingMissiles;
    private float _launchDelay;
    private float _showAnimDelay;

    private static readonly float strikeAnimDuration = 0.8f;
    private static readonly float delayAfterPlayLaunchAnim = 0.1f;
    private static readonly float boom_interval = 0.3f;

    public static int sharedElimCount = 0;

    private GridModel _gridModel;
    private CellModel _cell;
    private bool _amIsharedCounted;
    private List<TargetFinder> _finders;
		
    public ElimFireWorkCmd(
		ElementModel element, 
		int targetIndex, 
		List<TargetFinder> finders )
        : base(element, targetIndex)
    {
        _gridModel = LevelController.Current.level.currentGrid;
        _cell = _gridModel.GetCellAt(element.row, element.col);
        _flyingMissiles = 0;
        // A value of -1 marks a stage as inactive; Start arms _showAnimDelay only for a zero-hp
        // element.
        _launchDelay = -1f;
        _showAnimDelay = -1f;
        _amIsharedCounted = false;
        _finders = finders;
    }

    public override void Start()
    {
        base.Start();
        if (_element.hp == 0)
        {
            _showAnimDelay = strikeAnimDuration;
        }
    }

    private void ShowLaunchAnim()
    {
        string particlePath = "Effects/Particle/Candlelabra/candlelabra_break";
        EffectController.Current.ShowEffectAndDestroy(
			particlePath, 
			new Vector3(_element.col, _element.row, 0), 
			0, 
			1, 
			1, 
			null );
    }

    public override void Update(float deltaTime)
    {
        // First stage: on the frame the strike countdown turns negative, the launch effect shows
        // and the launch delay is armed. The return keeps later stages idle until then.
        if (_showAnimDelay >= 0)
        {
            _showAnimDelay -= deltaTime;
            if (_showAnimDelay < 0)
            {
                ShowLaunchAnim();
                _launchDelay = delayAfterPlayLaunchAnim;
            }
            return;
        }

        // Second stage: missiles are generated once, when the delay runs out; _launchDelay is then
        // zero or negative, so this block never runs again.
        if (_launchDelay > 0)
        {
            _launchDelay -= deltaTime;            
            if (_launchDelay > 0)
            {
                return;
            }

            GenerateMissiles();
        }

        // If no target was found the count is still zero, so the command ends on the same frame.
        if (_flyingMissiles > 0) 
        {
            return;
        }

        Done();
    }

    private void GenerateMissiles() 
	{
        // A null result leaves the flying count at zero, so Update completes the command.
        CellModel[] eligibleCells = Engine.Instance.GetActiveCells(_gridModel,
				VerifyFireWorkTargetFilter ,
				true, 
				int.MaxValue );


		if( eligibleCells == null )
		{
				return;
		}

        List<KeyValuePair<CellModel, int>> targetCells =
            GetTargetCellsSortedByPriority(eligibleCells);

        // The list is sorted by descending priority, so the missiles take its top entries.
        _flyingMissiles = Mathf.Min(targetCells.Count, DEFAULT_MISSILE_NUM);


        for (int i = 0; i < _flyingMissiles; ++i)
        {
            OnMissileDeparted(targetCells[i].Key);
        }
		
		SoundManager.Instance.PlayCandelabraSound(
			SoundManager.CandelabraSoundType.Fire );
    }

	/// <summary>
	/// Compares the element objects, so cells covered by one multi-cell element count as a single
	/// target. Cells without an element never match.
	/// </summary>
	private bool CellModelInList( 
		CellModel cm, 
		List<KeyValuePair<CellModel,int>>list ) 
	{	
		foreach( KeyValuePair<CellModel,int> pair in list )
		{
			if( 
				pair.Key.element != null && 
				cm.element != null &&
				pair.Key.element == cm.element )
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Keeps at most three cells, sorted by descending priority. A cell is appended while there is
    /// room, or else replaces the last and lowest entry when strictly higher, then moves forward.
    /// Example: [2005, 2001, 3] and a new 2003 gives [2005, 2001, 2003], then one swap gives [2005,
    /// 2003, 2001]. On a tie the earlier cell stays.
    /// </summary>
    private List<KeyValuePair<CellModel, int>> GetTargetCellsSortedByPriority(CellModel[] eligibleCells)
    {
		for( int i = 0; i < _finders.Count; i++ )
		{
			// Each finder is set up once per launch, before any cell is scored.
			_finders[i].Setup();
		}

        int targetNumLimit = DEFAULT_MISSILE_NUM;

        List<KeyValuePair<CellModel, int>> list = 
				new List<KeyValuePair<CellModel, int>>(targetNumLimit);

        for (int i = 0; i < eligibleCells.Length; ++i)
        {
            CellModel model = eligibleCells[i];
            int modelPriority = GetHighestFishTargetPriority(model);
            if (list.Count < targetNumLimit)
            {
                if( !CellModelInList( model, list ) )
				{
					list.Add(new KeyValuePair<CellModel, int>(model, modelPriority));
				}
				else
				{
					continue;
				}
            }
            else if (modelPriority > list[targetNumLimit - 1].Value )
            {
				if( !CellModelInList( model, list ) )
				{
					list[targetNumLimit - 1] = 
                            new KeyValuePair<CellModel, int>(model, modelPriority);
                }
				else
				{
					continue;
				}
            }
            else
            {
				continue;
            }

            //SORT BY VALUE
            int count = list.Count;
            if( count < 2 )
            {
                continue;
            }

            // Only the newly placed last entry can be out of order, so it is swapped forward while
            // it beats its neighbour.
            int j = 1;
            while ( j < count && list[count - j].Value > list[count - j - 1].Value )
            {
                KeyValuePair<CellModel, int> p = list[ count - j ];
                list[count - j] = list[count - j - 1];
                list[count - j - 1] = p;
                j++;
            }

        }

        return list;
    }

	/// <summary>
	/// The score is the untouched bonus plus the first positive priority from the finders, in list
	/// order; later finders are skipped. A cell with HasDeadLock gets no finder priority, only the
	/// possible bonus.
	/// </summary>
	private int GetHighestFishTargetPriority(CellModel targetCell) 
	{
		//untouched bonus;
        int priority = 0;
        if (!staticMarkedCells.ContainsKey(targetCell))
        {
            priority += UNTOUCHED_CELL_BONUS;
        }

        int i = 0;
        int p = 0;
        for (; i < _finders.Count; i++)
        {
            if (targetCell != null && targetCell.HasDeadLock)
            {
                p = -1;
            }
            else
            {
                p = _finders[i].GetCellPriority(targetCell, _cell);
            }

			if( p > 0 )
			{
				priority += p;
				break;
			}
		}

		return priority;
	}

	//Clear marked cells
    public static void ClearMarkedCells()
    {
        if (staticMarkedCells.Count > 0)
        {
            staticMarkedCells.Clear();
        }
    }

    /// <summary>
    /// The cell is marked before the missile flies, so any later launch, from this or another
    /// firework, scores it without the untouched bonus.
    /// </summary>
    private void OnMissileDeparted(CellModel targetCell) 
	{
        if (staticMarkedCells.ContainsKey(targetCell))
        {
            staticMarkedCells[targetCell]++;
        }
        else
        {
            staticMarkedCells.Add(targetCell, 1);
        }

		GameObject flyView = AssetUtility.InstantiatePrefab(
				"Effects/Particle/Candlelabra/candlelabra_flying",
				true, true, true );
		flyView.transform.SetParent( EffectController.Current.gridEffectsHolder );

		Vector3 start = new Vector3( _element.col, _element.row, 0 );

		flyView.transform.localPosition = start;

		Vector3 targetPosition = new Vector3( 
			(float)targetCell.col,  
			(float)targetCell.row );

		// Multi-cell elements are aimed at their centre: an element at col 3 with colSpan 2 gives
		// x = 3 + 0.5 = 3.5.
		if( targetCell.HasElement() == true && targetCell.element.isRanged == true )
		{
			targetPosition = new Vector3( 
				(float)targetCell.element.col  + 
				(float)( targetCell.element.colSpan - 1 ) * 0.5f,
				(float)targetCell.element.row + 
				(float)( targetCell.element.rowSpan - 1 ) * 0.5f );
		}


		Vector3 pMove = targetPosition - start;

		float duration = 1.1f;

		AnimCurveInfo moveInfo = new AnimCurveInfo( 
			flyView, pMove.x, pMove.y, 0f, 0, duration );

		// Runs when the curve animation ends. The arrival lowers the flying count that Update
		// waits on.
		moveInfo.endCallBack = () => 
		{
			OnMissileArrived( targetCell, targetPosition );

			AssetUtility.PoolDestroy( flyView, 0.5f );

			LevelController.Current.currGridView.ShakeCurtain( targetCell );
		};
			
		AnimCurveManager.Current.CurveFlyTo( moveInfo, "CandlelabraCurue" );

	}

	private void HideView( object flyBirdObj )
	{
	}

    private void ShowView(GameObject flyBird)
    {
    }

    private void OnMissileArrived(CellModel targetCell, Vector3 end)
    {
		CellModel model = targetCell;

		if(model.HasElement()==true && model.element.IsJellyOrMarkedJelly)
		{
			SoundManager.Instance.ElimJelly();
		}

		// The colour is captured before EliminateCell runs and is used for the score popup.
		ElementColor pieceColor = model.showedColor;

            EffectController.Current.ShowEffectAndDestroy(
	    				"Effects/Particle/Candlelabra/candlelabra_arrived", 
    					end.x, 
    					end.y, 0, 1, 1, null );

		int score = Engine.Instance.EliminateCell(
			model, 
			ElimSource.FireWork,
			false,
			_cell,
			null );

        EffectController.Current.ShowElimScore(
			model.row, 
			model.col, 
			score, 
			pieceColor,
			1 );

		 Engine.Instance.StartSideEliminate();

        // The entry is removed once its count reaches zero, so the cell gets the untouched bonus
        // again for later launches.
        _flyingMissiles--;
        int markedCount;
        if (staticMarkedCells.TryGetValue(model, out markedCount))
        {
            markedCount--;
            if (markedCount <= 0)
            {
                staticMarkedCells.Remove(model);
            }
            else
            {
                staticMarkedCells[model] = markedCount;
            }
        }
    }

    /// <summary>
    /// A plank always rejects the cell. A live obstacle decides on its own: it must be
    /// bomb-eliminable and not invincible. Otherwise a live element must be unlocked, not ready to
    /// trigger, not invincible, and eliminable by bomb or firework. Anything else is rejected.
    /// </summary>
    public static bool VerifyFireWorkTargetFilter( CellModel model )
    {
		if( model.HasPlank == true )
		{
			return false;
		}

		if( model.HasObstacle() == true )
        {
            ObstacleModel obstacle = model.obstacle;
            if (obstacle.isDead == false)
            {
                return obstacle.isElimByBomb && !obstacle.isInvincible;
            }
        }

        if (model.HasElement() == true)
        {
            ElementModel element = model.element;
            if (element.isDead == false)
            {
                return
                (
                    element.isElimLocked == false &&
                    element.isReadyToTrigger == false &&
                    element.isInvincible == false &&
            (
                   element.isElimByBomb ||
                   element.isElimByFireWork
            )

                );
            }
        }
        return false;
    }

    private int FireWorkMissilePriority(CellModel cell)
    { 
        if (cell.element.isMoving == false)
        {
            return 1;
        }
        return 0;
    }

}
