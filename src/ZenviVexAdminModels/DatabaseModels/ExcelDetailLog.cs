using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    /// <summary>
    /// A remark on one item of a spreadsheet import.
    /// </summary>
    public class ExcelDetailLog
    {
        [Key]
        public long ExcelDetailLogId { get; set; }
        public long ExcelLogId { get; set; }
        public string ItemName { get; set; }
        public string ItemCode { get; set; }
        public string Remark { get; set; }
    }
}
