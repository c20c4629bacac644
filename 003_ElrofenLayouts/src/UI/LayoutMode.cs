namespace Elrofen.Layouts.UI
{
    /// <summary>
    /// The mode that the layout preview is currently in
    /// </summary>
    public enum LayoutMode
    {
        /// <summary>In Activate mode</summary>
        Activate,
        /// <summary>In Move mode</summary>
        Move,
        /// <summary>In Zoom mode</summary>
        Zoom,
        /// <summary>In Pan mode</summary>
        Pan,
        /// <summary>In Add mode</summary>
        Add,
        /// <summary>In Select mode</summary>
        Select
    }
}
