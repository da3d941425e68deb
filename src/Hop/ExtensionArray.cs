using System;

namespace Hop
{
    public static class ExtensionArray
    {
        /// <summary>The array's length, 0 for a null array.</summary>
        public static int Length(Array array)
        {
            return array == null ? 0 : array.Length;
        }
    }
}
