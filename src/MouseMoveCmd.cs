/*
 * Walks a wild mouse one cell from its source to its destination, then hides it in a holder
 * element there or leaves it wild on the new cell. Start marks both cells as moving, derives a
 * direction suffix and starts the looping walk animation at the source. Update slides the view one
 * cell per second through three steps. At about 0.533 cells it checks the target: it hides the
 * mouse at once (step 2), or waits (step 1) until a full cell is walked and then keeps it wild.
 * SwapData is the handover of the collection model that both outcomes share.
 */
using Spine.Unity;
using UnityEngine;

public class MouseMoveCmd : BaseCommand
{
    private MouseModel _mouse;
    private CellModel _fromCell;
    private CellModel _toCell;
    private Vector3 _moveDirection;

    /// <summary>
    /// View of the mouse's collection, looked up once in the constructor.
    /// </summary>
    private Collection _mouseView;

    /// <summary>
    /// Distance walked along each axis. Each frame adds the offset times the direction component,
    /// so moving left or down still counts as positive.
    /// </summary>
    private float xDistance = 0;
    private float yDistance = 0;
    private string _moveDirSuffix = "";

    //0:检查能否进入盒子 1:盒子动画播放到一半
    private int _step;

    private const float SPEED = 1f;

    private const string MOUSE_ENTER_ANIM_PREFIX = "MiceBox_move";

    //开始播放开盒子动画的准备时间
    private const float EVENT_TIME = 0.16666667f;
    /// <summary>
    /// Walked distance, in cells, at which step 0 checks the target: 0.7 - 0.16666667, about 0.533.
    /// Because SPEED is 1 and a move is one cell, it is reached about 0.533 s in.
    /// </summary>
    private static float distance_check_flag = MOVE_ANIM_LENGTH - EVENT_TIME;

    //指令播放时间
    private const float MOVE_ANIM_LENGTH = 0.7f;
    private float _timeCount = 0;
    private MiceHelper _miceHelper = null;
    private bool _keepWild = false;

    public MouseMoveCmd(MouseModel mouseModel, MiceHelper miceHelper)
    {
        _miceHelper = miceHelper;
        _mouse = mouseModel;
        _fromCell = mouseModel.fromCell;
        _toCell = mouseModel.toCell;
        _mouseView = LevelController.Current.currGridView.GetCollection(mouseModel.collectionModel);
        yDistance = xDistance = 0;
        _step = 0;
        _timeCount = 0;
        _keepWild = false;
    }

    public override void Start()
    {
        base.Start();

        _fromCell.MouseState = MouseState.MouseMoving;
        _toCell.MouseState = MouseState.MouseMoving;

        InitMoveDirection();

        PlayMouseViewMoveAnim();
    }

    private void InitMoveDirection()
    {
        // The direction is (column delta, row delta). Horizontal wins when both are non-zero, and
        // a zero move leaves the suffix empty.
        _moveDirection = new Vector3(_toCell.col - _fromCell.col, _toCell.row - _fromCell.row, 0);
        if (_moveDirection.x > 0)
        {
            _moveDirSuffix = "r";
        }
        else if (_moveDirection.x < 0)
        {
            _moveDirSuffix = "l";
        }
        else if (_moveDirection.y > 0)
        {
            _moveDirSuffix = "u";
        }
        else if (_moveDirection.y < 0)
        {
            _moveDirSuffix = "d";
        }
    }

    private void PlayMouseViewMoveAnim()
    {
        // The view starts on the source cell, slightly in front at z -0.01.
        _mouseView.transform.localPosition = new Vector3(_fromCell.col, _fromCell.row, -0.01f);
        _mouseView.gameObject.SetActive(true);
        _mouseView.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "move_" + _moveDirSuffix, true);
        
        //播放小老鼠移动音效
        SoundManager.Instance.MouseMove();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        // When the view or mouse was removed before the box step, both cells are released and the
        // command finishes.
        if (_mouseView.gameObject.activeSelf && _mouse.isValid) // _mouseView and mouse could be destroyed when collect by push prop-lightning.
        {
            // Example: moving right, the direction is (1,0); a 0.02 s frame shifts the view 0.02
            // cells and adds 0.02 to xDistance.
            Vector3 offset = _moveDirection * deltaTime * SPEED;
            _mouseView.transform.localPosition += offset;
            xDistance += offset.x * _moveDirection.x;
            yDistance += offset.y * _moveDirection.y;
        }
        else if (_step < 2)
        {
            _fromCell.MouseState = MouseState.Empty;
            _toCell.MouseState = MouseState.Empty;
            Done();
            return;
        }

        if (_step == 0)
        {
            if (xDistance + yDistance > distance_check_flag)
            {
                // Step 1 is set first. If the target can hide the mouse, the data handover happens
                // now and step 2 times the hiding.
                _step = 1;
                if (_toCell.CanHideMice())
                {
                    ReachTargetCell();
                    _step = 2;
                }
            }
        }
        else if (_step == 1)
        {
            // A full cell walked with nowhere to hide means the mouse stays wild on the target
            // cell.
            if (xDistance + yDistance > 1f)
            {
                KeepWild();
                Done();
            }
        }
        else if (_step == 2)
        {
            // Step 2 counts from the moment the mouse reached the holder. After EVENT_TIME the
            // view snaps to the target cell and hides, and Done follows at 0.7 s.
            _timeCount += UnityEngine.Time.deltaTime;
            if (_timeCount > EVENT_TIME)
            {
                if (_mouseView.gameObject.activeSelf && _mouse.isValid) // _mouseView and mouse could be destroyed when collect by push prop-lightning.
                {
                    _mouseView.transform.localPosition = new Vector3(_toCell.col, _toCell.row, 0);
                    _mouseView.gameObject.SetActive(false);
                }
            }
            if (_timeCount > MOVE_ANIM_LENGTH)
            {
                Done();
            }
        }
    }

    private void SwapData()
    {
        // Gives the collection model to the target cell, clears both cells' moving state and moves
        // the collection in the grid view.
        CellModel toCell = _toCell;
        CellModel fromCell = _fromCell;

        toCell.collectionModel = fromCell.collectionModel;
        fromCell.collectionModel = null;
        toCell.MouseState = MouseState.Empty;
        fromCell.MouseState = MouseState.Empty;
        
        Grid grid = LevelController.Current.currGridView;
        grid.MoveCollection(toCell.collectionModel, fromCell.row , fromCell.col, toCell.row, toCell.col);
    }

    private void ReachTargetCell()
    {
        SwapData();

        CellModel toCell = _toCell;
        CellModel fromCell = _fromCell;

        Grid grid = LevelController.Current.currGridView;
        //有盒子
        if (toCell.HasElement() && toCell.element.isMiceHolder)
        {
            Element element = grid.GetElement(toCell.element);
            if (element != null)
            {
                element.UpdateView();
                element.ShowMouseMoveAnim("_" + _moveDirSuffix);
            }
        }
        if (fromCell.HasElement() && fromCell.element.isMiceHolder)
        {
            Element element = grid.GetElement(fromCell.element);
            if (element != null)
            {
                element.UpdateView();
            }
        }
    }

    private void KeepWild()
    {
        SwapData();
        // The mouse now sits on the target cell with no further destination.
        _mouse.fromCell = _mouse.toCell;
        _mouse.toCell = null;

        _keepWild = true;
    }

    protected override void Done()
    {
        // Only a mouse that entered a holder, or whose view or model went away, is removed from
        // the helper.
        if (!_keepWild)
        {
            _miceHelper.RemoveWildMouse(_mouse);
        }

        base.Done();
    }
}
