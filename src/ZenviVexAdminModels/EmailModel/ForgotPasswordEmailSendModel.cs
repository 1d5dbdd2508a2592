namespace ZenviVexAdminModels.EmailModel
{
    /// <summary>
    /// A recipient and a link: the reset link, or the path of an invitation's attachment.
    /// </summary>
    public class ForgotPasswordEmailSendModel
    {
        public string Email { get; set; }
        public string Link { get; set; }
    }
}
