/// <summary>
/// Snow ball rank award keys: rank is zero, awards is one.
/// </summary>
public enum KeySnowBallRankAwardConfEnum
{
    rank,   
    awards,   
}
