/// <summary>
/// Which of the ice-cream truck's seven milestones paid its rewards (tracking, as an int from 1).
/// </summary>
public enum GetIceExpandType
{
    One = 1,
    Two,
    Three,
    Four,
    Five,
    Six,
    Seven,
}
