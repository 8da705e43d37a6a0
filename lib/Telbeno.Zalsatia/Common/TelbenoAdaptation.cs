namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The adaptations the add-in can be shipped for; each pane shows its help icon only for its own.
    /// </summary>
    public enum TelbenoAdaptation
    {
        CCFHelp,
        OneTouchCheckQuotes,
        CCAGPWR
    }
}
