/*
 * A subject row with meta and audit fields. Books refer to it by SubjectId, and the storefront
 * search matches its name.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    public class Subjects : MetaModel
    {
        [Key]
        public long SubjectId { get; set; }
        public string SubjectName { get; set; }
        public string Image { get; set; }
        public string ImageAlt { get; set; }
        public string Description { get; set; }
    }
}
