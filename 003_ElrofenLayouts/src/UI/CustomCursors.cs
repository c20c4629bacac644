namespace Elrofen.Layouts.UI
{
    /// <summary>Defines the cursors that can be created</summary>
    public enum CustomCursors
    {
        /// <summary>The add preset cursor</summary>
        AddPresetCursor,
        /// <summary>The move tool cursor</summary>
        MoveToolCursor,
        /// <summary>A not move tool cursor</summary>
        NotMoveToolCursor,
        /// <summary>The pan tool cursor</summary>
        PanToolCursor,
        /// <summary>The pan tool cursor invalid</summary>
        PanToolCursorInvalid,
        /// <summary>The pan tool cursor mouse down</summary>
        PanToolCursorMouseDown,
        /// <summary>The selection 2 tool cursor</summary>
        Selection2ToolCursor,
        /// <summary>The selection best tool cursor</summary>
        SelectionBestToolCursor,
        /// <summary>The selection ghost tool cursor</summary>
        SelectionGhostToolCursor,
        /// <summary>The selection tool cursor</summary>
        SelectionToolCursor,
        /// <summary>The selection tool cursor invalid</summary>
        SelectionToolCursorInvalid,
        /// <summary>The zoom out tool cursor</summary>
        ZoomOutToolCursor,
        /// <summary>The zoom in tool cursor</summary>
        ZoomInToolCursor,
        /// <summary>The zoom tool cursor</summary>
        ZoomToolCursor
    }
}
