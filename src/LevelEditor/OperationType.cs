namespace LevelEditor
{
    /// <summary>The level editor's operations on the grid (the buttons of OperationManager and the kinds of its undo history).</summary>
    public enum OperationType
    {
        None,
        Undo,
        Redo,
        Layers,
        Draw,
        Copy,
        Delete,
        SetGrid,
        Validate,
    }
}
