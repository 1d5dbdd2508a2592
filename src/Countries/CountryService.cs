/*
 * Country records are listed, read by Id, added, renamed and deleted through the Entity Framework
 * context, and each method's result is packed into a ResponseModel that is then turned into JSON.
 * Each public method begins by replacing the shared ResponseMessage field, fills IsSuccess plus
 * either Data or a message, and serializes the envelope as its last step. Entity payloads are
 * serialized once into Data and again with the envelope, so a caller must decode the result twice
 * to reach the entities. Messages come from shared templates with the "@Type" token replaced by
 * "Country".
 */
#region Reference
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
using System.Collections.Generic;
#endregion

namespace FenriLor.Countries
{
    using Countries = ZenviVexAdminModels.DatabaseModels.Countries;

    /// <summary>
    /// Serves the country reference data with the same response conventions as the currency
    /// service. Each result is a ResponseModel serialized to a JSON string.
    /// </summary>
    public class CountryService : ICountries
    {
        #region Private Members     
        private readonly DatabaseContext _context;
        private readonly IEncrypDecrypt _Encrypt;
        private readonly IEmailService _EmailService;
        private WebLinkConfiguration Weblinks { get; }
        /// <summary>
        /// A new instance for each call, filled in by the method before it is serialized and
        /// returned.
        /// </summary>
        private ResponseModel ResponseMessage = new ResponseModel();
        #endregion

        #region Constructor
        /// <summary>
        /// Keeps the injected collaborators; the options wrapper is unwrapped here, so Weblinks
        /// holds the configuration value read at construction rather than the IOptions object.
        /// </summary>
        public CountryService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<WebLinkConfiguration> Weblinks)
        {
            _context = DatabaseContext;
            _Encrypt = Encrypt;
            _EmailService = EmailService;
            this.Weblinks = Weblinks.Value;
        }
        #endregion

        #region List
        /// <summary>
        /// Returns every country or a no-data error. The count query runs first and decides the
        /// branch, so an empty table yields IsSuccess false with no Data. A non-empty table is
        /// loaded in a second query and stored as a JSON array string inside Data.
        /// </summary>
        public async Task<string> List()
        {
            ResponseMessage = new ResponseModel();
            if (await _context.Countries.CountAsync() <= 0)
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Country");
            }
            else
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Countries.ToListAsync());
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes by primary key in two lookups: AnyAsync rejects unknown Ids without loading an
        /// entity, then FindAsync fetches the entity that Remove needs.
        /// </summary>
        public async Task<string> Delete(long Id)
        {
            ResponseMessage = new ResponseModel();
            if (!await _context.Countries.AnyAsync(p => p.CountryId == Id))
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Country");
            }
            else
            {
                Countries data = await _context.Countries.FindAsync(Id);
                // Covers a row that vanished between the existence check and the find, reporting
                // it as not found rather than passing null to Remove.
                if (data != null)
                {
                    _context.Remove(data);
                    // SaveChangesAsync returns the number of rows written, and Convert.ToBoolean
                    // maps any nonzero count to true. Deleting one row gives 1, so success; a
                    // count of 0 falls through to the not-deleted message.
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "Country");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "Country");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Country");
                }
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        #endregion

        #region GetDataById
        /// <summary>
        /// Single lookup by key. FindAsync can answer from entities already tracked by this context
        /// before querying the database, and a null result becomes the not-found message.
        /// </summary>
        public async Task<string> GetDataById(long Id)
        {
            ResponseMessage = new ResponseModel();
            Countries CountryData = await _context.Countries.FindAsync(Id);
            if (CountryData != null)
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(CountryData);
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Country");
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        #endregion

        #region Update
        public async Task<string> Update(long Id, string Name)
        {
            ResponseMessage = new ResponseModel();
            // The duplicate check excludes the row being edited, so keeping a name unchanged
            // passes. With Id 5 named "Peru", Update(5, "Peru") finds no other row with that name
            // and proceeds to the save.
            if (await _context.Countries.AnyAsync(p => p.CountryName == Name && p.CountryId != Id))
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Country");
            }
            else
            {
                Countries data = await _context.Countries.FindAsync(Id);
                if (data != null)
                {
                    data.CountryName = Name;
                    // Update marks every property of the entity as modified, so the save writes
                    // the row and reports a count of 1 even when the new name equals the old one.
                    _context.Update(data);
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Country");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Country");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Country");
                }
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        #endregion

        #region Add
        public async Task<string> Add(string Name)
        {
            ResponseMessage = new ResponseModel();
            // Names must be unique across all countries. Any existing exact match stops the insert
            // before an entity is created.
            if (await _context.Countries.AnyAsync(p => p.CountryName == Name))
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Country");
            }
            else
            {
                Countries data = new Countries();
                data.CountryName = Name;
                _context.Add(data);
                if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Country");
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Country");
                }
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        #endregion
    }
}
