/*
 * Currency records, each a name plus an icon symbol, are listed, looked up by Id or by name or
 * symbol, added, edited and deleted through the Entity Framework context. Each public method first
 * replaces the shared ResponseMessage field, sets IsSuccess with either a message or a Data
 * payload, and returns the envelope serialized to JSON. Data is itself a JSON string, so callers
 * decode twice to reach a currency, a list or an Id. Add and Update also echo the saved entity in
 * Data. Messages are shared templates with "@Type" replaced by "Currency".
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

namespace FenriLor.Currencies
{
    using Currencies = ZenviVexAdminModels.DatabaseModels.Currencies;

    /// <summary>
    /// Serves the currency reference data. Every method returns a ResponseModel serialized
    /// to a JSON string. Success and failure are signalled by IsSuccess plus a message, not by
    /// exceptions.
    /// </summary>
    public class CurrencyService : ICurrencies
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
        /// Stores the injected context and services. Weblinks takes the options value once at
        /// construction instead of keeping the IOptions wrapper.
        /// </summary>
        public CurrencyService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<WebLinkConfiguration> Weblinks)
        {
            _context = DatabaseContext;
            _Encrypt = Encrypt;
            _EmailService = EmailService;
            this.Weblinks = Weblinks.Value;
        }
        #endregion

        #region List
        /// <summary>
        /// The emptiness check runs its count synchronously before the asynchronous load. Only a
        /// nonzero count leads to loading all rows, which go into Data as a JSON array string; zero
        /// rows give the no-data error with no Data.
        /// </summary>
        public async Task<string> List()
        {
            ResponseMessage = new ResponseModel();
            if (_context.Currencies.Count() <= 0)
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Currency");
            }
            else
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Currencies.ToListAsync());
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Two-step delete: an existence check by CurrencyId, then a tracked fetch that Remove
        /// needs. A row gone between the two steps is reported as not found.
        /// </summary>
        public async Task<string> Delete(long Id)
        {
            ResponseMessage = new ResponseModel();
            if (!await _context.Currencies.AnyAsync(p => p.CurrencyId == Id))
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Currency");
            }
            else
            {
                Currencies data = await _context.Currencies.FindAsync(Id);
                if (data != null)
                {
                    _context.Remove(data);
                    // A nonzero row count from SaveChangesAsync means the delete was written; a
                    // count of 0 selects the not-deleted message.
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "Currency");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "Currency");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Currency");
                }
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        #endregion

        #region GetDataById
        /// <summary>
        /// FindAsync looks up the primary key, first among entities this context already tracks.
        /// Null turns into the not-found error, and a hit is serialized whole into Data.
        /// </summary>
        public async Task<string> GetDataById(long Id)
        {
            ResponseMessage = new ResponseModel();
            Currencies CurrencyData = await _context.Currencies.FindAsync(Id);
            if (CurrencyData != null)
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(CurrencyData);
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Currency");
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        /// <summary>
        /// Resolves an Id from text that may be either the currency name or its icon symbol,
        /// matched exactly. Only the Id column is projected, so no entity is loaded. No ordering is
        /// applied, so when several rows match, which Id comes first is left to the database.
        /// </summary>
        public async Task<string> GetCurrencyIdByName(string currencyName)
        {
            ResponseMessage = new ResponseModel();
            long CurrencyId = await (_context.Currencies.Where(p => p.CurrencyName == currencyName || p.CurrencyIcon == currencyName).Select(p => p.CurrencyId)).FirstOrDefaultAsync();
            // FirstOrDefaultAsync yields 0 for a long when nothing matches, so 0 is the not-found
            // signal, and a stored Id of 0 could not be told apart from a miss. A match on Id 7
            // puts the string "7" in Data.
            if (CurrencyId != 0L)
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(CurrencyId);
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Currency");
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        #endregion

        #region Update
        public async Task<string> Update(long Id, string Name,string symbol)
        {
            ResponseMessage = new ResponseModel();
            // Only the name is checked here, with the edited row excluded. The symbol is not
            // compared, unlike in Add, and keeping the same name on the same Id passes.
            if (await _context.Currencies.AnyAsync(p => p.CurrencyName == Name && p.CurrencyId != Id))
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Currency");
            }
            else
            {
                Currencies data = await _context.Currencies.FindAsync(Id);
                if (data != null)
                {
                    data.CurrencyName = Name;
                    data.CurrencyIcon = symbol;
                    // Update marks all properties modified, so an unchanged name and symbol still
                    // write the row and count 1 as success. The saved entity is then echoed in
                    // Data.
                    _context.Update(data);
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.Data = JsonConvert.SerializeObject(data);
                        ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Currency");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Currency");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Currency");
                }
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        #endregion

        #region Add
        public async Task<string> Add(string Name,string symbol)
        {
            ResponseMessage = new ResponseModel();
            // Rejects the new currency if either its name or its symbol already exists. Adding
            // ("Euro", "€") fails when any row has the name Euro or the icon €, even if the other
            // field differs.
            if (await _context.Currencies.AnyAsync(p => p.CurrencyName == Name || p.CurrencyIcon == symbol))
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Currency");
            }
            else
            {
                Currencies data = new Currencies();
                data.CurrencyName = Name;
                data.CurrencyIcon = symbol;
                _context.Add(data);
                // On a nonzero save count, the entity object itself is serialized into Data, so
                // the caller receives its fields as they stand after the save.
                if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(data);
                    ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Currency");
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Currency");
                }
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        #endregion
    }
}
