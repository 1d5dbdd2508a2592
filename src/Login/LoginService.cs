/*
 * Handles sign-in, password change and reset, and user administration against the Registrations
 * and ResetPasswordLinks sets of the injected DatabaseContext. Every public method except
 * CheckResetLinkAvailabitity starts a fresh ResponseModel in the shared ResponseMessage field. It
 * sets IsSuccess plus a message or Data, and returns the model serialized to a JSON string.
 * Passwords pass through IEncrypDecrypt before they are stored or compared. A reset runs in order:
 * ResetPassword drops older open links, stores a one-hour link and emails its id;
 * CheckResetLinkAvailabitity tests that id; SetPassword writes the new password and marks the link
 * used.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.DatabaseModels;
using ZenviVexAdminUtility.EncryptDecrypt;
using ZenviVexAdminModels.ResponseModel;
using Newtonsoft.Json;
using ZenviVexAdminUtility.StaticMessages;
using ZenviVexAdminUtility.Email;
using Microsoft.Extensions.Options;
using ZenviVexAdminModels.UtilityModel;
using ZenviVexAdminModels.EmailModel;

namespace FenriLor.Login
{
    /// <summary>
    /// Implements ILogin; the methods share the injected context and the ResponseMessage field, and
    /// each replaces that field before filling it.
    /// </summary>
    public class LoginService : ILogin
    {
        private readonly DatabaseContext _context;
        private readonly IEncrypDecrypt _Encrypt;
        private readonly IEmailService _EmailService;
        /// <summary>
        /// Working response for the current call; each JSON-returning method assigns a new instance
        /// first, so flags and messages from an earlier call never reach the next result.
        /// </summary>
        private ResponseModel ResponseMessage = new ResponseModel();
        /// <summary>
        /// Holds WebsiteLink, which ResetPassword puts directly in front of
        /// "Accounts/SetPassword/&lt;id&gt;", so the base must end with "/" for the path to join
        /// correctly.
        /// </summary>
        private WebLinkConfiguration Weblinks { get; }
        public LoginService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<WebLinkConfiguration> Weblinks)
        {
            _context = DatabaseContext;
            _Encrypt = Encrypt;
            _EmailService = EmailService;
            // The options value is read once here and kept for the life of the service.
            this.Weblinks = Weblinks.Value;
        }


        /// <summary>
        /// Succeeds only for a row whose Email matches exactly, whose stored Password equals the
        /// encryption of the given password, and whose IsValid is true, so users soft-deleted by
        /// DeleteUser cannot sign in. On success Data holds the whole Registration row as JSON,
        /// which is then serialized again inside the response.
        /// </summary>
        public string Login(string EmailId, string Password)
        {
            ResponseMessage = new ResponseModel();
            // Compares encrypted forms instead of decrypting, so a match depends on Encrypt giving
            // the same output for the same input every time.
            var result = _context.Registrations.FirstOrDefault(p => p.Email == EmailId && p.Password == _Encrypt.Encrypt(Password) && p.IsValid == true);
            if (result != null)
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(result);
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.UserIdPasswordWrong;
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        /// <summary>
        /// Loads the row by key, decrypts the stored password and compares it in plain text with
        /// OldPassword; only on a match is NewPassword encrypted and saved. Unlike Login, IsValid
        /// is not checked.
        /// </summary>
        public string ChangePassword(string OldPassword, string NewPassword, long RegistrationID)
        {
            ResponseMessage = new ResponseModel();
            var result = _context.Registrations.Find(RegistrationID);
            if (_Encrypt.Decrypt(result.Password) == OldPassword)
            {
                result.Password = _Encrypt.Encrypt(NewPassword);
                _context.Update(result);
                // SaveChanges returns the count of rows written; Convert.ToBoolean maps 0 to false
                // and any other count to true, so a save that writes nothing is reported as a
                // failure. The same pattern is used throughout.
                if (Convert.ToBoolean(_context.SaveChanges()))
                {
                    ResponseMessage.IsSuccess = true;
                    // The Messages templates carry an @Type placeholder that is replaced with the
                    // subject, here "Password".
                    ResponseMessage.SuccessMessage = Messages.ChangeMessage.Replace("@Type", "Password");
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Password");
                }
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                // Here @Type becomes "Old", naming which password did not match.
                ResponseMessage.ErrorMessage = Messages.PasswordNotMatch.Replace("@Type", "Old");
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        /// <summary>
        /// For a known email, clears the user's open links, adds a new link that expires one hour
        /// after the current UTC time, and emails a URL ending in that link's id. An unknown email
        /// gets NoDataFound and no link is created.
        /// </summary>
        public string ResetPassword(string EmailId)
        {
            ResponseMessage = new ResponseModel();
            if (_context.Registrations.Any(p => p.Email == EmailId))
            {
                // The Any check above guarantees this lookup finds a row.
                var rgRow = _context.Registrations.FirstOrDefault(p => p.Email == EmailId);
                // Runs and saves on its own before the new link is added, so older valid, unused
                // links for this user are gone before the new one is stored.
                SetActiveResetLinkToInactive(rgRow.RegistrationID);
                var reLink = new ResetPasswordLink()
                {
                    ExpiryDate = DateTime.UtcNow.AddHours(1),
                    RegistrationID = rgRow.RegistrationID
                };
                _context.ResetPasswordLinks.Add(reLink);
                if (Convert.ToBoolean(_context.SaveChanges()))
                {
                    // The email is built only after the link row is saved, so the emailed id
                    // refers to a stored link.
                    var sendmodel = new ForgotPasswordEmailSendModel()
                    {
                        Email = rgRow.Email,
                        Link = $"{Weblinks.WebsiteLink}Accounts/SetPassword/{reLink.ResetPasswodID}",
                    };
                    // Blocks until the async send finishes; if it throws, the exception leaves
                    // ResetPassword after the link has already been saved.
                    _EmailService.SendForgotPasswordEmailAsync(sendmodel).GetAwaiter().GetResult();
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.SuccessMessage = Messages.ResetSentEmail;
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.ResetNotSentEmail;
                }
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Email");
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        /// <summary>
        /// Selects the user's links that are still valid and unused, sets IsValid false on each,
        /// then removes them and commits with its own SaveChanges, so the rows are deleted rather
        /// than kept as invalid.
        /// </summary>
        private void SetActiveResetLinkToInactive(long RegistrationID)
        {
            var RowsToDelete = _context.ResetPasswordLinks.Where(p => p.IsValid == true && p.IsUsed == false && p.RegistrationID == RegistrationID).ToList();
            RowsToDelete.ForEach(p =>
            {
                p.IsValid = false;
            });
            _context.RemoveRange(RowsToDelete);
            _context.SaveChanges();
        }

        /// <summary>
        /// Finds the link by id, loads its owner, stores the newly encrypted password and marks the
        /// link used, with the owner recorded as modifier. Expiry and IsUsed are tested in
        /// CheckResetLinkAvailabitity, not here.
        /// </summary>
        public string SetPassword(string Password, Guid ID)
        {
            ResponseMessage = new ResponseModel();
            if (_context.ResetPasswordLinks.Any(p => p.ResetPasswodID == ID))
            {
                var pwdLink = _context.ResetPasswordLinks.FirstOrDefault(p => p.ResetPasswodID == ID);
                // A link whose owner row is missing yields the "User" not-found message instead of
                // an exception.
                var rgRow = _context.Registrations.Find(pwdLink.RegistrationID);
                if (rgRow != null)
                {
                    rgRow.Password = _Encrypt.Encrypt(Password);
                    // The link was loaded through this context and is tracked, so these edits are
                    // saved by the same SaveChanges as the password.
                    pwdLink.IsUsed = true;
                    pwdLink.ModifiedBy = pwdLink.RegistrationID;
                    pwdLink.ModifiedDate = DateTime.UtcNow;
                    _context.Update(rgRow);
                    if (Convert.ToBoolean(_context.SaveChanges()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Password");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Password");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "User");
                }
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Link");
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        /// <summary>
        /// True only when an unused link with this id exists and its ExpiryDate is not earlier than
        /// the current UTC time; a link created at 10:00 UTC passes until 11:00 UTC and fails after
        /// that.
        /// </summary>
        public bool CheckResetLinkAvailabitity(Guid Id)
        {
            if (_context.ResetPasswordLinks.Any(p => p.ResetPasswodID == Id && p.IsUsed == false))
            {
                if (_context.ResetPasswordLinks.Find(Id).ExpiryDate >= DateTime.UtcNow)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Rejects an email already present in any row, including soft-deleted ones, then creates
        /// the user with a random six-character password. The plain password is returned
        /// JSON-encoded in Data; only the encrypted form is stored.
        /// </summary>
        public string AddUser(string Name, string Email, string Mobile, int RoleId, long LoginUserID)
        {
            ResponseMessage = new ResponseModel();
            if (_context.Registrations.Any(p => p.Email == Email))
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Email Id");
            }
            else
            {
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
                // Repeat yields the 62-character alphabet six times, and each copy supplies one
                // character chosen by RandomNumberGenerator.GetInt32(62), giving 62^6 possible
                // passwords.
                var AutoGenPassword = new string(Enumerable.Repeat(chars, 6)
                  .Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
                var model = new Registration()
                {
                    CreatedBy = LoginUserID,
                    ModifiedBy = LoginUserID,
                    Name = Name,
                    Email = Email,
                    MobileNumber = Mobile,
                    UserType = RoleId,
                    Password = _Encrypt.Encrypt(AutoGenPassword)
                };
                _context.Add(model);
                if (Convert.ToBoolean(_context.SaveChanges()))
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(AutoGenPassword);
                    ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "User");
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "User");
                }
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        public string UpdateUser(string Name, string Email, string Mobile, int RoleId, long LoginUserID, long RegistrationId)
        {
            ResponseMessage = new ResponseModel();
            // The email may not belong to another row; matching the user's own row is allowed, so
            // an unchanged email passes.
            if (_context.Registrations.Any(p => p.Email == Email && p.RegistrationID != RegistrationId))
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Email Id");
            }
            else
            {
                // Find returns null for an unknown key, which leads to the "User" not-found
                // message below.
                var model = _context.Registrations.Find(RegistrationId);
                if (model != null)
                {
                    model.Name = Name;
                    model.Email = Email;
                    model.MobileNumber = Mobile;
                    model.UserType = RoleId;
                    model.ModifiedBy = LoginUserID;
                    model.ModifiedDate = DateTime.UtcNow;
                    _context.Update(model);
                    if (Convert.ToBoolean(_context.SaveChanges()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "User");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "User");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
                }
            }

            return JsonConvert.SerializeObject(ResponseMessage);
        }

        /// <summary>
        /// Returns the row by key whether or not IsValid is set, so soft-deleted users are still
        /// found here.
        /// </summary>
        public string GetUserById(long RegistrationId)
        {
            ResponseMessage = new ResponseModel();
            var model = _context.Registrations.Find(RegistrationId);
            if (model != null)
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(model);
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        /// <summary>
        /// Soft delete: sets IsValid false and records who made the change and when. The row stays,
        /// so Login and ListOfSubUser skip it while GetUserById still returns it.
        /// </summary>
        public string DeleteUser(long LoginUserId, long RegistrationID)
        {
            ResponseMessage = new ResponseModel();
            if (_context.Registrations.Any(p => p.RegistrationID == RegistrationID) == false)
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
            }
            else
            {
                var model = _context.Registrations.Find(RegistrationID);
                if (model != null)
                {
                    model.IsValid = false;
                    model.ModifiedBy = LoginUserId;
                    model.ModifiedDate = DateTime.UtcNow;
                    _context.Update(model);

                    if (Convert.ToBoolean(_context.SaveChanges()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "User");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "User");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
                }
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }

        /// <summary>
        /// Lists valid users whose UserType is neither 1 nor 3. An empty result is reported as a
        /// failure with NoDataFound, not as an empty list, and the filter is run twice, once to
        /// count and once to fetch.
        /// </summary>
        public string ListOfSubUser()
        {
            ResponseMessage = new ResponseModel();
            var NotIncludeList = new int[] { 1, 3 };
            if (_context.Registrations.Count(p => p.IsValid == true && !NotIncludeList.Contains(p.UserType)) > 0)
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(_context.Registrations.Where(p => p.IsValid == true && !NotIncludeList.Contains(p.UserType)).ToList());
            }
            else
            {
                ResponseMessage.IsSuccess = false;
                ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "User");
            }
            return JsonConvert.SerializeObject(ResponseMessage);
        }
    }
}
