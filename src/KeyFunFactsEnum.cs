/// <summary>
/// Fun fact keys FunFactID, CharacterID, Text, TaskID, valued zero to three.
/// </summary>
public enum KeyFunFactsEnum
{
    FunFactID,   
    CharacterID,   
    Text,   
    TaskID,   
}
