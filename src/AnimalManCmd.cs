/*
 * Runs the ball-throwing character. It places the character in the lower-left corner of the
 * screen, picks target cells and marks them with hint effects. On each Spine event it queues one
 * ElimAnimalBallCmd per target, staggered by a delay for each ball. If setup fails (no main
 * camera, prefab or Spine component), the command ends at once; otherwise Update ends it after
 * CMD_TIME seconds, and Done destroys the character.
 */
using QuabeRex.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;

public class AnimalManCmd : BaseCommand
{
    private const float CMD_TIME = 3f;//整个Cmd播放3秒

    private float _passTime;

    private int _animalBallCount; //投掷的animalBall个数
    private int _scoreOneBall;//一个animalBall获得的分数

    private UnityEngine.GameObject _manObj;
    private Transform _hitPoint;
    /// <summary>
    /// Filled once in ShowSnowMan. ballTargetCellsDelay holds one delay for each entry, at the same
    /// index.
    /// </summary>
    private CellModel[] ballTargetCells;//打击的目标
    private float[] ballTargetCellsDelay;//飞行的延时
    public AnimalManCmd(int animalBallCount, int scoreOneBall)
    {
        _animalBallCount = animalBallCount;
        _scoreOneBall = scoreOneBall;
        _passTime = 0f;
    }

    public override void Start()
    {
        base.Start();

        ShowSnowMan();
    }
    void ShowSnowMan()
    {
        if (Camera.main == null)
        {
            Done();
            return;
        }
        _manObj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/AnimalBallEvent/ManThrowAnimalBall.prefab");
        if (_manObj == null)
        {
            Done();
            return;
        }
        _hitPoint = _manObj.transform.Find("HitPoint"); //animalMan扔球时小球初始位置(手上的位置)
        //把施法者放在左下角， 这个比例在不同的分辨率下不同，现在是以 iphone6为基准，
        float x = Camera.main.orthographicSize * Screen.width / Screen.height;
        float y = Screen.height * x / Screen.width;

        _manObj.transform.position = Camera.main.transform.TransformPoint(new Vector3(-x, -y, 0f));
        // Resets z to 0 after the camera transform, keeping only the corner's x and y.
        _manObj.transform.position = new Vector3(_manObj.transform.position.x, _manObj.transform.position.y, 0);
        SkeletonAnimation anim = _manObj.GetComponentInChildren<SkeletonAnimation>();
        if (anim == null)
        {
            MTDebug.LogError("ShowSnowMan：找不到spine 动画");
            Done();
            return;
        }
        anim.CloseAutoCheck();
        // Every Spine event on this animation triggers a throw, with no check on the event's name.
        anim.AnimationState.Event += OnAnimEventDelegate;
        ballTargetCells = GetCellsForAnimalBall(_animalBallCount);
        if (ballTargetCells != null)
            ballTargetCellsDelay = GetBallDelayTime(ballTargetCells.Length);

        PlayAnimalBallHint();
    }

    void PlayAnimalBallHint()
    {
        if (ballTargetCells == null || ballTargetCells.Length == 0)
            return;
        float zValue = 0;
        
        for (int i = 0; i < ballTargetCells.Length; i++)
        {
            CellModel cell = ballTargetCells[i];
            if (cell == null)
                continue;
            EffectController.Current.ShowEffectAndDestroy(
                "Assets/Art/AbResources/Activity/AnimalBallEvent/AnimalBallHint.prefab",
                new Vector3(cell.col, cell.row, zValue), 0, 2f, 1f);
        }
        
    }
    void OnAnimEventDelegate(TrackEntry trackEntry, Spine.Event e)
    {
        ThrowAnimalBall();
    }
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        if (isDone)
            return;
        _passTime += deltaTime;

        // The command ends after CMD_TIME whether or not a throw event has fired.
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

    void ThrowAnimalBall()
    {
        if (ballTargetCells == null || ballTargetCells.Length == 0)
            return;
        SoundManager.Instance.PlayAnimalBallCatHitBallSound();
        float randomBallPos = 1f;//在手位置随机偏移1的范围
        // All balls in one throw share this launch point: the hand position shifted at random by
        // up to ±1 in x and y, at z -20.
        Vector3 hitPos = new Vector3(_hitPoint.position.x + QuabeRex.Actions.MTRandom.GetRandomFloat(-randomBallPos,randomBallPos), _hitPoint.position.y + QuabeRex.Actions.MTRandom.GetRandomFloat(-randomBallPos, randomBallPos), -20f);
        for (int i = 0; i < ballTargetCells.Length; i++)
        {
            // Flight time comes from the requested ball count, while the loop covers the cells
            // actually found, which may be fewer.
            Engine.Instance.AddCommond(new ElimAnimalBallCmd(ballTargetCells[i], _scoreOneBall, hitPos, GetBallFlyTime(_animalBallCount)), ballTargetCellsDelay[i]);
        }
    }
    /// <summary>
    /// 获取飞向目标所需的延时
    /// </summary>
    float[] GetBallDelayTime(int count)
    {
        float[] arr = new float[count];
        if (count <= 0)
            return arr;
        // The spacing between balls shrinks as the count grows. Counts other than 3, 5 and 7 keep
        // 0.2.
        float fixDelay = 0.2f;
        if (count == 3)
        {
            fixDelay = 0.2f;
        }
        else if (count == 5)
        {
            fixDelay = 0.15f;
        }
        else if (count == 7)
        {
            fixDelay = 0.1f;
        }
        // The first ball has no delay and ball i waits i times the spacing. For 5 balls that gives
        // 0, 0.15, 0.3, 0.45 and 0.6 seconds.
        for (int i = 1; i < arr.Length; i++)
        {
            arr[i] = fixDelay * i;
        }
        
        return arr;
    }
    /// <summary>
    /// Maps the ball count to flight seconds: 3 gives 0.4, 5 gives 0.3 and any other count gives
    /// 0.2.
    /// </summary>
    float GetBallFlyTime(int count)
    {
        if (count == 3)
        {
            return 0.4f;
        }
        else if (count == 5)
        {
            return 0.3f;
        }
        else
        {
            return 0.2f;
        }
    }
    /// <summary>
    /// 获取目标格子，从所有格子中获取
    /// </summary>
    CellModel[] GetCellsForAnimalBall(int targetCount)
    {
        //优先挑选方格子
        CellModel[] cellsTargets = Engine.Instance.GetActiveCells(LevelController.Current.currGridView.model, new Engine.CellFilter(VerifyAnimalBallTarget), true, int.MaxValue);
        // Preferred cells are those that pass VerifyAnimalBallTarget. A null result is treated as
        // none found.
        if (cellsTargets == null)
        {
            cellsTargets = new CellModel[0];
        }
        //再取所有其他格子
        CellModel[] cellsAddon = null;
        // Other cells are gathered only when the preferred ones fall short. The filter skips
        // non-anchor cells of ranged elements and any cell already chosen.
        if (cellsTargets.Length < targetCount)
        {
            cellsAddon = Engine.Instance.GetActiveCells(LevelController.Current.currGridView.model, new Engine.CellFilter((cell) => {
                if (cell.element != null && cell.element.isRanged && cell.element.position != cell.pos)
                {
                    return false;
                }

                foreach (var item in cellsTargets)
                {
                    if (item == cell)
                        return false;
                }
                return true;
            }), true, int.MaxValue);
        }
        if (cellsAddon == null)
        {
            cellsAddon = new CellModel[0];
        }
        // Preferred cells fill the front, the others follow, and the total is capped at
        // targetCount. With 5 requested, 3 preferred and 10 others, the result is the 3 preferred
        // cells, then the first 2 others.
        int count = cellsTargets.Length + cellsAddon.Length;
        if (count > targetCount)
            count = targetCount;//最终目标

        CellModel[] retArr = new CellModel[count];
        for (int i = 0; i < count; i++)
        {
            if (i < cellsTargets.Length) 
            {
                retArr[i] = cellsTargets[i];
            }
            else
            {
                retArr[i] = cellsAddon[i - cellsTargets.Length];
            }
        }
        return retArr;
    }

/// <summary>
/// 验证snowman 的攻击目标
/// </summary>

    bool VerifyAnimalBallTarget(CellModel cell)
    {
        // Planks are never hit. A cell with an obstacle is hit unless the obstacle is invincible,
        // and this is decided before any element in the cell is checked.
        if (cell.HasPlank) //不击中拉霸木板
            return false;
        if (cell.HasObstacle())
        {
            if (cell.obstacle.isInvincible) return false; //雪怪不砸击无敌障碍物
            return true;
        }
        if (!cell.HasElement()) return false;
        // A ranged element counts only at the cell matching its own position.
        if (cell.element != null && cell.element.isRanged && cell.pos != cell.element.position)
        {
            return false;
        }
        // Colour bombs and these element types are never targeted.
        if (cell.element.isColorBomb || cell.element.type == ElementType.MusicNote
             || cell.element.type == ElementType.Door || cell.element.type == ElementType.Lawnmower
            || cell.element.type == ElementType.TrainCarriage || cell.element.type == ElementType.Umbrella || cell.element.type == ElementType.PillowBag) return false; //雪怪不砸击某些元素
        if (cell.element.isInvincible) return false; //雪怪不砸击无敌元素
        return true;
    }

}
