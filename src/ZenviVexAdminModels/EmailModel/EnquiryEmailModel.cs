/*
 * The enquiry's fields plus the admin address that EmailService sends the admin's copy to.
 */
namespace ZenviVexAdminModels.EmailModel
{
    public class EnquiryEmailModel
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Description { get; set; }
        public int TypeOfEnquiry { get; set; }
        public string AdminEmail { get; set; }
    }
}
