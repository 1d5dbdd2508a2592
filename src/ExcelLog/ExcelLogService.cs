/*
 * Records the progress of a spreadsheet import in two tables: one header row per uploaded file and
 * detail rows for single items. Add creates the header and returns it in Data. AddDetailLog
 * attaches item remarks to a header through ExcelId. Update later writes the record counts and
 * completion date onto that header. So for a given file, Add must run before the other two. Each
 * call rebuilds the shared ResponseModel and returns it as a JSON string.
 */
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.DatabaseModels;
using ZenviVexAdminModels.ResponseModel;
using ZenviVexAdminUtility.Email;
using ZenviVexAdminUtility.StaticMessages;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace FenriLor.ExcelLog
{
  public class ExcelLogService : IExcelLog
    {
    #region Private Properties    
    private readonly DatabaseContext _context;
    private readonly IEmailService _EmailService;

    /// <summary>
    /// Made anew by each call, so no field of an earlier call's answer stays in a later one.
    /// </summary>
    private ResponseModel ResponseMessage = new ResponseModel();
    #endregion 

    #region Constructor
    public ExcelLogService(DatabaseContext DatabaseContext,IEmailService EmailService)
    {
      _context = DatabaseContext;
      _EmailService = EmailService;
    }
    #endregion

    #region Add Excel Log
    /// <summary>
    /// Add Excel Log
    /// </summary>
    /// <returns>string</returns>
    public async Task<string> Add(string name, long registrationId)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        ZenviVexAdminModels.DatabaseModels.ExcelLog ExcelLog = new ZenviVexAdminModels.DatabaseModels.ExcelLog()
        {
          ExcelName = name,
          UploadedBy = registrationId
        };
        // Add only marks the entity for insertion. Nothing reaches the database until
        // SaveChangesAsync, whose count of written rows becomes the success flag: 1 gives true, 0
        // gives false.
        _context.Add(ExcelLog);
        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
        {
          this.ResponseMessage.IsSuccess = true;
          // Serialized after saving, so the JSON holds the entity as EF Core left it after the
          // insert, including any key values the database generated for later use as ExcelId.
          this.ResponseMessage.Data = JsonConvert.SerializeObject(ExcelLog);
          this.ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Excel Log");
        }
        else
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Excel Log");
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion

    #region Add Detail Log
    /// <summary>
    /// Add Detail Log
    /// </summary>
    /// <returns>string</returns>
    public async Task<string> AddDetailLog(long ExcelId, string ItemName, string ItemCode, string Remark)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        // ExcelId goes into ExcelLogId, which ties this row to a header created by Add.
        ExcelDetailLog ExcelDetailLog = new ExcelDetailLog()
        {
          ItemName = ItemName,
          ItemCode = ItemCode,
          ExcelLogId = ExcelId,
          Remark = Remark
        };
        _context.Add(ExcelDetailLog);
        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
        {
          this.ResponseMessage.IsSuccess = true;
          this.ResponseMessage.Data = JsonConvert.SerializeObject(ExcelDetailLog);
          this.ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Excel Detail Log");
        }
        else
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Excel Detail Log");
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch (Exception)
      {
        throw;
      }
    }
    #endregion

    #region Update Log
    /// <summary>
    /// Update Log
    /// </summary>
    /// <returns>string</returns>
    public async Task<string> Update(long ExcelId, int ExcelTotalRecords,int RecordsSkipped,
      int RecordsInserted, DateTime? CompleteDate)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        // Find checks entities the context already tracks before it queries. An id with no row
        // yields null, and the assignments below then throw. That exception reaches the caller
        // through the rethrow rather than as an unsuccessful response.
        var ExcelLog = _context.ExcelLog.Find(ExcelId);
        ExcelLog.ExcelTotalRecords = ExcelTotalRecords;
        ExcelLog.RecordsSkipped = RecordsSkipped;
        ExcelLog.RecordsInserted = RecordsInserted;
        // A null CompleteDate is written as null and clears any earlier completion date.
        ExcelLog.UploadCompleteDate = CompleteDate;
        // Update marks the whole entity as modified, so every column is written, not only the four
        // set above.
        _context.Update(ExcelLog);
        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
        {
          this.ResponseMessage.IsSuccess = true;
          this.ResponseMessage.Data = JsonConvert.SerializeObject(ExcelLog);
          this.ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Excel Log");
        }
        else
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Excel Log");
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch (Exception)
      {
        throw;
      }
    }
    #endregion
  }
}
