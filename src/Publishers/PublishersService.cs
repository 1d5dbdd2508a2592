/*
 * Manages publisher records, each pairing a publication with a country, through an Entity
 * Framework Core context. Each public method resets the shared response field, reads or changes
 * the Publishers set, and returns that response serialized as a JSON string, with any entity data
 * carried inside it as a second, nested JSON string in Data. Deletion is soft: it clears IsValid,
 * and the duplicate checks and List only look at rows whose IsValid is true. Failed lookups and
 * saves return IsSuccess false with a message template whose "@Type" placeholder becomes
 * "Publisher", while exceptions are rethrown unchanged.
 */
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.DatabaseModels;
using ZenviVexAdminModels.ResponseModel;
using ZenviVexAdminUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenriLor.Publishers
{
    public class PublishersService : IPublishers
    {
        /// <summary>
        /// Injected context used for every query and save in this class.
        /// </summary>
        private readonly DatabaseContext _context;
        /// <summary>
        /// Each call starts with a new response object, and each method only sets the fields its
        /// own branch needs.
        /// </summary>
        private ResponseModel ResponseMessage = new ResponseModel();
        public PublishersService(DatabaseContext DatabaseContext)
        {
            _context = DatabaseContext;
        }
        /// <summary>
        /// Adds a publisher unless a valid row already holds the same publication and country pair.
        /// For example, if publication 5 with country 3 exists with IsValid true, the result is
        /// AlreadyExists; if that row has IsValid false, a new row is added.
        /// </summary>
        public async Task<string> Add(long publicationId, long countryId, string description, string websiteLink, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                //Duplicate Check for Publication and Country
                if (await _context.Publishers.AnyAsync(p => p.PublicationId == publicationId && p.CountryId == countryId && p.IsValid == true))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Publisher");
                }
                else
                {
                    // The type is fully qualified because, inside the FenriLor.Publishers
                    // namespace, the simple name Publishers would resolve to that namespace rather
                    // than to the entity class.
                    ZenviVexAdminModels.DatabaseModels.Publishers response = new ZenviVexAdminModels.DatabaseModels.Publishers
                    {
                        PublicationId = publicationId,
                        Description=description,
                        CountryId= countryId,
                        WebsiteLink=websiteLink,
                    };
                    response.MetaTitle = metaTitle;
                    response.MetaDescription = metaDescription;
                    response.MetaKeywords = metaKeywords;
                    response.MetaTags = metaTags;
                    response.IsActive = isActive;
                    response.CreatedBy = registrationId;
                    // Creation time is stored in UTC, as the modified times are in Delete and
                    // Update.
                    response.CreatedDate = DateTime.UtcNow;
                    await _context.AddAsync(response);

                    // SaveChangesAsync returns the number of rows written, and Convert.ToBoolean
                    // turns any nonzero count into true, so 1 means success and 0 means
                    // DataNotAdded.
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        // The entity is serialized on its own, so the final output holds JSON as a
                        // string value inside the outer JSON.
                        ResponseMessage.Data = JsonConvert.SerializeObject(response);
                        ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Publisher");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Publisher");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace; the caller gets the exception, not
                // a failure response.
                throw;
            }
        }
        /// <summary>
        /// Soft-deletes a publisher by clearing IsValid and recording who changed it and when. The
        /// existence check ignores IsValid, so a row that is already soft-deleted passes it and has
        /// its modified fields written again.
        /// </summary>
        public async Task<string> Delete(long Id, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                //Existence Check
                if (!await _context.Publishers.AnyAsync(p => p.PublishersId == Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publisher");
                }
                else
                {
                    // FindAsync looks the row up by primary key; the null branch below covers a
                    // row that disappears between the existence check and this lookup.
                    ZenviVexAdminModels.DatabaseModels.Publishers response = await _context.Publishers.FindAsync(Id);
                    if (response != null)
                    {
                        response.IsValid = false;
                        response.ModifiedBy = registrationId;
                        response.ModifiedDate = DateTime.UtcNow;
                        // Update marks the whole entity as modified, so every column is written,
                        // not only the three changed here.
                        _context.Update(response);
                        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                        {
                            ResponseMessage.IsSuccess = true;
                            ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "Publisher");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "Publisher");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publisher");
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
        /// Returns one publisher by key without filtering on IsValid, so a soft-deleted row is
        /// still returned, and without loading related country or publication data.
        /// </summary>
        public async Task<string> GetDataById(long Id)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                ZenviVexAdminModels.DatabaseModels.Publishers response = await _context.Publishers.FindAsync(Id);
                if (response != null)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(response);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publisher");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Lists all valid publishers with their country and publication loaded; zero valid rows
        /// gives IsSuccess false with NoDataFound rather than an empty list.
        /// </summary>
        public async Task<string> List()
        {
            ResponseMessage = new ResponseModel();
            try
            {
                if (await _context.Publishers.CountAsync(p => p.IsValid == true) > 0)
                {
                    ResponseMessage.IsSuccess = true;
                    // The two Include calls load the related entities in the same query, so they
                    // appear in the serialized list.
                    ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Publishers.Include(p => p.countries).Include(p => p.publications).Where(p => p.IsValid == true).ToListAsync());
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Publisher");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Overwrites every editable field of an existing publisher. The duplicate check skips the
        /// row being edited, so saving record 7 with its own unchanged pair of publication 5 and
        /// country 3 passes, while the same request fails if a different valid record 9 already
        /// holds that pair.
        /// </summary>
        public async Task<string> Update(long Id, long publicationId, long countryId, string description, string websiteLink, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                //Duplicate Check for Publication and Country
                if (await _context.Publishers.AnyAsync(p => p.PublicationId == publicationId && p.CountryId == countryId && p.IsValid == true && p.PublishersId != Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Publisher");
                }
                else
                {
                    // The target row is not required to be valid, so a soft-deleted publisher can
                    // be edited, but IsValid itself stays as it was.
                    ZenviVexAdminModels.DatabaseModels.Publishers response = await _context.Publishers.FindAsync(Id);
                    if (response != null)
                    {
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
                        response.ModifiedDate = DateTime.UtcNow;
                        _context.Update(response);

                        // As in Add, a nonzero row count counts as success; saving values
                        // identical to the stored ones still writes the row because the entity was
                        // marked modified.
                        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                        {
                            ResponseMessage.IsSuccess = true;
                            ResponseMessage.Data = JsonConvert.SerializeObject(response);
                            ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Publisher");

                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Publisher");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Publisher");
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
