using System.Collections.Generic;

/// <summary>
/// The guitar-streak level-start boosters as one board command: the boosters to play and the cells
/// they land on, read by the same index; the level-start animation calls Over once the last one
/// has landed.
/// </summary>
[System.Serializable]
public class UseGuitarStartPropCmd : BaseCommand
{
    public List<AutoStartPropType> gsActivityAward = new List<AutoStartPropType>();
    public CellModel[] availableCells = new CellModel[0];

    public void Over()
    {
        Done();
    }
}
