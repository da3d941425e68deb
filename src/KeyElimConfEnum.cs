/// <summary>
/// A single member, value, equal to zero; renaming it changes its ToString text.
/// </summary>
public enum KeyElimConfEnum
{
    value,
}
