namespace Elrofen.Layouts.UI
{
    /// <summary>
    /// Defines the possible states of a Label Button
    /// </summary>
    public enum LabelButtonState
    {
        /// <summary>The Label Button is in its normal state, It looks like a normal Preset</summary>
        NormalPreset,
        /// <summary>The Label Button is in its activated state, meaning, It looks and works like a normal preset just with different colours</summary>
        ActivatedPreset,
        /// <summary>The Label Button is in its editable state, it is waiting for user input</summary>
        SecondaryActivatedPreset
    }
}
