/// <summary>
/// Config tables of the words that names and messages may not hold.
/// </summary>
public enum SwearWordsConfigEnumsFileEnum
{
    SwearWords,
}
