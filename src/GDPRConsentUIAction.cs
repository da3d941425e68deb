/// <summary>What happened on the GDPR consent screen, as tracked.</summary>
public enum GDPRConsentUIAction
{
    Show = 1,
    Agree = 2,
}
