namespace ZenviVexAdminModels.UtilityModel
{
    /// <summary>
    /// The mail server that EmailService sends through, and the admin's address for notices.
    /// UserName and Password are used only when UserName is given.
    /// </summary>
    public class SmtpOptions
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string SenderEmail { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AdminEmail { get; set; }
    }
}
