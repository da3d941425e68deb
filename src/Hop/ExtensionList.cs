using System.Collections;

namespace Hop
{
    public static class ExtensionList
    {
        /// <summary>The list's count, 0 for a null list.</summary>
        public static int Count(ICollection list)
        {
            return list == null ? 0 : list.Count;
        }
    }
}
