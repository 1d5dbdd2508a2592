/*
 * A publication row with meta and audit fields; books, journals and publishers refer to it by
 * PublicationId.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    public class Publications : MetaModel
    {
        [Key]
        public long PublicationId { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string ImageAlt { get; set; }
        public string Description { get; set; }
        public int EstablishmentYear { get; set; }
    }
}
