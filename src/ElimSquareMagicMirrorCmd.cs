/*
 * Runs everything on its first Update. It plays a square-with-square effect at the match's fixed
 * complex cell and sets a receive delay on the cells GetAdjacentCells returns for radius 2. It
 * then shows a score of 0, starts side elimination and finishes. The constructor also records the
 * jam cell, if any, that hasJamInCellArrays finds among the matched cells.
 */
using QuabeRex.Actions;
using UnityEngine;

public class ElimSquareMagicMirrorCmd : BaseCommand
{
    private CellModel _jamSourceCell;
    private MatchInfo _matchInfo;


    public ElimSquareMagicMirrorCmd(MatchInfo info)
    {
        _matchInfo = info;
        _jamSourceCell = Engine.Instance.hasJamInCellArrays(_matchInfo.matchCells);
    }


    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Boom();

        Done();
    }

    private void Boom()
    {
        PlayEffect();

        int score = 0;
        // Cells are gathered around the fixed complex cell with radius argument 2; only their
        // receive delay is set here.
        var result = Engine.Instance.GetAdjacentCells(_matchInfo.complexFixedCell.row, _matchInfo.complexFixedCell.col, 2, 0, null, false, false, 1);

        for (int i = 0, imax = result.Count; i < imax;++i)
        {
            CellModel cell = result[i];
            Engine.Instance.SetCellRecvDelayTime(cell, GameConfig.SQUARE_EXPLODE_RECV_DELAY);
        }

        EffectController.Current.ShowElimScore(_matchInfo.complexFixedCell.row, _matchInfo.complexFixedCell.col, score, ElementColor.MagicMirror, 6);
        Engine.Instance.StartSideEliminate();
    }

    private void PlayEffect()
    {
        Vector3 pos = new Vector3(_matchInfo.complexFixedCell.col, _matchInfo.complexFixedCell.row, 0);
        EffectController.Current.ShowSquareWithSquare(pos, ElementColor.MagicMirror, 2);
        SoundManager.Instance.SquareSquareBombExplode();
    }
}
