/*
 * An author row with meta and audit fields from MetaModel. Name must be unique among authors, and
 * Image holds the lower-cased path written by MapFileUrl.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    public class Authors : MetaModel
    {
        [Key]
        public long AuthorId { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string ImageAlt { get; set; }
        public string Description { get; set; }
        public string Expertise { get; set; }
        public long Experience { get; set; }
    }
}
