namespace ResourceUpdate
{
    /// <summary>
    /// Makes the namespace ResourceUpdate exist for the file that imports it (PopupPanelManager);
    /// it takes nothing from it, so the marker is internal and adds no name.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
