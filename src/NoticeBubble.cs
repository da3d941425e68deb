/// <summary>
/// A notice mark ("!") over its target.
/// </summary>
public class NoticeBubble : UIBubbleBase
{
}
