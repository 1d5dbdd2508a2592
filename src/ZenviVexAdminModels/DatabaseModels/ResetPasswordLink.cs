using System;
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    /// <summary>
    /// A password reset link; its id is the one put in the mailed link.
    /// </summary>
    public class ResetPasswordLink
    {
        [Key]
        public Guid ResetPasswodID { get; set; }
        public long RegistrationID { get; set; }
        public DateTime ExpiryDate { get; set; }
        public bool IsUsed { get; set; }
        public bool IsValid { get; set; } = true;
        public long? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
