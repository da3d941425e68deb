/*
 * Turns the struck cell's element, plus at most one neighbouring movable jelly, into a default
 * mushroom, then finishes on its first Update. The neighbour is chosen relative to the source
 * cell: the two perpendicular sides are checked first, then the side opposite the source.
 */
using UnityEngine;
using System.Collections.Generic;

public class MushroomSplitCmd : BaseCommand
{
	CellModel _originCell;
	CellModel _sourceCell;
	
	public MushroomSplitCmd(CellModel cell, CellModel source)
	{
		_originCell = cell;
		_sourceCell = source;
	}
	
	public override void Start ()
	{
		GridModel grid =  LevelController.Current.level.currentGrid;
		List<CellModel> splitCells = new List<CellModel>();
		
		int dirCol = _sourceCell.col - _originCell.col;
		int dirRow = _sourceCell.row - _originCell.row;
	
		// Each row is {col offset, row offset}. With the source at row+1 (dirRow 1, dirCol 0), the
		// checks are col+1, col-1, row-1 and finally the origin.
		int[,] dirList = new int[,]{
			{dirRow, -dirCol}, 
			{-dirRow, dirCol},
			{-dirCol, -dirRow},
			{0,0}
	    };
		
		for (int j = 0; j < 4; j++)
		{
			GridPosition curPos = new GridPosition(_originCell.row + dirList[j, 1], _originCell.col + dirList[j, 0]);
			CellModel nextCell = grid.GetCellAt(curPos);
			
			// Only the first matching neighbour is taken; the origin (j == 3) is always added,
			// which ends the loop.
			if(j == 3 || (splitCells.Count == 0 && nextCell != null && nextCell.HasElement() && nextCell.element.isJelly && nextCell.element.isMovable))
			{
				splitCells.Add(nextCell);
			}
			
			if (splitCells.Count == 2)
			{
				break;
			}
		}
		
		for (int i = 0; i < splitCells.Count; i++)
		{
			ElementModel from = splitCells[i].element;
			if (from != null)
			{
	            from.type = ElementType.Mushroom;
	            from.subType = (int)ElementSubType.DEFAULT;
				from.color = ElementColor.MushroomColor;
				from.ResetProperties();
				from.InitProperties();
    	        LevelController.Current.currGridView.GetElement(from).UpdateView();
			}
		}
	}

	public override void Update (float deltaTime)
	{
		Done();
		base.Update (deltaTime);
	}
	
	protected override void Done ()
	{
		base.Done ();
	}
}
