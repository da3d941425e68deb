/// <summary>
/// Returns a wild mouse into the element on its current cell. Start marks the cell as moving. After
/// one second, Update either plays the element's mouse-enter animation and finishes 0.7 s later,
/// or, if the cell cannot hide the mouse, clears its destination and finishes at once. Done empties
/// the cell's mouse state and removes the mouse from the helper unless it stays wild.
/// </summary>
public class MouseMoveBackCmd : BaseCommand
{
    private MouseModel _mouse;
    //0:检查能否进入盒子 1:盒子动画播放到一半
    private int _step;

    private const float MOVE_ANIM_LENGTH = 0.7f;
    private const float WAIT_TIME = 1f;
    private float _timeCount = 0;
    private MiceHelper _miceHelper = null;
    private bool _keepWild = false;

    public MouseMoveBackCmd(MouseModel mouse, MiceHelper miceHelper)
    {
        _miceHelper = miceHelper;
        _mouse = mouse;
        _timeCount = 0;
        _step = 0;
        _keepWild = false;
    }

    public override void Start()
    {
        base.Start();
        _mouse.fromCell.MouseState = MouseState.MouseMoving;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _timeCount += deltaTime;

        if (_step == 0 && _timeCount > WAIT_TIME)
        {
            CellModel cell = _mouse.fromCell;
            if (cell.CanHideMice())
            {
                Element element = LevelController.Current.currGridView.GetElement(cell.element);
                _mouse.fromCell.MouseState = MouseState.Empty;
                element.UpdateView();
                element.ShowMouseMoveAnim("_l");
                
                // Resetting the timer makes step 1 measure the 0.7 s animation from this frame;
                // the check below cannot pass in the same frame.
                ++_step;
                _timeCount = 0;
            }
            else
            {
                // Marks the mouse as kept wild, so Done leaves it registered with the helper.
                KeepWild();
                Done();
                
            }
        }
        if (_step == 1 && _timeCount > MOVE_ANIM_LENGTH)
        {
            Done();
        }
    }

    protected override void Done()
    {
        _mouse.fromCell.MouseState = MouseState.Empty;
        if (!_keepWild)
        {
            _miceHelper.RemoveWildMouse(_mouse);
        }

        base.Done();
    }

    private void KeepWild()
    {
        _mouse.toCell = null;
        _keepWild = true;
    }
}
