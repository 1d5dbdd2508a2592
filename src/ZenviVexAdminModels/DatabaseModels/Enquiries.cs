/*
 * A visitor's enquiry. It keeps its own IsActive and IsValid flags instead of deriving from
 * BaseModel, so it has no creator or date fields.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    public class Enquiries
    {
        [Key]
        public long EnquiryId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Description { get; set; }
        public int TypeOfEnquiry { get; set; }
        public bool IsActive { get; set; }
        public bool IsValid { get; set; } = true;
    }
}
