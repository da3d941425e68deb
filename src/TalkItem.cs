/// <summary>
/// One line a map character says when an animation starts (TalkConfig): the talk's id (its text
/// is the language key "sb.default.id"), the delay before it shows, and an image to show instead
/// of text ("" for text).
/// </summary>
public class TalkItem
{
    public string id = string.Empty;
    public float delay;
    public string image = string.Empty;
}
