namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the object out, from its alpha at the start to clear.
    /// </summary>
    public class MTFadeOut : MTFadeTo
    {
        public MTFadeOut(float duration)
            : base(duration, 0f)
        {
        }
    }
}
