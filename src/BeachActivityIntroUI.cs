/// <summary>
/// Intro box shown when the beach event opens.
/// </summary>
public class BeachActivityIntroUI : PopupPanel
{
}
