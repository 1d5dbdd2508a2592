/*
 * Serves the public book catalogue as JSON strings read from the Entity Framework context:
 * home-page sections, an exclusive list, author, publication and subject listings with title
 * counts, per-entity book pages and a cart lookup. Every public method returns only books flagged
 * both valid and active, and all but the cart lookup also filter on BookType, which defaults to 1.
 * Each result is serialized into the Data string of one shared ResponseModel field, IsSuccess is
 * set to true, and that envelope is serialized again, so callers get JSON whose Data member is
 * itself a JSON string. The private section helpers feed HomePageBinding and Exclusive and share
 * one paging rule on Size.
 */
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.DatabaseModels;
using ZenviVexAdminModels.ResponseModel;
using ZenviVexAdminModels.UtilityModel;
using ZenviVexAdminModels.WebsiteModel;
using ZenviVexAdminUtility.EncryptDecrypt;
using ZenviVexAdminUtility.Email;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenriLor.Website
{
    using Books = ZenviVexAdminModels.DatabaseModels.Books;

    /// <summary>
    /// Holds one database context for its lifetime, and every query below runs through it one await
    /// at a time.
    /// </summary>
    public class WebsiteService : IWebsite
    {
        private readonly DatabaseContext _context;
        private readonly IEncrypDecrypt _Encrypt;
        private readonly IEmailService _EmailService;
        WebLinkConfiguration Weblinks { get; }
        /// <summary>
        /// One envelope instance is created with the service and reused by every public method,
        /// each of which sets IsSuccess and Data just before serializing it.
        /// </summary>
        private readonly ResponseModel ResponseMessage = new ResponseModel();

        public WebsiteService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<WebLinkConfiguration> Weblinks)
        {
            _context = DatabaseContext;
            _Encrypt = Encrypt;
            _EmailService = EmailService;
            // The options value is read once here and kept for the life of the service.
            this.Weblinks = Weblinks.Value;
        }

        /// <summary>
        /// Size is passed unchanged to all three sections, so Size 4 gives up to four books per
        /// section (up to twelve in all), while 0 or a negative Size gives every matching book. The
        /// sections are awaited one after another, best sellers, then latest, then upcoming,
        /// because a single DbContext does not allow overlapping async operations.
        /// </summary>
        public async Task<string> HomePageBinding(int Size = 0, int BookType = 1)
        {
            try
            {
                HomePage Page = new HomePage
                {
                    BestSellers = await BestSellers(Size, BookType),
                    LatestRelease = await LatestRelease(Size, BookType),
                    UpcomingEdition = await UpcomingEdition(Size, BookType)
                };
                ResponseMessage.IsSuccess = true;
                // The page is serialized to a string before the envelope is serialized, so the
                // client must parse Data a second time to read the three lists.
                ResponseMessage.Data = JsonConvert.SerializeObject(Page);
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, so callers see the query or
                // serialization error itself and no failure envelope is produced here.
                throw;
            }
        }
        /// <summary>
        /// Same Size rule as the home page: a positive Size keeps only the newest Size exclusive
        /// books, and 0 returns them all.
        /// </summary>
        public async Task<string> Exclusive(int Size = 0, int BookType = 1)
        {
            try
            {
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(await FncExclusive(Size, BookType));
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> AuthorStock(int BookType = 1)
        {
            try
            {
                // Only books whose author is also active and valid are counted. Grouping on the
                // author id together with that author's name and images gives one entry per
                // author, since those columns come from the same author row. For example, three
                // matching books by author 7 give one entry with Id 7 and TitleCount 3. Type 1
                // marks the entries as authors, as 2 and 3 do for publications and subjects below.
                var final = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                    (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.BookType == BookType &&
                            p.authors.IsActive == true &&
                            p.authors.IsValid == true
                    )
                    .GroupBy(p => new
                    {
                        p.AuthorId,
                        p.authors.Name,
                        p.authors.Image,
                        p.authors.ImageAlt
                    }).Select(p => new StockWithCount
                    {
                        Name = p.Key.Name.Trim(),
                        Id = p.Key.AuthorId,
                        Image = p.Key.Image,
                        ImageAlt = p.Key.ImageAlt,
                        TitleCount = p.Count(),
                        Type = 1
                    }).ToListAsync();
                // An author with no matching books does not appear at all, because the groups are
                // built from books and not from the author table.
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(final);
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> PublicationStock(int BookType = 1)
        {
            try
            {
                // Unlike the author listing, the publication's own active and valid flags are not
                // checked, so a book counts here as long as the book itself is valid, active and
                // of the requested type.
                var final = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                    (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.BookType == BookType
                    )
                    .GroupBy(p => new
                    {
                        p.PublicationId,
                        p.publications.Name,
                        p.publications.Image,
                        p.publications.ImageAlt
                    }).Select(p => new StockWithCount
                    {
                        Name = p.Key.Name.Trim(),
                        Id = p.Key.PublicationId,
                        Image = p.Key.Image,
                        ImageAlt = p.Key.ImageAlt,
                        TitleCount = p.Count(),
                        Type = 2
                    }).ToListAsync();
                // Entries come back in whatever order the database returns the groups, since no
                // ordering is applied.
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(final);
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> SubjectStock(int BookType = 1)
        {
            try
            {
                // Same grouping pattern keyed on the subject; as with publications, only the
                // book's flags and type are tested, not the subject's.
                var final = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                    (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.BookType == BookType
                    )
                    .GroupBy(p => new
                    {
                        p.SubjectId,
                        p.subjects.SubjectName,
                        p.subjects.Image,
                        p.subjects.ImageAlt
                    }).Select(p => new StockWithCount
                    {
                        Name = p.Key.SubjectName.Trim(),
                        Id = p.Key.SubjectId,
                        Image = p.Key.Image,
                        ImageAlt = p.Key.ImageAlt,
                        TitleCount = p.Count(),
                        Type = 3
                    }).ToListAsync();
                ResponseMessage.IsSuccess = true;
                ResponseMessage.Data = JsonConvert.SerializeObject(final);
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// There is no try block here, so query errors propagate directly. The book query and the
        /// FindAsync lookup run in sequence on the same context. FindAsync returns null when no
        /// author has this key, so an unknown id yields an empty book list with a null Authors
        /// value instead of an error, and an author with no active books of this type still comes
        /// back with an empty list.
        /// </summary>
        public async Task<string> AuthorWiseBook(long Id, int BookType = 1)
        {
            AuthorWiseBook WisebookPage = new AuthorWiseBook
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                    p =>
                        p.IsValid == true &&
                        p.IsActive == true &&
                        p.BookType == BookType &&
                        p.AuthorId == Id
                ).ToListAsync(),
                Authors = await _context.Authors.FindAsync(Id)
            };
            ResponseMessage.IsSuccess = true;
            ResponseMessage.Data = JsonConvert.SerializeObject(WisebookPage);
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        /// <summary>
        /// Mirrors AuthorWiseBook for a publication: books of the requested type with this
        /// PublicationId, plus the publication row from FindAsync, which is null for an unknown id.
        /// </summary>
        public async Task<string> PublicationWiseBook(long Id, int BookType = 1)
        {
            PublicationWiseBook WisebookPage = new PublicationWiseBook
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                    p =>
                        p.IsValid == true &&
                        p.IsActive == true &&
                        p.BookType == BookType &&
                        p.PublicationId == Id
                ).ToListAsync(),
                Publications = await _context.Publications.FindAsync(Id)
            };
            ResponseMessage.IsSuccess = true;
            ResponseMessage.Data = JsonConvert.SerializeObject(WisebookPage);
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        /// <summary>
        /// Mirrors AuthorWiseBook for a subject; Subjects is null when no subject has this key.
        /// </summary>
        public async Task<string> SubjectWiseBook(long Id, int BookType = 1)
        {
            SubjectWiseBook WisebookPage = new SubjectWiseBook
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.BookType == BookType &&
                            p.SubjectId == Id
                ).ToListAsync(),
                Subjects = await _context.Subjects.FindAsync(Id)
            };
            ResponseMessage.IsSuccess = true;
            ResponseMessage.Data = JsonConvert.SerializeObject(WisebookPage);
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        public async Task<string> GetCartList(string Ids)
        {
            // Ids must be a comma-separated list of integers; empty entries are skipped, so an empty
            // cart "" gives an empty list, while a null string or a non-numeric entry throws before
            // any query runs. Duplicate ids such as "4,4" still return that book only once, because
            // the filter is a set membership test.
            long[] ListOfId = Array.ConvertAll(Ids.Split(",", StringSplitOptions.RemoveEmptyEntries), long.Parse);
            // BookType is not filtered here, so cart entries of any type are returned as long as
            // they are valid and active. No ordering is applied, so the result need not follow the
            // order of the ids in the string, and ids of inactive or missing books are simply
            // absent.
            List<Books> ListOfBooks =
            await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
            (
                p =>
                    p.IsValid == true &&
                    p.IsActive == true &&
                    ListOfId.Contains(p.BookId)
            ).ToListAsync();
            ResponseMessage.IsSuccess = true;
            ResponseMessage.Data = JsonConvert.SerializeObject(ListOfBooks);
            return JsonConvert.SerializeObject(ResponseMessage);
        }
        /// <summary>
        /// Size greater than zero keeps the newest Size best sellers by CreatedDate; Size 3 with
        /// ten matches returns the three most recently created. Zero or a negative Size skips Take
        /// and returns all ten, still newest first.
        /// </summary>
        private async Task<List<Books>> BestSellers(int Size, int BookType)
        {
            // The empty list is always replaced by one of the two query results below.
            List<Books> Books = new List<Books>();
            if (Size > 0)
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.IsBestSeller == true &&
                            p.BookType == BookType
                ).OrderByDescending(p => p.CreatedDate).Take(Size).ToListAsync();
            }
            else
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.IsBestSeller == true &&
                            p.BookType == BookType
                ).OrderByDescending(p => p.CreatedDate).ToListAsync();
            }
            return Books;
        }
        /// <summary>
        /// Same shape as BestSellers, keyed on IsUpcoming instead of IsBestSeller, with the same
        /// Size rule and newest-first order.
        /// </summary>
        private async Task<List<Books>> UpcomingEdition(int Size, int BookType)
        {
            List<Books> Books = new List<Books>();
            if (Size > 0)
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.IsUpcoming == true &&
                            p.BookType == BookType
                ).OrderByDescending(p => p.CreatedDate).Take(Size).ToListAsync();
            }
            else
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.IsUpcoming == true &&
                            p.BookType == BookType
                ).OrderByDescending(p => p.CreatedDate).ToListAsync();
            }
            return Books;
        }
        /// <summary>
        /// Same shape as BestSellers, keyed on IsLatest; a book flagged both latest and best seller
        /// appears in both home-page sections.
        /// </summary>
        private async Task<List<Books>> LatestRelease(int Size, int BookType)
        {
            List<Books> Books = new List<Books>();
            if (Size > 0)
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.IsLatest == true &&
                            p.BookType == BookType
                ).OrderByDescending(p => p.CreatedDate).Take(Size).ToListAsync();
            }
            else
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.IsLatest == true &&
                            p.BookType == BookType
                ).OrderByDescending(p => p.CreatedDate).ToListAsync();
            }
            return Books;
        }
        /// <summary>
        /// Backs the public Exclusive method with the same paging rule: positive Size limits the
        /// result to the newest Size books by CreatedDate, anything else returns every exclusive
        /// book of the requested type.
        /// </summary>
        private async Task<List<Books>> FncExclusive(int Size, int BookType)
        {
            List<Books> Books = new List<Books>();
            if (Size > 0)
            {
                // Loads the same related author, publication, currency and subject data as the
                // other helpers, so each exclusive book carries those objects when it is
                // serialized.
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Include(p => p.publications).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.IsExclusive == true &&
                            p.BookType == BookType
                ).OrderByDescending(p => p.CreatedDate).Take(Size).ToListAsync();
            }
            else
            {
                Books = await _context.Books.Include(p => p.authors).Include(p => p.publications).Include(p => p.currencies).Include(p => p.subjects).Include(p => p.publications).Where
                (
                        p =>
                            p.IsValid == true &&
                            p.IsActive == true &&
                            p.IsExclusive == true &&
                            p.BookType == BookType
                ).OrderByDescending(p => p.CreatedDate).ToListAsync();
            }
            return Books;
        }
    }
}
