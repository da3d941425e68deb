/*
 * Animates one element sliding cell by cell toward a target cell, keeping its grid model, its view
 * and any obstacle riding with it in step. Each Update accelerates the element and spends the
 * frame's travel distance on a chain of waypoints. UpdateNextPos picks each waypoint: a cell
 * centre, or a half-cell edge when crossing a teleporter or shaft. ChangePosition moves the view
 * and, when rounding lands in a new cell, updates which cell holds the element. An optional
 * generator cell adds a masked starting stretch during which no cells are claimed. Unless the
 * element died, Done adds it to the target cell and reports it to Engine.MoveDoneElements, and
 * distance left over when it finishes mid-frame goes to moveInfo.lengthLeft.
 */
using UnityEngine;
using QuabeRex.Utils;

public class MoveElementCmd : BaseCommand
{
	private GridModel _gridModel;
	private ElementModel _elemModel;
	private Element _elemView;
	private Vector2 _direction;
	/// <summary>
	/// _dirRow and _dirCol are the integer y and x components of _direction; ChangeDirection keeps
	/// them in sync.
	/// </summary>
	private int _dirRow;
	private int _dirCol;
	
	private CellModel _targetCell;
	/// <summary>
	/// Stays non-null only until a waypoint equals it, where UpdateNextPos clears it; while it is
	/// set, ChangePosition leaves cell contents alone.
	/// </summary>
	private CellModel _genCell;
	private CellModel _originCell;
	
	private ObstacleModel _obstacleModel;
	private Obstacle _obstacleView;
	
	private Vector2 _nextPos;
	/// <summary>
	/// True while heading for the half-cell edge of a teleporter or shaft; reaching that waypoint
	/// makes Update jump the view to the cell's next.
	/// </summary>
	private bool _isCrossing;
	
	private bool _isGenCellArrived;
	private bool _maskGameObj;
	/// <summary>
	/// Saved by MaskMovingElement and restored by Done when _maskGameObj is set.
	/// </summary>
	private float _originalZ;

    private float _acceleration;
    private float _maxSpeed;

	
	public MoveElementCmd(ElementModel elem, Vector2 direction, CellModel targetCell, CellModel generatorCell = null)
	{
		_gridModel = LevelController.Current.level.currentGrid;
		_elemModel = elem;
		_elemView = LevelController.Current.currGridView.GetElement(_elemModel);
		_direction = direction;
		_dirRow = (int)_direction.y;
		_dirCol = (int)_direction.x;
		
		_targetCell = targetCell;
		_genCell = generatorCell;

        _acceleration = LevelController.Current.elemMoveSpeedController.Acceleration;
        _maxSpeed = LevelController.Current.elemMoveSpeedController.MaxVelocity;
		
		// The starting cell's obstacle is remembered so that, if it moves with the element, its
		// view follows and Done transfers it to the target cell.
		_originCell = LevelController.Current.currGridView.model.GetCellAt(elem.position);
		if (_originCell != null && _originCell.HasObstacle())
		{
			_obstacleModel = _originCell.obstacle;
			_obstacleView = LevelController.Current.currGridView.GetObstacle(_obstacleModel);
		}
		
		if (_genCell != null)
		{
			_isGenCellArrived = false;
		}
		else
		{
			_isGenCellArrived = true;
		}
		_maskGameObj = false;
	}
	
	public bool isGenCellArrived { get { return _isGenCellArrived; } }
	public int currRow { get { return _elemModel.row; } }
	public int currCol { get { return _elemModel.col; } }
    public Vector3 currViewPos { get { return _elemView.transform.localPosition; } }
	
	public override void Start ()
	{
		base.Start ();
		_elemModel.isMoving = true;
		_elemModel.moveInfo.destCell = _targetCell;
		
		MoveInfo info = _elemModel.moveInfo;
		// When moveInfo reports an initial velocity, velocity is reset to the controller's value,
		// and the falling animation plays in that case or when the direction's name differs from
		// the one the element last ended with.
		bool startWithFalling = info.HasInitialVelocity ();
		if (startWithFalling)
		{
			_elemModel.moveInfo.velocity = LevelController.Current.elemMoveSpeedController.InitialVelocity;
		}
		if (startWithFalling || _elemView.GetDirectionalName(info.moveEndDirection) != _elemView.GetDirectionalName(_direction) )
		{
			if (_elemView.CanShowFallingOrDroppedAnim())
			{
				_elemView.ShowFallingAnim(_direction);
			}
		}
		if( !_isGenCellArrived )
		{
			MaskMovingElement();
		}
		
		if (info.lengthLeft > 0)
		{
			//先把元素设置到应该所出现的位置， 见Grid.plan.cs CreateElementInstanceAt()
			OffsetLastMove(_elemModel.moveInfo.lengthLeft);
		}
		
		_isCrossing = false;
        
        // Computes the first waypoint; if the element already sits on the target and there is no
        // generator cell, this calls Done at once.
        UpdateNextPos();
	}

    void OffsetLastMove(float moveLen)
    {
        Vector2 pos = _elemView.transform.localPosition;
        pos = pos + new Vector2(_dirCol * moveLen, _dirRow * moveLen);
        TransformUtil.SetPositionXY(_elemView.transform, pos.x, pos.y);

        if (_obstacleModel != null && _obstacleModel.MoveWithElement() && _obstacleView != null)
	    {
		    TransformUtil.SetPositionXY(_obstacleView.transform, pos.x, pos.y);
	    }
    }

    void ResetMovingElement()
    {
        // Follows the element that replaced this one in the model, together with its view.
        _elemModel = _elemModel.alternateElement;
        _elemView = LevelController.Current.currGridView.GetElement(_elemModel);
    }
	
	public override void Update (float deltaTime)
	{
		base.Update (deltaTime);
        if (_elemModel.alternateElement != null)
        {
            ResetMovingElement();
        }

        if (_elemModel.isDead)
        {
            Done();
            return;
        }
       
        
        // Velocity grows by acceleration times deltaTime up to _maxSpeed, and distance uses the
        // average of old and new velocity: v=2, a=10, deltaTime=0.1, max 8 gives new velocity 3
        // and distance (3+2)*0.5*0.1 = 0.25.
        float newVelocity = Mathf.Min(_maxSpeed, _elemModel.moveInfo.velocity + _acceleration * deltaTime);//know that this Velocity cannot be larger than some specific value,
        float currSpeed = (newVelocity + _elemModel.moveInfo.velocity) * 0.5f * deltaTime;
        _elemModel.moveInfo.velocity = newVelocity;

        Vector2 newPos = _elemView.transform.localPosition;
		
		while (currSpeed > 0)
		{
			// Once Done has run inside this loop, the unspent distance is kept in lengthLeft,
			// which Start reads and applies through OffsetLastMove.
			if (_isDone)
			{
				_elemModel.moveInfo.lengthLeft = currSpeed;
				break;
			}
			
			// passed is how far the view has gone beyond _nextPos along the direction, and a
			// negative value means the waypoint is not reached yet. For diagonal moves the row
			// value, computed last, decides.
			float passed = -1;
			if (_dirCol != 0)
			{
				newPos.x += _dirCol * currSpeed;
				passed = (newPos.x - _nextPos.x) * _dirCol;
			}
			if (_dirRow != 0)
			{
				newPos.y += _dirRow * currSpeed;
				passed = (newPos.y - _nextPos.y) * _dirRow;
			}
			
			if (passed >= 0) //arrive next pos
			{
				// The overshoot is carried into the next pass, so a fast element can clear several
				// waypoints in one frame.
				currSpeed = passed;
				if (_isCrossing)
				{
					CellModel whichCell = _gridModel.GetCellAt(_elemModel.row, _elemModel.col);//for teleport！or shapt element move
					
					int nextDirRow = (int)whichCell.next.direction.y;
					int nextDirCol = (int)whichCell.next.direction.x;
					if (whichCell.next.inDirection != Vector2.zero)
					{
						nextDirRow = (int)whichCell.next.inDirection.y;
						nextDirCol = (int)whichCell.next.inDirection.x;
					}
					
					// The view is placed 0.499 back from the linked cell's centre, against its
					// incoming direction, so it still rounds to that cell in ChangePosition: col 3
					// with direction x 1 gives x 2.501, which rounds to 3.
					newPos.x = whichCell.next.col - nextDirCol * 0.499f;
					newPos.y = whichCell.next.row - nextDirRow * 0.499f;
				}
				else
				{
					newPos = _nextPos;
				}
				
				if ( !ChangePosition(newPos) )
				{
					break; //dead
				}
               
				UpdateNextPos(); //update next pos and direction
			}
			else //not arrive next pos
			{
				currSpeed = 0;
				if ( !ChangePosition(newPos) )
				{
					break; //dead
				}
			}
		}//END while (currSpeed > 0)
	} //end update

    protected override void Done ()
	{
		if( !_isGenCellArrived )
		{
			_isGenCellArrived = true;
		}
		// A dead element never arrives, so the target cell is closed to receiving and its receive
		// delay is set to zero.
		if (_elemModel.isDead)
		{
			_targetCell.ForbidToReceive();

            Engine.Instance.SetCellRecvDelayTime(_targetCell, 0);
		}
		else
		{
			_elemModel.isMoving = false;
			
			_targetCell.AddElement(_elemModel);
			if (_obstacleModel != null )
			{
				if (_obstacleModel.MoveWithElement())
				{
					_originCell.RemoveObstacle();
					_targetCell.AddObstacle(_obstacleModel);
				}
			}
			
			_elemModel.UpdateMinPosWeight(_targetCell);

			if (_elemModel.isGift  && _elemModel.willElimGift)
            {
                //get new bomb type and replacce it immediately,new ,renew
                Engine.Instance.ReplaceElement(_elemModel, LevelController.Current.level.GenerateGiftElement(), true, true);

                // _elemModel is switched to the replacement so the direction record and
                // MoveDoneElements below refer to the new element.
                CellModel cell = LevelController.Current.level.currentGrid.GetCellAt(_elemModel.row, _elemModel.col);
                Element newView = LevelController.Current.currGridView.GetElement(cell.element);
                newView.ShowBombAnim();
                _elemModel = cell.element;
            }
			
			// This is a property used for recording the direction
			// the element goes in when it ends its falling.
			_elemModel.moveInfo.moveEndDirection = _direction;
			if (_maskGameObj )
			{
				_elemView.isGridMasked = false;
				Vector3 pos = _elemView.transform.localPosition;
				_elemView.transform.localPosition = new Vector3(pos.x, pos.y, _originalZ);
			}

            Engine.Instance.MoveDoneElements.Add( _elemModel, _direction );
		}
		
		base.Done ();
	}
	
	public override string ToString ()
	{
		return "MoveElementCmd";
	}

	void UpdateNextPos()
	{
		// After a crossing, the element takes the new cell's direction, preferring inDirection
		// when it is set, and heads for that cell's centre.
		if (_isCrossing)
		{
			_isCrossing = false;
			
			CellModel cell = _gridModel.GetCellAt(_elemModel.row, _elemModel.col);
			Vector2 dir = cell.direction;
			if (cell.inDirection != Vector2.zero)
			{
				dir = cell.inDirection;
			}
			ChangeDirection(dir);
			
			_nextPos.x = _elemModel.col;
			_nextPos.y = _elemModel.row;
			
			//音效放在这里执行，　如果 cell　为穿梭机的能量时, 符合音效的播放条件
			if (cell.isOutTeleporter)
			{
			    SoundManager.Instance.ThroughOutTeleporter();
			}
		}
		else
		{
			// Reaching the target ends the move only after the generator stretch is over.
			if (_elemModel.row == _targetCell.row && _elemModel.col == _targetCell.col && _genCell == null)
			{
				Done();
				return;
			}
			
			if ( _dirRow != 0 && _dirCol != 0 )
			{
				_nextPos.x = _elemModel.col + _dirCol;
				_nextPos.y = _elemModel.row + _dirRow;
			}
			else if ( _genCell != null) 
			{
				_nextPos.x = _elemModel.col + _dirCol;
				_nextPos.y = _elemModel.row + _dirRow;
				
				// The generator stretch ends when the waypoint is the generator cell itself.
				if ((int)_nextPos.y == _genCell.row && (int)_nextPos.x == _genCell.col)
				{
					_genCell = null;
				}
			}
			else
			{
				if (!_isGenCellArrived)
				{
					_isGenCellArrived = true;
				}
				CellModel curr = _gridModel.GetCellAt(_elemModel.row, _elemModel.col);
				CellModel next = _gridModel.GetCellAt(curr.row + _dirRow, curr.col + _dirCol);
				// An in-teleporter underfoot or a shaft ahead makes the waypoint the half-cell
				// edge, and the view is masked for the crossing.
				if (curr.isInTeleporter || (next != null && next.isShaft))
				{
					_isCrossing = true;
					_nextPos.x = _elemModel.col + _dirCol * 0.5f;//cross the teleport can reach the destiny alittle difference
					_nextPos.y = _elemModel.row + _dirRow * 0.5f;
					
					MaskMovingElement();
				}
				else
				{
					_nextPos.x = _elemModel.col + _dirCol;
					_nextPos.y = _elemModel.row + _dirRow;
				}
			}
		} //end else
	}

	
	void MaskMovingElement()
    {
		_elemView.PrepareForMask();

        _elemView.isGridMasked = true;
		_maskGameObj = true;
	
		Vector3 pos = _elemView.transform.localPosition;
		_originalZ = pos.z;
		// Keeps the original Z so that Done can restore it.
		_elemView.transform.localPosition = new Vector3(pos.x, pos.y, -0.1f);
	}
	
    void ChangeDirection(Vector2 newDirection)
    {
        if (_direction == newDirection)
        {
            return;
        }

        _direction = newDirection;
        _dirRow = (int)_direction.y;
        _dirCol = (int)_direction.x;
        
        if (_elemView.CanShowFallingOrDroppedAnim())
        {
            _elemView.ShowFallingAnim(_direction);
        }
    }

	bool ChangePosition(Vector2 newPos)
	{
        // Rounds half away from zero to find the cell: 2.6 gives 3, 2.4 gives 2, and -0.6 gives
        // -1.
        int newRow = (int)(newPos.y + (newPos.y >= 0 ? 0.5f : -0.5f));
        int newCol = (int)(newPos.x + (newPos.x >= 0 ? 0.5f : -0.5f));
        
        // Move the element to a new cell.
        if (newRow != _elemModel.row || newCol != _elemModel.col)
        {
			if (_genCell == null)
			{
		        CellModel newCell = _gridModel.GetCellAt(newRow, newCol);
		        // A live element in the way blocks the move: velocities are synced with it, the
		        // view is not moved, and Update stops its loop.
		        if (newCell != null && newCell.HasElement() && !newCell.element.isDead)
		        {
		        	_elemModel.moveInfo.CheckThenSyncVelocity(newCell.element.moveInfo);
		            return false;
		        }
		        
		        CellModel oldCell = _gridModel.GetCellAt(_elemModel.row, _elemModel.col);
		        // The old cell is cleared only if it still holds this element. Sound flags from
		        // both cells pass to the element and are reset on the cells.
		        if (oldCell != null && oldCell.element == _elemModel)
		        {
		            oldCell.ReplaceElement(null);//remove it from the origins
					_elemModel.soundFlag |= oldCell.hasSoundFlag;
					oldCell.hasSoundFlag = false;
		        }
		
		        CellModel onCell = _gridModel.GetCellAt(newRow, newCol);
		        if (onCell != null)
		        {
		            onCell.ReplaceElement(_elemModel);
					_elemModel.soundFlag |= onCell.hasSoundFlag;
					onCell.hasSoundFlag = false;
		        }
			}
			
            _elemModel.SetPosition(newRow, newCol);
			if (_obstacleModel != null && _obstacleModel.MoveWithElement())
			{
				_obstacleModel.SetPosition(newRow, newCol);
			}
        }
        
		TransformUtil.SetPositionXY(_elemView.transform, newPos.x, newPos.y);
		if (_obstacleModel != null && _obstacleModel.MoveWithElement() && _obstacleView != null)
		{
			TransformUtil.SetPositionXY(_obstacleView.transform, newPos.x, newPos.y);
		}
		return true;
	}
}
