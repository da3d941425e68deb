namespace Tracking
{
    /// <summary>The game's tracker under the Tracking namespace (the same one as the global Tracker).</summary>
    public static class Tracker
    {
        public static global::Tracker Instance
        {
            get { return global::Tracker.Instance; }
        }
    }
}
