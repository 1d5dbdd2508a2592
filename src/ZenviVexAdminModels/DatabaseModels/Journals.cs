/*
 * A journal row with a title, a publication and a country, each id bound to its navigation
 * property by ForeignKey. It inherits meta and audit fields through MetaModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZenviVexAdminModels.DatabaseModels
{
    public class Journals : MetaModel
    {
        [Key]
        public long JournalId { get; set; }
        public string Title { get; set; }
        public long PublicationId { get; set; }
        public long CountryId { get; set; }
        public string Description { get; set; }
        public string WebsiteLink { get; set; }

        [ForeignKey(nameof(CountryId))]
        public Countries countries { get; set; }
        [ForeignKey(nameof(PublicationId))]
        public Publications publications { get; set; }
    }
}
