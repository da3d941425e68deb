namespace QuabeRex.Analytics
{
    /// <summary>
    /// Makes the namespace QuabeRex.Analytics exist for the files that import it; they take nothing from it, so
    /// the marker is internal and adds no name.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
