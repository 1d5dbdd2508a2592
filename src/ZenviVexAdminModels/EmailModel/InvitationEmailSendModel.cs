/*
 * The invitee's details and the admin address that EmailService tells about the invitation.
 */
namespace ZenviVexAdminModels.EmailModel
{
    public class InvitationEmailSendModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string AdminEmail { get; set; }
    }
}
