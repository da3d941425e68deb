/// <summary>
/// Waits frame by frame until a lawnmower view reports it is ready to run, then eliminates the
/// lawnmower's cell.
/// </summary>
public class DelayElimLawnmower : BaseCommand
{
    private CellModel _cell;
    private ElementLawnmower _lawnmower;

    public DelayElimLawnmower(CellModel cell)
    {
        _cell = cell;
        var gv = LevelController.Current.currGridView;
        _lawnmower = gv.GetElement(cell.element) as ElementLawnmower;
    }

    public override void Update(float deltaTime)
    {
        if (_isDone)
        {
            return;
        }
        base.Update(deltaTime);
        if (_lawnmower.ReadToRun)
        {
            // Invincibility is cleared and hp set to 1 so that a single elimination on this cell
            // can remove the lawnmower.
            _lawnmower.element.isInvincible = false;
            _lawnmower.element.hp = 1;
            Engine.Instance.EliminateCell(_cell);
            Done();
        }
    }
}
