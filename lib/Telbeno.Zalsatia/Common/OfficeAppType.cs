namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The application named in the usage records.
    /// </summary>
    public enum OfficeAppType
    {
        Word,
        Document
    }
}
