namespace MTAnimKit
{
    /// <summary>
    /// Names of the sorting layers that animated objects are drawn on.
    /// </summary>
    public static class MTAnimSortingLayerName
    {
        public const string Default = "Default";
        public const string AboveGrid = "AboveGrid";
    }
}
