namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Only the target of the alias WindowReportEdit in ReportTemplate.FileEntryEvents.cs; nothing uses it.
    /// </summary>
    public static class ReportEdit
    {
    }
}
