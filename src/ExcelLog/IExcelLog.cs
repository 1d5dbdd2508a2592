/*
 * Contract for Excel import logs: Update stores record counts and an optional completion date for
 * an ExcelId, and AddDetailLog adds a remark for each item.
 */
using System;
using System.Threading.Tasks;

namespace FenriLor.ExcelLog
{
   public interface IExcelLog
    {
        Task<string> Add(string name,long registrationId);
        Task<string> Update(long ExcelId, int ExcelTotalRecords,
            int RecordsSkipped, int RecordsInserted, DateTime? CompleteDate);
        Task<string> AddDetailLog(long ExcelId, string ItemName, string ItemCode, string Remark);
    }
}
