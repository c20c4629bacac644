namespace Elrofen.Layouts.UI
{
    /// <summary>Defines the modes in which a layout can be edited</summary>
    public enum EditLayoutMode
    {
        /// <summary>Used when editing an existing layout</summary>
        Edit,
        /// <summary>Used when creating a new layout</summary>
        New
    }
}
