/// <summary>
/// Purchase box of the Thanksgiving gift set.
/// </summary>
public class ThanksGivingSaleActivityMainUI : PopupPanel
{
}
