/// <summary>
/// Main box of the beach event (levels of the branch group and their rewards).
/// </summary>
public class BeachActivityMainUI : PopupPanel
{
}
