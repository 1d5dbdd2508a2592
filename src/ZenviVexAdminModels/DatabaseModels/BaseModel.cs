using System;

namespace ZenviVexAdminModels.DatabaseModels
{
    /// <summary>
    /// Audit and state fields shared by the catalogue entities. A new row is valid until it is
    /// soft-deleted; the lists keep only valid rows.
    /// </summary>
    public class BaseModel
    {
        public bool IsActive { get; set; }
        public bool IsValid { get; set; } = true;
        public long CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public long? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
