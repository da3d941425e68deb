namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the object in, from its alpha at the start to opaque.
    /// </summary>
    public class MTFadeIn : MTFadeTo
    {
        public MTFadeIn(float duration)
            : base(duration, 1f)
        {
        }
    }
}
