/*
 * Keeps subject records in the database through Entity Framework Core, and every public method
 * returns a ResponseModel serialized to JSON, with IsSuccess and either a success message, Data or
 * an error message. Add and Update refuse a name that another subject row already uses. Delete
 * only marks a row invalid and keeps it in the table, and List returns only rows still marked
 * valid. Entity payloads are serialized on their own first and then stored in Data, so callers get
 * a JSON string nested inside the outer JSON and must parse it twice. Exceptions pass to the
 * caller unchanged.
 */
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.DatabaseModels;
using ZenviVexAdminModels.ResponseModel;
using ZenviVexAdminUtility.Email;
using ZenviVexAdminUtility.EncryptDecrypt;
using ZenviVexAdminUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FenriLor.Subjects
{
    public class SubjectsService : ISubjects
    {
        private readonly DatabaseContext _context;
        private readonly IEncrypDecrypt _Encrypt;
        private readonly IEmailService _EmailService;
        private ZenviVexAdminModels.UtilityModel.WebLinkConfiguration Weblinks { get; }
        /// <summary>
        /// Each call on the service starts with a new instance, so a field set by an earlier call
        /// (such as Data or ErrorMessage) does not stay in the JSON.
        /// </summary>
        private ResponseModel ResponseMessage = new ResponseModel();
        /// <summary>
        /// The options wrapper is unwrapped here, so Weblinks holds the WebLinkConfiguration object
        /// itself rather than the IOptions container.
        /// </summary>
        public SubjectsService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<ZenviVexAdminModels.UtilityModel.WebLinkConfiguration> Weblinks)
        {
            _context = DatabaseContext;
            _Encrypt = Encrypt;
            _EmailService = EmailService;
            this.Weblinks = Weblinks.Value;
        }

        public async Task<string> Add(string name, string imageAlt, string description, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // The name check scans every subject row, including rows Delete has marked
                // invalid, so the name of a soft-deleted subject still blocks a new one. The
                // comparison is translated to SQL, so whether case matters depends on the database
                // collation.
                if (await _context.Subjects.AnyAsync(p => p.SubjectName == name))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Subject Name");
                }
                else
                {
                    // IsValid is not set here, so the new row gets whatever default the entity or
                    // the database supplies, and List shows it only if that default is true.
                    var response = new ZenviVexAdminModels.DatabaseModels.Subjects
                    {
                        SubjectName = name,
                        ImageAlt = imageAlt,
                        Description = description,
                        MetaTitle = metaTitle,
                        MetaDescription = metaDescription,
                        MetaKeywords = metaKeywords,
                        MetaTags = metaTags,
                        IsActive = isActive,
                        CreatedBy = registrationId,
                        CreatedDate = DateTime.UtcNow
                    };
                    await _context.AddAsync(response);
                    // SaveChangesAsync returns the number of entries written. Convert.ToBoolean
                    // maps 0 to false and any other count to true, so inserting one row gives 1
                    // and counts as success.
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.Data = JsonConvert.SerializeObject(response);
                        ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Subject");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Subject");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so callers see database errors
                // exactly as they were raised, with no ResponseModel wrapping.
                throw;
            }
        }
        public async Task<string> Delete(long Id, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Existence is checked first and the entity is loaded afterwards. The null branch
                // below returns the same not-found message as this check.
                if (!await _context.Subjects.AnyAsync(p => p.SubjectId == Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Subject");
                }
                else
                {
                    var response = await _context.Subjects.FindAsync(Id);
                    if (response != null)
                    {
                        // Deletion is soft: the row stays with IsValid false. That hides it from
                        // List but not from GetDataById, GetSubjectIdByName or the name checks in
                        // Add and Update.
                        response.IsValid = false;
                        response.ModifiedBy = registrationId;
                        response.ModifiedDate = DateTime.UtcNow;
                        // Update marks every property as modified, so the save writes the row even
                        // when it was already invalid. Calling Delete a second time on the same Id
                        // therefore still reports success.
                        _context.Update(response);
                        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                        {
                            ResponseMessage.IsSuccess = true;
                            ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "Subject");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "Subject");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Subject");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> GetDataById(long Id)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // FindAsync looks the row up by primary key and does not check IsValid, so a
                // soft-deleted subject is still returned with IsSuccess true.
                var response = await _context.Subjects.FindAsync(Id);
                if (response != null)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(response);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Subject");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> GetSubjectIdByName(string subject)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Because the query projects to SubjectId, FirstOrDefaultAsync returns 0 when no
                // name matches, and the check below treats that as not found. If several rows
                // share the name, the first one returned is used. For a match with id 12, Data
                // becomes the string "12" inside the outer JSON.
                var response = await _context.Subjects.Where(p => p.SubjectName == subject).Select(p => p.SubjectId).FirstOrDefaultAsync();
                if (response != 0)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(response);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Subject");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> List()
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Counting and loading are two separate queries with the same IsValid filter. No
                // valid rows gives IsSuccess false with NoDataFound, not an empty list. IsActive
                // is not filtered, so inactive subjects are included.
                if (await _context.Subjects.CountAsync(p => p.IsValid == true) > 0)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Subjects.Where(p => p.IsValid == true).ToListAsync());
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Subject");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<string> MapFileUrl(long Id, string FileUrl)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                var response = await _context.Subjects.FindAsync(Id);
                if (response != null)
                {
                    // The URL is stored in lowercase. A null FileUrl throws NullReferenceException
                    // here, and the catch rethrows it. Only ModifiedDate is stamped; ModifiedBy
                    // keeps its earlier value.
                    response.Image = FileUrl.ToLower();
                    response.ModifiedDate = DateTime.UtcNow;
                    _context.Update(response);
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Subject");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Subject");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Subject");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<string> Update(long Id, string name, string imageAlt, string description, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Leaving out the row's own Id lets a subject keep its name: if subject 3 is named
                // Math, updating 3 to Math passes, while updating 4 to Math fails. This check runs
                // before the existence lookup, so a missing Id with a name already in use reports
                // AlreadyExists rather than DataNotFound.
                if (await _context.Subjects.AnyAsync(p => p.SubjectName == name && p.SubjectId != Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Subject");
                }
                else
                {
                    var response = await _context.Subjects.FindAsync(Id);
                    if (response != null)
                    {
                        // Every field listed is overwritten from the arguments, so callers must
                        // pass the current values of any fields they do not mean to change.
                        response.SubjectName = name;
                        response.ImageAlt = imageAlt;
                        response.Description = description;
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
                            // Data carries the entity as saved, serialized the same way as in Add,
                            // so the caller receives the updated record without another lookup.
                            ResponseMessage.Data = JsonConvert.SerializeObject(response);
                            ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Subject");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Subject");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Subject");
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
