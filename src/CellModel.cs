using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of a grid and its layers, from the bottom up: background rug (dye rug), conveyor and
/// road node, addition (tiles, ice layer, red carpet), element, obstacle (chain, container,
/// bubble, ice block …), curtain and plank over a block of cells, collection (mice, antiques).
/// A cell is also a link of a stream: elements flow from prev to next in its direction, from the
/// generators at the heads to the tails. Whether it takes an element in is its receive mode and
/// its drop and receive lockers.
/// </summary>
public class CellModel
{
    private int _row;
    private int _col;

    private ElementModel _element;
    private ObstacleModel _obstacle;
    private AdditionModel _addition;
    private Conveyor _conveyor;
    private DyeRug _dyeRug;
    private RoadNodeModel _roadNodeModel;
    private CurtainModel _curtain;
    private PlankModel _plank;

    private CellReceiveMode _receiveMode = CellReceiveMode.Allowable;
    private int _dropLockers;
    private int _recieveLockers;
    private bool _dropHeld;
    private bool _recieveHeld;

    private Vector2 _rawDirection;
    private List<CellModel> _canBeCrossedCells;

    public bool enable;
    public bool isShaft;
    public bool isFill;
    public bool isExit;
    public bool hasJam;
    public int generatorId;
    public bool generatorEnable;
    public int teleporterId;
    public bool couldBeCross;
    public bool hasSoundFlag;

    // stream
    public Vector2 direction;
    public Vector2 inDirection = Vector2.zero;
    public CellModel prev;
    public CellModel next;
    public CellModel root;
    public List<CellModel> sidePrevs;
    public List<CellModel> affectedNextHeadCells = new List<CellModel>();
    public int posWeight;

    public CollectionModel collectionModel;
    public MouseState MouseState = MouseState.Empty;

    public CellModel(int row, int col, CellConfig conf)
    {
        _row = row;
        _col = col;

        enable = conf.enable;
        isShaft = conf.isShaft;
        isFill = conf.isFill;
        isExit = conf.isExit;
        hasJam = conf.hasJam;
        generatorId = conf.generatorId;
        generatorEnable = generatorId >= 0;
        teleporterId = conf.teleporterId;
        couldBeCross = false;
        _rawDirection = conf.direction;
        direction = isFill ? _rawDirection * -1f : _rawDirection;

        if (conf.element != null && conf.element.type != ElementType.None)
        {
            ElementModel elem = new ElementModel(conf.element);
            elem.SetPosition(row, col);
            _element = elem;
        }
        if (conf.obstacle != null && conf.obstacle.type != ObstacleType.None)
        {
            _obstacle = new ObstacleModel(conf.obstacle);
            _obstacle.SetPosition(row, col);
            // a container holds the cell's element hidden until it breaks
            if (_obstacle.type == ObstacleType.Container)
            {
                _obstacle.hidenElement = _element;
                _element = null;
            }
        }
        if (conf.addition != null && conf.addition.type != AdditionType.None)
        {
            _addition = AdditionModel.Factory.Create(conf.addition);
            if (_addition != null)
            {
                _addition.SetPosition(row, col);
                _addition.cellModel = this;
            }
        }
        if (conf.conveyor != null && conf.conveyor.outDirection != Vector2.zero)
        {
            _conveyor = new Conveyor(conf.conveyor);
            _conveyor.SetPosition(row, col);
        }
        if (conf.dyeRug != null && conf.dyeRug.color != ElementColor.None)
        {
            _dyeRug = new DyeRug(conf.dyeRug);
            _dyeRug.SetPosition(row, col);
        }
        if (conf.roadNode != null && (conf.roadNode.exitSide != RoadNodeModel.NextRoadNodeDirection.None || conf.roadNode.entrySide != RoadNodeModel.NextRoadNodeDirection.None))
        {
            _roadNodeModel = new RoadNodeModel(conf.roadNode, conf.cameraMoveToId);
            _roadNodeModel.SetPosition(row, col);
        }
        if (conf.curtain != null)
        {
            _curtain = new CurtainModel(conf.curtain, row, col);
            isCellInCurtainLeftCornor = true;
        }
        if (conf.plank != null && conf.plank.Capacity > 0)
        {
            _plank = new PlankModel(conf.plank, row, col);
            isCellInPlankLeftCornor = true;
        }
    }

    #region position

    public int row { get { return _row; } }
    public int col { get { return _col; } }

    public GridPosition pos
    {
        get { return new GridPosition(_row, _col); }
    }

    public override string ToString()
    {
        return string.Format("[Cell ({0},{1}) {2}]", _row, _col, _element != null ? _element.ToString() : "empty");
    }

    #endregion

    #region layers

    public ElementModel element
    {
        get { return _element; }
        set { _element = value; }
    }

    public ObstacleModel obstacle
    {
        get { return _obstacle; }
        set { _obstacle = value; }
    }

    public AdditionModel addition
    {
        get { return _addition; }
        set { _addition = value; }
    }

    public Conveyor conveyor
    {
        get { return _conveyor; }
    }

    public DyeRug dyeRug
    {
        get { return _dyeRug; }
        set { _dyeRug = value; }
    }

    public RoadNodeModel roadNodeModel
    {
        get { return _roadNodeModel; }
        set { _roadNodeModel = value; }
    }

    public CurtainModel Curtain
    {
        get { return _curtain; }
        set { _curtain = value; }
    }

    public PlankModel Plank
    {
        get { return _plank; }
        set { _plank = value; }
    }

    /// <summary>Only the top-left cell of a curtain holds its view.</summary>
    public bool isCellInCurtainLeftCornor;

    /// <summary>Only the top-left cell of a plank holds its view.</summary>
    public bool isCellInPlankLeftCornor;

    public bool HasCurtain
    {
        get { return _curtain != null; }
    }

    public bool HasPlank
    {
        get { return _plank != null; }
    }

    public bool HasElement()
    {
        return _element != null;
    }

    public bool HasObstacle()
    {
        return _obstacle != null;
    }

    public bool HasAddition()
    {
        return _addition != null;
    }

    public bool HasChain()
    {
        return _obstacle != null && _obstacle.type == ObstacleType.Chain;
    }

    public bool HasContainer()
    {
        return _obstacle != null && _obstacle.type == ObstacleType.Container;
    }

    /// <summary>A container that the level gave an element to hide (one of those the targets are spread over).</summary>
    public bool HasRandomContainer()
    {
        return HasContainer() && _obstacle.hidenElement != null;
    }

    public bool HasConveyor()
    {
        return _conveyor != null;
    }

    public bool HasDyeRug()
    {
        return _dyeRug != null;
    }

    public bool HasRoadNode()
    {
        return _roadNodeModel != null;
    }

    public bool HasGenerator()
    {
        return generatorId >= 0;
    }

    public bool HasCollection()
    {
        return collectionModel != null;
    }

    public bool HasMice
    {
        get { return collectionModel != null && collectionModel.type == CollectionType.Mice; }
    }

    /// <summary>
    /// A cell whose element cannot leave it: a chain holds it, a closed curtain or a plank covers it.
    /// </summary>
    public bool HasDeadLock
    {
        get
        {
            return HasChain() || (HasCurtain && !_curtain.isOpen) || (_obstacle != null && _obstacle.type == ObstacleType.IceBlock);
        }
    }

    /// <summary>A background layer that a red carpet cannot roll over: a dye rug or a conveyor.</summary>
    public bool HasBackground
    {
        get { return _dyeRug != null || _conveyor != null; }
    }

    public void AddElement(ElementModel elem)
    {
        _element = elem;
        if (elem != null)
        {
            elem.SetPosition(_row, _col);
            if (_receiveMode == CellReceiveMode.Waiting)
            {
                _receiveMode = CellReceiveMode.Allowable;
            }
        }
    }

    public void RemoveElement()
    {
        _element = null;
    }

    /// <summary>
    /// Puts elem in the cell (or empties it with null) without moving it; the cell a moving element
    /// passes through takes it on the way.
    /// </summary>
    public void ReplaceElement(ElementModel elem)
    {
        _element = elem;
    }

    public void AddObstacle(ObstacleModel obstacle)
    {
        _obstacle = obstacle;
        if (obstacle != null)
        {
            obstacle.SetPosition(_row, _col);
        }
    }

    public void RemoveObstacle()
    {
        _obstacle = null;
    }

    public void RemovePlank()
    {
        _plank = null;
        isCellInPlankLeftCornor = false;
    }

    /// <summary>The element the cell's container shows when it breaks.</summary>
    public ElementModel hidenElement
    {
        get { return _obstacle != null ? _obstacle.hidenElement : null; }
    }

    public void SetContainerHiddedElement(ElementModel elem)
    {
        if (_obstacle != null)
        {
            _obstacle.hidenElement = elem;
        }
    }

    /// <summary>
    /// Counts the layers left to clear in the cell (obstacle, addition) for the level log.
    /// </summary>
    public void GetLayerInfo(ref int layer, ref bool hasObstacle)
    {
        if (_obstacle != null)
        {
            layer += _obstacle.hp;
            hasObstacle = true;
        }
        if (_addition != null)
        {
            layer += _addition.hp;
            hasObstacle = true;
        }
    }

    #endregion

    #region rules

    /// <summary>A cell that is in the board (enabled and not a shaft that only passes elements).</summary>
    public bool available
    {
        get { return enable && !isShaft; }
    }

    private bool isCovered
    {
        get { return (HasCurtain && !_curtain.isOpen) || (_plank != null); }
    }

    /// <summary>The colour that shows: an obstacle that covers the colour hides the element's.</summary>
    public ElementColor showedColor
    {
        get
        {
            if (_element == null || _element.isDead)
            {
                return ElementColor.None;
            }
            if (_obstacle != null && _obstacle.isCoverColor)
            {
                return ElementColor.None;
            }
            return _element.color;
        }
    }

    /// <summary>
    /// The element can be part of a match: a live matching element that is not moving, not under
    /// a colour-covering obstacle or a closed curtain.
    /// </summary>
    public bool matchable
    {
        get
        {
            if (!available || _element == null || _element.isDead || _element.isMoving)
            {
                return false;
            }
            if (!_element.isMatchElement || _element.color == ElementColor.None)
            {
                return false;
            }
            if (_obstacle != null && _obstacle.isCoverColor)
            {
                return false;
            }
            return !(HasCurtain && !_curtain.isOpen);
        }
    }

    public string GetMatchKey()
    {
        return matchable ? ((int)_element.color).ToString() : string.Empty;
    }

    public bool CanMatch(CellModel other)
    {
        return other != null && matchable && other.matchable && _element.color == other._element.color;
    }

    /// <summary>
    /// The player may swap this cell: a live swappable element that no obstacle holds (unless the
    /// obstacle moves with it), not covered, not moving.
    /// </summary>
    public bool swapable
    {
        get
        {
            if (!available || _element == null || _element.isDead || _element.isMoving || !_element.isSwappable)
            {
                return false;
            }
            if (_obstacle != null && !_obstacle.isSwappable)
            {
                return false;
            }
            return !isCovered;
        }
    }

    /// <summary>Something in the cell can be eliminated.</summary>
    public bool eliminateable
    {
        get
        {
            if (!available)
            {
                return false;
            }
            return (_element != null && !_element.isDead) || _obstacle != null || _addition != null;
        }
    }

    public bool isElimByBomb
    {
        get
        {
            if (_obstacle != null)
            {
                return _obstacle.isElimByBomb;
            }
            return _element != null && _element.isElimByBomb;
        }
    }

    /// <summary>How soon a bomb in the cell goes off when the board's bombs go off in turn: colour bombs first, square ones last.</summary>
    public int weight
    {
        get
        {
            if (_element == null || !_element.isBomb)
            {
                return 0;
            }
            BombPriority priority;
            switch ((BombType)_element.subType)
            {
                case BombType.Color:
                    priority = BombPriority.Color;
                    break;
                case BombType.Cross:
                    priority = BombPriority.Cross;
                    break;
                case BombType.Square:
                    priority = BombPriority.Square;
                    break;
                default:
                    priority = BombPriority.Straight;
                    break;
            }
            return 5 - (int)priority;
        }
    }

    public bool isBlockStripedBomb
    {
        get { return _element != null && _element.isBlockStripedBomb; }
    }

    public bool CanUseProp(PropsType propType)
    {
        if (!available || isCovered)
        {
            return false;
        }
        if (propType == PropsType.Spoon)
        {
            if (_obstacle != null)
            {
                return _obstacle.CanUseProp(propType);
            }
            if (_element != null)
            {
                return _element.CanUseProp(propType);
            }
            return _addition != null && _addition.CanUseProp(propType);
        }
        return swapable;
    }

    /// <summary>The glove may move this cell's element to a neighbour.</summary>
    public bool HasCellCanSwapByGlove()
    {
        return swapable;
    }

    /// <summary>The cell is the top-left (anchor) cell of a large element.</summary>
    public bool IsBigElementCellAnchor()
    {
        return _element != null && _element.isRanged && _element.row == _row && _element.col == _col;
    }

    public bool HasTriggerableBomb()
    {
        return _element != null && !_element.isDead && _element.type == ElementType.Bomb;
    }

    /// <summary>A bubble may be put on the cell: a movable element and no obstacle.</summary>
    public bool CanBubbled
    {
        get { return available && _obstacle == null && _element != null && _element.isMovable && !isCovered; }
    }

    /// <summary>Jam may spread into the cell.</summary>
    public bool CanJam
    {
        get { return available && !hasJam; }
    }

    /// <summary>A mouse may hide in the cell: an enabled cell with nothing over the element.</summary>
    public bool CanHideMice()
    {
        return available && !isCovered && _obstacle == null && (collectionModel == null || collectionModel.type == CollectionType.Mice);
    }

    /// <summary>A new mouse may come to the cell: it may hide there and no other collection is in it.</summary>
    public bool CanHideNewMice()
    {
        return CanHideMice() && collectionModel == null && MouseState != MouseState.MouseMoving;
    }

    #endregion

    #region receive

    public bool isAllowReceive
    {
        get { return _receiveMode == CellReceiveMode.Allowable; }
    }

    public bool isWaitReceive
    {
        get { return _receiveMode == CellReceiveMode.Waiting; }
    }

    /// <summary>Locked by a locker count or held shut outright (a ship sailing through).</summary>
    public bool isReciveLocked
    {
        get { return _recieveLockers > 0 || _recieveHeld; }
        set { _recieveHeld = value; }
    }

    public bool isDropLocked
    {
        get { return _dropLockers > 0 || _dropHeld; }
        set { _dropHeld = value; }
    }

    public void AllowToReceive()
    {
        _receiveMode = CellReceiveMode.Allowable;
    }

    public void ForbidToReceive()
    {
        _receiveMode = CellReceiveMode.Forbidden;
    }

    public void WaitToReceive()
    {
        _receiveMode = CellReceiveMode.Waiting;
    }

    /// <summary>
    /// When the board settles, a cell that only waited for an element that never came takes
    /// elements again; a forbidden one stays forbidden while it still holds an element.
    /// </summary>
    public void ResetCellReceiveModeOnStable()
    {
        if (_receiveMode == CellReceiveMode.Waiting || _element == null)
        {
            _receiveMode = CellReceiveMode.Allowable;
        }
    }

    public void AddOneDropLocker()
    {
        _dropLockers++;
    }

    public void RemoveOneDropLocker()
    {
        if (_dropLockers > 0)
        {
            _dropLockers--;
        }
    }

    public void AddOneRecieveLocker()
    {
        _recieveLockers++;
    }

    public void RemoveOneRecieveLocker()
    {
        if (_recieveLockers > 0)
        {
            _recieveLockers--;
        }
    }

    #endregion

    #region stream

    public Vector2 rawDirection
    {
        get { return _rawDirection; }
    }

    public bool isTeleporter
    {
        get { return teleporterId != 0; }
    }

    /// <summary>Teleporter entrances have a positive id, their exits the same id negated.</summary>
    public bool isInTeleporter
    {
        get { return teleporterId > 0; }
    }

    public bool isOutTeleporter
    {
        get { return teleporterId < 0; }
    }

    public bool IsMatchedTeleporter(CellModel other)
    {
        return other != null && isTeleporter && other.isTeleporter && teleporterId == -other.teleporterId;
    }

    public void ChangeDirection(Vector2 newDirection)
    {
        direction = newDirection;
        if (_rawDirection == Vector2.zero)
        {
            _rawDirection = isFill ? newDirection * -1f : newDirection;
        }
    }

    public void SetNext(CellModel nextCell, List<CellModel> canBeCrossedCells)
    {
        next = nextCell;
        _canBeCrossedCells = canBeCrossedCells;
    }

    public int CanBeCrossedCellsCount()
    {
        return _canBeCrossedCells != null ? _canBeCrossedCells.Count : 0;
    }

    /// <summary>
    /// slideCell may slide its element into this cell diagonally: it flows the same way as this
    /// cell and cannot drop straight on.
    /// </summary>
    public bool HasValidDirectionTobeSlideBy(CellModel slideCell)
    {
        return slideCell != null && slideCell.available && slideCell.direction == direction;
    }

    public void ResetStreamData()
    {
        prev = null;
        next = null;
        root = null;
        sidePrevs = null;
        _canBeCrossedCells = null;
        inDirection = Vector2.zero;
        affectedNextHeadCells.Clear();
        direction = isFill ? _rawDirection * -1f : _rawDirection;
    }

    #endregion
}
