namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The operation a progress form stands for; it sets the form's title.
    /// </summary>
    public enum DocumentOperation
    {
        AddCitation,
        ChangeBeginEndPointCitation,
        ChangeParentCitation,
        CheckCiteFormat,
        CheckParentCitation,
        CheckQuotation,
        CitationReportCreation,
        SendToOpener,
        TOA,
        TOAReport,
        UpdateCitation,
        UpdatingDoc
    }
}
