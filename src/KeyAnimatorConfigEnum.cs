/// <summary>
/// Animator config keys from zero; trailing Length equals 20, the number of keys before it.
/// </summary>
public enum KeyAnimatorConfigEnum
{
    C1,   
    C3,   
    C4,   
    C5,   
    C6,   
    C7,   
    C8,   
    C9,   
    C10,   
    C11,   
    C14,   
    C15,   
    C16,   
    C17,   
    C18,   
    C19,   
    Ridley,   
    C104,
    C105,
    Guitar,
    Length,
}
