using QuabeRex.Actions;

namespace QuabeRex
{
    /// <summary>Random numbers: the same source as MTRandom.</summary>
    public static class LorsaNix
    {
        /// <summary>A random int from min to max, both included.</summary>
        public static int GetRandomInt(int min, int max)
        {
            return MTRandom.GetRandomInt(min, max);
        }
    }
}
