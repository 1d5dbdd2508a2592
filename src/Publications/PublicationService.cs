/*
 * Manages publication records in the Publications set of the injected DatabaseContext. Each public
 * method resets the shared ResponseModel field, reads or changes rows, and returns that model
 * serialized to a JSON string carrying IsSuccess plus either Data or a message. Delete is a soft
 * delete that only clears IsValid. List returns just rows whose IsValid is true, while
 * GetDataById, GetPublicationIdByName, MapFileUrl and the name checks in Add and Update see every
 * row. Add creates a record without an image path; MapFileUrl sets it afterwards for a known
 * PublicationId.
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
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenriLor.Publications
{
    public class PublicationService : IPublications
    {
        private readonly DatabaseContext _context;
        private readonly IEncrypDecrypt _Encrypt;
        private readonly IEmailService _EmailService;
        private WebLinkConfiguration Weblinks { get; }
        /// <summary>
        /// Each call starts with a new ResponseModel, so fields set by an earlier call on this
        /// instance, such as Data or a message, do not stay in place.
        /// </summary>
        private ResponseModel ResponseMessage = new ResponseModel();
        /// <summary>
        /// Keeps the injected dependencies; Weblinks stores the options value resolved once here
        /// rather than the IOptions wrapper.
        /// </summary>
        public PublicationService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<WebLinkConfiguration> Weblinks)
        {
            _context = DatabaseContext;
            _Encrypt = Encrypt;
            _EmailService = EmailService;
            this.Weblinks = Weblinks.Value;
        }
        /// <summary>
        /// The row stays in the table and is only hidden from List, because IsValid is set to false
        /// and ModifiedBy and ModifiedDate are stamped. Calling this again on an already deleted Id
        /// finds the row, saves again and reports success.
        /// </summary>
        public async Task<string> Delete(long Id, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // find whether data exists
                if (!await _context.Publications.AnyAsync(p => p.PublicationId == Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publication");
                }
                else
                {
                    ZenviVexAdminModels.DatabaseModels.Publications response = await _context.Publications.FindAsync(Id);
                    if (response != null)
                    {

                        response.IsValid = false;
                        response.ModifiedBy = registrationId;
                        response.ModifiedDate = DateTime.UtcNow;
                        _context.Update(response);
                        // SaveChangesAsync returns the number of rows written, and
                        // Convert.ToBoolean maps 0 to false and any other count to true, so
                        // success means at least one row changed.
                        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                        {
                            ResponseMessage.IsSuccess = true;
                            ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "Publication");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "Publication");
                        }
                    }
                    else
                    {
                        // Reached only if the row disappears between the AnyAsync check and
                        // FindAsync.
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publication");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack trace, so database
                // errors reach the caller as exceptions instead of as an error ResponseModel.
                throw;
            }
        }

        /// <summary>
        /// Looks up by primary key with no IsValid filter, so a soft-deleted publication is still
        /// returned. Data holds the entity as its own JSON string, which is serialized again inside
        /// the response, so a caller decodes twice.
        /// </summary>
        public async Task<string> GetDataById(long Id)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                ZenviVexAdminModels.DatabaseModels.Publications response = await _context.Publications.FindAsync(Id);
                if (response != null)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(response);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publication");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> GetPublicationIdByName(string pubName)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // For a long, FirstOrDefaultAsync yields 0 when no name matches, so 0 is the
                // not-found signal; a row whose PublicationId is 0 would read as missing. If
                // several rows share the name, whichever the database returns first is used.
                long publicationId = await _context.Publications.Where(p=>p.Name == pubName).Select(p=>p.PublicationId).FirstOrDefaultAsync();
                if (publicationId!=0)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(publicationId);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publication");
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
                // CountAsync runs as a separate query before the list is loaded. When nothing is
                // valid, the caller gets IsSuccess false with NoDataFound, not an empty array.
                if (await _context.Publications.CountAsync(p => p.IsValid == true) > 0)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Publications.Where(p => p.IsValid == true).ToListAsync());
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Publication");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> Add(string name, string imageAlt, string description, int establishmentYear, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId )
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Name is compared against every row, soft-deleted ones included, so the name of a
                // deleted publication cannot be reused by Add.
                if (await _context.Publications.AnyAsync(p => p.Name == name))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Publication Name");
                }
                else
                {
                    // Image is not set here, and the Modified fields keep their defaults until the
                    // first Update, Delete or MapFileUrl.
                    ZenviVexAdminModels.DatabaseModels.Publications response = new ZenviVexAdminModels.DatabaseModels.Publications()
                    {
                        Name = name,
                        ImageAlt = imageAlt,
                        Description = description,
                        EstablishmentYear = establishmentYear,
                        MetaTitle = metaTitle,
                        MetaDescription = metaDescription,
                        MetaKeywords = metaKeywords,
                        MetaTags=metaTags,
                        IsActive=isActive,
                        CreatedBy = registrationId,
                        CreatedDate = DateTime.UtcNow,
                    };
                    await _context.AddAsync(response);
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        // The entity is serialized after the save, so Data carries any key the
                        // database generated for it during SaveChangesAsync.
                        ResponseMessage.Data = JsonConvert.SerializeObject(response);
                        ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Publication");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Publication");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<string> Update(long Id, string name, string imageAlt, string description, int establishmentYear, string metaTitle, string metaKeywords, string metaDescription,
            string metaTags, bool isActive, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Excluding the row's own Id lets a publication keep its current name. Because
                // this check runs before FindAsync, an unknown Id paired with a taken name reports
                // AlreadyExists rather than DataNotFound.
                if (await _context.Publications.AnyAsync(p => p.Name == name && p.PublicationId != Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Publication");
                }
                else
                {
                    // Every editable field is overwritten, so a caller must pass current values
                    // for fields it does not mean to change. Image and IsValid are not touched, so
                    // this neither changes the image nor brings back a soft-deleted row.
                    ZenviVexAdminModels.DatabaseModels.Publications response = await _context.Publications.FindAsync(Id);
                    if (response != null)
                    {
                        response.Name = name;
                        response.ImageAlt = imageAlt;
                        response.Description = description;
                        response.EstablishmentYear = establishmentYear;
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
                            ResponseMessage.Data = JsonConvert.SerializeObject(response);
                            ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Publication");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Publication");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publication");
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
        /// There is no IsValid check, so a soft-deleted publication can still receive a new image
        /// path.
        /// </summary>
        public async Task<string> MapFileUrl(long Id, string FileUrl)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                ZenviVexAdminModels.DatabaseModels.Publications response = await _context.Publications.FindAsync(Id);
                if (response != null)
                {
                    // The path is stored lower-cased, and a null FileUrl throws at ToLower before
                    // anything is saved. Only ModifiedDate is stamped here; ModifiedBy keeps its
                    // previous value.
                    response.Image = FileUrl.ToLower();
                    response.ModifiedDate = DateTime.UtcNow;
                    _context.Update(response);
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Publication");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Publication");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publication");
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
