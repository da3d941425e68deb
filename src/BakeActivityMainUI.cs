/// <summary>
/// Main box of the baking event.
/// </summary>
public class BakeActivityMainUI : PopupPanel
{
}
