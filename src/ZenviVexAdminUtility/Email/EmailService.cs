/*
 * Turns each notice the services raise into one plain-text mail sent through the SMTP server in
 * SmtpOptions. The public methods only choose the recipient, subject, body and optional
 * attachment. They then hand off to SendAsync, which opens a new client for each message and
 * disposes it, along with the message, once the send completes.
 */
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using ZenviVexAdminModels.EmailModel;
using ZenviVexAdminModels.UtilityModel;

namespace ZenviVexAdminUtility.Email
{
    /// <summary>
    /// Sends the services' mails over SMTP with the server named in SmtpOptions.
    /// </summary>
    public class EmailService : IEmailService
    {
        private SmtpOptions SmtpOptions { get; }

        public EmailService(IOptions<SmtpOptions> smtpOptions)
        {
            SmtpOptions = smtpOptions.Value;
        }

        /// <summary>
        /// Only model.Email is read: the visitor gets a fixed confirmation text and none of the
        /// enquiry's contents.
        /// </summary>
        public Task SendEnquiryEmailAsync(ForgotPasswordEmailSendModel model)
        {
            return SendAsync(model.Email, "Thank you for your enquiry",
                "We have received your enquiry and will get back to you soon.", null);
        }

        /// <summary>
        /// The admin's copy lists the enquiry fields one per line, with the description after a
        /// blank line; TypeOfEnquiry appears as its number.
        /// </summary>
        public Task SendEnquiryEmailToAdminAsync(EnquiryEmailModel model)
        {
            return SendAsync(model.AdminEmail, "New enquiry",
                $"Name: {model.Name}\nEmail: {model.Email}\nMobile: {model.Mobile}\nType of enquiry: {model.TypeOfEnquiry}\n\n{model.Description}", null);
        }

        /// <summary>
        /// Here Link is a file path, not a web link. The file is attached when the mail is built,
        /// so it must exist and be readable by then.
        /// </summary>
        public Task SendInvitationWithAttachmentEmailAsync(ForgotPasswordEmailSendModel model)
        {
            return SendAsync(model.Email, "Invitation to upload your catalogue",
                "Please fill in the attached spreadsheet and send it back to us.", model.Link);
        }

        public Task SendInvitationForAdminEmailAsync(InvitationEmailSendModel model)
        {
            return SendAsync(model.AdminEmail, "Invitation sent",
                $"An invitation was sent to {model.FirstName} {model.LastName}\nEmail: {model.Email}\nMobile: {model.Mobile}", null);
        }

        public Task SendForgotPasswordEmailAsync(ForgotPasswordEmailSendModel model)
        {
            return SendAsync(model.Email, "Reset your password",
                $"Open this link to set a new password: {model.Link}", null);
        }

        private async Task SendAsync(string to, string subject, string body, string attachmentPath)
        {
            using (MailMessage message = new MailMessage(SmtpOptions.SenderEmail, to, subject, body))
            using (SmtpClient client = new SmtpClient(SmtpOptions.Host, SmtpOptions.Port))
            {
                if (attachmentPath != null)
                {
                    message.Attachments.Add(new Attachment(attachmentPath));
                }
                // Credentials are set only when a user name is configured; otherwise the client
                // sends without logging in.
                if (!string.IsNullOrEmpty(SmtpOptions.UserName))
                {
                    client.Credentials = new NetworkCredential(SmtpOptions.UserName, SmtpOptions.Password);
                }
                await client.SendMailAsync(message);
            }
        }
    }
}
