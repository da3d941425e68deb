/// <summary>
/// Kinds of items the game grants; reward configs hold the number of a kind.
/// </summary>
public enum SysteItemType
{
    StartProp,
    Energy,
    UnlimitEnergy,
    Diamond,
    AddStep,
    Prop,
    UnlimitedStartProp,
    Star,
    Skin,
    AutoStartProp,
    PropItem,
}
