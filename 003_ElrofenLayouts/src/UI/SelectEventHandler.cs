using System;

namespace Elrofen.Layouts.UI
{
    /// <summary>
    /// Represents the method that will handle a "Select" event
    /// </summary>
    public delegate void SelectEventHandler(Object sender, ActivateEventArgs e);
}
