namespace QuabeRex.Actions
{
    /// <summary>
    /// Removes the object the action runs on from the scene at once (destroys it).
    /// </summary>
    public class MTRemoveSelf : MTDestroy
    {
        public MTRemoveSelf()
            : base(0f)
        {
        }
    }
}
