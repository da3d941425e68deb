/*
 * Models one board element of a match-style game: its type, subtype, color, hit points, span and
 * the capability flags that board logic queries through the overridden properties. The constructor
 * runs a fixed pipeline. It stores the arguments, then ValidateBaseProperties fixes subtype and
 * color. InitProperties sets flags and max hp per type, ValidateProperties clamps hp and seeds
 * trigger countdowns and umbrella colors, then the name, receive delay and skin are set. Each
 * element also keeps a dictionary of position weights keyed by root cell for movement. Static
 * factories wrap common constructions, and ElimSource is a bit-flag set tested with Has.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;

/// <summary>
/// Bit flags naming what eliminated an element; Match is an alias of MATCH with the same value. ALL
/// = 255 sets bits 0 through 7 (RECEIVE to Piano), so Broom (bit 8) and Undefined (bit 9) are not
/// part of ALL.
/// </summary>
public enum ElimSource {
	None = 0,
	RECEIVE = 1 << 0,
	MATCH = 1 << 1,
	Match = MATCH,
	Side = 1 << 2,
	Bomb = 1 << 3,
	ColorBomb = 1 << 4,
	FireWork = 1 << 5,
	Lawnmower = 1 << 6,
	Piano = 1 << 7,

	ALL = 255,
	Broom = 1 << 8,
	Undefined = 1 << 9,
}

public static class ElimSourceExtension {
	/// <summary>
	/// True when any bit of flag is present in keys, so a multi-bit flag such as ALL matches on any
	/// overlap rather than requiring all bits. None always gives false. Example: keys = Match|Bomb
	/// = 2|8 = 10; Has(Bomb) gives 10 &amp; 8 = 8, which is true.
	/// </summary>
	public static bool Has(this ElimSource keys, ElimSource flag) {
		return (keys & flag) != 0;
	}
}

[System.Serializable]
public class ElementModel : ItemModel {
	//Base Properties
	[SerializeField]
	private ElementType _type;
	/// <summary>
	/// Meaning depends on _type. For Bomb it is read as a BombType: 1 horizontal, 2 vertical, 3
	/// square, 4 color, 5 dye, 6 cross. For Fish, 1 to 3 mirror the bomb shapes, Gift casts it to
	/// GiftType, and a Mushroom with a value above 0 counts as little.
	/// </summary>
	private int _subType = 0;
	[SerializeField]
	private ElementColor _color = ElementColor.None;
	private ElementColor _targetColor;
	private ElementColor _targetColor2;
	private int _targetNum = 0;
	private int _colorGroupId = 0;
	public bool hasInspiration;

	//Spec
	private bool _isTrigger = false;
	/// <summary>
	/// Only meaningful when _isTrigger; the triggerCD setter ignores writes otherwise, so it stays
	/// 0 for non-trigger elements.
	/// </summary>
	private int _triggerCD = 0;

	//Calculate
	private Dictionary<CellModel, int> _minPosWeights;

	//quest
	private bool _isHeavy =false;

	public bool recoverHp;
	public bool soundFlag;
	public bool isMoving = false;
	/// <summary>
	/// Created once in the constructor and exposed read-only, so callers mutate this same instance.
	/// </summary>
	private MoveInfo _moveInfo;
	public bool willElimGift = false;
	public bool isMadeByRainbow = false;
    private ElementModel _alternateElement = null;
    private Direction _direction = Direction.None;
    /// <summary>
    /// Set true in InitProperties for Lock, Umbrella, Table and Piano.
    /// </summary>
    public bool allowMultiSideElim = false;
    /// <summary>
    /// Both umbrella collections stay null unless the type is Umbrella, where InitUmbrella
    /// allocates them.
    /// </summary>
    private HashSet<ElementColor> _umbrellaColorsToGet = null;
    private List<ElementColor> _umbrellaColorsGot = null;
    private int _umbrellaColorsNum = 0;
    public bool notElim = false;
    private const string PRE_RES_PATH = "Level/Elements/Spine";
    
    /// <summary>
    /// Order of the init calls matters. ValidateBaseProperties may change _subType and _color
    /// before InitProperties reads _subType. ValidateProperties relies on _isSteady and _isTrigger
    /// set by InitProperties. CreateName must run after the color may have been forced to None.
    /// </summary>
    public ElementModel(ElementType type, int subType = 0, ElementColor color = ElementColor.None, 
		int hp = 1, int rowSpan = 1, int colSpan = 1, 
		ElementColor targetColor = ElementColor.None, ElementColor targetColor2 = ElementColor.None, int targetNum = 0, int colorId = 0,  Direction direction = Direction.None)
		//Element Properties
	{
		_type = type;
		_subType = subType;
		_color = color;
		_hp = hp;
		_rowSpan = rowSpan;
		_colSpan = colSpan;
		_targetColor = targetColor;
		_targetColor2 = targetColor2;
		_targetNum = targetNum;
		_colorGroupId = colorId;
	    _direction = direction;

        //other
        _moveInfo = new MoveInfo();

        hasInspiration = false;

		//Init
		ValidateBaseProperties();
		// Sets the type flags and _maxHp; ValidateProperties below reads _isSteady and _isTrigger
		// from here.
		InitProperties();
		ValidateProperties();
		// Cached so ToString does not rebuild it; the color setter refreshes it when the color
		// changes.
		_name = CreateName();

		// Per-type delay values for forbiddenRecieveDelayTime; types not listed keep whatever
		// value the base class gives the field.
		switch (type) {
		case ElementType.Table :
			forbiddenRecieveDelayTime = 0.65f;
			break;

		case ElementType.Piano : 
			// Added after ValidateProperties, so a Piano ends with one more hp than configured;
			// for example, hp 3 becomes 4.
			_hp += 1;
			forbiddenRecieveDelayTime = 0.65f;
			break;
		case ElementType.Door :
			// Door gets 1.3 + 0.2 = 1.5.
			forbiddenRecieveDelayTime = 1.3f+0.2f;
			break;
		case ElementType.Lawnmower:
			// Depends on direction: Down gives 0.3 + 0.8 = 1.1, any other direction gives 0.3 +
			// 0.334 = 0.634.
			forbiddenRecieveDelayTime = 0.3f+(direction == Direction.Down ? 0.8f :0.334f);
			break;
		case ElementType.RedCarpetRolls:
			forbiddenRecieveDelayTime = 0.7f;
			break;
		}

        // Runs last so the skin lookup sees the final type.
        InitSkinType();
	}

	public ElementModel(ElementConfig conf) :
		this(conf.type, conf.subType, conf.color,
			conf.hp, conf.rowSpan, conf.colSpan,
			conf.targetColor, conf.targetColor2, conf.targetNum, conf.colorGroupId, conf.direction) {
	}

	/// <summary>
	/// Rolls whether a plain or marked jelly carries inspiration. A probability at or below 0
	/// returns before clearing, so an earlier true value is kept. Otherwise the flag is cleared and
	/// set again only when the roll is at or under probability and the color sorts below Grey in
	/// the enum.
	/// </summary>
	public void RandomInspiration(float probability) {

		if (probability <= 0f) {
			return;
		}
		hasInspiration = false;

		float ran = MTRandom.GetRandomFloat(0f, 1f);
		if (ran <= probability && IsJellyOrMarkedJelly && color < ElementColor.Grey) {
			hasInspiration = true;
		}
	}

	public bool isHeavy{
		get{ return _isHeavy;}
	}

	public MoveInfo moveInfo {
		get { return _moveInfo; }
	}

	public ElementType type {
		get {
			return _type;
		}
		set{
			_type = value;
		}
	}

	public int subType {
		get {
			return _subType;
		}
		set {
			_subType = value;
		}
	}

    public Direction direction {
        get { return _direction; }
    }

    public ElementModel alternateElement {
        get { return _alternateElement; }
        set { _alternateElement = value;}
    }

    public HashSet<ElementColor> umbrellaColorsToGet {
        get { return _umbrellaColorsToGet;}
    }

    public List<ElementColor> umbrellaColorsGot {
        get { return _umbrellaColorsGot;}
    }

    public int umbrellaColorsNum {
        get { return _umbrellaColorsNum; }
        set { _umbrellaColorsNum = value; }
    }

    public ElementColor color {
		get { return _color; }
		set {
			// Skips equal values so the name is only rebuilt when the color really changes;
			// CreateName appends the color, so the cached name must follow it.
			if (_color == value) { return; }
			_color = value;
			_name = CreateName();
		}
	}

	public bool IsGridUnMasked {
		get {
			return type == ElementType.Fairy || type == ElementType.Lollipop || type == ElementType.FairyDestination;
		}
	}

	public bool isComplex {
		get { return _type == ElementType.Bomb || _type == ElementType.Fish; }
	}

	//Spec
	public bool isTrigger {
		get { return _isTrigger; }
	}

	/// <summary>
	/// Writes are dropped for non-triggers and for an unchanged value, so Eliminate's triggerCD--
	/// only counts down trigger elements.
	/// </summary>
	public int triggerCD{
		get {
			return _triggerCD;
		}
		set {
			if (_isTrigger && _triggerCD != value) {
				_triggerCD = value;
			}
		}
	}

	public bool isReadyToTrigger{
		// Ready once the countdown reaches 0 or goes below it, for example after enough Eliminate
		// calls drop it from 3 to 0.
		get{ return _isTrigger && _triggerCD <= 0; }
	}

	//elements
	public override bool isElimByMatch{
		// A little mushroom (Mushroom with subtype above 0) reports false here and in the movable,
		// swappable and bomb overrides, even though InitProperties sets those flags for every
		// Mushroom.
		get { return _isElimByMatch && !isLittleMushroom; }
	}
	public override bool isElimByBomb {
		get { return _isElimByBomb && !isLittleMushroom; }
	}
	public override bool isElimByFireWork {
		get { return _isElimByFireWork; }
	}
	public override bool isMovable {
		get { return _isMovable && !isLittleMushroom; }
	}
	public override bool isSideElimByMatch {
		// The getter is true if either the point or the match side flag is set. The setter writes
		// only the match flag, so assigning false still reads true when _isSideElimByPoint is set.
		get { return (_isSideElimByPoint || _isSideElimByMatch) && !isLittleMushroom; }
		set { _isSideElimByMatch = value; }
	}
	public override bool isSwappable { get {return _isSwappable && !isLittleMushroom;} }

	/// <summary>
	/// One hit: hp and trigger countdown each drop by one unless the element is invincible, in
	/// which case nothing changes.
	/// </summary>
	public void Eliminate() {
		if (!isInvincible) {
			hp--;
			triggerCD--;
		}
	}

	//Target
	public ElementColor targetColor {
		get { return _targetColor; }
	}
	public ElementColor targetColor2 {
		get { return _targetColor2; }
	}
	public int targetNum {
		get { return _targetNum; }
    }
    public int colorGroupId {
        get { return _colorGroupId; }
    }
    protected override void InitSkinType() {
        // Only types in the current level's skin list take the level's skin type; other types keep
        // the skin value they already had.
        if (ElementConfig.GetCurLevelSkinTypeList() != null && ElementConfig.GetCurLevelSkinTypeList().Contains(type)) {
            _levelSkinType = LevelController.Current.levelSkinType;
        }
    }

    //Initialize
    private void ValidateBaseProperties() {
		//Base
		if (_type == ElementType.Bomb && _subType == 0) {
			// A bomb created without a shape becomes horizontal (1) or vertical (2) with even
			// odds, using UnityEngine.Random rather than MTRandom.
			if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
				_subType = 1;
			} else {
				_subType = 2;
			}
		}
		switch (_type) {
		case ElementType.Bomb:
			// Color bombs always lose their color.
			if (_subType == 4) {
				_color = ElementColor.None;
			}
			// When HOP_TYPE is 0, square, cross, horizontal and vertical bombs are also made
			// colorless, so in that mode only dye bombs (5) and other subtypes keep a color.
			if (GameConfig.HOP_TYPE == 0) {
				if (_subType == 3 || _subType == 6) {
					_color = ElementColor.None;
				} else {
					if (_subType == 2 || _subType == 1) {
						_color = ElementColor.None;
					}
				}
			}
			break;
		case ElementType.Mushroom:
			_color = ElementColor.MushroomColor;
			break;
		case ElementType.Alternater:
			_color = ElementColor.None;
			break;
		}
	}

	/// <summary>
	/// Only sets flags to true and never clears them; ResetProperties clears the common flags first
	/// when this is re-run. Spans forced here for Treasure, Umbrella, Table, Piano and Door
	/// override the constructor's rowSpan and colSpan. _maxHp is then taken from GameConfig for the
	/// type and subtype.
	/// </summary>
	public void InitProperties() {
		switch (_type) {
		case ElementType.Jelly:
        case ElementType.Climber:
        case ElementType.Key:
		case ElementType.MarkedJelly:
			_isMatchElement = _isSwappable = _isMovable = _isElimByMatch = _isElimByBomb = _isSupportMoveToLawnmower = true;
			break;
		case ElementType.BakeEventElement:
			_isMatchElement = _isSwappable = _isMovable = _isElimByMatch = _isElimByBomb = true;
			break;
        case ElementType.WaterPot:
        case ElementType.Clock:
        case ElementType.Fish:
			_isMatchElement = _isSwappable = _isMovable = _isElimByMatch = _isElimByBomb = true;
			break;
		case ElementType.Bomb:
			_isSwappable = _isMovable = _isElimByBomb = true;
			if (_subType == 4) {
				// For color bombs, whether another bomb can set it off is taken from the current
				// level set config instead of always true.
				_isElimByBomb = LevelSetConfig.Current.IsColorBombTirggerByBomb;
			}
			break;
		case ElementType.CupCake:
		case ElementType.TrainTicket:
			_isSwappable = _isMovable = _isSideElimByMatch = _isElimByBomb = true;
			break;

		//Obstacles
		case ElementType.Button:
			_isSideElimByMatch = _isElimByBomb = _isBlockConveyor = true;
			break;
		case ElementType.Lock:
			_isSideElimByMatch = _isElimByBomb = _isBlockConveyor = true;
            allowMultiSideElim = true;
			break;
		case ElementType.Waffle:
		case ElementType.CottonCandy:
        case ElementType.AntiqueBox:
        case ElementType.Lamp:
			_isSideElimByMatch = _isElimByBomb = true;
			break;
		case ElementType.MiceBox:
			_isSideElimByMatch = _isElimByBomb = true;
			break;
		case ElementType.Treasure:
			_isSideElimByMatch = _isSideElimByPoint = _isElimByBomb = true;
			// Treasure always occupies 3x3 cells regardless of the configured span.
			_rowSpan = _colSpan = 3;
			break;
		case ElementType.Umbrella:
			_isSideElimByMatch =  _isElimByFireWork = true;
			_rowSpan = _colSpan = 2;
		    allowMultiSideElim = true;
			break;
		case ElementType.Table:
			_isSideElimByMatch = _isElimByBomb = true;
			_rowSpan = _colSpan = 2;
			allowMultiSideElim = true;
			break;
		case ElementType.Piano:
			_isSideElimByMatch = _isElimByFireWork = _isElimByBomb = true;
			_rowSpan = _colSpan = 2;
			allowMultiSideElim = true;
			break;
        case ElementType.HoneyJar:
            _isSwappable = _isMovable = _isSideElimByMatch = _isElimByBomb = true;
            // A honey jar with no subtype gets 1 for an even roll and 2 for an odd one.
            if (_subType == 0) _subType = MTRandom.GetRandomInt(0, 99) % 2 == 0 ? 1 : 2;
            break;
		case ElementType.MusicNote:
			_isExitable = _isSwappable = _isMovable = true;
			break;

		//Triggers
		case ElementType.JamJar:
			_isSteady = _isSideElimByMatch = _isSideElimByPoint = true;
			// The three trigger types are also steady, so ValidateProperties forces their hp to 1
			// and their countdown carries the real count.
			_isTrigger = true;
			break;
		case ElementType.PopcornBucket:
			_isSteady = _isSideElimByMatch = _isElimByBomb = true;
			_isTrigger = true;
			break;
		case ElementType.BubbleNozzle:
			_isSteady = _isSideElimByMatch = _isSideElimByPoint = true;
			_isTrigger = true;
			break;

		//Specs
		case ElementType.Gift:
			_isMatchElement = _isSwappable = _isMovable = _isElimByMatch = _isElimByBomb = true;
			break;
		case ElementType.FlyMob:
			_isElimByMatch = _isSideElimByMatch = _isElimByBomb = _isSwappable = true;
			break;
		case ElementType.FireWork:
			_isSideElimByMatch = _isElimByBomb = _isSwappable = _isMovable = true;
			break;
		//Clear
		case ElementType.Fairy:
			_isSideElimByMatch = _isElimByBomb = _isSideElimByPoint = _isSteady = true;
			break;
		case ElementType.AddStep:
			_isMovable = _isSideElimByMatch = _isElimByBomb = _isSwappable = true;
			break;
		case ElementType.Stone:
			_isElimByBomb = true;
			// Side elimination depends on hp at init time: hp 1 allows it, hp 2 does not. A later
			// ResetProperties re-evaluates this against the current _hp.
			_isSideElimByMatch = _hp <= 1;
			break;
		case ElementType.ColorCopier:
			_isElimByBomb = _isSideElimByMatch = _isSwappable = _isMovable = true;
			break;
		case ElementType.Alternater:
			_isSideElimByMatch  = _isElimByBomb = _isSwappable = _isMovable = true;
			// Subtype 0 alternaters are invincible, so Eliminate leaves them untouched.
			_isInvincible = subType == 0;
			break;
		case ElementType.Mushroom:
			_isMatchElement = _isSwappable = _isMovable = _isElimByMatch = _isElimByBomb = _isSideElimByMatch = true;
			break;
		case ElementType.EndlessWell:
			_isSteady = _isElimByBomb = _isSideElimByMatch = true;
			break;
        case ElementType.CuckooClock:
			_isElimByBomb = _isSideElimByMatch = true;
            break;
		case ElementType.Door:
			_rowSpan = _colSpan = 2;
			break;
		case ElementType.Statue :
			_isElimByBomb = true;
			break;
		case ElementType.Lawnmower:
			break;
		case ElementType.Telephone:
			_isSideElimByMatch = _isElimByBomb = true;
			break;
		case ElementType.RedCarpetRolls:
			_isSwappable = _isSideElimByMatch = _isElimByBomb = _isMovable = true;
			break;
		case ElementType.TrainStation:
			_isSteady = true;
			break;
		}

		_maxHp = GameConfig.GetMaxHP(_type, _subType);
		// Steady elements have a max hp of 1, whatever GameConfig returns.
		if (_isSteady) _maxHp = 1;
	}

	/// <summary>
	/// Clears the listed flags and re-applies InitProperties for the current type and subtype,
	/// which also recomputes _maxHp and spans. Flags outside this list, such as _isTrigger,
	/// _isElimByFireWork, _isInvincible and allowMultiSideElim, are not reset here.
	/// </summary>
	public void ResetProperties() {
		_isSteady = false;
		_isExitable = false;
		_isSwappable = false;
		_isMovable = false;
		_isMatchElement = false;
		_isElimByMatch = false;
		_isSideElimByMatch = false;
		_isSideElimByPoint = false;
		_isElimByBomb = false;
		_isElimOnUpDead = false;
		_isElimBySideElimUp = false;
		_isElimByMatchElimDown = false;
		_isElimBySideElimDown = false;
		_isCoverColor = false;
		_isBlockStripedBomb = false;
		_isPassElim = false;
		_isReverse = false;
		InitProperties();
	}

	/// <summary>
	/// preHp keeps the configured hp before clamping: square bombs and steady elements get 1,
	/// FlyMob gets 2. For triggers the countdown starts at the config max, but a configured hp of
	/// 100 or more encodes it directly. For example, hp 103 gives a countdown of 3, while hp itself
	/// was already forced to 1.
	/// </summary>
	private void ValidateProperties() {
		int preHp = _hp;
		if (isSquareBomb) _hp = 1;
		if (_isSteady) _hp = 1;
		if (_type == ElementType.FlyMob) _hp = 2;
		hp = _hp;
		if (_isTrigger) {
			ResetTriggerCD();
			if (preHp >= 100) {
				_triggerCD = preHp - 100;
			}
		}

        if (_type == ElementType.Umbrella) {
           // Umbrella hp is replaced by the number of colors it must collect.
           InitUmbrella();
        }
    }

    /// <summary>
    /// Starts from four base colors and adds more by subtype, so hp becomes 5 for subtypes 0 and 1,
    /// 6 for 2 and 3, 7 for 4 and 4 for any other value. _hp and _lastHp are written directly,
    /// overriding the hp assigned just before.
    /// </summary>
    private void InitUmbrella() {
        _umbrellaColorsGot = new List<ElementColor>();
        _umbrellaColorsToGet = new HashSet<ElementColor>();
        _umbrellaColorsToGet.Add(ElementColor.Red);
        _umbrellaColorsToGet.Add(ElementColor.Blue);
        _umbrellaColorsToGet.Add(ElementColor.Yellow);
        _umbrellaColorsToGet.Add(ElementColor.Green);

        switch (_subType) {
            case 0:
                _umbrellaColorsToGet.Add(ElementColor.Purple);
                break;
            case 1:
                _umbrellaColorsToGet.Add(ElementColor.Brown);
                break;
            case 2:
                _umbrellaColorsToGet.Add(ElementColor.Brown);
                _umbrellaColorsToGet.Add(ElementColor.Purple);
                break;
            case 3:
                _umbrellaColorsToGet.Add(ElementColor.Brown);
                _umbrellaColorsToGet.Add(ElementColor.Pink);
                break;
            case 4:
                _umbrellaColorsToGet.Add(ElementColor.Purple);
                _umbrellaColorsToGet.Add(ElementColor.Brown);
                _umbrellaColorsToGet.Add(ElementColor.Pink);
                break;
        }

        _lastHp = _hp = _umbrellaColorsToGet.Count;
    }

	//Types
	public bool isNormalJelly {
		// Excludes colorless jellies and any color at or beyond Grey in enum order.
		get { return _type == ElementType.Jelly && color != ElementColor.None && color < ElementColor.Grey; }
	}
	public bool isJelly { get { return _type == ElementType.Jelly; } }
	public bool isMarkedJelly { get { return _type == ElementType.MarkedJelly; } }
	public bool IsJellyOrMarkedJelly { get { return isJelly || isMarkedJelly; } }
	public bool isMusicNote {
		get { return _type == ElementType.MusicNote; }
	}
	public bool isWaffle {
		get { return _type == ElementType.Waffle; }
	}
	public bool isMiceHolder { get { return _type == ElementType.MiceBox; } }
	public bool isButton { get { return _type == ElementType.Button; } }


	public bool isBomb {
		get { return _type == ElementType.Bomb; }
	}
	public bool isCottonCandy {
		get { return _type == ElementType.CottonCandy; }
	}
    public bool isHoneyJar {
        get { return _type == ElementType.HoneyJar; }
    }

    public bool isHorizontalBomb {
		get { return _type == ElementType.Bomb && _subType == 1; }
	}
	public bool isVerticalBomb {
		get { return _type == ElementType.Bomb && _subType == 2; }
	}
	public bool isStripedBomb {
		get { return isHorizontalBomb || isVerticalBomb; }
	}
	public bool isSquareBomb {
		get { return _type == ElementType.Bomb && _subType == 3; }
	}
	public bool isCrossBomb {
		get { return _type == ElementType.Bomb && _subType == 6; }
	}

	public bool isGift {
		get { return _type == ElementType.Gift; }
	}

	public bool isColorBomb {
		get { return _type == ElementType.Bomb && _subType == 4; }
	}
	public bool isDyeBomb {
		get { return _type == ElementType.Bomb && _subType == 5; }
	}
	public bool isFlyMob {
		get { return _type == ElementType.FlyMob; }
	}
    public bool isFish {
        get { return _type == ElementType.Fish; }
    }
    public bool isHorizontalFish {
        get { return _type == ElementType.Fish && _subType == 1; }
    }
    public bool isVerticalFish {
        get { return _type == ElementType.Fish && _subType == 2; }
    }
    public bool isStripedFish {
        get { return isHorizontalFish || isVerticalFish; }
    }
    public bool isSquareFish {
        get { return _type == ElementType.Fish && _subType == 3; }
    }

    public bool isElementLock {
		get { return _type == ElementType.Lock; }
	}

	public bool isBook {
		get { return _type == ElementType.Book; }
	}

	public bool isAntiqueBox {
		get { return _type == ElementType.AntiqueBox; }
	}

	/// <summary>
	/// Subtype 0 is the regular mushroom; any higher subtype is treated as little and loses the
	/// match, move, swap and bomb flags through the overrides.
	/// </summary>
	public bool isLittleMushroom {
		get { return _type == ElementType.Mushroom && _subType > 0; }
	}

    public bool isUmbrella {
        get { return _type == ElementType.Umbrella; }
    }

    public bool isTable {
		get { return _type == ElementType.Table; }
	}

	public bool isPiano {
		get { return _type == ElementType.Piano; }
	}

    public bool isPillowBag {
        get { return _type == ElementType.PillowBag; }
    }


    /// <summary>
    /// Match elements qualify only with a color strictly above None and up to Color8; every Bomb
    /// qualifies, and anything else does not.
    /// </summary>
    public bool isSwappableWithColorBomb() {
		if (isMatchElement) {
			return color > ElementColor.None && color <= ElementColor.Color8;
		} else if(_type == ElementType.Bomb) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Check order decides the result. Non-swappable elements give None first, and Fish gives
	/// Normal before any bomb shape is checked. Color and dye bombs both give Color. FlyMob is
	/// caught as Invalid before the final isElimByMatch test, which it would otherwise pass.
	/// Example: swappable Jelly gives Normal, and Bomb subtype 3 gives Square.
	/// </summary>
	public ElementCombo combo {
		get {
			if (!_isSwappable) { return ElementCombo.None; }
			if (_type == ElementType.Fish) {
				return ElementCombo.Normal;
			}
			if (isStripedBomb) {
				return ElementCombo.Striped;
			}
			if (isSquareBomb) {
				return ElementCombo.Square;
			}
			if (isColorBomb) {
				return ElementCombo.Color;
			}
			if (isDyeBomb) {
				return ElementCombo.Color;
			}
			if (isFlyMob) {
				return ElementCombo.Invalid;
			}
			if (isCrossBomb) {
				return ElementCombo.Cross;
			}
			if (isElimByMatch) {
				return ElementCombo.Normal;
			}
			return ElementCombo.Invalid;
		}
	}

	public bool CanDyeing() {
		return isMatchElement;
	}

	public bool CanBubbleWrapped() {
		return _type == ElementType.Jelly || _type == ElementType.Bomb || _type == ElementType.Gift  || _type == ElementType.MusicNote || _type == ElementType.Fish;
	}

	//Calculte Position Weight
	//Key Value Foramt : CELL_ROOT_POS : POS_WEIGHT
	public void InitMinPosWeights(CellModel owner = null) {
		// Non-movable elements return without allocating or clearing, so their dictionary stays
		// null or keeps old entries. Otherwise the map is emptied and seeded with the owner's root
		// cell and its weight.
		if (!_isMovable) { return; }
		if (_minPosWeights == null) {
			_minPosWeights = new Dictionary<CellModel, int>();
		} else {
			_minPosWeights.Clear();
		}
		if (owner != null) {
			_minPosWeights.Add(owner.root, owner.posWeight);
		}
	}

	/// <summary>
	/// Exchanges the dictionary references between the two elements, so each keeps the weights the
	/// other had collected; nothing is copied.
	/// </summary>
	public void SwapMinPosWeights(ElementModel other) {
		Dictionary<CellModel, int> tmp = _minPosWeights;
		_minPosWeights = other._minPosWeights;
		other._minPosWeights = tmp;
	}

	public Dictionary<CellModel, int> MinPosWeight {
		get { return _minPosWeights; }
		set { _minPosWeights = value; }
	}

	/// <summary>
	/// Inserts or overwrites the weight under the owner's root cell. With no dictionary yet it goes
	/// through InitMinPosWeights, which records nothing for non-movable elements.
	/// </summary>
	public void UpdateMinPosWeight(CellModel owner) {

		if (_minPosWeights == null) {
			InitMinPosWeights(owner);
		} else {
			if (_minPosWeights.ContainsKey(owner.root)) {
				_minPosWeights[owner.root] = owner.posWeight;
			} else {
				_minPosWeights.Add(owner.root, owner.posWeight);
			}
		} 
	}

	/// <summary>
	/// A non-root cell is first mapped to its root, because weights are stored under root cells
	/// only. A missing dictionary or key gives -1.
	/// </summary>
	public int GetMinPosWeight(CellModel root) {
		if (root.root != root) {
			if (root.root == null) MTDebug.LogError(root.pos);
			root = root.root;
		}
		if (_minPosWeights != null && _minPosWeights.ContainsKey(root)) {
			return _minPosWeights[root];
		}

		return -1;
	}
	//Sep
	public static ElementModel CreateJelly(ElementColor color) {
		ElementModel ele = new ElementModel(ElementType.Jelly, color: color);
		return ele;
	}
	public static ElementModel CreateMarkedJelly(ElementColor color) {
		ElementModel ele = new ElementModel(ElementType.MarkedJelly, subType: 0, color: ElementColor.Red);
		return ele;
	}
	public static ElementModel CreatePopcorn() {
		// Popcorn is a purple Jelly; no separate element type is used.
		ElementModel ele = new ElementModel(ElementType.Jelly, subType: 0, color: ElementColor.Purple);
		return ele;
	}
	public static ElementModel CreateMarkedPopcorn() {
		ElementModel ele = new ElementModel(ElementType.MarkedJelly, subType: 0, color: ElementColor.Purple);
		return ele;
	}

	public static ElementModel CreateBomb(BombType type, ElementColor color = ElementColor.None) {
		// The bomb shape is passed as the integer subtype, which ValidateBaseProperties and
		// InitProperties then interpret.
		ElementModel ele = new ElementModel(ElementType.Bomb, subType: (int)type, color: color);
		return ele;
	}

	public static ElementModel CreateFish(ElementColor color, BombType type= BombType.None) {
		ElementModel ele = new ElementModel(ElementType.Fish, subType: (int)type, color: color);
		return ele;
	}

	public static ElementModel CreateWaffle(int hp) {
		ElementModel ele = new ElementModel(ElementType.Waffle, subType: 0, hp: hp);
		return ele;
	}

	public static ElementModel CreateMiceHolder(int hp) {
		ElementModel ele = new ElementModel(ElementType.MiceBox, subType: 0, hp: hp);
		return ele;
	}

	public static ElementModel CreateButtonElement(int hp, int id) {
        ElementModel ele = new ElementModel(ElementType.Button, subType: id, hp: hp);
		return ele;
	}

	public static ElementModel CreateAlternater(int subType) {
		ElementModel ele = new ElementModel(ElementType.Alternater, subType: subType);
		return ele;
	}

	public static ElementModel CreateCottonCandy() {
        ElementModel ele = new ElementModel(ElementType.CottonCandy, subType: 0);
		return ele;
	}

	public static ElementModel CreateCupCake() {
        ElementModel ele = new ElementModel(ElementType.CupCake, subType: 0);
		return ele;
	}

	public static ElementModel CreateTrainTicket() {
		ElementModel ele = new ElementModel(ElementType.TrainTicket, subType: 0);
		return ele;
	}

	public static ElementModel CreateGift(ElementColor color, GiftType type, int hp) {
        ElementModel ele = new ElementModel(ElementType.Gift, subType: (int)type, color: color, hp: hp);
		return ele;
	}

    public static ElementModel CreateHoneyJar(HoneyJarType type) {
        ElementModel ele = new ElementModel(ElementType.HoneyJar, subType: (int)type);
        return ele;
    }

	public static ElementModel CreateFlyMob(ElementColor color) {
		ElementModel ele = new ElementModel(ElementType.FlyMob, subType: 0, color: color);
		return ele;
	}

	public static ElementModel CreateFireWork(int fireWorkHp = 2) {
		// Firework hp defaults to 2.
		ElementModel ele = new ElementModel(ElementType.FireWork, subType: 0, hp: fireWorkHp);
		return ele;
	}

	public static ElementModel CreateCannonBall() {
		// Builds a red MusicNote element with subtype 0.
		ElementModel ele = new ElementModel(ElementType.MusicNote, subType: 0, color: ElementColor.Red);
		return ele;
	}

	public static ElementModel CreateMushroom() {
		ElementModel ele = new ElementModel(ElementType.Mushroom, subType: 0, color: ElementColor.None);
		return ele;
	}

	/// <summary>
	/// Sets the countdown to GameConfig's max hp for subtype 0 of the three trigger types; other
	/// types keep their current value.
	/// </summary>
	public void ResetTriggerCD() {
		switch (_type) {
		case ElementType.JamJar :
			_triggerCD = GameConfig.GetMaxHP(ElementType.JamJar, 0);
			break;
		case ElementType.PopcornBucket :
			_triggerCD = GameConfig.GetMaxHP(ElementType.PopcornBucket, 0);
			break;
		case ElementType.BubbleNozzle :
			_triggerCD = GameConfig.GetMaxHP(ElementType.BubbleNozzle, 0);
			break;
		}
	}

	/// <summary>
	/// Type name followed by a subtype name for bombs and gifts (skipped when None) and always for
	/// music notes, then the color unless None. Example: a red Jelly gives "JellyRed".
	/// </summary>
	private string CreateName() {
		string str = _type.ToString();
		switch (_type) {
		case ElementType.Bomb :
			BombType bombType = (BombType)_subType;
			if (bombType != BombType.None) {
				str += bombType.ToString();
			}
			break;

		case ElementType.MusicNote :
			MusicNoteType mNType = (MusicNoteType)_subType;
			str += mNType.ToString();
			break;
		case ElementType.Gift :
			GiftType gType = (GiftType)_subType;
			if (gType != GiftType.None) {
				str += gType.ToString();
			}
			break;
		}
		if (_color != ElementColor.None) {
			str += _color.ToString();
		}
		return str;
	}

	/// <summary>
	/// Only the Spoon prop is considered, and never on a dead element. The listed types accept it
	/// directly, some only in the given hp or subtype. Triggers still counting down accept it too.
	/// Otherwise it needs bomb elimination on a non-steady, non-invincible element.
	/// </summary>
	public override bool CanUseProp(PropsType propType) {
        if (propType == PropsType.Spoon && !isDead) {
			if (isColorBomb || type == ElementType.EndlessWell || type == ElementType.MusicNote
				|| type == ElementType.Alternater || type == ElementType.Umbrella || type == ElementType.Door
				|| type == ElementType.Lawnmower || type == ElementType.Telephone || (type == ElementType.Piano && hp > 1) || (type == ElementType.TrainCarriage && subType == 1) ||(type == ElementType.Lamp && hp != 1) || type == ElementType.PillowBag)
				{
				return true;
			}
			if (_isTrigger && !isReadyToTrigger) {
				return true;
			}
			if (isElimByBomb && !isSteady && !isInvincible) {
				return true;
			}
        }
		return false;
	}

	public override string ToString() {
		// Format is name, then row_col, then rowSpan_colSpan; for example, "JellyRed:
		// [3_4],[1_1]".
		return _name + ": [" + _row + "_" + _col + "],[" + _rowSpan + "_" + _colSpan + "]"; 
	}

	/// <summary>
	/// True only when the cell is non-null and holds a RedCarpetRolls as its visible element.
	/// </summary>
	public static bool VerifyRedCarpetRollsFilter(CellModel cellModel) {
		if(cellModel!=null && cellModel.HasElement() && cellModel.element.type==ElementType.RedCarpetRolls){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Like the filter above, but also matches a RedCarpetRolls stored as the cell's hidden
	/// element.
	/// </summary>
	public static bool VerifyRedCarpetRollsFilterWithContainer(CellModel cellModel) {
		if(cellModel!=null){
			if((cellModel.HasElement() && cellModel.element.type==ElementType.RedCarpetRolls) || (cellModel.hidenElement!=null && cellModel.hidenElement.type==ElementType.RedCarpetRolls)){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Type name, plus the skin name unless Normal, appended straight onto PRE_RES_PATH. For
	/// example, a normal-skin Jelly gives "Level/Elements/SpineJelly". TrainCarriage subtypes 0 and
	/// 1 add "_Head", others "_Tail". TrainStation subtypes 1, 2 and 3 add Left, Up and Right, and
	/// any other subtype falls back to Down.
	/// </summary>
	public string GetResPath() {
		string str = type.ToString();
		if(levelSkinType != LevelSkinType.Normal){
			str += levelSkinType.ToString();
		}
		if(type == ElementType.TrainCarriage){
			if(subType == 1 || subType == 0){
				return PRE_RES_PATH+str +"_Head";
			}else{
				return PRE_RES_PATH+str +"_Tail";
			}
		}
		if (type == ElementType.TrainStation) {
			if (subType == 1) {
				return PRE_RES_PATH + str + "_Left";
			} else if (subType == 2) {
				return PRE_RES_PATH + str + "_Up";
			} else if (subType == 3) {
				return PRE_RES_PATH + str + "_Right";
			}
			return PRE_RES_PATH + str + "_Down";
		}
		return PRE_RES_PATH+str;
	}
    /// <summary>
    /// Only plain jellies and bake event elements take part in a shuffle.
    /// </summary>
    public bool canShuffle{
        get {
            return isJelly || type == ElementType.BakeEventElement;
        }
    }
}
