/*
 * An admin user row. Unlike the catalogue entities it does not derive from BaseModel, so it has no
 * IsActive flag or creation date, and only IsValid, the creator and the modifier fields track its
 * state.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    /// <summary>
    /// An admin user. Password holds the encrypted password.
    /// </summary>
    public class Registration
    {
        [Key]
        public long RegistrationID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }
        public int UserType { get; set; }
        public string Password { get; set; }
        public bool IsValid { get; set; } = true;
        public long CreatedBy { get; set; }
        public long? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
