/// <summary>
/// Event that gives its skin key to the environment controller as the fake skin.
/// </summary>
public class ProjectFakeVisitEvent : ProjectBaseEvent
{
	public string skinKey;
	
    public override void Execute()
    {
        HopEnvController.Current.SetFakeSkinKey(skinKey);
	}
}
