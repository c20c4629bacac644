namespace Elrofen.Layouts.UI
{

    /// <summary>
    /// Defines the possible colours for an admin panel button
    /// </summary>
    public enum ButtonColour
    {
        /// <summary>Light grey button colour, most common in the admin panel</summary>
        White,
        /// <summary>Red button colour, used to indicate unsafe or destructive actions</summary>
        Red,
        /// <summary>Green button colour, usually indicates confirmation of an important action</summary>
        Green,
        /// <summary>Light shade of blue, used for normal activated buttons</summary>
        LightBlue,
        /// <summary>Dark shade of blue, used for secondary activated buttons, normally where a user is editing the contents of a button</summary>
        DarkBlue,
        /// <summary>Enabled Dark grey button colour, normally used for show/hide buttons</summary>
        Query,
        /// <summary>Disabled Dark grey button colour, normally used for disabled show/hide buttons</summary>
        QueryDisable,
        /// <summary>Grey button colour with dark grey text, normally used for disabled buttons</summary>
        Disable
    }
}
