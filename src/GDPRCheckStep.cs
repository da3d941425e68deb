/// <summary>The steps of the GDPR check at start, as tracked.</summary>
public enum GDPRCheckStep
{
    Start = 1,
    Success = 2,
}
