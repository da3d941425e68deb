/*
 * Shows a skip bar during a level's end-of-level "jamming time" and, when it is clicked, settles
 * the rest of that phase at once. OnJammingTimeStart records the move count and fades the bar in,
 * and OnJammingBombReplacedOne counts the bombs already placed so far. A skip click fades the bar
 * out and, after a delay, OnSkipStart works out coins for remaining bombs, flying cash, unplayed
 * moves and a skip gift. It then credits activity progress for cells the remaining bombs would
 * cover and hides the board. The Instance singleton lives from Awake to OnDestroy, and _fadeOut is
 * shared by both fade paths and the click guard.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class LevelSkipBar : MonoBehaviour
{
    public GameObject content;
    public Text text;
    /// <summary>
    /// Every skeleton plays "in" then loops "still" on fade-in, and plays "out" on fade-out.
    /// </summary>
    public SkeletonGraphic[] buttonSkeletons;
    /// <summary>
    /// x is the delay before the text alpha ramp starts and y its end time, so (0.2, 0.5) waits
    /// 0.2s and then ramps over 0.3s; if y is not above x the text stays hidden.
    /// </summary>
    public Vector2 textFadeInTime;
    public Vector2 textFadeOutTime;
    /// <summary>
    /// Seconds after the fade-out starts before the content object is deactivated.
    /// </summary>
    public float outTotalTime;
    /// <summary>
    /// Seconds between a skip click and OnSkipStart, so the bar animates out before the board is
    /// cleared.
    /// </summary>
    public float outHideBoardDelayTime;

    /// <summary>
    /// Captured in Awake so alpha ramps keep the designer's RGB.
    /// </summary>
    private Color _initTextColor;
    /// <summary>
    /// Move count read once when jamming time starts; the moves still to be rewarded are this minus
    /// _bombReplaced.
    /// </summary>
    private int _totalMoveRemain;
    private int _bombReplaced;
    /// <summary>
    /// Set by the first PlayFadeOut and never cleared here, so later fades and skip clicks are
    /// ignored.
    /// </summary>
    private bool _fadeOut;

    #region public API

    public static LevelSkipBar Instance { get; private set; }

    public bool Skipped { get; private set; }

    #endregion

    // handle life cycle
    private void Awake()
    {
        Instance = this;
        // The bar stays hidden until OnJammingTimeStart passes its level check.
        content.SetActive(false);
        _initTextColor = text.color;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    // handle events

    public void OnClickSkip()
    {
        // Ignores a second click, and also any click once a fade-out has begun, including the one
        // from OnJammingTimeFinish.
        if (Skipped || _fadeOut) { return; }
        Skipped = true;
        PlayFadeOut();
        Hop.iTweenUtils.CreateTimeout(gameObject, outHideBoardDelayTime, () =>
        {
            // Runs after the bar has faded, when outHideBoardDelayTime has passed.
            OnSkipStart();
        });
    }

    private void OnSkipStart()
    {
        // get all need clear set
        List<ElementModel> bombs = GetRemainBombs();
        List<FlyingCashCmd> flyingCashCommands = Engine.Instance.Commander.GetNormalCommands<FlyingCashCmd>();

        // get all need clear rewards       
        int bombReward = GetRemainBombsReward(bombs);
        // Also calls EarlyDone on each command, so that cash is counted here rather than landing
        // on its own.
        int flyingCashReward = GetFlyingCashReward(flyingCashCommands);
        int movesRemain = GetRemainMoves();
        int toyReward = GetRemainMovesReward(movesRemain);
        // The skip gift is only drawn when unplayed moves remain, which also picks the tracking
        // type below.
        int skipGiftReward = movesRemain > 0 ? LevelSetConfig.Current.GetRandomSkipReward() : 0;
        int totalCoinReward = bombReward + flyingCashReward + toyReward + skipGiftReward;

        // add all rewards
        LevelTopBar.Current.CoinReward += totalCoinReward;

        // handle collect remain elements
        HandleCollect(bombs, movesRemain);

        // play clear animation
        HandleSkip();

        if (movesRemain > 0)
        {
            Tracker.Instance.TrackLevelSkipJammingTime(LevelSkipTimeType.SkipAutoClear);
        }
        else
        {
            Tracker.Instance.TrackLevelSkipJammingTime(LevelSkipTimeType.SkipFullClear);
        }
    }

    public void OnJammingTimeStart()
    {
        // Levels at or below SkipOpenLevel never show the bar, so Skipped stays false there.
        if (QuabeRex.Singleton<GameManager>.Instance.User.LevelStatus.Level <= LevelSetConfig.Current.SkipOpenLevel)
        {            
            return;
        }

        _totalMoveRemain = LevelController.Current.level.moves;
        PlayFadeIn();
        if (LevelRobot.IsSimulating())
        {
            // While the level robot is simulating it gets the chance to skip as well.
            LevelRobot.Instance.SimSkipJammingTime();
        }
        Tracker.Instance.TrackLevelSkipJammingTime(LevelSkipTimeType.ShowSkip);
    }

    public void OnJammingTimeFinish()
    {
        PlayFadeOut();
    }

    public void OnJammingBombReplacedOne()
    {
        // Shifts the next index into the jamming bomb order and lowers the remaining moves; see
        // GetRemainMovesReward.
        _bombReplaced++;
    }

    // handle panel behaviours

    private void HandleSkip()
    {
        // close all ui
        LevelTopBar top = LevelTopBar.Current;
        Hop.ExtensionComponent.SetActive(top, false);
        SettingsBar current = SettingsBar.Current;
        Hop.ExtensionComponent.SetActive(current, false);
        LevelController controller = LevelController.Current;
        Hop.ExtensionComponent.SetActive(controller.board, false);
        Hop.ExtensionComponent.SetActive(controller.uiEffectContainer, false);

        // hide current effect
        EffectController.Current.ForceHolderHide();

        // clear gameplay
        Engine.Instance.Commander.ForceClear();
        Engine.Instance.isStable = true;
    }

    /// <summary>
    /// Every handler reads the same covered-cell map, so a cell hit by several bombs is credited
    /// once.
    /// </summary>
    private void HandleCollect(List<ElementModel> bombRemains, int moveRemain)
    {
        Dictionary<int, CellModel> bombCoverCells = GetBombCoverCells(bombRemains);
        HandleJellyCollect(bombCoverCells);
        HandleBalloonCollect(moveRemain);
        HandleCarCollect(bombCoverCells);
        HandleBakeCollect(bombCoverCells);
        HandleInspirationCollect(bombCoverCells);
        HandleJuicerCollect(bombCoverCells);
    }

    private int GetRemainMoves()
    {
        // Clamped at zero: 5 moves with 2 bombs already placed gives 3, and 1 move with 3 placed
        // gives 0.
        return Mathf.Max(0, _totalMoveRemain - _bombReplaced);
    }

    // handle collect bubbles

    private void HandleJellyCollect(Dictionary<int, CellModel> bombCoverCells)
    {
        foreach (CellModel cell in bombCoverCells.Values)
        {
            if (cell.element.IsJellyOrMarkedJelly)
            {
                LevelController.Current.levelLog.AddJellyElimCount(cell.element.color);
            }
        }
    }

    private void HandleBalloonCollect(int moveRemain)
    {
        if (!QuabeRex.Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_Balloon_A, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            return;
        }

        // One event bomb is logged per remaining move, with no per-call check.
        for (int i = 0; i < moveRemain; i++)
        {
            LevelController.Current.levelLog.AddOneBombForEventCWithoutCheck();
        }
    }

    private void HandleCarCollect(Dictionary<int, CellModel> bombCoverCells)
    {
        if (!QuabeRex.Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.ToyCarEvent, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            return;
        }

        foreach (CellModel cell in bombCoverCells.Values)
        {
            // Only red jelly or marked-jelly elements count toward the toy car event.
            if (cell.element.IsJellyOrMarkedJelly && cell.element.color == ElementColor.Red)
            {
                LevelController.Current.levelLog.AddRedElementElimCount();
            }
        }
    }

    private void HandleBakeCollect(Dictionary<int, CellModel> bombCoverCells)
    {
        BakeActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BakeActivityController>(ActivityType.HappyCooking);
        // Returns early if the cooking activity has no controller or cannot award in the current
        // level.
        if (controller == null || !controller.IsCanGetAwardsInLevel(QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            return;
        }

        foreach (CellModel cell in bombCoverCells.Values)
        {
            if (cell.element.type == ElementType.BakeEventElement)
            {
                LevelController.Current.levelLog.CollectOneCake();
            }
        }
    }

    private void HandleInspirationCollect(Dictionary<int, CellModel> bombCoverCells)
    {
        foreach (CellModel cell in bombCoverCells.Values)
        {
            if (cell.element.hasInspiration)
            {
                LevelController.Current.levelLog.GotOneInInspiration();
            }
        }
    }

    private void HandleJuicerCollect(Dictionary<int, CellModel> bombCoverCells)
    {
    }

    // handle bombs

    private Dictionary<int, CellModel> GetBombCoverCells(List<ElementModel> bombs)
    {
        Dictionary<int, CellModel> coverCells = new Dictionary<int, CellModel>();
        // Colours already picked by earlier colour bombs in this pass, handed to GetMajorColor on
        // each later colour bomb.
        List<ElementColor> colorBombColor = new List<ElementColor>();
        List<CellModel> casts = new List<CellModel>();

        GridModel grid = LevelController.Current.level.currentGrid;
        foreach (ElementModel bomb in bombs)
        {
            if (!bomb.isBomb)
            {
                continue;
            }

            casts.Clear();
            switch ((BombType) bomb.subType)
            {
                case BombType.Color:
                    ElementColor color = Engine.Instance.GetMajorColor(colorBombColor);
                    if (color == ElementColor.Waiting)
                    {
                        // When no colour is returned against that list, the lookup is redone with
                        // no list and the result is not recorded.
                        color = Engine.Instance.GetMajorColor(null);
                    }
                    else
                    {
                        colorBombColor.Add(color);
                    }
                    List<ElementModel> colorElements = Engine.Instance.GetColorBombTargets(color, null);
                    foreach (ElementModel element in colorElements)
                    {
                        casts.Add(grid.GetCellAt(element.position));
                    }
                    break;
                case BombType.Cross:
                    // A cross made by a rainbow reaches 1 cell and otherwise 2, and the rainbow
                    // flag is passed through as the mojo argument.
                    int crossRange = bomb.isMadeByRainbow ? 1 : 2;
                    bool isMojo = bomb.isMadeByRainbow;
                    casts.AddRange(Engine.Instance.GetAdjacentCells(bomb.row, bomb.col, crossRange, 0, null, true, isMojo, 1));
                    break;
                case BombType.Square:
                    int range = 1;
                    bool mojo = false;
                    casts.AddRange(Engine.Instance.GetAdjacentCells(bomb.row, bomb.col, range, 0, null, true, mojo, 1));
                    break;
                case BombType.Horizontal:
                    // Horizontal and vertical bombs span the grid's whole active range along their
                    // row or column.
                    GridRange rowRange = grid.activeRange;
                    int minCol = rowRange.minCol;
                    int maxCol = rowRange.maxCol;
                    for (int col = minCol; col <= maxCol; col++)
                    {
                        casts.Add(grid.GetCellAt(bomb.row, col));
                    }
                    break;
                case BombType.Vertical:
                    GridRange colRange = grid.activeRange;
                    int minRow = colRange.minRow;
                    int maxRow = colRange.maxRow;
                    for (int row = minRow; row <= maxRow; row++)
                    {
                        casts.Add(grid.GetCellAt(row, bomb.col));
                    }
                    break;
                default:
                    break;
            }

            foreach (CellModel cell in casts)
            {
                if (cell == null || cell.element == null)
                {
                    continue;
                }

                // For example, row 3 and col 5 give 305; repeated keys are skipped so the first
                // cell found stays.
                int key = cell.row * 100 + cell.col;
                if (coverCells.ContainsKey(key))
                {
                    continue;
                }

                coverCells.Add(key, cell);
            }
        }

        return coverCells;
    }

    /// <summary>
    /// Scans the active range row by row and returns elements that are bombs or fish. Cells that
    /// are empty or carry an obstacle or plank are skipped.
    /// </summary>
    private List<ElementModel> GetRemainBombs()
    {
        List<ElementModel> bombs = new List<ElementModel>();

        GridModel grid = LevelController.Current.level.currentGrid;
        GridRange range = grid.activeRange;
        int minRow = range.minRow;
        int minCol = range.minCol;
        int maxRow = range.maxRow;
        int maxCol = range.maxCol;
        for (int row = minRow; row <= maxRow; row++)
        {
            for (int col = minCol; col <= maxCol; col++)
            {
                CellModel cell = grid.GetActiveCellAt(row, col);
                if (cell == null || !cell.HasElement() || cell.HasObstacle() || cell.HasPlank)
                {
                    continue;
                }

                if (!cell.element.isBomb && !cell.element.isFish)
                {
                    continue;
                }

                bombs.Add(cell.element);
            }
        }
        return bombs;
    }

    // handle rewards

    private int GetRemainBombsReward(List<ElementModel> bombRemains)
    {
        int reward = 0;
        foreach (ElementModel bomb in bombRemains)
        {
            // The reward is looked up by subType for each entry, fish included.
            reward += LevelSetConfig.Current.GetBombReward(bomb.subType);
        }
        return reward;
    }

    /// <summary>
    /// Prices each remaining move as the bomb it would have become, capped by the cells jamming
    /// time could still use. The type comes from the bomb order, offset by bombs already placed,
    /// and is Square once the order runs out. For example, with order [Horizontal, Vertical,
    /// Color], 2 placed, 3 moves and 5 cells, the moves price as Color, Square and Square.
    /// </summary>
    private int GetRemainMovesReward(int moveRemain)
    {
        // cal left change time reward
        int reward = 0;
        if (moveRemain > 0)
        {
            List<BombType> bombOrder = LevelSetConfig.Current.GetJammingBombOrder();
            List<CellModel> availableCells = LevelController.Current.GetAvailableJammingTimeCells();
            int num = Mathf.Min(moveRemain, availableCells.Count);
            for (int i = 0; i < num; i++)
            {
                BombType type = BombType.Square;
                if (i + _bombReplaced < bombOrder.Count)
                {
                    type = bombOrder[i + _bombReplaced];
                }
                reward += LevelSetConfig.Current.GetBombReward(type);
            }
        }
        return reward;
    }

    private int GetFlyingCashReward(List<FlyingCashCmd> flyingCashCommands)
    {
        int reward = 0;

        foreach (FlyingCashCmd cash in flyingCashCommands)
        {
            reward += cash.FLyingCashValue;
            cash.EarlyDone();
        }
        return reward;
    }

    // handle spine animations

    private void PlayFadeIn()
    {       
        content.SetActive(true);
        // The text starts hidden and is re-shown by SetTextAlpha once its alpha rises above zero.
        Hop.ExtensionComponent.SetActive(text, false);
        for (int i = 0, imax = Hop.ExtensionArray.Length(buttonSkeletons); i < imax; i++)
        {
            SpineUtil.PlayAnim(buttonSkeletons[i], "in");
            SpineUtil.AddAnim(buttonSkeletons[i], "still", true);
        }
        float textFadeTime = textFadeInTime.y - textFadeInTime.x;
        if (textFadeTime > 0)
        {
            System.Action onTextFadeInEnv = () =>
            {
                Hop.iTweenUtils.TickValue(this.gameObject, textFadeTime, 0, 1, SetTextAlpha, null);
            };
            Hop.iTweenUtils.CreateTimeout(gameObject, textFadeInTime.x, onTextFadeInEnv);
        }
    }

    private void PlayFadeOut()
    {
        if (_fadeOut)
        {
            return;
        }

        // Set before the visibility check, so a fade-out while the bar was never shown still
        // blocks later clicks.
        _fadeOut = true;
        if (!content.activeSelf)
        {
            return;
        }

        for (int i = 0, imax = Hop.ExtensionArray.Length(buttonSkeletons); i < imax; i++)
        {
            SpineUtil.PlayAnim(buttonSkeletons[i], "out");
        }
        System.Action onFadeOutEnv = () =>
        {
            content.SetActive(false);
        };
        Hop.iTweenUtils.CreateTimeout(gameObject, outTotalTime, onFadeOutEnv);
        float textFadeTime = textFadeOutTime.y - textFadeOutTime.x;
        if (textFadeTime > 0)
        {
            System.Action onTextFadeOutEnv = () =>
            {
                Hop.iTweenUtils.TickValue(gameObject, textFadeTime, 1, 0, SetTextAlpha, null);
            };
            Hop.iTweenUtils.CreateTimeout(gameObject, textFadeOutTime.x, onTextFadeOutEnv);
        }
    }

    private void SetTextAlpha(float alpha)
    {
        Color color = _initTextColor;
        color.a = alpha;
        text.color = color;
        // The text object is active only while it is visible, so at alpha 0 it is switched off.
        Hop.ExtensionComponent.SetActive(text, alpha > 0);
    }
}
