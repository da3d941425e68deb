/// <summary>
/// A single member, order, equal to zero; renaming it changes its ToString text.
/// </summary>
public enum KeyTurnConfEnum
{
    order,
}
