/*
 * Runs one piano element's elimination as a timed state machine coordinated by PianoCmdManager.
 * Start takes the most common colour, collects its eligible elements as note targets and locks the
 * piano's cells and the targets' cells. It then waits the strike time plus a stable delay and
 * tells the manager it is ready. The manager calls OnStartBoom on each registered piano in turn,
 * which flies notes to the targets; once every piano has boomed, it calls OnStartElim on all of
 * them. Done follows a short delay later and unlocks the cells.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class ElimPianoCmd : BaseCommand
{
    public const float FLY_TOTAL_TIME = 1.5f;  //要对应黑白键动画时长!

    // 黑白键从开始播放ClapHit到与PianoNote执行Elim流程之间的Delay
    private const float STABLE_DELAY_TIME = 0.75f;

    private const float ELIM_DELAY_TIME = 0.35f;

    private ElementModel _pianoModel;
    private ElementPiano _pianoView;
    private CellModel _pianoCellModel;
    private GridModel _gridModel;
    private Grid _gridView;
    private ElementColor _targetColor;
    private List<ElementModel> _targetModels;

    private float _waitTime;
    private float _elimDelayTime;

    /// <summary>
    /// None stops Update from acting; every other state names the step to run when _waitTime
    /// expires.
    /// </summary>
    private ElimPianoState _state;

    public ElimPianoCmd(ElementModel elementModel)
    {
        _pianoModel = elementModel;
        _pianoView = LevelController.Current.currGridView.GetElement(_pianoModel) as ElementPiano;
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;
        _pianoCellModel = _gridModel.GetCellAt(_pianoModel.position);

        // Registration order is the order in which the manager booms the pianos.
        PianoCmdManager.Instance.RegPianoCmd(this);
    }

    public override string ToString()
    {
        return "ElimPianoCmd";
    }

    /// <summary>
    /// 找出溢出地图后的主流颜色，然后把该主流颜色下第一个元素作为音符目标，
    /// 如果该主流颜色与第上一个颜色不同，那么加入排除颜色的列表里
    /// </summary>
    public override void Start()
    {
        base.Start();

        _targetColor = PianoCmdManager.Instance.GetMajorColor();
        _targetModels = PianoCmdManager.Instance.GetPianoTargets(_targetColor);
        // With no targets, the colour is dropped from the manager's exclusion list so a later
        // piano may pick it again.
        if (_targetModels.Count == 0)
        {
            PianoCmdManager.Instance.TryRemoveColor(_targetColor);
        }

        // 压掉自己的格子，避免连锁
        LockCells(_pianoModel.range);
        // 压掉音符目标的格子，避免连锁
        foreach (ElementModel target in _targetModels)
        {
            LockCell(_gridModel.GetCellAt(target.position));
        }

        // 取消无敌，准备爆炸
        _pianoModel.isInvincible = false;
        
        _waitTime = _pianoView.GetNoteStrikeWaitTime() + STABLE_DELAY_TIME;
        _state = ElimPianoState.Stable;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        // A zero wait also idles, so after reporting ready or boom-finished the command waits for
        // the manager's next call.
        if (_state == ElimPianoState.None || _waitTime <= 0)
        {
            return;    
        }

        _waitTime -= UnityEngine.Time.deltaTime;
        if (_waitTime <= 0)
        {
            _waitTime = 0;
            switch (_state)
            {
                case ElimPianoState.Stable:
                    PianoCmdManager.Instance.OnPianoReady();
                    break;
				case ElimPianoState.BoomStart:
					OnBoomFinish ();
					break;
                case ElimPianoState.BoomFinish:
                    PianoCmdManager.Instance.OnPianoBoomFinish();
                    break;
                case ElimPianoState.Elim:
                    Done();
                    break;
            }
        }
    }

    protected override void Done()
    {
        _state = ElimPianoState.None;
        // Each cell locked in Start loses exactly one drop locker and one receive locker here,
        // which relies on _targetModels still holding the list from Start.
        _gridView.DestroyItem(_pianoView, true);

        // 解压自己的格子
        UnlockCells(_pianoModel.range);
        // 解压音符目标的格子
        foreach (ElementModel target in _targetModels)
        {
            UnlockCell(_gridModel.GetCellAt(target.position));
        }
        _targetModels.Clear();
        base.Done();
    }

	public void OnStartBoom(){
		_pianoView.PlayElim ();

		// Each PlayPianoNoteFly call receives the previous return value, and the last value
		// returned becomes the boom wait. It stays 0 with no targets, which finishes the boom at
		// once.
		float noteWaitTime = 0f;
		foreach (ElementModel target in _targetModels)
		{
			// Targets are elimination-locked while the notes fly; OnStartElim clears this before
			// eliminating them.
			target.elimLocker = target;

			Vector2 posStart = new Vector2(_pianoCellModel.col + 0.5f, _pianoCellModel.row + 0.5f);
			Vector2 posEnd = new Vector2((float)target.col, (float)target.row);
            // 音符飞行
            noteWaitTime = EffectController.Current.PlayPianoNoteFly(posStart, posEnd, noteWaitTime);
		}
		_waitTime = noteWaitTime;
		// The rest of the 1.5 s flight: with a note wait of 0.4 s, the boom-finish step waits 1.1
		// s.
		_elimDelayTime = FLY_TOTAL_TIME - noteWaitTime;
		_state = ElimPianoState.BoomStart;
		if (_waitTime <= 0)
		{
			OnBoomFinish ();
		}
	}

	public void OnStartElim()
	{
		// The piano's own cell is eliminated first with no source cell; each target then names the
		// piano cell as its source.
		Engine.Instance.EliminateCell (
			_pianoCellModel, 
			ElimSource.Piano,
			true,
			null,
			null );

		_pianoView.PlayDie ();

        foreach (ElementModel target in _targetModels)
		{
			target.elimLocker = null;

            CellModel cell = _gridModel.GetCellAt(target.row, target.col);

            Engine.Instance.TryAddSideShake(cell.pos, null, 0.1f, 0.2f);
            // 锁住格子0.334s，避免自相连锁
            Engine.Instance.SetCellRecvDelayTime(cell, GameConfig.ELIMINATE_TIME);
            int score = Engine.Instance.EliminateCell(
					cell, 
					ElimSource.Piano,
					false,
					_pianoCellModel,
                    null );

            EffectController.Current.ShowElimScore(
						cell.row, 
						cell.col, 
						score, 
						_targetColor,
						1 );
        }

		Engine.Instance.StartSideEliminate ();
		Engine.Instance.StartSideShake ();

        _waitTime = ELIM_DELAY_TIME;
		_state = ElimPianoState.Elim;
	}

	private void OnBoomFinish(){

		foreach (ElementModel target in _targetModels)
		{
			Element e = _gridView.GetElement(target);
			CellModel c = _gridModel.GetCellAt(target.row, target.col);

			if(e != null)
			{
				// A target only shakes when its cell has no obstacle, or one that lets
				// eliminations pass, and the target is not a bomb.
				if(	c.obstacle == null || c.obstacle.isPassElim )
				{
                    if (!target.isBomb)
                    {
                        e.ShowShakeAnim();
                    }
				}
			}
		}

		_waitTime = _elimDelayTime;
		// When this wait expires, Update reports the finished boom to the manager.
		_state = ElimPianoState.BoomFinish;
		   
	}

    // 格子上锁和解锁有两层，一层是被Flash用来判断是否在Flash中，另一层是被Engine用来判断是否在特效结束前接收Elim消息
    private void LockCell(CellModel cellModel)
    {
        cellModel.AddOneDropLocker();
        cellModel.AddOneRecieveLocker();
    }

    /// <summary>
    /// Ranges are inclusive at both ends: rows 3..4 and cols 5..6 lock four cells.
    /// </summary>
    private void LockCells(GridRange gridRange)
    {
        for (int i = gridRange.minRow; i <= gridRange.maxRow; i++)
        {
            for (int j = gridRange.minCol; j <= gridRange.maxCol; j++)
            {
                LockCell(_gridModel.GetCellAt(i, j));
            }
        }
    }

    private void UnlockCell(CellModel cellModel)
    {
        cellModel.RemoveOneDropLocker();
        cellModel.RemoveOneRecieveLocker();
    }

    private void UnlockCells(GridRange gridRange)
    {
        for (int i = gridRange.minRow; i <= gridRange.maxRow; i++)
        {
            for (int j = gridRange.minCol; j <= gridRange.maxCol; j++)
            {
                UnlockCell(_gridModel.GetCellAt(i, j));
            }
        }
    }
}
