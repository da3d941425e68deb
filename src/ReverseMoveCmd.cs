/*
 * Animates an element flying back from one cell to another over one cell of total travel, after
 * Start has called Engine.ReplaceCell and emptied the from-cell. The first half slides the view
 * out of the from-cell against a cell direction, and the second half slides it into the to-cell
 * along that cell's direction. The two cells therefore need not be adjacent. Done releases the
 * element and recomputes masking from the grid camera.
 */
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// Reverse move cmd
/// Mainly to handle the element flying back
/// because the start row and col does not necessarily
/// mean the start row and col in ModelView.
/// </summary>
public class ReverseMoveCmd : BaseCommand
{
    private Grid _grid;
    CellModel _fromCellModel;
    CellModel _toCellModel;
    private float moveLengthCount;
    private ElementModel lastmoveElement;

	// The row and col of the cell whose element is reversed
	public ReverseMoveCmd(CellModel fromCellModel, CellModel toCellModel)
    {
        _grid = LevelController.Current.currGridView;
		_fromCellModel = fromCellModel;
		_toCellModel = toCellModel;
     }

    public override void Start()
    {
        base.Start();

        Engine engine = Engine.Instance;

        engine.ReplaceCell(_toCellModel, _fromCellModel, true,true);
        _fromCellModel.obstacle = null;
        _fromCellModel.RemoveElement();
        _toCellModel.WaitToReceive();

        lastmoveElement = _toCellModel.element;
        // Update(0) shows the view at the from-cell's centre straight away.
        Update(0);
    }

    public override void Update(float deltaTime)
    {
    	ElementModel movingElement = _toCellModel.element;
    	
        if (movingElement == null || movingElement.isDead)
        {
            this.Done();
            return;
        }
        
        movingElement.isMoving = true;
        
        Element view = _grid.GetElement(movingElement);
        Obstacle obstacleView = _grid.GetObstacle(_toCellModel.obstacle);

        if (view != null)
        {
            view.isGridMasked = true;
            if (obstacleView != null)
            {
				obstacleView.isGridMasked = true;
            }
			
			// Progress grows 4 units per second, so the trip takes 0.25 s. With deltaTime 0.05 it
			// goes 0.2 and 0.4 leaving the from-cell, then 0.6 and 0.8 (offsets 0.4 and 0.2 from
			// the to-cell), then 1.0, where it lands.
			moveLengthCount += 4 * deltaTime;
        	 
        	if( moveLengthCount < 0.5f)
        	{
            	// The exit runs against the from-cell's direction when that cell is an
            	// out-teleporter, and against the to-cell's direction otherwise.
            	Vector2 fallingDir = _fromCellModel.isOutTeleporter ? -_fromCellModel.direction : -_toCellModel.direction;
	            view.ShowFallingAnim(fallingDir);
	            TransformUtil.SetPositionXY(view.transform, 
	                                        _fromCellModel.col + fallingDir.x * moveLengthCount,
	                                        _fromCellModel.row + fallingDir.y * moveLengthCount);
	            if (obstacleView != null)
	            {
					obstacleView.isGridMasked = true;
					obstacleView.ShowFallingAnim(fallingDir);
					TransformUtil.SetPositionXY(obstacleView.transform,
					                            _fromCellModel.col + fallingDir.x * moveLengthCount,
					                            _fromCellModel.row + fallingDir.y * moveLengthCount);
	            }
        	}
        	else
        	{
                Vector2 finalPos = _toCellModel.direction;
				// offset falls from 0.5 to 0 as progress goes from 0.5 to 1; the clamp keeps an
				// overshoot from passing the centre.
				float offset = Mathf.Max(0, 1 - moveLengthCount);
	            TransformUtil.SetPositionXY(view.transform, 
					            		_toCellModel.col + finalPos.x * offset,
	                                    _toCellModel.row + finalPos.y * offset);
	            if (obstacleView != null)
	            {
					TransformUtil.SetPositionXY(obstacleView.transform,
					                            _toCellModel.col + finalPos.x * offset,
					                            _toCellModel.row + finalPos.y * offset);
	            } 
	            if(moveLengthCount >= 1)
				{
	                view.ShowDroppedAnim(-finalPos);
	                if (obstacleView != null)
	                {
	                    obstacleView.ShowDroppedAnim(-finalPos);
	                }
					Done();
				}
				else
				{
                    view.ShowFallingAnim(-finalPos);
                    if (obstacleView != null)
                    {
                        obstacleView.ShowFallingAnim(-finalPos);
                    }
				}
			}
            
        }
        else
        {
            this.Done();
        }
    }

    protected override void Done()
    {
        ElementModel element = _toCellModel.element;
        if (element != null)
        {
            element.isMoving = false;
        }

        // The to-cell accepts new elements only if it ended empty.
        if (_toCellModel.element == null)
        {
            _toCellModel.AllowToReceive();
        }
        else
        {
            _toCellModel.ForbidToReceive();
        }

        Element view = _grid.GetElement(element);
        Obstacle obstacleView = _grid.GetObstacle(_toCellModel.obstacle);
        if (view != null)
        {
            // The view stays masked while the camera moves or the cell is outside the viewport,
            // unless the element is IsGridUnMasked; the obstacle check ignores that flag.
            view.isGridMasked =  (!element.IsGridUnMasked) && (GridCamera.current.isMoving || !GridCamera.current.viewport.IsIn(element.row, element.col));
        }
        if (obstacleView != null)
        {
			obstacleView.isGridMasked = GridCamera.current.isMoving || !GridCamera.current.viewport.IsIn(_toCellModel.row, _toCellModel.col);
        }
        base.Done();
    }
}
