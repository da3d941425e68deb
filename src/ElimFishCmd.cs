using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fish goes off: it leaves its cell and its fish (three unless a combination says otherwise)
/// fly to the cells that the target finders rank highest; each fish hits its cell, or sets off
/// the bomb it carries there.
/// </summary>
public class ElimFishCmd : BaseCommand
{
    public const int DEFAULT_FISH_NUM = 3;
    public const float FLY_TIME = 0.5f;

    protected Grid _gridView;
    protected ElementModel _element;
    protected Element _elementView;
    protected int _fishNum;
    protected BombType _fishBombType;
    protected List<TargetFinder> _finders;

    private List<CellModel> _targets;
    private float _flyTimeCount;

    public ElimFishCmd(ElementModel fish, List<TargetFinder> finders)
    {
        _gridView = LevelController.Current.currGridView;
        _element = fish;
        _elementView = _gridView.GetElement(fish);
        _finders = finders ?? new List<TargetFinder>();
        _fishNum = DEFAULT_FISH_NUM;
        _fishBombType = (BombType)fish.subType;
    }

    public override void Start()
    {
        base.Start();
        if (_elementView != null)
        {
            _elementView.OnHPChange();
        }
        Engine.Instance.SetCellRecvDelayTime(_element.range, GameConfig.ELIMINATE_TIME);
        GenerateFishes();
    }

    /// <summary>Picks the fish's targets: the highest ranked cells, one fish a cell.</summary>
    protected void GenerateFishes()
    {
        for (int i = 0; i < _finders.Count; i++)
        {
            _finders[i].Setup();
        }
        GridModel grid = _gridView.model;
        CellModel fishCell = grid.GetCellAt(_element.position);
        List<KeyValuePair<CellModel, int>> ranked = new List<KeyValuePair<CellModel, int>>();
        CellModel[] cells = Engine.Instance.GetActiveCells(grid, (cell) => cell != fishCell && cell.eliminateable, true);
        for (int i = 0; i < cells.Length; i++)
        {
            int best = 0;
            for (int f = 0; f < _finders.Count; f++)
            {
                best = Mathf.Max(best, _finders[f].GetCellPriority(cells[i], fishCell));
            }
            ranked.Add(new KeyValuePair<CellModel, int>(cells[i], best));
        }
        ranked.Sort((a, b) => b.Value.CompareTo(a.Value));
        _targets = new List<CellModel>();
        for (int i = 0; i < ranked.Count && _targets.Count < _fishNum; i++)
        {
            _targets.Add(ranked[i].Key);
            ranked[i].Key.AddOneDropLocker();
        }
        _flyTimeCount = 0;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        if (_targets == null)
        {
            return;
        }
        _flyTimeCount += deltaTime;
        if (_flyTimeCount < FLY_TIME)
        {
            return;
        }
        for (int i = 0; i < _targets.Count; i++)
        {
            CellModel cell = _targets[i];
            cell.RemoveOneDropLocker();
            HitTarget(cell);
        }
        _targets = null;
        Engine.Instance.StartSideEliminate();
        Done();
    }

    void HitTarget(CellModel cell)
    {
        switch (_fishBombType)
        {
            case BombType.Horizontal:
            case BombType.Vertical:
                Engine.Instance.AddCommond(new ElimStripedCmd(cell.row, cell.col, _fishBombType, _element.color));
                break;
            case BombType.Square:
                List<CellModel> area = Engine.Instance.GetAdjacentCells(cell.row, cell.col, 1, 0, null, true, false);
                for (int i = 0; i < area.Count; i++)
                {
                    Engine.Instance.EliminateCell(area[i], ElimSource.Bomb);
                    Engine.Instance.SetCellRecvDelayTime(area[i], GameConfig.ELIMINATE_TIME);
                }
                break;
            default:
                Engine.Instance.EliminateCell(cell, ElimSource.Bomb);
                Engine.Instance.SetCellRecvDelayTime(cell, GameConfig.ELIMINATE_TIME);
                break;
        }
    }

    public override string ToString()
    {
        return "ElimFishCmd";
    }
}
