/*
 * Plays out one match. Start chooses between a plain elimination, a magic-mirror conversion and a
 * complex formation, then shows the score popup. The chosen branch sets _timeTotal. Update
 * advances _timeCount, creates the complex element's view once the gather time has passed, and
 * calls Done when the total is reached. For complex matches, the matched jelly parts gather into
 * the fixed cell and are destroyed in Done, which then installs the complex model there. The score
 * passed in is increased by the value each eliminated cell returns.
 */
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// 最为大量的cmd类，控制消除的哪些表现
/// </summary>
public class MatchCmd : BaseCommand
{
    private Grid _gridView;
    private MatchInfo _info;

    private int _score;

    private List<ElementModel> _complexParts;

    private float _timeTotal;
    private float _timeToCreateComplexView;
    private float _timeCount;
    
    private CellModel _jamSourceCell;

    /// <summary>
    /// Create the Match Command
    /// </summary>
    /// <param name="info">match infomation for several cells</param>
    /// <param name="score">score should be given by bachChain and Guest bonus </param>
    public MatchCmd(MatchInfo info, int score)
    {
        _gridView = LevelController.Current.currGridView;
        _info = info;
        _score = score;
        // -1 disables the complex-view timer until ComplexMatch sets it.
        _timeToCreateComplexView = -1;
    }

    public override void Start()
    {
        base.Start();
        // The cell the engine returns for the matched cells is passed on to every elimination.
        _jamSourceCell = Engine.Instance.hasJamInCellArrays(_info.matchCells); 

        _timeCount = 0;
        
        int matchCnt = _info.matchCells.Count;
        bool linkPower = false;
        linkPower = _gridView.CheckLinkWithPower(_info.matchCells);
        // 当消除的数量为3的时候，依然走老流程
        if (matchCnt == 3 || _info.complex == null)
        {
            NormalMatch(linkPower);
        }
        else if(_info.color == ElementColor.MagicMirror)
        {
            MagicMirrorBomb();
        }
        else
        {
            ComplexMatch(linkPower);
        }

        ShowScore();
    }
    
    /// <summary>
    /// 时间模型，这些CMD时间可能主要游戏中的逻辑
    /// 如果出现卡死的情况，可以想一想是不是逻辑触发后有问题了
    /// </summary>
    public override void Update(float deltaTime)
    {
  
        base.Update(deltaTime);
        _timeCount += deltaTime;

        // The > 0 check makes -1 mean no pending view. Resetting it to -1 below creates the view
        // only once.
        if (_timeToCreateComplexView > 0 && _timeCount >= _timeToCreateComplexView)
        {
            if (_giftModel != null)
            {
                ComplexBornGift();
            }
            else
            {
                ComplexBorn();    
            }
            
            _timeToCreateComplexView = -1;
        }
        // 走到了规定的时间，就结束。
        if (_timeCount >= _timeTotal)
        {
            Done();
        }
    }

    protected override void Done()
    {
        // _complexParts is set only by ComplexMatch, so plain and mirror matches skip this
        // cleanup.
        if (_complexParts != null)
        {
            for (int i = 0, imax = _complexParts.Count; i < imax; i++)
            {
                _gridView.DestroyItem(_gridView.GetElement(_complexParts[i]));
            }
            
            // The complex model is written into the fixed cell only after the gathered parts'
            // views are destroyed. The cell is then closed to receiving.
            _info.complexFixedCell.element = _info.complex;
            _info.complexFixedCell.ForbidToReceive();
        }
        base.Done();
    }

    private void NormalMatch(bool linkPower, bool mirrorMatch = false)
    {
        // 结束cmd的挂起， 和 等待动画。如果是由魔法镜面产生的消除，延后结束时间。
        float cmdExistTime = GameConfig.ELIMINATE_TIME;
    
        // Mirror-triggered matches use MAGIC_MIRROR_DELAY plus 0.1 s as both the lifetime and each
        // cell's receive delay.
        if (mirrorMatch)
        {
            cmdExistTime = ElimStripedCmd.MAGIC_MIRROR_DELAY + 0.1f;
        }

        ElimateBorders();
        _timeTotal = cmdExistTime;
        int matchCnt = _info.matchCells.Count;
        for (int i = 0, imax = matchCnt; i < imax; i++)
        {
            CellModel cell = _info.matchCells[i];
            _score += Engine.Instance.EliminateCell(cell, ElimSource.Match, false, _jamSourceCell);
            // Each matched cell gets a receive delay equal to the command's lifetime.
            Engine.Instance.SetCellRecvDelayTime(cell, cmdExistTime);
        }
    }

    //6连停止
    private void ConvertMatchCellsToComplexAndBombAll()
    {
        // Every matched cell takes the complex's type, and its sub-type as well when the type is a
        // bomb, before the plain elimination runs.
        for (int i = 0, imax = _info.matchCells.Count; i < imax; i++)
        {
            CellModel cell = _info.matchCells[i];
            ElementType type = _info.complex.type;
            cell.element.type = type;
            if (type == ElementType.Bomb)
            {
                cell.element.subType = _info.complex.subType;
            }
        }
        SoundManager.Instance.PlayFireworkSound(SoundManager.FireworkSoundType.Explore2);
        NormalMatch(false, true);
    }

    private void ConvertMagicMirrorWithSquare()
    {
        GridPosition targetPos = _info.matchCells[0].pos;
        for (int i = 0, imax = _info.matchCells.Count; i < imax; i++)
        {
            CellModel cell = _info.matchCells[i];
            int bombType;
            // Cells that DistanceTo reports as 1 from the first matched cell become sub-type 1
            // bombs. All others, including the first cell itself, become sub-type 2.
            if (targetPos.DistanceTo(cell.row, cell.col) == 1)
            {
                bombType = 1;
            }
            else
            {
                bombType = 2;
            }
            
            
            cell.element.type = ElementType.Bomb;
            cell.element.subType = bombType;
        }
        SoundManager.Instance.PlayFireworkSound(SoundManager.FireworkSoundType.Explore1);
        NormalMatch(false, true);
    }
    
    private void ConvertMagicMirrorWithCross()
    {
        GridPosition targetPos = _info.complexFixedCell.pos;
        for (int i = 0, imax = _info.matchCells.Count; i < imax; i++)
        {
            CellModel cell = _info.matchCells[i];
            int bombType;
            // The fixed cell becomes sub-type 6, cells in its row sub-type 2, and every other cell
            // sub-type 1.
            if (cell.pos == targetPos)
            {
                bombType = 6;
            }else if (cell.pos.row == targetPos.row)
            {
                bombType = 2;
            }
            else
            {
                 bombType = 1;               
            }
            ElementType elementType = ElementType.Bomb;
            
            cell.element.type = elementType;
            cell.element.subType = bombType;
        }
        SoundManager.Instance.PlayFireworkSound(SoundManager.FireworkSoundType.Explore3);

        NormalMatch(false, true);
    }

    private void ConvertMagicMirrorWithColor()
    {
        int bombType = 0;
        // Only the first two matched cells are compared. If they share a row, every cell becomes
        // sub-type 2, otherwise sub-type 1.
        if (_info.matchCells[0].row == _info.matchCells[1].row)
        {
            bombType = 2;
        }
        else
        {
            bombType = 1;
        }
        
        for (int i = 0, imax = _info.matchCells.Count; i < imax; i++)
        {
            CellModel cell = _info.matchCells[i];
            ElementType elementType = ElementType.Bomb;
            cell.element.type = elementType;
            cell.element.subType = bombType;
        }
        SoundManager.Instance.PlayFireworkSound(SoundManager.FireworkSoundType.Explore3);
        NormalMatch(false, true);
    }
    
    
    private void MagicMirrorBomb()
    {
        if (_info.complex.type == ElementType.Bomb)
        {
            // Horizontal and vertical bombs share the copy-all conversion, as does a fish complex.
            // An unlisted sub-type converts nothing.
            switch ((BombType)_info.complex.subType)
            {
                case BombType.Color:
                {
                    ConvertMagicMirrorWithColor();
                    break;
                }
                case BombType.Horizontal:
                    ConvertMatchCellsToComplexAndBombAll();
                    break;
                case BombType.Vertical:
                    ConvertMatchCellsToComplexAndBombAll();
                    break;
                case BombType.Square:
                    ConvertMagicMirrorWithSquare();
                    break;
                case BombType.Cross:
                    ConvertMagicMirrorWithCross(); 
                    break;
            }
        }
        else if (_info.complex.type == ElementType.Fish)
        {
            ConvertMatchCellsToComplexAndBombAll();
        }
        else
        {
            MTDebug.LogError(_info.complex.type);
        }
        // Done runs inside Start, straight after the conversion, so the mirror match does not wait
        // for _timeTotal.
        Done();
    }
    
    // 交换出来魔镜， T， L 的消除
    private void ComplexMatch(bool linkPower)
    {
        ElimateBorders();
        CheckGift();

        float cmdExistTime = 0.4f;

        _timeTotal = cmdExistTime;
        // Creating this list marks the command as a complex match for Done.
        _complexParts = new List<ElementModel>();

        int matchCnt = _info.matchCells.Count;
        for (int i = 0, imax = matchCnt; i < imax; i++)
        {
            CellModel cell = _info.matchCells[i];
            // Only jelly or marked-jelly cells without a blocking obstacle become gathering parts.
            // The same flag is passed to the elimination.
            bool canFormComplex = CanCellFormComplex(cell);
            if (canFormComplex)
            {
                _complexParts.Add(cell.element);
            }
            _score += Engine.Instance.EliminateCell(cell, ElimSource.Match, canFormComplex, _jamSourceCell);
            // The fixed cell gets no receive delay. After the loop it is set to wait to receive
            // instead.
            if (cell != _info.complexFixedCell)
            {
                Engine.Instance.SetCellRecvDelayTime(cell, _timeTotal);
            }
        }

        if (_complexParts.Count > 0)
        {
            FormComplex(_complexParts);
        }
        _info.complexFixedCell.WaitToReceive();
        // Update creates the complex view once this gather time has passed, provided the command
        // has not already reached _timeTotal.
        _timeToCreateComplexView = GameConfig.COMPLEX_GATHER_TIME;
    }

    private void ElimateBorders()
    {
        Engine engine = Engine.Instance;
        // Borders of the rectangle around the matched cells are eliminated before the cells
        // themselves.
        List<BorderModel> borders = engine.grid.GetRectBorders(_info.matchCells);

        for (int i = 0; i < borders.Count; i++)
        {
            engine.EliminateBorder(borders[i]);			
        }
    }

    private void FormComplex(List<ElementModel> parts)
    {
        // Records for the difficulty controller that a bomb was generated this round.
        LevelController.diffCtrler.generatedBombLastRound = true;
        GridPosition targetPos = _info.complexFixedCell.pos;
        for (int i = 0, imax = parts.Count; i < imax; i++)
        {
            ElementModel element = parts[i];
            Element view = _gridView.GetElement(element);
            Transform data = view.transform;
            float scale = data.localScale.x;

            float posZ = data.localPosition.z;

            view.ShowGroup();
            MTScaleTo scaleTo = new MTScaleTo(GameConfig.COMPLEX_GATHER_TIME, scale * 0.7f);
            MTMoveTo moveTo = new MTMoveTo(GameConfig.COMPLEX_GATHER_TIME, new Vector3(targetPos.col, targetPos.row, posZ), false);
            MTSpineFadeOut spineDis = new MTSpineFadeOut(GameConfig.COMPLEX_GATHER_TIME);
            // The part already on the fixed cell only shrinks to 70 percent and fades. The others
            // also move there in parallel, keeping their own z.
            if (element.row == targetPos.row && element.col == targetPos.col)
            {
                view.RunActions(scaleTo, spineDis);
            }
            else
            {
                view.RunActions(new MTSpawn(moveTo, scaleTo), spineDis);
            }
        }    
    }

    private void ComplexBorn()
    {
        _info.complex.SetPosition(_info.complexFixedCell.row, _info.complexFixedCell.col);
        Element view = AssetUtility.CreateElement(_info.complex);
        _gridView.AddItem(view);
        EffectController.Current.PlayComplexBornEffect(view);
        // The level log's bomb count rises only during normal play, while the activity tally below
        // counts every bomb.
        if (_info.complex.isBomb && LevelController.Current.PlayStep == LevelPlayStep.Playing)
        {
            LevelController.Current.levelLog.bombCreated++;
        }

        if (_info.complex.isBomb)
        {
            EffectController.Current.ShowCollectBombEffetForActivity(view);
            LevelController.Current.levelLog.AddOneBombForEventC();
        }
    }

    private void ComplexBornGift()
    {
        _info.complex.SetPosition(_info.complexFixedCell.row, _info.complexFixedCell.col);
        Element view = AssetUtility.CreateElement(_info.complex);
        _gridView.AddItem(view);
        EffectController.Current.PlayComplexBornEffect(view);
        // The gift path skips the bomb statistics and notifies the engine instead.
        Engine.Instance.GiftComplex();
    }

    /// <summary>
    /// Set by CheckGift when the fixed cell holds a gift. Update then uses ComplexBornGift instead
    /// of ComplexBorn.
    /// </summary>
    private CellModel _giftModel;

    private void CheckGift()
    {
        if (_info.complexFixedCell != null && _info.complexFixedCell.element != null
            && _info.complexFixedCell.element.type == ElementType.Gift)
        {
            _giftModel = _info.complexFixedCell;
        }
    }

    private bool CanCellFormComplex(CellModel cell)
    {

        if (cell.HasObstacle() && (cell.obstacle.isPassElim == false)) // 障碍物
        {
            return false;
        }

        if (cell.element.IsJellyOrMarkedJelly == false) //果冻,染色果冻
        {
            return false;
        }
        return true;
    }

    private void ShowScore()
    {

        CellModel fixedCell = _info.complexFixedCell;
        List<CellModel> list = _info.matchCells;
        // 策划需求：加分特效显示在特殊糖果位置
        float row = -1;
        float col = -1;
        // Without a fixed cell the popup goes to the average position. Example: cells at (2,3),
        // (2,4) and (2,5) give row 2, column 4.
        if (fixedCell != null)
        {
            row = fixedCell.row;
            col = fixedCell.col;
        }
        else
        {
            row = 0f;
            col = 0f;

            for (int i = 0, imax = list.Count; i < imax; i++)
            {
                CellModel cell = list[i];
                row += cell.row;
                col += cell.col;
            }

            row /= list.Count;
            col /= list.Count;
        }

        ElementColor ec = _info.color;
        // The count passed to the popup is capped at 6.
        int count = Mathf.Min(6, Engine.Instance.matchCount);
        EffectController.Current.ShowElimScore(row, col, _score, ec, count);
    }
}
