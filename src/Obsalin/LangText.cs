namespace Obsalin
{
    /// <summary>
    /// The captions and messages of the plug-in in the language in use.
    /// </summary>
    public class LangText
    {
        public static LangText Current { get; set; } = new LangText();

        public string Category { get; set; } = "Category";
        public string LimitResults { get; set; } = "Limit results";
        public string Data { get; set; } = "Data";
        public string SaveToList { get; set; } = "Save to list";
        public string Options { get; set; } = "Options";
        public string IsDebug { get; set; } = "Debug";
        public string IsLoadImages { get; set; } = "Load images";
        public string Start { get; set; } = "Start";
        public string Continue { get; set; } = "Continue";
        public string ExportToExcel { get; set; } = "Export to Excel";
        public string OtherOptions { get; set; } = "Other options";
        public string Actions { get; set; } = "Actions";
        public string ClearCache { get; set; } = "Clear cache";
        public string Test { get; set; } = "Test";
        public string Process { get; set; } = "Process";
        public string Results { get; set; } = "Results";
        public string Logs { get; set; } = "Logs";
        public string Time { get; set; } = "Time";
        public string Tool { get; set; } = "Tool";
        public string Message { get; set; } = "Message";
        public string Name { get; set; } = "Name";
        public string Phone { get; set; } = "Phone";
        public string Url { get; set; } = "Url";
        public string GetDetail { get; set; } = "Get detail";
        public string DetailDataNotFound { get; set; } = "Detail data not found";
        public string LinkToUserNotFound { get; set; } = "Link to user not found";
        public string DuplicateData { get; set; } = "Duplicate data";
        public string Completed { get; set; } = "{Total}: completed";
        public string ErrorDetail { get; set; } = "Error at step {0}: {1}";
    }
}
