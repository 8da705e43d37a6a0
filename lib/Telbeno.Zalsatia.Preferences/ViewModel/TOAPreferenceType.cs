namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    /// <summary>
    /// Where the Table of Authorities preferences are being edited.
    /// </summary>
    public enum TOAPreferenceType
    {
        Default,
        AdvanceFormatting
    }
}
