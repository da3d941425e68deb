/*
 * Moves the ship element along a chain of road nodes, one cell per step and at most three cells
 * per run, trading places with whatever element sits in each next cell. Callers get the command
 * through Check, which keeps one shared instance and re-arms it when it is idle. Start and the
 * first Update frames poll for up to 0.1 s until the next node can be entered; InitState then
 * locks the ship's cell and the collected nodes. On each step, CheckNextRoad sets up the targets,
 * ShipSail and ElementMove animate both pieces, and DoneCheck either lets the next step begin or
 * finishes the run.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Actions;

public class SailingCmd : BaseCommand {	
	#region Singleton
	/// <summary>
	/// Shared instance handed out by Check; ClearInstance resets it, and the constructor only logs
	/// an error if one already exists.
	/// </summary>
	private static SailingCmd _instance;

	/// <summary>
	/// Length in seconds of the polling window in which the command waits for the next node to
	/// become enterable.
	/// </summary>
	private const float CONTINU_CHECK_TIME = 0.1f;
	/// <summary>
	/// Cap on how many road nodes are collected ahead of the ship per run.
	/// </summary>
	private const int MAX_SAILING_COUNT = 3;
	public const float FAILY_FLY_START_DELAY = 0.1f;
	/// <summary>
	/// Depth applied to the ship view in InitState and again on every moving frame so it draws in
	/// front while sailing.
	/// </summary>
	private const float ZORDER_ship_MOVE = -0.05f;

	/// <summary>
	/// Above zero while polling; InitState sets it to 0, which marks the command as running.
	/// </summary>
	private float remainingCheckTime;

	private bool gameWin;

	/// <summary>
	/// When both move flags are true, no step is in progress, and CheckNextRoad requires that
	/// before starting another.
	/// </summary>
	private bool shipMoveOver;
	private bool nextRoadMoveOver;
	/// <summary>
	/// Guards the single model exchange per step at the halfway point in ShipSail.
	/// </summary>
	private bool dataExchanged;
	
	private ElementModel ship;
	private CellModel shipCellModel;
	private CellModel nextRoadCellModel;
	private Element nextRoadView;
	private ElementFairy shipView;
	private Element lollipopView;
	private Obstacle nextRoadObstacle;
	private Vector3 shipMoveTarget;
	private Vector3 nextRoadMoveTarget;
	private Vector3 nextRoadBeginPos;
	private Vector3 shipMoveBeginPos;
	private Vector3 nextRoadMoveSpeedV;
	private Vector3 shipMoveSpeedV;
	/// <summary>
	/// Nodes still to be entered, in order; each stays receive- and drop-locked until it is passed
	/// or Done unlocks the rest.
	/// </summary>
	private LinkedList<CellModel> neadPassRoadNodes;
	/// <summary>
	/// Velocities are displacement times this value, so each step takes about 1/3 s whatever its
	/// length.
	/// </summary>
	private float speed = 3;

	public SailingCmd () {
		if (_instance != null) {
			MTDebug.LogError("There is one SailingCmd instance was running,create another is not allowed!!!");
			return;
		}
		
		ship = LevelController.Current.currGridView.model.ship;

		neadPassRoadNodes = new LinkedList<CellModel>();
		remainingCheckTime = CONTINU_CHECK_TIME;
	}

	public static void ClearInstance() {
		_instance = null;
	}

	/// <summary>
	/// Returns a new instance if none exists, null while the current one is sailing, and otherwise
	/// re-arms the same instance for another polling window and returns it.
	/// </summary>
	public static SailingCmd Check() {
		if (_instance == null) {
			_instance = new SailingCmd();
			return _instance;
		} else {
			if (_instance.IsRunning()) {
				return null;
			} else {
				_instance.BeHit();
				return _instance;
			}
		}
	}

	#endregion

	public override void Start () {
		base.Start();

		// When the next node is blocked, the command stays active so Update keeps polling through
		// the check window.
		if (NextNodeCouldBeCross()) {
			InitState();	
		} else {
			_isDone = false;
		}
	}
	
	void InitState() {
		shipView = LevelController.Current.currGridView.GetShip();
		QuabeRex.Utils.TransformUtil.SetPositionZ(shipView.transform, ZORDER_ship_MOVE, true);

		gameWin = false;
		nextRoadMoveOver = true;
		shipMoveOver = true;
		dataExchanged = true;
		remainingCheckTime = 0;
		SoundManager.Instance.GirlFly();
		LevelController.Current.level.currentGrid.GetCellAt(new GridPosition(ship.row, ship.col)).couldBeCross = false;
		GridCamera.current.SetTracedTran(shipView.transform);

		CellModel memShip = LevelController.Current.level.currentGrid.GetCellAt(new GridPosition(ship.row, ship.col));
		// The ship's cell is locked against receiving and dropping so the grid leaves it alone
		// while the ship sails.
		memShip.isReciveLocked = true;
		memShip.isDropLocked = true;

		// Collects and locks up to three nodes ahead before the first step.
		FindAllRoadNodesMaybeFlyTo();
	}
	
	public override void Update(float deltaTime) {
		base.Update(deltaTime);

		if (_isDone) {
			return;
		}

		// Polling phase: InitState ends it as soon as the next node opens; otherwise the window
		// runs out and the base Done is called directly, so the override's animation, camera and
		// node cleanup do not run.
		if (remainingCheckTime > 0) {
			remainingCheckTime -= deltaTime;
            if (NextNodeCouldBeCross())
            {
                InitState();
            }
            else if(remainingCheckTime <= 0)
            {
                base.Done();
            }
			return;
		}

		// A step is set up first, then the ship and the neighbouring element advance, and
		// whichever move finishes last triggers the final DoneCheck.
		CheckNextRoad();
		ShipSail(deltaTime);
		ElementMove(deltaTime);
		QuabeRex.Utils.TransformUtil.SetPositionZ(shipView.transform, ZORDER_ship_MOVE, true);
	}

	public bool HasRoadToThrough() {
		CellModel shipCellModel = LevelController.Current.level.currentGrid.GetCellAt(new GridPosition(ship.row, ship.col));

		// True only while collected nodes remain and the next step from the ship's current cell
		// passes every entry check.
		return neadPassRoadNodes != null && neadPassRoadNodes.Count >0 && NextNodeCouldBeCross(shipCellModel);
	}
	
	#region command override
    public override string ToString() {
        return "GirlMoveCmd";
    }
	
	bool IsRunning() {
		return remainingCheckTime <= 0 && !_isDone;
	}
	
	/// <summary>
	/// Re-arms an idle instance by clearing its done state and restarting the polling window.
	/// </summary>
	void BeHit() {
		_isDone = false;
		remainingCheckTime = CONTINU_CHECK_TIME;
	}
	#endregion

	protected override void Done () {
		base.Done();
		if (!gameWin) {
			// Unless the destination was reached, the ship returns to its looping idle animation.
			shipView.ShowAnim("full_still", true, 0);	
		}
		GridCamera.current.ClearTracedTrans();
		// Unlocks nodes that were collected but never entered.
		ClearNeadPassRoadNodes();
	}
	
	private void ClearNeadPassRoadNodes() {
		if (neadPassRoadNodes != null && neadPassRoadNodes.Count >0) {
			LinkedListNode<CellModel> current = neadPassRoadNodes.First;
			ResetCellState(current.Value);
			while (current.Next != null) {
				current = current.Next;
				ResetCellState(current.Value);
			}
			
			neadPassRoadNodes.Clear();
		}
	}

	private void ResetCellState(CellModel cModel) {
		cModel.isDropLocked = false;
		cModel.isReciveLocked = false;
		
		// An emptied cell is reopened so elements can fall into it again.
		if (!cModel.HasElement()) {
			cModel.AllowToReceive();
		}
	}

	private void FindAllRoadNodesMaybeFlyTo() {
		GetNextRoadMaybeFlyTo(ship.row, ship.col);
	}

	/// <summary>
	/// Walks the road recursively from the given cell, appending and locking each next cell. It
	/// stops at a cell with no road node, at a missing next cell, or once three nodes are
	/// collected, without checking whether they can be entered.
	/// </summary>
	private void GetNextRoadMaybeFlyTo(int row, int col) {
		CellModel curCModel = LevelController.Current.level.currentGrid.GetCellAt(new GridPosition(row, col));
		RoadNodeModel roadNode = curCModel.roadNodeModel;
		if (roadNode == null) {
			return;
		}
		
		CellModel nextCell = GetNextCellModel(curCModel);
		if (nextCell == null) {
			return;
		}
		
		neadPassRoadNodes.AddLast(nextCell);
		nextCell.isReciveLocked = true;
		nextCell.isDropLocked = true;
		
		if (neadPassRoadNodes.Count == MAX_SAILING_COUNT) {
			return;
		}

		GetNextRoadMaybeFlyTo(nextCell.row, nextCell.col);
	}
	
	private CellModel GetNextCellModel(CellModel curModel) {
		int row = curModel.row;
		int col = curModel.col;

		// Up increases the row and Down decreases it; None returns null, and logs an error unless
		// the node is the Destination.
		switch (curModel.roadNodeModel.exitSide) {
			case RoadNodeModel.NextRoadNodeDirection.Left:
				col--;
				break;
			case RoadNodeModel.NextRoadNodeDirection.Right:
				col++;
				break;
			case RoadNodeModel.NextRoadNodeDirection.Up:
				row++;
				break;
			case RoadNodeModel.NextRoadNodeDirection.Down:
				row--;
				break;
			case RoadNodeModel.NextRoadNodeDirection.None:
				if (curModel.roadNodeModel.roadNodeType == RoadNodeModel.RoadNodeType.Destination) {
					return null;
				} else {
					MTDebug.LogError(string.Format("road have to contain a direction:({0},{1})!!", curModel.row, curModel.col));
					return null;
				}
		}
		return LevelController.Current.level.currentGrid.GetCellAt(new GridPosition(row, col)); 
	}
	
	private bool NextNodeCouldBeCross(CellModel curCellModel = null) {
		if (curCellModel == null) {
			curCellModel = LevelController.Current.level.currentGrid.GetCellAt(new GridPosition(ship.row, ship.col));
		}
		CellModel cellModel = GetNextCellModel(curCellModel);
		RoadNodeModel roadNode = curCellModel.roadNodeModel;
		if (roadNode == null) {
			return false;
		}

		if (cellModel == null || !cellModel.HasRoadNode()) {
			return false;
		}

		if (Engine.Instance.grid.IsBorderBlock(curCellModel, cellModel)) {
			return false;
		}

		// The next node's entry side must be opposite this node's exit side, so roads connect only
		// when their ends face each other.
		if (!RoadNodeModel.IsReverseDirection(cellModel.roadNodeModel.entrySide, roadNode.exitSide)) {
			return false;
		}

		//障碍检查
		ElementModel nextElement = cellModel.element;
		if (nextElement != null) {
			// Waffle and button elements block the road; cotton candy blocks it except on a
			// CheckPointHead node.
			if (nextElement.isWaffle || nextElement.isButton) {
				return false;
			}

			if (nextElement.isCottonCandy && cellModel.roadNodeModel.roadNodeType != RoadNodeModel.RoadNodeType.CheckPointHead) {
				return false;
			}
		}

        // Pretzel obstacles, ice-layer additions and cloud additions also block entry.
        if (cellModel.HasObstacle()) {
            if (cellModel.obstacle.type == ObstacleType.Pretzel)
            {
                return false;
            }
		}

        if (cellModel.HasAddition())
        {
            if (cellModel.addition.type == AdditionType.IceLayer)
            {
                return false;
            }
        }

		if (cellModel.HasAddition()) {
			if (cellModel.addition.type == AdditionType.Cloud) {
				return false;
			}
		}

		return true;
	}

	private void CheckNextRoad() {
		CellModel curShipCell = LevelController.Current.level.currentGrid.GetCellAt(new GridPosition(ship.row, ship.col));
		// A step starts only when nodes remain, the next one can be entered and both previous
		// moves have finished.
		if (neadPassRoadNodes.Count > 0 && NextNodeCouldBeCross(curShipCell) && shipMoveOver && nextRoadMoveOver) {
			dataExchanged = false;
			nextRoadCellModel = neadPassRoadNodes.First.Value;
			nextRoadView = LevelController.Current.currGridView.GetElement(nextRoadCellModel.element);
			// Waits, and retries next frame, while the next cell is waiting to receive or its
			// element is still moving.
			if (nextRoadCellModel.isWaitReceive) {
				return;
			}

			if (nextRoadView != null && nextRoadView.element != null && nextRoadView.element.isMoving) {
				return;
			}

			// An empty cell that could receive is closed so nothing drops into it while the ship
			// comes in.
			if (nextRoadCellModel.isAllowReceive && nextRoadView == null) {
				nextRoadCellModel.ForbidToReceive();
			}
			shipCellModel = LevelController.Current.level.currentGrid.GetCellAt(new GridPosition(ship.row, ship.col));
			shipView = LevelController.Current.currGridView.GetShip();
			shipMoveBeginPos = shipView.transform.localPosition;

			nextRoadCellModel = neadPassRoadNodes.First.Value;
			neadPassRoadNodes.RemoveFirst();
			
			nextRoadObstacle = LevelController.Current.currGridView.GetObstacle(nextRoadCellModel.obstacle);
			nextRoadView = LevelController.Current.currGridView.GetElement(nextRoadCellModel.element);
			if (nextRoadView != null) {
				nextRoadBeginPos = nextRoadView.transform.localPosition;
				// The element on the next cell heads to the ship's starting spot but keeps its own
				// depth, so the two trade places.
				nextRoadMoveTarget = new Vector3(shipMoveBeginPos.x, shipMoveBeginPos.y, nextRoadBeginPos.z);
				nextRoadMoveSpeedV = speed * (nextRoadMoveTarget - nextRoadView.transform.localPosition);
			}
			shipMoveTarget = new Vector3(nextRoadCellModel.col, nextRoadCellModel.row, shipMoveBeginPos.z);
			// For a one-cell step the displacement is 1 unit, so the speed is 3 units/s and the
			// move lasts about 0.33 s.
			shipMoveSpeedV = speed * (shipMoveTarget - shipView.transform.localPosition);

			switch (nextRoadCellModel.roadNodeModel.roadNodeType) {
				case RoadNodeModel.RoadNodeType.Normal:
				case RoadNodeModel.RoadNodeType.CheckPointHead:
					shipView.Walk(shipCellModel.roadNodeModel.exitSide);
					shipMoveOver = false;
					nextRoadMoveOver = false;
					if (nextRoadView != null && nextRoadCellModel.element != null) {
						// The moving element is masked unless it is grid-unmasked or the ship's
						// cell lies inside the camera viewport.
						nextRoadView.isGridMasked = !nextRoadCellModel.element.IsGridUnMasked && !GridCamera.current.viewport.IsIn(shipCellModel.row, shipCellModel.col);
					}
					SoundManager.Instance.GirlMove();
					break;
				// At the destination only the ship moves; nextRoadMoveOver stays true, and the
				// lollipop view is kept for the finish animation.
				case RoadNodeModel.RoadNodeType.Destination:
					shipView.Walk(shipCellModel.roadNodeModel.exitSide);
					SoundManager.Instance.GirlMove();
					shipMoveOver = false;
					lollipopView = LevelController.Current.GetElementView(nextRoadCellModel.row, nextRoadCellModel.col);
					break;
			}
		}
	}
	
	private void ShipSail(float deltaTime) {
		if (shipMoveOver) {
			return;
		}
		
		Vector3 targetV = deltaTime * shipMoveSpeedV;
		Vector3 pos = shipView.transform.localPosition + targetV;
		float beginDistance = (pos - shipMoveBeginPos).magnitude;
		float totalDistance = (shipMoveTarget - shipMoveBeginPos).magnitude;
		float exchangeDistance = totalDistance * 0.5f;
		// Halfway along the step the models are exchanged once: swapped with the next cell on
		// normal nodes, or the next cell replaced by the ship's cell at the destination.
		if (!dataExchanged && beginDistance >= exchangeDistance) {
			dataExchanged = true;

			
			switch (nextRoadCellModel.roadNodeModel.roadNodeType) {
				case RoadNodeModel.RoadNodeType.Normal:
				case RoadNodeModel.RoadNodeType.CheckPointHead:
					Engine.Instance.SwapCell(shipCellModel, nextRoadCellModel, true, true);
					break;
				case RoadNodeModel.RoadNodeType.Destination:
					Engine.Instance.ReplaceCell(nextRoadCellModel, shipCellModel, true, true);
					break;

			}
		}
		// Reaching or passing the full distance snaps the ship to the target and ends its move.
		if (beginDistance >= totalDistance) {
			pos = shipMoveTarget;
			shipMoveOver = true;
		}
		
		shipView.transform.localPosition = pos;
		
		if (shipMoveOver) {
			DoneCheck();
		}
	}
	
	private void ElementMove(float deltaTime) {
		if (nextRoadMoveOver) {
			return;
		}
		// With no element on the next cell there is nothing to move, so that half of the step is
		// complete at once.
		if (nextRoadView == null) {
			nextRoadMoveOver = true;
			return;
		}
		Vector3 targetV = deltaTime * nextRoadMoveSpeedV;
		Vector3 pos = nextRoadView.transform.localPosition + targetV; 
		
		// Comparing squared lengths avoids square roots; overshooting snaps to the target.
		if ((pos - nextRoadBeginPos).sqrMagnitude > (nextRoadMoveTarget - nextRoadBeginPos).sqrMagnitude) {
			pos = nextRoadMoveTarget;
			nextRoadMoveOver = true;
		}
		
		nextRoadView.transform.localPosition = pos;

		// An obstacle on the next cell travels with its element.
		if (nextRoadObstacle != null) {
			nextRoadObstacle.transform.localPosition = new Vector3(pos.x, pos.y, nextRoadView.transform.localPosition.z);
		}
		
		if (nextRoadMoveOver) {
			DoneCheck();
		}
	}

	private void DoneCheck() {
		// Acts only after both the ship and the traded element have arrived.
		if (!shipMoveOver || !nextRoadMoveOver) {
			return;
		}

		switch (nextRoadCellModel.roadNodeModel.roadNodeType) {
			case RoadNodeModel.RoadNodeType.Destination:
				// Destination: the ship's old cell is emptied and both cells are unlocked. After
				// one second the ship view is destroyed, the target is credited, gameWin is set
				// and the command finishes.
				shipCellModel.RemoveElement();

				ResetCellState(shipCellModel);
				ResetCellState(nextRoadCellModel);
				SoundManager.Instance.GirlInTeleporter();
				shipView.SetState(ElementFairy.State.DisapearDestination);

				lollipopView.ShowAnim("cheers", false, 0, true);
				shipView.RunActions(new MTDelayTime(1),new MTCallFuncO((A)=>{
					LevelController.Current.currGridView.DestroyItem(shipView,true);
					LevelController.Current.level.TryAddElimItemToTargets(ItemType.Element, 111, ElementColor.None);
					gameWin = true;
					Done();
				},true));
				break;
            case RoadNodeModel.RoadNodeType.Normal:
            case RoadNodeModel.RoadNodeType.CheckPointHead:
                // Normal step: the old cell is unlocked and the ship's new cell is closed to
                // receiving; if the road continues, the next Update starts another step.
                LevelController.Current.currGridView.ResetItemZOrder(shipView);
                ResetCellState(shipCellModel);

                nextRoadCellModel.ForbidToReceive();

                // When the nodes run out or the next one is blocked, the ship goes still, its new
                // cell is unlocked and the command finishes.
                if (neadPassRoadNodes.Count == 0 || !NextNodeCouldBeCross(nextRoadCellModel))
                {
                    shipView.SetState(ElementFairy.State.Still);
                    ResetCellState(nextRoadCellModel);
                }

                if (neadPassRoadNodes.Count == 0 || !NextNodeCouldBeCross(nextRoadCellModel))
                {
                    shipView.SetState(ElementFairy.State.Still);
                    Done();
                }
				break;
		}
	}
}
