/*
 * Plays a snowman throwing animation in the bottom-left corner of the camera view and turns its
 * Spine events into delayed snowball eliminations on chosen grid cells. Start calls ShowSnowMan,
 * which places the snowman and subscribes to its events. It then picks up to _snowBallCount target
 * cells, computes one delay per target and shows a hint effect on each. Each animation event calls
 * ThrowSnowBall, which queues one ElimSnowBallCmd per target through Engine. Update ends the
 * command after CMD_TIME seconds, and Done destroys the snowman object.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using QuabeRex.Actions;

public class SnowManCmd : BaseCommand
{
    private const float CMD_TIME = 3f;
    private float _passTime;

    private int _snowBallCount;
    private int _scoreOneBall;


    /// <summary>
    /// Parallel arrays: the delay at index i belongs to the cell at index i, since the delays are
    /// built from the targets' length.
    /// </summary>
    private CellModel[] ballTargetCells;
    private float[] ballTargetCellsDelay;


    private GameObject _manObj;
    public SnowManCmd(int snowBallCount, int scoreOneBall)
    {
        _snowBallCount = snowBallCount;
        _scoreOneBall = scoreOneBall;
        _passTime = 0;
    }

    public override void Start()
    {
        base.Start();

        ShowSnowMan();
    }

    void ShowSnowMan()
    {
        // The main camera is needed to work out the corner position, so without it the command
        // ends at once.
        if (Camera.main == null)
        {
            Done();
            return;
        }

        _manObj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventSnowBall/ManThrowSnowBall.prefab");
        if (_manObj == null)
        {
            Done();
            return;
        }

        ///处理动画位置(左下角)
        float tempWidth = Camera.main.orthographicSize * Screen.width / Screen.height;
        // tempWidth is the half-width of the orthographic view and tempHeight works back to
        // orthographicSize, the half-height. Example: size 5 on 1920x1080 gives 8.89 and 5, so the
        // camera-space point (-8.89, -5) is the bottom-left corner.
        float tempHeight = Screen.height * tempWidth / Screen.width;
        _manObj.transform.position = Camera.main.transform.TransformPoint(new Vector3(-tempWidth, -tempHeight, 0));
        // The converted point keeps the camera's depth, so z is reset to 0 to put the snowman in
        // the grid plane.
        _manObj.transform.position = new Vector3(_manObj.transform.position.x, _manObj.transform.position.y, 0);

        ///Spine播放过程
        var anim = _manObj.GetComponentInChildren<SkeletonAnimation>();
        if (anim == null)
        {
            MTDebug.LogError("SnowManCmd：找不到spine 动画");
            Done();
            return;
        }
        anim.CloseAutoCheck();
        // Every event raised by the animation triggers a full throw at all targets.
        anim.AnimationState.Event += OnAnimEventDelegate;

        ///统计准备雪球目标
        ballTargetCells = GetCellsForSnowBall(_snowBallCount);

        ///获取准备丢雪球的delay
        if (ballTargetCells != null)
        {
            ballTargetCellsDelay = GetBallDelayTime(ballTargetCells.Length);
        }

        ///显示雪球目标提示
        PlaySnowBallHint();
    }

    /// <summary>
    /// 显示雪球目标
    /// </summary>
    void PlaySnowBallHint()
    {
        if (ballTargetCells == null || ballTargetCells.Length == 0)
        {
            return;
        }

        float zOffset = 0f;

        foreach (var item in ballTargetCells)
        {
            if (item == null)
            {
                continue;
            }

            // Hints are placed at (col, row), using the cell's grid coordinates directly as the
            // position.
            EffectController.Current.ShowEffectAndDestroy("Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallHint.prefab"
            , new Vector3(item.col, item.row, zOffset)
            , 0
            , 2f);
        }
    }

    void OnAnimEventDelegate(TrackEntry trackEntry, Spine.Event e)
    {
        ThrowSnowBall();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        if (isDone)
        {
            return;
        }

        _passTime += deltaTime;

        // The command ends after 3 seconds no matter where the animation is; snowballs already
        // queued run as separate commands.
        if (_passTime > CMD_TIME)
        {
            Done();
        }
    }

    protected override void Done()
    {
        base.Done();

        if (_manObj != null)
        {
            GameObject.Destroy(_manObj);
        }
    }

    /// <summary>
    /// 施放雪球
    /// </summary>
    void ThrowSnowBall()
    {
        if (ballTargetCells == null || ballTargetCells.Length == 0)
        {
            return;
        }

        for (int i = 0; i < ballTargetCells.Length; i++)
        {
            // Each target gets its own elimination command with the delay at the same index, so
            // the first ball, with delay 0, lands immediately.
            Engine.Instance.AddCommond(new ElimSnowBallCmd(ballTargetCells[i], _scoreOneBall), ballTargetCellsDelay[i], false);
        }
    }


    /// <summary>
    /// 统计雪球落下的时间 第1个雪球没有延迟 后面以雪球数量对应的间隔和random的结合来设置时间
    /// </summary>
    float[] GetBallDelayTime(int count)
    {
        // The first entry stays 0, and entry i is about i times the interval, shifted up or down
        // by the interval times a random factor from GetRandomFloat(0f, 0.2f). Example for 3
        // balls: the interval is 0.26, so entries are 0, 0.26±x and 0.52±y, with x and y at most
        // 0.052 if the factor stays within its bounds.
        float[] targetArray = new float[count];
        if (count <= 0)
        {
            return targetArray;
        }

        //根据数量 获得对应的单体间隔时间
        float intervalDeft = 0.2f;
        // Counts other than 3, 5 and 7 keep the 0.2 default.
        if (count == 3)
        {
            intervalDeft = 0.26f;
        }
        else if (count == 5)
        {
            intervalDeft = 0.23f;
        }
        else if (count == 7)
        {
            intervalDeft = 0.2f;
        }

        //设定数值: 控制 0.2倍间隔的误差
        float everyPointTime = intervalDeft;
        //从第2个开始
        for (int i = 1; i < targetArray.Length; i++)
        {
            int indx = MTRandom.GetRandomInt(0, 1) == 1 ? 1 : -1;
            targetArray[i] = everyPointTime + intervalDeft * MTRandom.GetRandomFloat(0f, 0.2f) * indx;

            everyPointTime += intervalDeft;
        }

        return targetArray;
    }

    /// <summary>
    /// 统计当前格子中的有效雪球元素的个数 既然选出数量的格子
    /// </summary>
    CellModel[] GetCellsForSnowBall(int targetCount)
    {
        //获得有效的雪球目标
        var cellsTargets = Engine.Instance.GetActiveCells(LevelController.Current.currGridView.model, new Engine.CellFilter(VerifySnowBallTarget));

        if (cellsTargets == null)
        {
            cellsTargets = new CellModel[] { };
        }

        //判断当时是否足够
        CellModel[] otherCellsTargets = null;
        // Fallback cells are searched only when the preferred targets are too few.
        if (cellsTargets.Length < targetCount)
        {
            otherCellsTargets = Engine.Instance.GetActiveCells(LevelController.Current.currGridView.model, new Engine.CellFilter((CellModel cell) =>
            {
                // A ranged element can be picked only through the cell at its own position.
                if (cell.element != null
                && cell.element.isRanged
              && cell.element.position != cell.pos)
                {
                    return false;
                }

                foreach (var item in cellsTargets)
                {
                    // A reference check keeps cells already in the preferred list from being
                    // chosen twice.
                    if ((object)item == (object)cell)
                    {
                        return false;
                    }
                }

                return true;
            }));
        }

        if (otherCellsTargets == null)
        {
            otherCellsTargets = new CellModel[] { };
        }

        //统计个数 合并
        int count = cellsTargets.Length + otherCellsTargets.Length;
        // Preferred cells fill the array first, then fallback cells. Example: 5 wanted, 3
        // preferred and 4 fallback gives 5 entries, 3 preferred followed by the first 2 fallback
        // cells.
        if (count > targetCount)
        {
            count = targetCount;
        }
        CellModel[] targetCells = new CellModel[count];
        for (int i = 0; i < count; i++)
        {
            if (i < cellsTargets.Length)
            {
                targetCells[i] = cellsTargets[i];
            }
            else
            {
                targetCells[i] = otherCellsTargets[i - cellsTargets.Length];
            }
        }

        return targetCells;
    }


    /// <summary>
    /// Cells with a plank are rejected. A cell with an obstacle is accepted unless the obstacle is
    /// invincible, before any element check. Otherwise the cell needs an element that is not ranged
    /// away from its position, not a color bomb, not one of the listed types and not invincible.
    /// </summary>
    private bool VerifySnowBallTarget(CellModel cell)
    {
        if (cell.HasPlank)
        {
            return false;
        }
        if (cell.HasObstacle())
        {
            if (cell.obstacle.isInvincible)
            {
                return false;
            }

            return true;
        }

        if (!cell.HasElement())
        {
            return false;
        }

        //排除远程元素
        if (cell.element != null
        && cell.element.isRanged
        && cell.pos != cell.element.position)
        {
            return false;
        }

        //部分元素不作为雪球对象
        if (cell.element.isColorBomb
        || cell.element.type == ElementType.MusicNote
         || cell.element.type == ElementType.Door
        || cell.element.type == ElementType.Lawnmower
        || cell.element.type == ElementType.TrainCarriage
        || cell.element.type == ElementType.Umbrella
        || cell.element.type == ElementType.PillowBag)
        {
            return false;
        }
        if (cell.element.isInvincible)
        {
            return false;
        }

        return true;
    }
}
