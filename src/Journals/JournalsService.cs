/*
 * Manages journal records: create, soft delete, fetch one, list and edit. Add and Update both
 * refuse a title that already exists under the same publication. Delete only sets IsValid to false
 * and stamps who changed the row, and List returns only rows still valid, with their country and
 * publication loaded. GetDataById reads by key without that filter, so it still returns a deleted
 * journal. Each method puts the entity or list into Data as a JSON string and returns the whole
 * model as JSON, so the caller decodes Data a second time.
 */
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.DatabaseModels;
using ZenviVexAdminModels.ResponseModel;
using ZenviVexAdminModels.UtilityModel;
using ZenviVexAdminUtility.EncryptDecrypt;
using ZenviVexAdminUtility.Email;
using ZenviVexAdminUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FenriLor.Journals
{
  /// <summary>
  /// Journal service. Every method returns a ResponseModel serialized as a JSON string, so
  /// callers read IsSuccess, not exceptions, for expected outcomes such as duplicates or missing
  /// rows.
  /// </summary>
  public class JournalsService : IJournals
  {

    #region Private Properties    
    private readonly DatabaseContext _context;
    private readonly IEncrypDecrypt _Encrypt;
    private readonly IEmailService _EmailService;

    private WebLinkConfiguration Weblinks
    {
      get;
    }
    /// <summary>
    /// A new instance for each call. Each method sets only the fields it needs; Data or messages
    /// set by an earlier call on the same service object do not reach the returned JSON.
    /// </summary>
    private ResponseModel ResponseMessage = new ResponseModel();
    #endregion 

    #region Constructor
    public JournalsService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<WebLinkConfiguration> Weblinks)
    {
      _context = DatabaseContext;
      _Encrypt = Encrypt;
      _EmailService = EmailService;
      this.Weblinks = Weblinks.Value;
    }
    #endregion

    #region Add Journals
    /// <summary>
    /// Journals
    /// </summary>
    /// <returns>string</returns>
    public async Task<string> Add(string title, long publicationId, long countryId, string description, string websiteLink,
      string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        // The duplicate rule is the pair of publication and title. The check has no IsValid
        // filter, so a journal already removed by Delete still blocks a new one with the same
        // title in that publication. The same title under a different publication is accepted.
        if (await _context.Journals.AnyAsync(p => p.PublicationId == publicationId && p.Title == title))
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Journal");
        }
        else
        {
          // CreatedBy and CreatedDate are set only here. Update stamps ModifiedBy and ModifiedDate
          // instead, and all stamps use UTC.
          ZenviVexAdminModels.DatabaseModels.Journals response = new ZenviVexAdminModels.DatabaseModels.Journals()
          {
            Title = title,
            PublicationId = publicationId,
            Description = description,
            CountryId = countryId,
            WebsiteLink = websiteLink,
            MetaTitle = metaTitle,
            MetaDescription = metaDescription,
            MetaKeywords = metaKeywords,
            MetaTags = metaTags,
            IsActive =isActive,
            CreatedBy = registrationId,
            CreatedDate = System.DateTime.UtcNow,
          };
         await _context.AddAsync(response);
          // Success depends on SaveChangesAsync reporting written rows: 1 converts to true, 0 to
          // false.
          if (Convert.ToBoolean(await _context.SaveChangesAsync()))
          {
            this.ResponseMessage.IsSuccess = true;
            this.ResponseMessage.Data = JsonConvert.SerializeObject(response);
            this.ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Journal");
          }
          else
          {
            this.ResponseMessage.IsSuccess = false;
            this.ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Journal");
          }
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion

    #region Delete Journals
    /// <summary>
    /// Delete Journals
    /// </summary>
    /// <returns>Json result message</returns>
    public async Task<string> Delete(long Id, long registrationId)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        // An unknown id gets a not-found message without anything being loaded. This existence
        // test has no IsValid filter, so deleting an already deleted journal succeeds again and
        // only refreshes the modified stamp.
        if (!await _context.Journals.AnyAsync(p => p.JournalId == Id))
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Journal");
        }
        else
        {
          // FindAsync can still return null if the row vanished between the two queries, and the
          // branch below reports that case as not found.
          var response = await _context.Journals.FindAsync(Id);
          if (response != null)
          {
            // This is a soft delete: the row stays in the table, and List hides it because List
            // filters on IsValid.
            response.IsValid = false;
            response.ModifiedBy = registrationId;
            response.ModifiedDate = System.DateTime.UtcNow;
            _context.Update(response);
            if (Convert.ToBoolean(await _context.SaveChangesAsync()))
            {
              this.ResponseMessage.IsSuccess = true;
              this.ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "Journal");
            }
            else
            {
              this.ResponseMessage.IsSuccess = false;
              this.ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "Journal");
            }
          }
          else
          {
            this.ResponseMessage.IsSuccess = false;
            this.ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Journal");
          }
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion

    #region Get Data By Id
    /// <summary>
    /// Get Data By Id
    /// </summary>
    /// <returns>Json result message</returns>
    public async Task<string> GetDataById(long Id)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        var GetRecord = await _context.Journals.FindAsync(Id);
        if (GetRecord != null)
        {
          this.ResponseMessage.IsSuccess = true;
          this.ResponseMessage.Data = JsonConvert.SerializeObject(GetRecord);
        }
        else
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Journal");
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion

    #region List Journals 
    /// <summary>
    /// List Journals 
    /// </summary>
    /// <returns>Json result message</returns>
    public async Task<string> List()
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        // Counting before loading turns an empty result into IsSuccess false with a not-found
        // message instead of an empty array.
        if (await _context.Journals.CountAsync(p => p.IsValid == true) > 0)
        {
          this.ResponseMessage.IsSuccess = true;
          // Include loads the countries and publications navigation properties, so they are
          // serialized with each journal.
          this.ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Journals.Include(p=>p.countries).Include(p=>p.publications).Where(p => p.IsValid == true).ToListAsync());
        }
        else
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Journal");
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion

    #region Update Journals
    /// <summary>
    /// Update Journals
    /// </summary>
    /// <returns>Json result message</returns>
    public async Task<string> Update(long Id, string title, long publicationId, long countryId, string description, string websiteLink,
      string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        // Excluding the row's own id lets a journal keep its title. For example, journal 5 titled
        // A in publication 2 can be saved again as A in publication 2, because its own row is
        // excluded. If journal 7 already holds A in publication 3, moving journal 5 to publication
        // 3 fails. Invalid rows count here too.
        if (await _context.Journals.AnyAsync(p => p.Title == title && p.PublicationId == publicationId && p.JournalId != Id))
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Journal");
        }
        else
        {
          // Not-found is checked only after the duplicate test, so an unknown id with a clashing
          // title gets the already-exists message.
          var response = await _context.Journals.FindAsync(Id);
          if (response != null)
          {
            response.Title = title;
            response.PublicationId = publicationId;
            response.Description = description;
            response.CountryId = countryId;
            response.WebsiteLink = websiteLink;
            response.MetaTitle = metaTitle;
            response.MetaDescription = metaDescription;
            response.MetaKeywords = metaKeywords;
            response.MetaTags = metaTags;
            response.IsActive = isActive;
            response.ModifiedBy = registrationId;
            response.ModifiedDate = System.DateTime.UtcNow;
            // Update marks every column as modified, so the unchanged CreatedBy and CreatedDate
            // loaded with the entity are written back as well.
            _context.Update(response);
            if (Convert.ToBoolean(await _context.SaveChangesAsync()))
            {
              this.ResponseMessage.IsSuccess = true;
              // Data carries the updated journal only on success. On a failed save it stays unset.
              this.ResponseMessage.Data = JsonConvert.SerializeObject(response);
              this.ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Journal");
            }
            else
            {
              this.ResponseMessage.IsSuccess = false;
              this.ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Journal");
            }
          }
          else
          {
            this.ResponseMessage.IsSuccess = false;
            this.ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Journal");
          }
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion
  }
}
