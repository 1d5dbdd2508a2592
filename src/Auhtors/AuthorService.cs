/*
 * Manages author records through the Entity Framework DatabaseContext: adding, editing, soft
 * deleting, looking up, listing and attaching an image URL. Each public method first replaces
 * ResponseMessage. It then sets IsSuccess and, depending on the branch, Data, a SuccessMessage or
 * an ErrorMessage taken from Messages with "@Type" swapped for a label. It returns the whole
 * ResponseModel serialized to a JSON string; where Data is set it is itself a JSON string, so
 * callers decode twice. Delete only clears IsValid and List is the only query that filters on it,
 * so a deleted author still answers GetDataById, GetAuthorIdByName, Update and MapFileUrl, and its
 * name still blocks reuse by Add and Update.
 */
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.DatabaseModels;
using ZenviVexAdminModels.ResponseModel;
using ZenviVexAdminModels.UtilityModel;
using ZenviVexAdminUtility.Email;
using ZenviVexAdminUtility.EncryptDecrypt;
using ZenviVexAdminUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FenriLor.Auhtors
{
    public class AuthorService : IAuthors
    {
        private readonly DatabaseContext _context;
        private readonly IEncrypDecrypt _Encrypt;
        private readonly IEmailService _EmailService;
        private WebLinkConfiguration Weblinks { get; }
        /// <summary>
        /// Each call starts with a new ResponseModel, so an answer carries nothing left over from an
        /// earlier call on the same instance.
        /// </summary>
        private ResponseModel ResponseMessage = new ResponseModel();
        public AuthorService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<WebLinkConfiguration> Weblinks)
        {
            _context = DatabaseContext;
            _Encrypt = Encrypt;
            _EmailService = EmailService;
            // Value is read once here, so this instance keeps the configuration object it was
            // given at construction.
            this.Weblinks = Weblinks.Value;
        }

        /// <summary>
        /// Rejects the call if any author row, soft deleted or not, already has an equal Name as
        /// compared by the database; otherwise inserts a new row with CreatedBy set to
        /// registrationId and CreatedDate in UTC.
        /// </summary>
        public async Task<string> Add(string name, string imageAlt, string description, string expertise, long experience, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                if (await _context.Authors.AnyAsync(p => p.Name == name))
                {
                    ResponseMessage.IsSuccess = false;
                    // The label here is "Author Name", while Update reports the same clash with
                    // just "Author".
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Author Name");
                }
                else
                {
                    var response = new Authors()
                    {
                        Name = name,
                        ImageAlt = imageAlt,
                        Description = description,
                        Expertise = expertise,
                        Experience = experience,
                        MetaTitle = metaTitle,
                        MetaDescription = metaDescription,
                        MetaKeywords = metaKeywords,
                        MetaTags = metaTags,
                        IsActive = isActive,
                        CreatedBy = registrationId,
                        CreatedDate=DateTime.UtcNow
                    };
                    await _context.AddAsync(response);
                    // SaveChangesAsync returns the number of rows written, and Convert.ToBoolean
                    // maps any non-zero count to true, so 1 inserted row counts as success and 0
                    // as failure.
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        // Data carries the entity as saved, serialized on its own before the outer
                        // ResponseModel is serialized.
                        ResponseMessage.Data=JsonConvert.SerializeObject(response);
                        ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Author");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Author");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so database exceptions
                // reach the caller instead of becoming an ErrorMessage; every method in this class
                // ends the same way.
                throw;
            }
        }
        /// <summary>
        /// Soft delete: the row stays in the table and only its IsValid flag and modification stamp
        /// change.
        /// </summary>
        public async Task<string> Delete(long Id, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // The existence check is a separate query run before FindAsync; either step
                // finding nothing gives the same DataNotFound answer.
                if (!await _context.Authors.AnyAsync(p => p.AuthorId == Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Author");
                }
                else
                {
                    // FindAsync looks up by primary key and returns an entity the context is
                    // already tracking if it holds one.
                    Authors response = await _context.Authors.FindAsync(Id);

                    if (response != null)
                    {
                        // Clearing IsValid is the whole delete; List stops returning the author
                        // because it keeps only rows with IsValid == true.
                        response.IsValid = false;
                        response.ModifiedBy = registrationId;
                        response.ModifiedDate = DateTime.UtcNow;
                        _context.Update(response);
                        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                        {
                            ResponseMessage.IsSuccess = true;
                            ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "Author");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "Author");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Author");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Looks up by primary key without checking IsValid, so soft-deleted authors are returned
        /// as well, with the entity as a JSON string in Data.
        /// </summary>
        public async Task<string> GetDataById(long Id)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                var response = await _context.Authors.FindAsync(Id);
                if (response != null)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(response);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Author");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> GetAuthorIdByName(string AuthorName)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Projects to AuthorId only; with no match FirstOrDefaultAsync yields the default
                // long 0, which the next check treats as not found. No IsValid filter or ordering
                // is applied, and since Add and Update refuse duplicate names at most one row is
                // expected.
                var authorId = await _context.Authors.Where(p => p.Name == AuthorName).Select(p => p.AuthorId).FirstOrDefaultAsync();
                if (authorId!=0)
                {
                    ResponseMessage.IsSuccess = true;
                    // The id is serialized to JSON, so an id of 12 arrives in Data as the string
                    // "12".
                    ResponseMessage.Data = JsonConvert.SerializeObject(authorId);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Author");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only rows with IsValid == true are returned.
        /// </summary>
        public async Task<string> List()
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Counting and loading are two separate queries, and an empty result is reported
                // as a failure with NoDataFound rather than as an empty list.
                if (await _context.Authors.Where(p => p.IsValid == true).CountAsync() > 0)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Authors.Where(p => p.IsValid == true).ToListAsync());
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Author");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets Image and ModifiedDate on the author with this Id; this is the only method here
        /// that writes Image.
        /// </summary>
        public async Task<string> MapFileUrl(long Id, string FileUrl)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                var result = await _context.Authors.FindAsync(Id);
                if (result != null)
                {
                    // The URL is stored lowercased, so "Images/A.PNG" is saved as "images/a.png";
                    // a null FileUrl throws from ToLower and the exception reaches the caller.
                    result.Image = FileUrl.ToLower();
                    result.ModifiedDate = DateTime.UtcNow;
                    _context.Update(result);
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Author");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Author");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Author");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Overwrites every editable field of the author with this Id, leaving Image, IsValid and
        /// the Created fields as they are.
        /// </summary>
        public async Task<string> Update(long Id, string name, string imageAlt, string description, string expertise, long experience, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // The author's own Id is left out of the duplicate check so it can keep its name.
                // If author 5 is named Smith, saving author 5 as Smith passes, while saving author
                // 7 as Smith fails. The check runs before the existence lookup, so an unknown Id
                // with a taken name gets AlreadyExists rather than DataNotFound.
                if (await _context.Authors.AnyAsync(p => p.Name == name && p.AuthorId!=Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Author");
                }
                else
                {
                    var response = await _context.Authors.FindAsync(Id);
                    if (response != null)
                    {
                        response.Name = name;
                        response.ImageAlt = imageAlt;
                        response.Description = description;
                        response.Expertise = expertise;
                        response.Experience = experience;
                        response.MetaTitle = metaTitle;
                        response.MetaDescription = metaDescription;
                        response.MetaKeywords = metaKeywords;
                        response.MetaTags = metaTags;
                        response.IsActive = isActive;
                        response.ModifiedBy = registrationId;
                        response.ModifiedDate = DateTime.UtcNow;
                        _context.Update(response);
                        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                        {
                            ResponseMessage.IsSuccess = true;
                            // On success Data holds the author with its new values, serialized as
                            // JSON.
                            ResponseMessage.Data = JsonConvert.SerializeObject(response);
                            ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Author");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Author");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Author");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
