using System;
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    /// <summary>
    /// One spreadsheet import; the totals and the completion date are set when it ends.
    /// </summary>
    public class ExcelLog
    {
        [Key]
        public long ExcelLogId { get; set; }
        public string ExcelName { get; set; }
        public long UploadedBy { get; set; }
        public int ExcelTotalRecords { get; set; }
        public int RecordsSkipped { get; set; }
        public int RecordsInserted { get; set; }
        public DateTime? UploadCompleteDate { get; set; }
    }
}
