/// <summary>
/// The black bars over the top and bottom of the screen while a cutscene plays; the bars are the
/// children of this screen, shown and hidden with it.
/// </summary>
public class BlackBar : ContentUIBase<BlackBar>
{
}
