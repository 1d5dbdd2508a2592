/*
 * A book row that refers by id to its author, publication, subject and currency. Each ForeignKey
 * attribute ties one id to a navigation property, so a query that includes them can return the
 * related rows, which the book tests read nested under these lower-case names.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZenviVexAdminModels.DatabaseModels
{
    public class Books : MetaModel
    {
        [Key]
        public long BookId { get; set; }
        public string Name { get; set; }
        public int BookType { get; set; }
        public long PublicationId { get; set; }
        public long SubjectId { get; set; }
        public long AuthorId { get; set; }
        public long CurrencyId { get; set; }
        public string ISBN { get; set; }
        public decimal Price { get; set; }
        public int Year { get; set; }
        public string Image { get; set; }
        public string ImageAlt { get; set; }
        /// <summary>
        /// Holds the lower-cased path written through MapFileUrl with the PdfLink selector.
        /// </summary>
        public string PDFLink { get; set; }
        public string Description { get; set; }
        public bool IsBestSeller { get; set; }
        public bool IsUpcoming { get; set; }
        public bool IsLatest { get; set; }
        public bool IsExclusive { get; set; }

        [ForeignKey(nameof(AuthorId))]
        public Authors authors { get; set; }
        [ForeignKey(nameof(PublicationId))]
        public Publications publications { get; set; }
        [ForeignKey(nameof(CurrencyId))]
        public Currencies currencies { get; set; }
        [ForeignKey(nameof(SubjectId))]
        public Subjects subjects { get; set; }
    }
}
