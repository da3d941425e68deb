/// <summary>The user's GDPR region as tracked: in the EU (asked for consent), not in the EU, or unknown.</summary>
public enum GDPRFlag
{
    EU = 1,
    NotEU = 2,
    Error = 3,
}
