/*
 * Runs a color bomb as a timed command. It picks a color, then fires a laser from the bomb to each
 * element of that color, one per interval. After a delay it eliminates the hit cells: all at once,
 * or one per interval when the bomb was swapped with a complex piece. Update steps through phases
 * gated by flags (optional rainbow prop delay, trails, pre-elimination delay, elimination) and
 * resets its timer between them. Concurrent color bombs share static state: a running count that
 * spaces their laser depths, and a color list that keeps them from choosing the same color.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class ElimColorCmd : BaseCommand
{
    #region static
    /// <summary>
    /// Counts color bomb commands between Start and Done. Start turns it into a depth base for
    /// lasers so that bombs running together draw at different z. Reset clears it.
    /// </summary>
    public static int ColorBombRunningCount = 0;
    private class TrailInfo
    {
        public TrailInfo(GameObject trail, GameObject target)
        {
            Trail = trail;
            Target = target;
            isDone = false;
        }

        public GameObject Trail
        {
            get;
            set;
        }

        public GameObject Target
        {
            get;
            set;
        }

        public bool isDone
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Colors that color bombs choosing their own color must avoid: the level's element target
    /// colors plus colors already chosen by running bombs. Start adds to it, and OnTrailDone (or
    /// Start when there are no targets) removes the chosen color again.
    /// </summary>
    private static List<ElementColor> _exceptColors = new List<ElementColor>();
    #endregion


    protected GridModel _gridModel;
    protected Grid _gridView;
    protected CellModel _colorCell;
    protected Element _colorView;
    protected ElementModel _otherElem;            //爆炸物
    protected Element _otherView;
    /// <summary>
    /// Color bomb model and view made by the constructor at the bomb's position. The view carries
    /// the lasers and combo effects. The model is used as elimLocker to mark elements this command
    /// has claimed.
    /// </summary>
    protected ElementModel _effectElem;
    protected Element _effectView;
    protected int _row;
    protected int _col;
    protected ElementColor _targetColor;
    protected List<ElementModel> _targetElems;
    protected List<ElementModel> _lockedTargetElems;
    protected List<CellModel> _lockCells;
    protected List<GameObject> _effects;
    /// <summary>
    /// Reset at every phase change in Update, so each GameConfig delay is measured from the start
    /// of its own phase.
    /// </summary>
    protected float _timeCount;
    /// <summary>
    /// Next entry of _targetElems to consider for a laser. It also identifies the target in
    /// OnTrailFlyEnd, so entries must keep their positions while lasers fly.
    /// </summary>
    protected int _targetIndex;
    protected bool _isTrailDone;
    protected bool _isDelayDone;
    /// <summary>
    /// Set when the bomb was swapped with a complex piece; targets are then eliminated one per
    /// COLOR_TRIGGER_INTERVAL instead of together.
    /// </summary>
    protected bool _isElimOneByOne;
    protected float _elimTimeCount;
    private Dictionary<int, TrailInfo> _trails = new Dictionary<int, TrailInfo>();
    private CellModel _jamSourceCell;

    private bool _isColorProp;  //彩虹道具
    private bool _isColorPropDelayDone; //彩虹道具动画延迟完成
    /// <summary>
    /// PlayEffect sets this to 1.2 seconds for the prop, and Update sets it to -1 after Explode so
    /// the explosion fires once.
    /// </summary>
    private float _timeToExplodeForColorProp;   // 爆炸到特效彩虹的时间
     //!!!新逻辑！！！ 炸弹与爆竹交换后会产生一个新的MatchInfo，MatchInfo中的complex要呗依次等到位置上
    private List<MatchInfo> _bombsGen; 

    /// <summary>
    /// Lasers still in flight: StartTrailFly2 increments it and OnTrailFlyEnd decrements it. The
    /// trail phase ends only when it is back at zero after all targets were visited.
    /// </summary>
    private int _flyCount = 0;
    /// <summary>
    /// Depth of the next laser; it starts at minus the running count and grows by 0.01 per laser.
    /// </summary>
    private float _startTrailZ = 0;

    //!!!新逻辑！！！ 炸弹与爆竹交换后会产生一个新的MatchInfo，MatchInfo中的complex要呗依次等到位置上
    public ElimColorCmd(int row, int col, ElementColor color = ElementColor.None, bool isColorProp = false, List<MatchInfo> bombsGen = null)
    {
        // Grid model and view are read from the current level at construction time, not at Start.
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;

        // A new color bomb model and view stand in for the original piece at (row, col) for the
        // whole command; the original view is hidden below.
        _effectElem = ElementModel.CreateBomb(BombType.Color);
        _effectElem.SetPosition(row, col);
        _effectView = AssetUtility.CreateElement(_effectElem);
        _isColorProp = isColorProp;

		_colorCell = _gridModel.GetCellAt(row, col);
        if (_colorCell != null)
        {
            // Keeps pieces from dropping into the bomb's cell until Done removes this locker.
            _colorCell.AddOneDropLocker();
            _colorView = _gridView.GetElement(_colorCell.element);
            if (_colorView != null)
            {
                _colorView.gameObject.SetActive(false);
            }
        }

        // 如果是彩虹道具则隐藏 GameObject 本身，保留特效
        if (_isColorProp)
        {
            // Every child's Spine skeleton is made fully transparent here. OnColorPropAnimDone
            // fades it back in after GameConfig.COLOR_PROP_DELAY_TIME.
            foreach (Transform child in _effectView.transform)
            {
                var anim = child.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
                anim.Skeleton.A = 0;
            }
        }

        _gridView.AddItem(_effectView);
        EffectController.Current.gridEffectsHolder.AddChild(_effectView.transform, false);
        _row = row;
        _col = col;
        _targetColor = color;
        // With no color given, the cell's shown color is used. If that is also None, Start picks
        // one from the board.
        if (_targetColor == ElementColor.None)
        {
            CellModel cell = _gridModel.GetCellAt(row, col);
            if (cell != null)
            {
                _targetColor = cell.showedColor;
            }
        }

        // Source cell passed to every EliminateCell call this command makes.
        _jamSourceCell = _gridModel.GetCellAt(_row, _col);

        _bombsGen = bombsGen;   
        if(_bombsGen != null)
        {
            // For the magic mirror, the single expected MatchInfo is held back and eliminated in
            // StartEliminate. Otherwise each complex piece is registered as a delay-born element
            // under its fixed cell's element. StartEliminate looks it up when it eliminates that
            // element.
            if(_targetColor == ElementColor.MagicMirror)
            {
                if(_bombsGen.Count > 1)
                {
                    MTDebug.LogError("[DevA]彩色炸弹与爆竹交换，产生了一个以上的MatchInfo ！！！");
                }
            }
            else
            {
                for (int i = 0; i < _bombsGen.Count; i++)
                {
                    if (_bombsGen[i].complex != null)
                    {
                        Engine.Instance.AddDelayBornElement(_bombsGen[i].complexFixedCell.element, _bombsGen[i].complex);
                    }
                }
            }
        }
    }

    //彩虹道具空版
    public ElimColorCmd(ElementModel colorElem)
        : this(colorElem.row, colorElem.col)
    {
        // Prop variant: the bomb model marks itself as elimLocker and replaces the piece in its
        // cell, so the cell holds the command's bomb until EliminateSelf clears it.
        _colorView = _gridView.GetElement(colorElem);
        _colorView.gameObject.SetActive(false);
        _effectElem.elimLocker = _effectElem;
        CellModel colorCell = _gridModel.GetCellAt(_row, _col);
        colorCell.element = _effectElem;
    }

    public ElimColorCmd(ElementModel colorElem, ElementModel otherElem)
        : this(colorElem.row, colorElem.col, otherElem.color)
    {
        // Swap variant: the color to clear is the other piece's color. That piece is kept so Start
        // can add it to the targets.
        _colorView = _gridView.GetElement(colorElem);
        _colorView.gameObject.SetActive(false);
        _otherElem = otherElem;
        _otherView = _gridView.GetElement(_otherElem);
    }
    


    /// <summary>
    /// Clears the shared static state so nothing left by earlier commands carries into the next
    /// use.
    /// </summary>
    public static void Reset()
    {
        _exceptColors.Clear();
        ColorBombRunningCount = 0;
    }

    /// <summary>
    /// True only for a Bomb whose subtype is Horizontal, Vertical, Square or Cross. It drives
    /// target selection, effect choice and where the other piece is inserted among the targets.
    /// </summary>
    private bool IsOtherElemComplex
    {
        get
        {
            if (_otherElem == null)
            {
                return false;
            }
            var otherSubType = (BombType)_otherElem.subType;
            return _otherElem.type == ElementType.Bomb
                && (otherSubType == BombType.Horizontal || otherSubType == BombType.Vertical || otherSubType == BombType.Square || otherSubType == BombType.Cross);
        }
    }

    public override void Start()
    {
        base.Start();
        ColorBombRunningCount++;
        // Each running bomb gets its own negative starting depth; for example, the second
        // concurrent bomb starts at z = -2.
        _startTrailZ = -1 * ColorBombRunningCount;
        // The color is chosen from the board, excluding level target colors and colors taken by
        // running bombs, and the chosen color is reserved. If nothing is left, the major color is
        // taken with no exclusion and is not reserved.
        if (_targetColor == ElementColor.None)
        {
            LevelModel model = LevelController.Current.level;
            List<TargetModel> targets = model.targets;
            for (int i = 0; i < targets.Count; i++)
            {
                TargetModel target = targets[i];
                if (target.type == ItemType.Element && target.color != ElementColor.None)
                {
                    _exceptColors.Add(target.color);
                }
            }
            _targetColor = Engine.Instance.GetMajorColor(_exceptColors, IsOtherElemComplex);
            if (_targetColor != ElementColor.None)
            {
                _exceptColors.Add(_targetColor);
            }
            else
            {
                _targetColor = Engine.Instance.GetMajorColor(null, IsOtherElemComplex);
            }
        }
        // Targets are fetched once here; Update may extend the list later by passing it back to
        // the same call.
        _targetElems = Engine.Instance.GetColorBombTargets(_targetColor, null, IsOtherElemComplex);
        _lockedTargetElems = new List<ElementModel>(_targetElems.Count);
        _lockCells = new List<CellModel>(_targetElems.Count);
        int originTargetCount = _targetElems.Count;
        // The swapped piece joins the targets. A complex piece goes in at the index of the last
        // target whose row is not greater than its own, scanning from the end; for example, target
        // rows [0,2,2,5] and other row 3 give index 2, making [0,2,other,2,5]. Otherwise, or when
        // no such target exists, it goes first.
        if (_otherElem != null)
        {
			if (originTargetCount == 0) {
				_targetElems.Add (_otherElem);
			} else {
				int insertIndex = 0;
				if (IsOtherElemComplex) {
					for (int i = originTargetCount - 1; i >= 0; i--) {
						ElementModel e = _targetElems [i];
						if (e.row <= _otherElem.row) {
							insertIndex = i;
							break;
						}
					}
				}
				_targetElems.Insert (insertIndex, _otherElem);
			}
        }
        _effects = new List<GameObject>(1 + 2 * originTargetCount);
        _timeCount = 0;
        _targetIndex = 0;
        // Trails are skipped when the board had no targets of the color, even though the swapped
        // piece was just added.
        _isTrailDone = originTargetCount == 0;
        _flyCount = 0;
        _trails.Clear();
        _isDelayDone = false;
        _isElimOneByOne = false;
        // Only the rainbow prop starts with a pending delay.
        _isColorPropDelayDone = !_isColorProp;
        // With no trails, OnTrailDone never runs, so the reserved color is released here instead.
        if (originTargetCount == 0 && _exceptColors.Contains(_targetColor))
        {
            _exceptColors.Remove(_targetColor);
        }
        PlayEffect();
        
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _timeCount += deltaTime;

        // Phases run in order, each returning until its condition holds: prop delay, trails,
        // pre-elimination delay, then elimination.
        if (!_isColorPropDelayDone)
        {
            // Prop: the explosion fires once at 1.2 seconds. The prop's delay ends at
            // COLOR_PROP_DELAY_TIME, after which the timer restarts for the trail phase.
            if (_timeToExplodeForColorProp > 0 && _timeCount >= _timeToExplodeForColorProp)
            {
                Explode();
                _timeToExplodeForColorProp = -1;
            }
            if (_timeCount >= GameConfig.COLOR_PROP_DELAY_TIME)
            {
                OnColorPropAnimDone();
                _timeCount = 0;
            }
            return;
        }

        if (!_isTrailDone)
        {
            if (_targetIndex < _targetElems.Count)
            {
                // Time carries over between launches, so a long frame can start several lasers.
                // With an interval of 0.05 and 0.12 accumulated, two lasers start and 0.02
                // remains.
                while (_timeCount > GameConfig.COLOR_START_TRAIL_INTERVAL)
                {
                    TrailTargets();
                    if (_targetIndex == _targetElems.Count)
                    {                            
                        // After the last target, the list is passed back to pick up new pieces of
                        // the color. If it did not grow, the timer resets and later frames wait in
                        // the branch below for all flights to end.
                        Engine.Instance.GetColorBombTargets(_targetColor, _targetElems, IsOtherElemComplex);
                        if (_targetIndex == _targetElems.Count)
                        {
                            _timeCount = 0;
                            break;
                        }
                    }
                    _timeCount -= GameConfig.COLOR_START_TRAIL_INTERVAL;
                }
            }
            else if(_flyCount <= 0)
            {
                OnTrailDone();
                _timeCount = 0;
            }
            return;
        }

        if (!_isDelayDone)
        {
            if (_timeCount >= GameConfig.COLOR_DELAY_TIME)
            {
                _isDelayDone = true;
                _timeCount = 0;
                StartEliminate();
            }
            return;
        }

        // Complex partner: one target per COLOR_TRIGGER_INTERVAL, with leftover time kept, as in
        // the launch loop.
        if (_isElimOneByOne)
        {
            _elimTimeCount += deltaTime;
            while (_elimTimeCount > GameConfig.COLOR_TRIGGER_INTERVAL)
            {
                EliminateNext();
                if (_targetElems.Count == 0)
                {
                    break;
                }
                _elimTimeCount -= GameConfig.COLOR_TRIGGER_INTERVAL;
            }
        }

        // The timer restarted when elimination began, so the command ends at least 0.334 seconds
        // after that, and only once every target was consumed.
        if (_timeCount >= 0.334f && _targetElems.Count == 0)
        {
            Done();
        }
    }

    

    protected override void Done()
    {
        // Undoes Start's count and removes every drop locker taken by TrailTargets and the
        // constructor, so pieces can fall into those cells again.
        ColorBombRunningCount--;
        LevelController.Current.levelLog.bombExplode++;
        for (int i = 0; i < _lockCells.Count; i++)
        {
            _lockCells[i].RemoveOneDropLocker();
        }
        if (_colorCell != null)
        {
            _colorCell.RemoveOneDropLocker();
        }
        base.Done();
    }

    protected void PlayEffect()
    {
        // 根据参数播放特效，如果是彩虹道具则有一个特殊处理
        if (_isColorPropDelayDone == false)
        {
            this._timeToExplodeForColorProp = 1.2f;
        }
        else
        {
            Combine();
        }

        SoundManager.Instance.RainbowBombBoomStep("Combine");
    }

    // 播放将彩虹球和彩虹炸弹组合的动画
    protected void Combine()
    {
        // Hides the original piece and the bomb view's first child. Then plays two particle
        // effects and a Spine animation under the bomb view, choosing one set when the other piece
        // is complex and another otherwise.
        _colorView.gameObject.SetActive(false);
        _effectView.transform.GetChild(0).gameObject.SetActive(false);
        Vector3 pos = new Vector3(0, 0, 1);
        string comboEffect, comboEffect2;
		string materialPath;
        if (IsOtherElemComplex)
        {
            comboEffect = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_zhadan_1_a";
            comboEffect2 = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_zhadan_1_b";
            materialPath = "Effects/Spine/SpecialEffect/ColorBomb_zha";
        }
        else
        {
            comboEffect = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_1_a";
            comboEffect2 = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_1_b";
            materialPath = "Effects/Spine/SpecialEffect/ColorBomb_yuansu";
        }

        float timeGap = 0;
		_effects.Add(EffectController.Current.ShowEffectAndDestroy(comboEffect, pos, 0, timeGap, 1, _effectView.transform));
		_effects.Add(EffectController.Current.ShowEffectAndDestroy(comboEffect2, pos, 0, timeGap, 1, _effectView.transform));

        var comboSpine = EffectController.Current.ShowEffectAndDestroy(materialPath, pos, 0, timeGap, 1, _effectView.transform);
        // The Spine combo sits 0.1 lower in z than this command's first laser.
        comboSpine.transform.localPosition = new Vector3(0, 0, _startTrailZ - 0.1f);

        if (comboSpine != null)
        {
            _effects.Add(comboSpine);
            // The skin follows the other bomb's subtype; the switch covers the four subtypes
            // accepted by IsOtherElemComplex.
            if (IsOtherElemComplex)
            {
                var anim = comboSpine.GetComponent<Spine.Unity.SkeletonAnimation>();
                var skinName = string.Empty;
                switch ((BombType)_otherElem.subType)
                {
                    case BombType.Horizontal:
                        skinName = "heng";
                        break;
                    case BombType.Vertical:
                        skinName = "shu";
                        break;
                    case BombType.Cross:
                        skinName = "zhadan";
                        break;
                    case BombType.Square:
                        skinName = "shizi";
                        break;
                }
                anim.Skeleton.SetSkin(skinName);
            }
            comboSpine.ShowSpineAnim(IsOtherElemComplex ? "xuanzhuan" : "zhuanq", false, 0);
        }
    }

    // 彩虹道具动画播放完成
    protected void OnColorPropAnimDone()
    {
        // Lets Update move on to the trail phase, and fades the bomb's children back in from the
        // alpha 0 set by the constructor.
        this._isColorPropDelayDone = true;
        if (_effectView != null)
        {
            foreach (Transform child in _effectView.transform)
            {
                child.gameObject.RunAction(new MTSpineFadeIn(0.1f));
            }
        }
    }

    // 播放彩虹爆炸的动画
    protected void Explode()
    {
        if (_effectView == null)
        {
            return;
        }
        // The particle is placed at the bomb's position flattened to z 0 and, unlike the Combine
        // effects, is given no parent here.
        _effectView.ShowExplodeColor();
        Vector3 pos = _effectView.transform.localPosition;
        pos.z = 0;
        string effectName = "Effects/Particle/Color_ColorBomb_hop/";
        effectName += IsOtherElemComplex ? "ColorBomb_zhadan_4" : "ColorBomb_yuansu_4";
        EffectController.Current.ShowEffectAndDestroy(effectName, pos, 0, 1.6f, 1);
    }

    protected void TrailTargets()
    {
        if (_targetElems.Count == 0)
        {
            return;
        }
        // Launches at most one laser per call. Entries that are dead or claimed by another locker
        // are skipped but still advance _targetIndex, so they are not revisited.
        int numberToTrail = 1;
        while (numberToTrail > 0 && _targetIndex < _targetElems.Count)
        {
            var model = _targetElems[_targetIndex];
            if (!model.isDead && model.elimLocker == null)
            {
                // Claiming with _effectElem keeps other bombs from taking the element, and the
                // cell's drop locker holds it in place during the flight. StartEliminate and Done
                // undo both.
                model.elimLocker = _effectElem;
                StartTrailFly2(model);
                numberToTrail--;
                _lockedTargetElems.Add(model);
                CellModel cell = _gridModel.GetCellAt(model.position);
                cell.AddOneDropLocker();
                _lockCells.Add(cell);
                SoundManager.Instance.RainbowBombBoomStep("StartTrail");
            }
            _targetIndex++;
        }
    }

    protected void StartTrailFly2(ElementModel targetElem)
    {
        var target = _gridView.GetElement(targetElem);
        if (target == null)
        {
            return;
        }
        var targetElemObj = target.gameObject;
        if (targetElemObj == null)
        {
            return;
        }
        
        // The laser is parented to the bomb view, so its target vector is the target's position
        // relative to the bomb. Each laser gets a slightly higher z than the one before.
        var startPos = _effectView.transform.localPosition;
        var endPos = new Vector3(0, 0);
        var targetPos = targetElemObj.transform.localPosition;
        targetPos.x -= startPos.x;
        targetPos.y -= startPos.y;

        var obj = AssetUtility.InstantiatePrefab("Effects/Spine/SpecialEffect/SpineColorLaser", true, true, true);
        obj.transform.SetParent(_effectView.transform);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(0, 0, _startTrailZ);
        _startTrailZ += 0.01f;

        float flyTime = obj.GetComponent<SpineColorLaser>().StartFly(targetPos);

        _effects.Add(obj);
        _flyCount++;
        // After the laser's flight time, the target's view calls back with the current
        // _targetIndex. That index still points at this target because TrailTargets advances it
        // only after this call.
        targetElemObj.RunActions(new MTDelayTime(flyTime), new MTCallFuncO(OnTrailFlyEnd, _targetIndex));

        // 彩色炸弹交换爆炸物留的坑
        if (_otherElem != null && _otherElem.isBomb)
        {
            // For a swap with a bomb, the target counts toward level goals and collection events
            // already when its laser starts.
            LevelModel level = LevelController.Current.level;
            Element element = LevelController.Current.currGridView.GetElement(targetElem);
            if (element != null && targetElem.isMarkedJelly && element is ElementMarkedJelly)
            {
                ElementMarkedJelly markJelly = element as ElementMarkedJelly;
                if (markJelly != null)
                {
                    markJelly.TryCollectOriginal();
                }
            }

            if (level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)targetElem.type, targetElem.color) > 0)
            {
                int remainNumOfTarget = level.TryAddElimItemToTargets(ItemType.Element, (int)targetElem.type, targetElem.color);
                element.ShowCollectAnim(remainNumOfTarget);
            }
            Engine.Instance.AddCollectJellyForLawnmoverCmd(targetElem);
            Engine.Instance.AddCollectElementForPlank(targetElem);
        }
    }

    protected void OnTrailFlyEnd(System.Object targetIndex)
    {
        _flyCount--;
        // Position in _targetElems recorded when this laser started.
        int index = (int)targetIndex;
        if (_trails.ContainsKey(index))
        {
            _trails[index].isDone = true;
        }

        var targetModel = _targetElems[index];
        // With a complex partner, jelly, bake event and bomb targets become a new piece. A bomb
        // partner yields a bomb of its own subtype, or the target's subtype if the target is a
        // bomb; for non-bomb targets, a Horizontal or Vertical subtype is rerolled 50/50. A fish
        // partner yields a fish of the bomb's color.
        if (_otherElem != null && _otherElem.isComplex)
        {
            if(targetModel.IsJellyOrMarkedJelly || targetModel.type == ElementType.BakeEventElement || targetModel.type == ElementType.Bomb)
            {
                ElementModel complexModel = null;
                if (_otherElem.isBomb)
                {
                    var bombType = (BombType)_otherElem.subType;
                    if(targetModel.type == ElementType.Bomb)
                    {
                        bombType = (BombType)targetModel.subType;
                    }
                    else if(bombType == BombType.Horizontal || bombType == BombType.Vertical)
                    {
                        bombType = UnityEngine.Random.Range(0f, 1f) < 0.5f ? BombType.Horizontal : BombType.Vertical;
                    }
                    complexModel = ElementModel.CreateBomb(bombType);
                    complexModel.isMadeByRainbow = true;
                }
                else if (_otherElem.isFish)
                {
                    complexModel = ElementModel.CreateFish(_targetColor);
                }
                
                if (complexModel != null)
                {
                    LevelController.Current.OnCollectElementForCarEvent(targetModel);
                    LevelController.Current.OnCollectEleForInspiration(targetModel);
                    
                    Engine.Instance.ReplaceElementForBakeElement(targetModel, complexModel, true, true);
                    var complexView = _gridView.GetElement(complexModel);
                    EffectController.Current.ShowCollectBombEffetForActivity(complexView);
                    LevelController.Current.levelLog.AddOneBombForEventC();
                    // Writing the new piece into _targetElems makes the one-by-one elimination
                    // trigger it instead of the replaced element.
                    targetModel = complexModel;
                    _targetElems[index] = complexModel;
                }
            }
        }     
        Element targetView = _gridView.GetElement(targetModel);
        if (targetView != null) EffectController.Current.PlayComplexBornEffect(targetView);
        CellModel cell = _gridModel.GetCellAt(targetModel.row, targetModel.col);
		// Shake and hit particle only on cells with no obstacle, or an obstacle that lets
		// elimination pass, and only for non-bomb pieces.
		if (cell.obstacle == null || cell.obstacle.isPassElim) {
			if (!targetModel.isBomb && targetView != null) {
                targetView.ShowShakeAnim();  // 重复刷新动画状态，不然spine动画没播放
                Vector3 pos2 = new Vector3(0, 0, 0);
				string effectName2 = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_2";
				_effects.Add(EffectController.Current.ShowEffectAndDestroy(effectName2, pos2, 0, 0, 1, targetView.transform));
			}
		}
    }

    protected void OnTrailDone()
    {
        // Releases the reserved color so later bombs may choose it, then plays the explosion.
        if (_exceptColors.Contains(_targetColor))
        {
            _exceptColors.Remove(_targetColor);
        }
        _isTrailDone = true;
        Explode();
    }

    private void UpdateTrails()
    {
        foreach (var trailInfo in _trails.Values)
        {
            if (trailInfo.Trail == null || !trailInfo.isDone)
            {
                continue;
            }
            if (trailInfo.Target == null)
            {
                trailInfo.Trail.SetActive(false);
            }
            else
            {
                LaserRay trail = trailInfo.Trail.GetComponent<LaserRay>();
                trail.Progress = 1;
            }
        }
    }

    protected void DestroyEffects()
    {
        for (int i = 0, iMax = _effects.Count; i < iMax; i++)
        {
            var effect = _effects[i];
            if (effect != null)
            {
                EffectController.Current.DestroyEffect(effect, 1);
            }
        }
        _effects.Clear();
    }

    protected void StartEliminate()
    {
        // All laser and combo effects go first, then the bomb itself leaves the grid.
        DestroyEffects();
        SoundManager.Instance.RainbowBombBoomStep("StartEliminate");

        EliminateSelf();
        // No targets: the list is already empty, so Update ends the command after 0.334 seconds.
        if (_targetElems.Count == 0)
        {
            return;
        }
        // Only locks set by this command are cleared; elements claimed by other bombs keep theirs.
        for (int i = 0, iMax = _targetElems.Count; i < iMax; i++)
        {
            ElementModel model = _targetElems[i];
            if (model.elimLocker == _effectElem)
            {
                model.elimLocker = null;
            }
        }
        // Without a complex partner, every element that got a laser is eliminated now in one pass.
        // Targets never reached by a laser are dropped by the clear below.
        if (_otherElem == null || !_otherElem.isComplex)
        {
            for (int i = 0, iMax = _lockedTargetElems.Count; i < iMax; i++)
            {
                ElementModel target = _lockedTargetElems[i];
                CellModel cell = _gridModel.GetCellAt(target.row, target.col);
                // 这里的判断是因为和魔法镜子交换的时候，音效的方式会导致在这里再次消除了，这是为了不重复执行了
                if(_bombsGen != null && _targetColor == ElementColor.MagicMirror && _bombsGen.Count == 1 && _bombsGen[0].complex != null && _bombsGen[0].matchCells.Contains(cell))
                {
                    continue;
                }
                Engine.Instance.TryAddSideShake(cell.pos);
                int score = Engine.Instance.EliminateCell(cell, ElimSource.Bomb | ElimSource.ColorBomb, false, _jamSourceCell);
                Engine.Instance.SetCellRecvDelayTime(cell, GameConfig.ELIMINATE_TIME);
                EffectController.Current.ShowElimScore(cell.row, cell.col, score, _targetColor, 1);

                // A complex piece registered by the constructor for this element is placed into
                // its cell at once, and the cell is set to receive nothing more.
                ElementModel delayElem = Engine.Instance.GetDelayBornElement(target);
                if (delayElem != null)
                {
                    cell.ForbidToReceive();
                    delayElem.SetPosition(target.row, target.col);
                    var delayBornView = AssetUtility.CreateElement(delayElem);
                    _gridView.AddItem(delayBornView);
                    cell.element = delayElem;
                }
            }
            // !!! 新逻辑 !!! 魔法镜子魔法棒的时候，产生的MatchInfo中有复合道具，需要等位置到了才会一起爆炸
            if (_bombsGen != null && _targetColor == ElementColor.MagicMirror && _bombsGen.Count == 1 && _bombsGen[0].complex != null)
            {
                Engine.Instance.EliminateMatches(_bombsGen);
            }
            Engine.Instance.StartSideEliminate();
            Engine.Instance.StartSideShake();
            _targetElems.Clear();
            return;
        }
        // Complex partner: one target is eliminated now, and Update continues one per interval.
        _isElimOneByOne = true;
        _elimTimeCount = 0;
        EliminateNext();
    }

    protected void EliminateNext()
    {
        // Takes targets from the end of the list. Dead or still locked entries are discarded, and
        // the first live one is eliminated, so each call clears at most one cell.
        while (_targetElems.Count > 0)
        {
            int last = _targetElems.Count - 1;
            ElementModel target = _targetElems[last];
            _targetElems.RemoveAt(last);
            if (target.isDead || target.isElimLocked)
            {
                continue;
            }
            CellModel cell = _gridModel.GetCellAt(target.row, target.col);
            int score = Engine.Instance.EliminateCell(cell, ElimSource.Bomb | ElimSource.ColorBomb, false, _jamSourceCell);
            Engine.Instance.SetCellRecvDelayTime(cell, GameConfig.ELIMINATE_TIME);
            Engine.Instance.StartSideEliminate();
            EffectController.Current.ShowElimScore(cell.row, cell.col, score, _targetColor, 1);
            break;
        }
    }

    protected void EliminateSelf()
    {
        // The bomb view is destroyed first; with no original view there is nothing else to clean
        // up.
        _gridView.DestroyItem(_effectView);
        if (_colorView == null)
        {
            return;
        }
        CellModel selfCell = _gridModel.GetCellAt(_effectElem.row, _effectElem.col);
        // No partner: the bomb model is emptied and removed from its cell. Non-bomb partner: its
        // view is eliminated according to its kind. Bomb partner: nothing extra happens here.
        if (_otherElem == null)
        {
            _effectElem.elimLocker = null;
            _effectElem.hp = 0;
            selfCell.element = null;
        }
        else if (_otherElem.type != ElementType.Bomb)
        {
            Engine.Instance.StartSideEliminate();
            CellModel otherCell = _gridModel.GetCellAt(_otherElem.row, _otherElem.col);
            Engine.Instance.SetCellRecvDelayTime(otherCell, GameConfig.ELIMINATE_TIME);

            if(this._otherView is ElementKey)
            {
                // 钥匙色块必须有对应的钥匙，如果钥匙色块已经碎了，则钥匙色块也不会自动消除，需要手动呼叫 ElimColor
                Engine.Instance.ElimElementKey(this._otherView);
            }
            else if(this._otherView is ElementTrainTicket)
            {
                // 和钥匙一样，火车票也是，虽然它没有附属另一个播片
                Engine.Instance.ElimTrainTicket(this._otherView);
            }
            else if(this._otherView is ElementBakeEvent) // 烘焙积分
            {
                this._otherView.OnHPChange();
            }
            else
            {
                _gridView.DestroyItem(_otherView);
            }
        }
        // Refill of the bomb's cell waits ELIMINATE_TIME, then the original view is removed.
        Engine.Instance.SetCellRecvDelayTime(selfCell, GameConfig.ELIMINATE_TIME);
        _gridView.DestroyItem(_colorView);
    }
}
