/*
 * Detonates a square bomb on the first Update and finishes in that same frame. Boom clears every
 * border in the 3x3 rectangle around the cell. It then eliminates the adjacent cells and the cell
 * itself as bomb damage, adding up their scores and delaying refill of each. Finally it shows the
 * total score and starts side elimination.
 */
using UnityEngine;

public class ElimSquareOnceCmd : BaseCommand
{
    #region Fields

    private CellModel _jamSourceCell;
    private CellModel _cell;
    

    #endregion

    #region Ctor

    public ElimSquareOnceCmd(CellModel cell, int power = 1, CellModel jamSource = null)
    {
        _cell = cell;
        _jamSourceCell = jamSource;
    }

    #endregion

    #region Methods
    
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        //destroy me
        Boom();
        Done(); //cmd is done so remove it
    }

    //private
    private void Boom()
    {
        PlayEffect();

        int score = 0;
        // The color is read before any cell is eliminated, so the score appears in the color the
        // cell showed before the blast.
        ElementColor color = _cell.showedColor;
        Engine engine = Engine.Instance;
        // The rectangle reaches one row and one column to each side, inclusive: a cell at (4, 4)
        // covers rows 3 to 5 and columns 3 to 5.
        var borderList = engine.grid.GetRectBorders(_cell.row - 1, _cell.row + 1, _cell.col - 1, _cell.col + 1, true);
        for (int pos = 0; pos < borderList.Count; pos++)
        {
            engine.EliminateBorder(borderList[pos]);
        }

        var cellList = Engine.Instance.GetAdjacentCells(_cell.row, _cell.col, 1, 0, null, true, true, 1);
        cellList.Add(_cell); // add self
        for (int i = 0, count = cellList.Count; i < count; i++)
        {
            var c = cellList[i];
            score += engine.EliminateCell(c, ElimSource.Bomb, false, _jamSourceCell);
            Engine.Instance.SetCellRecvDelayTime(c, GameConfig.SQUARE_EXPLODE_RECV_DELAY);
        }

        EffectController.Current.ShowElimScore(_cell.row, _cell.col, score, color);

        Engine.Instance.StartSideEliminate();
    }

    private void PlayEffect()
    {
        ElementColor color = ElementColor.Blue;
        // Blue is the fallback when the cell has no live element or its element has no color.
        if (_cell.element != null && !_cell.element.isDead && _cell.element.color != ElementColor.None)
        {
            color = _cell.element.color;
        }
        EffectController.Current.ShowSBombEffect(color, _cell.row, _cell.col);

        SoundManager.Instance.QuadSquareBombExplode();
    }

    #endregion
}
