/// <summary>
/// Eliminates a key element. If the grid has a door, the key view is linked to the door view and
/// set flying; otherwise the key plays its eliminate state. The command finishes once the key view
/// reports done, or as soon as either view is missing.
/// </summary>
public class ElimKeyCmd : ElimElementCmd
{
    private ElementKey _key;
    private ElementDoor _door;

    private GridModel _gridModel;

    public ElimKeyCmd(ElementModel element)
        : base(element, 0)
    {
    }

    public override void Start()
    {
        base.Start();

        ElementModel door = LevelController.Current.level.currentGrid.GetDoor();

        _key = LevelController.Current.currGridView.GetElement(_element) as ElementKey;
        if (door != null)
        {
            _door = LevelController.Current.currGridView.GetElement(door) as ElementDoor;

            _key.door = _door;
            _key.SetState(ElementKey.State.Flying);
        }
        else
        {
            _key.SetState(ElementKey.State.Eliminate);
        }
    }

    public override void Update(float deltaTime)
    { 
        if (isDone == false)
        {
            // With no door, _door stays null, so the command ends on the first Update whatever
            // state the key is in.
            if ( _key == null || _door == null || _key.IsDone() )
            {
                Done();
            }
        }
    }
}
