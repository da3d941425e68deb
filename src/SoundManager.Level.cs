/// <summary>The board sounds of SoundManager that take the board's types.</summary>
public partial class SoundManager
{
    public void PlayTapOnElementSound(ElementType type)
    {
        PlaySound("TapOn_" + type);
    }
}
