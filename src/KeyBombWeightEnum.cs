/// <summary>
/// Two members, value as zero and id as one; renaming either changes its ToString text.
/// </summary>
public enum KeyBombWeightEnum
{
    value,
    id
}
