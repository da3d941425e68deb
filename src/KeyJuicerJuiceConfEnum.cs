/// <summary>
/// Juicer juice keys juiceID, juiceName, elementsRequired, elementColor, valued zero to three.
/// </summary>
public enum KeyJuicerJuiceConfEnum
{
    juiceID,   
    juiceName,   
    elementsRequired,   
    elementColor,   
}
