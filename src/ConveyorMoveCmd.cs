/*
 * Runs one conveyor step for every active belt. Each cell in a belt's list is paired with the next
 * cell in that list, and the last cell wraps back to the first. Each pair becomes a
 * ConveyorMoveInfo. Start lifts every occupant, and Update moves only the unfinished moves. Done
 * commits all moves to the grid and runs only once two things hold: no move is left unfinished and
 * a wait of one-sixth of a second has run out.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConveyorMoveCmd : BaseCommand
{
	public static readonly float CONVEYOR_MOVE_START_DELAY = 0.7f;
	private Grid _gridView;
	private List<ConveyorMoveInfo> _moveInfos;
	private int _unfinishedConvey;
	private float conveyWaitTime;

	public ConveyorMoveCmd(List<ConveyorBelt> activeBelts)
	{
		_gridView = LevelController.Current.currGridView;
		_moveInfos = new List<ConveyorMoveInfo>();
		for (int i = 0; i < activeBelts.Count; i++)
		{
			ConveyorBelt belt = activeBelts[i];
			int cellCount = belt.conveyorCells.Count;
			for (int j = 0; j < cellCount; j++)
			{
				CellModel from = belt.conveyorCells[j];
				// The modulo closes the loop. With 4 cells, j = 3 targets index 0, so every cell
				// both sends and receives.
				CellModel target = belt.conveyorCells[(j + 1) % cellCount];
				_moveInfos.Add(new ConveyorMoveInfo(from, target, _gridView));
			}
		}
		// Counts down as moves finish. Moves with nothing to carry are subtracted in Start.
		_unfinishedConvey = _moveInfos.Count;
		conveyWaitTime = 1f / 6f;
	}

	public override void Start()
	{
		for (int i = 0; i < _moveInfos.Count; i++)
		{
			if (_moveInfos[i].OnStart())
			{
				_unfinishedConvey--;
			}
		}
		SoundManager.Instance.ConveyorMove();
	}

	public override void Update(float deltaTime)
	{
		conveyWaitTime -= deltaTime;
		if (_unfinishedConvey <= 0 && conveyWaitTime < 0)
		{
			Done();
			return;
		}
		for (int i = 0; i < _moveInfos.Count; i++)
		{
			if (_moveInfos[i].Finished)
			{
				continue;
			}
			if (_moveInfos[i].OnUpdate(deltaTime))
			{
				_unfinishedConvey--;
			}
		}
	}

	protected override void Done()
	{
		// Every move commits its models to its target cell, including moves that finished at once
		// in OnStart.
		for (int i = 0; i < _moveInfos.Count; i++)
		{
			_moveInfos[i].OnDone();
		}

		base.Done();
		_gridView.RefreshMovedCollections();
	}
}
