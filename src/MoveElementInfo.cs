/*
 * Describes one element move: the element, its target cell, its direction, a flank flag and an
 * optional generator cell.
 */
using UnityEngine;

/// <summary>
/// Defines a element that need to move to some place.
/// </summary>
public class MoveElementInfo
{
    public ElementModel element;
    public CellModel targetCell;
    public Vector2 direction = Vector2.zero;
    public bool isFlank;
    /// <summary>
    /// Not set by the constructor, so it stays null unless assigned afterwards.
    /// </summary>
    public CellModel generatorCell;

    public MoveElementInfo(ElementModel element, CellModel targetCell, Vector2 direction, bool isFlank = false)
    {
        this.element = element;
        this.targetCell = targetCell;
        this.direction = direction;
        this.isFlank = isFlank;
    }

    public override string ToString()
    {
        // Reads both element and targetCell, so neither may be null here.
        return string.Format("[ElementMoveInfo: type={0}, color={1}, ({2},{3}) -> ({4},{5}), direction={6}, isFlank={7}]"
            , element.type, element.color, element.row, element.col, targetCell.row, targetCell.col, direction, isFlank);
    }
}
