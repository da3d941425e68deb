/// <summary>
/// Intro box shown when the baking event opens.
/// </summary>
public class BakeActivityIntroUI : PopupPanel
{
}
