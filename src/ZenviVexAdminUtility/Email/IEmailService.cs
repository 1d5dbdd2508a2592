using System.Threading.Tasks;
using ZenviVexAdminModels.EmailModel;

namespace ZenviVexAdminUtility.Email
{
    public interface IEmailService
    {
        /// <summary>
        /// Confirms to the visitor at model.Email that the enquiry was received.
        /// </summary>
        Task SendEnquiryEmailAsync(ForgotPasswordEmailSendModel model);
        /// <summary>
        /// Sends the enquiry's details to model.AdminEmail.
        /// </summary>
        Task SendEnquiryEmailToAdminAsync(EnquiryEmailModel model);
        /// <summary>
        /// Invites model.Email, attaching the file whose path is in model.Link.
        /// </summary>
        Task SendInvitationWithAttachmentEmailAsync(ForgotPasswordEmailSendModel model);
        /// <summary>
        /// Tells model.AdminEmail who was invited.
        /// </summary>
        Task SendInvitationForAdminEmailAsync(InvitationEmailSendModel model);
        /// <summary>
        /// Sends the password reset link in model.Link to model.Email.
        /// </summary>
        Task SendForgotPasswordEmailAsync(ForgotPasswordEmailSendModel model);
    }
}
