/*
 * Drives a repeating wind guide over the level grid: every GameConfig.DIR_INTERVAL seconds, when
 * no guide is playing, it spawns one EffectOneLine per head cell that has a generator. Each
 * EffectOneLine slides a particle object along its head's direction, one cell per delayInternal
 * seconds, and shakes the chain, obstacle and element views of each cell it reaches. When a line
 * reaches a cell that turns, teleports, can be crossed or feeds other heads, it schedules further
 * lines through DelayShowEffect. All lines are kept in the shared _effectList, and no new cycle
 * starts until that set is empty. CheatShowDirection separately draws a tinted arrow for every
 * directed cell in the active range.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

using QuabeRex.Actions;

public class DirectionGuide : MonoBehaviour {
    private bool _isRunning = false;
    /// <summary>
    /// Seconds counted toward the next cycle; it only advances while running and while no line is
    /// active.
    /// </summary>
    private float _timeCount = 0; //fan frequence

    /// <summary>
    /// Curve handed to every BlowShake call on chain, obstacle and element views.
    /// </summary>
    [SerializeField] private AnimationCurve _animCurveMove;

    /// <summary>
    /// A line stays here from creation until it has been over for more than 4 seconds; while the
    /// set is non-empty no new cycle begins.
    /// </summary>
    private HashSet<EffectOneLine> _effectList = new HashSet<EffectOneLine>();
    /// <summary>
    /// Seconds the effect takes to advance one cell; also the unit for follow-up delays.
    /// </summary>
    public float delayInternal = 0.15f;
    private bool isGuiding
    {
        get
        {
            return this._effectList.Count > 0;
        }
    }

	void Start () {
	    _isRunning = true;
        // Starting one second short of the interval makes the first cycle fire about one second
        // after start rather than a full interval later.
        _timeCount = GameConfig.DIR_INTERVAL - 1;
    }

    void Update () {
        foreach (var line in this._effectList)
        {
            line.Update();
        }

        // At most one finished line is removed per frame: the break leaves the loop right after
        // Remove, since continuing to enumerate a HashSet after changing it throws. A line must be
        // over and must have waited more than 4 seconds since passedTime was reset to 0 at its
        // end.
        foreach (var line in this._effectList)
        {
            if (line.isOver && line.passedTime > 4)
            {
                AssetUtility.PoolDestroy(line.effectObj, 0);
                _effectList.Remove(line);
                break;
            }
        }
        // The timer is frozen while any line exists, so the next interval is counted from when the
        // last line is removed.
        if (this.isGuiding)
        {
            return;
        }

        if(!_isRunning) return;

        _timeCount += Time.deltaTime;
        if (_timeCount >= GameConfig.DIR_INTERVAL) {
            _timeCount = 0;
            ShowFanEffects();
        }
    }

    public void Pause() {        
        _isRunning = false;
    }

    public void Resume() {        
        _isRunning = true;
    }

    private void ShowFanEffects() {
        var heads = LevelController.Current.level.currentGrid.heads;
        for (int i = 0, count = heads.Count; i < count; i++)
        {
            var head = heads[i];
            // Only generator heads start a line; other cells are reached through follow-up lines.
            if (head.HasGenerator())
            {
                DelayShowEffect(head, 0);
            }
        }
    }

    private void DelayShowEffect(CellModel cellModel, float delay)
    {
        this.StartCoroutine(this.DelayShowEffectCoroutine(cellModel, delay));
    }

    private IEnumerator DelayShowEffectCoroutine(CellModel cellModel, float delay)
    {
        // The wait comes before Add, so a call made from inside a line's Update, while Update
        // iterates _effectList, does not change the set during that enumeration. Cells that are
        // null or disabled by the time the wait ends get no effect.
        yield return new WaitForSeconds(delay);
        if(cellModel == null || !cellModel.enable)
        {
            yield break;
        }
        var effOneLine = new EffectOneLine(cellModel, this);
        this._effectList.Add(effOneLine);
    }

    public void CheatShowDirection()
    {
        var grid = LevelController.Current.level.currentGrid;
        GridRange range = grid.activeRange;

        // Walks every cell of the active range, bounds inclusive; cells without a direction are
        // skipped.
        for (var r = range.minRow; r <= range.maxRow; ++r)
        {
            for (var c = range.minCol; c <= range.maxCol; ++c)
            {
                var cellModel = grid.cells[r][c];
                if(cellModel == null || cellModel.direction == Vector2.zero)
                {
                    continue;
                }
                var direction = cellModel.direction;
                float rotateZ = 0;
                float moveX = 0;
                float moveY = 0;
                if(direction == Vector2.up || direction == Vector2.down)
                {
                    moveX = c;
                    moveY = r;
                    // Up (y = 1) gives 180 degrees and down (y = -1) gives 0.
                    rotateZ = 90 + direction.y * 90;
                }
                else if(direction == Vector2.left || direction == Vector2.right)
                {
                    moveX = c;
                    moveY = r;
                    // Right (x = 1) gives 90 degrees and left gives -90.
                    rotateZ = 0 + direction.x * 90;
                }
                else {
                    MTDebug.LogError("Cell" + cellModel.pos + " has wrong direction:" + direction);
                }

              
                var arrowObj = AssetUtility.InstantiatePrefab("Level/Grid/arrow_down");
                arrowObj.name = "cheatArrow_r" + r + "c" + c;
                arrowObj.RunActions(new MTDelayTime(8), new MTDestroy());
                
                var arrowTransform = arrowObj.transform;
                var arrowSprite = arrowObj.GetComponent<SpriteRenderer>();
                float colorR = 1f;
                float colorG = 1f;
                float colorB = 1f;
                
                // Tint: an enabled generator is (0.6, 1, 0), a disabled generator is red, a
                // non-generator cell with a rawDirection is cyan, and any other cell stays white.
                if(cellModel.HasGenerator())
                {
                    colorB = 0;
                    if(cellModel.generatorEnable)
                    {
                        colorR = 0.6f;              
                    }
                    else
                    {
                        colorR = 1f;
                        colorG = 0;
                    }
                }
                else if(cellModel.rawDirection != Vector2.zero)
                {
                    colorR = 0;
                }
                arrowSprite.color = new Color(colorR, colorG, colorB);
                
                arrowTransform.localPosition = new Vector3(moveX, moveY, -10);
                arrowTransform.localEulerAngles = new Vector3(0, 0, rotateZ);

                var grid1 = LevelController.Current.level.currentGrid;
                // Heads are stretched to 2 on x and tails to 2 on y, so a cell that is both gets
                // both.
                if(grid1.heads.Contains(cellModel))
                {
                    arrowTransform.localScale = new Vector3(2, arrowTransform.localScale.y, arrowTransform.localScale.z);
                }
                if(grid1.tails.Contains(cellModel))
                {
                    arrowTransform.localScale = new Vector3(arrowTransform.localScale.x, 2, arrowTransform.localScale.z);
                }

                this.transform.AddChild(arrowObj.transform);
            }
        } 
    }

    /// <summary>
    /// One moving fan effect that starts at head and walks straight along head.direction, stopping
    /// at the first cell where the run breaks and handing over to new lines.
    /// </summary>
    private class EffectOneLine {
        private DirectionGuide guide;
        public GameObject effectObj;
        public CellModel head;
        private CellModel _curCellAffected;
        public float passedTime;
        private CellModel curCell;
        public bool isOver;

        /// <summary>
        /// preIndexOnPath starts at -1 so the first Update, at index 0, counts one step and shows
        /// head.next at once. allPathCellsCount starts at -1 so the head brings it to 0, and it
        /// then counts the cells reached after the head.
        /// </summary>
        private int preIndexOnPath = -1;
        private int allPathCellsCount = -1;

        public EffectOneLine(CellModel head, DirectionGuide guide)
        {
            this.guide = guide;
            this.head = head;
            effectObj = AssetUtility.InstantiatePrefab("Effects/Particle/Fanner/GridFanEffect");

            effectObj.transform.SetParent(guide.transform);
            effectObj.transform.localScale = Vector3.one;
            effectObj.transform.localPosition = new Vector3(head.col, head.row);
            // Up maps to 0, left to 90, down to 180 and right to 270 degrees; any other direction
            // keeps the prefab's rotation.
            if(head.direction == Vector2.up)
            {
                effectObj.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else if(head.direction == Vector2.left)
            {
                effectObj.transform.localEulerAngles = new Vector3(0, 0, 90f);
            }
            else if(head.direction == Vector2.down)
            {
                effectObj.transform.localEulerAngles = new Vector3(0, 0, 180);
            }
            else if(head.direction == Vector2.right)
            {
                effectObj.transform.localEulerAngles = new Vector3(0, 0, 270);
            }

            //show head elems and obstacles
            ShowEffectOnCellViews(head);
        }

        public void Update()
        {
            passedTime += Time.deltaTime;
            if(isOver)
            {
                return;
            }
            float passedIndexFloat = this.passedTime / guide.delayInternal;
            var indexOnPath = (int)passedIndexFloat;
            // Counts whole cells crossed since the last frame: with delayInternal 0.15, going from
            // 0.28 to 0.46 seconds moves the index from 1 to 3, so two cells are shown in one
            // frame. The loop stops early once a stop condition sets curCell to null.
            var indexDistance = indexOnPath - preIndexOnPath;
            preIndexOnPath = indexOnPath;
            while (curCell != null && indexDistance > 0)
            {
                indexDistance--;
                ShowEffectOnCellViews(curCell.next);
            }
            // The line ends half a cell past the last cell reached: with the head and three
            // following cells, allPathCellsCount is 3, so it ends at 3.5 cells, which is 0.525
            // seconds at delayInternal 0.15. The position is clamped there and passedTime restarts
            // to time the removal.
            if(passedIndexFloat >= allPathCellsCount + 0.5f)
            {
                passedIndexFloat = allPathCellsCount + 0.5f;
                this.isOver = true;
                passedTime = 0;
            }
            // The offset grows along head.direction only, matching the straight run the line
            // walks.
            this.effectObj.transform.localPosition = new Vector3(head.col, head.row) + new Vector3(head.direction.x, head.direction.y, 0) * passedIndexFloat;
        }

        private void ShowEffectOnCellViews(CellModel cellModel)
        {
            // Setting curCell, even to null, is what continues or ends the walk in Update; a null
            // cell does not count toward allPathCellsCount.
            curCell = cellModel;
            if (curCell == null)
            {
                return;
            }
            allPathCellsCount++;
            var direction = cellModel.direction * 1f;
            var chain = LevelController.Current.currGridView.chainController;
            if(chain != null)
            {
                var chainView = chain.GetChainViewByPos(cellModel.pos, cellModel.pos);
                if(chainView != null)
                {
                    chainView.BlowShake(guide._animCurveMove, direction, cellModel.pos, true);
                }
            }
         
            if(cellModel.HasObstacle())
            {
                var obs = LevelController.Current.currGridView.GetObstacle(cellModel.obstacle);
                if(obs != null)
                {
                    obs.BlowShake(guide._animCurveMove, direction);
                }
                // An obstacle halves the shake passed to the element in the same cell.
                direction *= 0.5f;
            }

            var elemView = LevelController.Current.currGridView.GetElement(cellModel.element);
            if(elemView != null)
            {
                elemView.BlowShake(guide._animCurveMove, direction);
            }


            // These checks are independent, so a cell that matches more than one schedules more
            // than one follow-up line from cellModel.next. A turn or a teleporter waits two steps;
            // a crossable cell waits one step per crossed cell plus one, so 2 crossed cells at
            // 0.15 wait 0.45 seconds.
            if(cellModel.direction != head.direction)
            {
                this.curCell = null;//stop the fan
                guide.DelayShowEffect(cellModel.next, guide.delayInternal * 2);
            }
            if(cellModel.isInTeleporter)
            {
                this.curCell = null;//stop the fan
                guide.DelayShowEffect(cellModel.next, guide.delayInternal * 2);
            }
            if(cellModel.CanBeCrossedCellsCount() > 0)
            {
                this.curCell = null;//stop the fan
                guide.DelayShowEffect(cellModel.next, guide.delayInternal * (cellModel.CanBeCrossedCellsCount() + 1));
            }
            // Each listed head cell gets a new line after two steps, without stopping this one.
            if(cellModel.affectedNextHeadCells != null && cellModel.affectedNextHeadCells.Count > 0 )
            {
                foreach(var nextHeadCell in cellModel.affectedNextHeadCells)
                {
                    guide.DelayShowEffect(nextHeadCell, guide.delayInternal * 2);
                }
            }
        }
    }
}
