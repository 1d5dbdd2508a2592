/*
 * Stores website enquiries and sends the emails tied to them, and also sends invitation emails for
 * uploads. Add saves the enquiry first. Only after a row is written does it email the enquirer and
 * then the admin address from the SMTP options. List reads back valid enquiries of one type.
 * SendInvitation writes nothing to the database and only sends two emails. Each method resets the
 * shared ResponseModel and returns it serialized as JSON, and its Data is itself a JSON string, so
 * a caller decodes twice.
 */
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.DatabaseModels;
using ZenviVexAdminModels.EmailModel;
using ZenviVexAdminModels.ResponseModel;
using ZenviVexAdminModels.UtilityModel;
using ZenviVexAdminUtility.Email;
using ZenviVexAdminUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FenriLor.Enquiries
{
  public class EnquiryService:IEnquiry
  {

    #region Private Properties    
    private readonly DatabaseContext _context;
    private readonly IEmailService _EmailService;

    private SmtpOptions SmtpOptions { get; }

    private WebLinkConfiguration Weblinks { get; }
    /// <summary>
    /// Replaced at the start of every method, so fields set by an earlier call on the same instance
    /// never reach a later result.
    /// </summary>
    private ResponseModel ResponseMessage = new ResponseModel();
    #endregion 

    #region Constructor
    public EnquiryService(DatabaseContext DatabaseContext, IEmailService EmailService,
      IOptions<WebLinkConfiguration> Weblinks, IOptions<SmtpOptions> smtpOptions)
    {
      _context = DatabaseContext;
      _EmailService = EmailService;
      this.Weblinks = Weblinks.Value;
      SmtpOptions = smtpOptions.Value;
    }
    #endregion

    #region Add Enquiry
    /// <summary>
    /// Enquiry
    /// </summary>
    /// <returns>string</returns>
    public async Task<string> Add(string Name, string Email, string Mobile, string Description, int TypeOfEnquiry = 1)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        ZenviVexAdminModels.DatabaseModels.Enquiries response = new ZenviVexAdminModels.DatabaseModels.Enquiries()
        {
          Name = Name,
          Email = Email,
          Mobile = Mobile,
          Description = Description,
          TypeOfEnquiry = TypeOfEnquiry,
          IsActive=true
        };
        await _context.AddAsync(response);
        // SaveChangesAsync returns the number of rows written, and Convert.ToBoolean maps 1 to
        // true and 0 to false, so the emails go out only when the insert landed. If either email
        // call throws, the exception reaches the caller but the enquiry row stays saved.
        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
        {          
          // Only Email is set on this model before it is handed to the enquirer email.
          ForgotPasswordEmailSendModel User = new ForgotPasswordEmailSendModel()
          {
            Email = Email,
          };

          await _EmailService.SendEnquiryEmailAsync(User);

          // The admin copy carries every submitted field, plus the recipient taken from
          // SmtpOptions.AdminEmail.
          var enquiryEmailModel = new EnquiryEmailModel()
          {
            Name = Name,
            Email = Email,
            Mobile = Mobile,
            Description = Description,
            TypeOfEnquiry = TypeOfEnquiry,
            AdminEmail = SmtpOptions.AdminEmail
          };
          await _EmailService.SendEnquiryEmailToAdminAsync(enquiryEmailModel);
          this.ResponseMessage.IsSuccess = true;
          this.ResponseMessage.Data = JsonConvert.SerializeObject(response);
          this.ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Enquiry");
        }
        else
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Enquiry");
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion

    #region  List Enquiry 
    /// <summary>
    /// List  Enquiry 
    /// </summary>
    /// <returns>Json result message</returns>
    public async Task<string> List(int TypeOfEnquiry = 1)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        // The count comes first, so an empty result gives IsSuccess false with a not-found message
        // rather than an empty list. The same filter then runs a second time to load the rows.
        // TypeOfEnquiry defaults to 1 as in Add, so a call with no argument lists the kind that
        // Add stores by default.
        if (await _context.Enquiries.CountAsync(p => p.IsValid == true && p.TypeOfEnquiry == TypeOfEnquiry) > 0)
        {
          this.ResponseMessage.IsSuccess = true;
          this.ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Enquiries.
            Where(p => p.IsValid == true && p.TypeOfEnquiry == TypeOfEnquiry).ToListAsync());
        }
        else
        {
          this.ResponseMessage.IsSuccess = false;
          this.ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Enquiry");
        }
        return JsonConvert.SerializeObject(this.ResponseMessage);
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion

    #region Send Invitation For Excel Upload
    /// <summary>
    /// Send Invitation
    /// </summary>
    /// <returns>string</returns>
    public async Task<string> SendInvitation(string FirstName,string LastName,string Email,string Mobile,
      string AttachementPath)
    {
      this.ResponseMessage = new ResponseModel();
      try
      {
        ForgotPasswordEmailSendModel User = new ForgotPasswordEmailSendModel()
        {
          Email = Email,
          Link = AttachementPath
        };

        // AttachementPath travels in the Link field of the model sent to the invitee. The admin
        // notice that follows does not carry it.
        await _EmailService.SendInvitationWithAttachmentEmailAsync(User);

        var invitationEmailModel = new InvitationEmailSendModel()
        {
          FirstName = FirstName,
          LastName = LastName,
          Email = Email,
          Mobile = Mobile,
          AdminEmail = SmtpOptions.AdminEmail
        };
        await _EmailService.SendInvitationForAdminEmailAsync(invitationEmailModel);

        // Success is set without any database write, so it only means that both email calls
        // returned without throwing.
        this.ResponseMessage.IsSuccess = true;
        this.ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Invitation");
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
