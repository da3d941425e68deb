/// <summary>
/// Juicer NPC keys, npcID through specialTime, numbered zero to eight.
/// </summary>
public enum KeyJuicerNpcConfEnum
{
    npcID,   
    npcName,   
    npcPortrait,   
    juice,   
    rewards,   
    weightJuiceCount,   
    weightNpc,   
    specialReward,   
    specialTime,   
}
