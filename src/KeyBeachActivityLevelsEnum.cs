/// <summary>
/// Beach keys level_1 to level_8 are 0–7; reward_1 to reward_3 are 8–10.
/// </summary>
public enum KeyBeachActivityLevelsEnum
{
    level_1,   
    level_2,   
    level_3,   
    level_4,   
    level_5,   
    level_6,   
    level_7,   
    level_8,   
    reward_1,   
    reward_2,   
    reward_3,   
}
