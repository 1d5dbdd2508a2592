/*
 * Stores, looks up, soft-deletes and pages book records through an Entity Framework Core context,
 * and returns every result as JSON text. The single-record methods build a fresh ResponseModel and
 * set IsSuccess, a message and, on some successes, a Data field. Data is itself a serialized JSON
 * string, and the whole model is then serialized around it, so callers must parse twice to reach a
 * book. The two paging methods skip that model and return a tuple of one page of books as JSON
 * plus the total count of matches. Add writes no image or PDF link; MapFileUrl fills those in
 * later on an existing book by Id. Every method uses the one context, and most also share the
 * ResponseMessage field across awaits, so calls on one instance must not overlap.
 */
namespace FenriLor.Books
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using ZenviVexAdminDataLayer;
    using Newtonsoft.Json;
    using Microsoft.EntityFrameworkCore;
    using ZenviVexAdminModels.DatabaseModels;
    using ZenviVexAdminModels.ResponseModel;
    using ZenviVexAdminUtility.StaticMessages;
    using ZenviVexAdminUtility.EncryptDecrypt;
    using Microsoft.Extensions.Options;
    using ZenviVexAdminModels.UtilityModel;
    using ZenviVexAdminUtility.Email;
    using ZenviVexAdminUtility.Extensions;
   
    public class BookService : IBooks
    {
        private readonly DatabaseContext _context;
        private readonly IEncrypDecrypt _Encrypt;
        private readonly IEmailService _EmailService;
        private WebLinkConfiguration Weblinks { get; }
        /// <summary>
        /// Each call starts with a new response object, so values set by an earlier call on the
        /// same service instance, such as Data, do not reach the current answer.
        /// </summary>
        private ResponseModel ResponseMessage = new ResponseModel();

        public BookService(DatabaseContext DatabaseContext, IEncrypDecrypt Encrypt, IEmailService EmailService, IOptions<WebLinkConfiguration> Weblinks)
        {
            _context = DatabaseContext;
            _Encrypt = Encrypt;
            _EmailService = EmailService;
            this.Weblinks = Weblinks.Value;
        }

        public async Task<string> Add(int bookType, string title, long publicationId, long subjectId, string isbn, long authorId, decimal price, 
            long currencyId, int year, string? imageAlt, string? description, bool isbestSeller, bool isUpcoming, bool isLatest, bool isExclusive, 
            string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // A book counts as a duplicate only when ISBN, subject, title, type and author all
                // match. Changing any one of them allows the insert. Soft-deleted books do not
                // count, as in Update's check.
                if (await _context.Books.AnyAsync(p => p.IsValid == true && p.ISBN == isbn && p.SubjectId == subjectId && p.Name == title && p.BookType == bookType
                 && p.AuthorId == authorId))
                {
                    ResponseMessage.IsSuccess = false;
                    // Each Messages template carries an @Type placeholder, which is replaced with
                    // "Book" here and in every reply below.
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Book");
                }
                else
                {
                    // The ! on imageAlt only silences the nullable warning, so a null alt text is
                    // stored as null.
                    Books response = new Books()
                    {
                        Name = title,
                        BookType = bookType,
                        PublicationId = publicationId,
                        Description = description,
                        AuthorId = authorId,
                        SubjectId = subjectId,
                        CurrencyId = currencyId,
                        Year = year,
                        Price = price,
                        ISBN = isbn,
                        ImageAlt = imageAlt!,

                        MetaTitle = metaTitle,
                        MetaDescription = metaDescription,
                        MetaKeywords = metaKeywords,
                        MetaTags = metaTags,
                        IsActive = isActive,

                        IsBestSeller = isbestSeller,
                        IsUpcoming = isUpcoming,
                        IsLatest = isLatest,
                        IsExclusive = isExclusive,

                        CreatedBy = registrationId,
                        CreatedDate = DateTime.UtcNow
                    };
                    // AddAsync only begins tracking the new entity. Nothing reaches the database
                    // until SaveChangesAsync runs.
                    await _context.AddAsync(response);

                    // SaveChangesAsync returns the number of entries written, and
                    // Convert.ToBoolean turns any nonzero count into true. One inserted row (1)
                    // reports success; a count of 0 reports DataNotAdded.
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        // The book is serialized after the save, so Data carries values the save
                        // fills in, such as a database-generated key.
                        ResponseMessage.Data = JsonConvert.SerializeObject(response);
                        ResponseMessage.SuccessMessage = Messages.DataAdded.Replace("@Type", "Book");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotAdded.Replace("@Type", "Book");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                // A bare throw rethrows the original exception with its stack trace intact; no
                // error is turned into a ResponseModel reply.
                throw;
            }
        }

        public async Task<string> Delete(long Id, long registrationId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // This existence check has no IsValid filter, so a book that is already
                // soft-deleted is still found. Deleting it again succeeds and only refreshes
                // ModifiedBy and ModifiedDate.
                if (!await _context.Books.AnyAsync(p => p.BookId == Id))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Book");
                }
                else
                {
                    // FindAsync returns the instance the context already tracks, if any, and
                    // otherwise queries by key. The null branch below covers a row that is gone by
                    // the time of this second lookup.
                    Books obj = await _context.Books.FindAsync(Id);

                    if (obj != null)
                    {
                        // This is a soft delete: the row stays and only IsValid is cleared.
                        // Lookups, lists and the duplicate checks that filter on IsValid stop
                        // returning it.
                        obj.IsValid = false;
                        obj.ModifiedBy = registrationId;
                        obj.ModifiedDate = DateTime.UtcNow;

                        // Update marks the whole entity Modified, so every column is written and
                        // the save reports at least one row.
                        _context.Update(obj);
                        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                        {
                            ResponseMessage.IsSuccess = true;
                            ResponseMessage.SuccessMessage = Messages.DataDeleted.Replace("@Type", "Book");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotDeleted.Replace("@Type", "Book");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Book");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> GetDataById(long Id)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // The Includes load author, publication, currency and subject along with the book,
                // so they appear in Data. The IsValid filter makes a soft-deleted Id reply
                // DataNotFound.
                var response = await _context.Books
                 .Include(p => p.authors)
                 .Include(p => p.publications)
                 .Include(p => p.currencies)
                 .Include(p => p.subjects)
                 .FirstOrDefaultAsync(p => p.IsValid == true && p.BookId == Id);

                if (response != null)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(response);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Book");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<string> GetBookDetailsByISBN(string isbn, int bookType, string bookName, long subjectId)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // This matches ISBN, type, exact name and subject but not author, so it is looser
                // than Add's duplicate check. If two valid books differ only in author, whichever
                // row the database returns first is used. No related entities are included.
                var response = await _context.Books
                 .FirstOrDefaultAsync(p => p.IsValid == true && p.ISBN == isbn && p.BookType == bookType &&
                     p.Name == bookName && p.SubjectId == subjectId);

                if (response != null)
                {
                    ResponseMessage.IsSuccess = true;
                    ResponseMessage.Data = JsonConvert.SerializeObject(response);
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Book");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// BookType is matched exactly, so a type with no books, or an unknown type, gets the
        /// NoDataFound reply.
        /// </summary>
        public async Task<string> List(int BookType)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // The count uses the same filter as the list, so a type whose valid books are all
                // inactive is reported as no data found.
                if (await _context.Books.CountAsync(p => p.IsValid == true && p.BookType == BookType && p.IsActive == true) > 0)
                {
                    ResponseMessage.IsSuccess = true;
                    // This second query repeats the count's filter, adds the related entities and
                    // sorts by name. The count above only chooses between this reply and
                    // NoDataFound.
                    ResponseMessage.Data = JsonConvert.SerializeObject(await _context.Books
                        .Include(p => p.authors)
                        .Include(p => p.publications)
                        .Include(p => p.currencies)
                        .Include(p => p.subjects)
                        .Where(p => p.IsValid == true && p.BookType == BookType && p.IsActive == true)
                        .OrderBy(p => p.Name).ToListAsync());
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.NoDataFound.Replace("@Type", "Book");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Two type arguments are taken: bookType is the value stored, while the final BookType
        /// scopes the duplicate check. If they differ, ISBN clashes are checked in one type while
        /// the book is saved under another.
        /// </summary>
        public async Task<string> Update(long Id, int bookType, string title, long publicationId, long subjectId, string isbn, long authorId, decimal price,
            long currencyId, int year, string? imageAlt, string? description, bool isbestSeller, bool isUpcoming, bool isLatest, bool isExclusive,
            string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive,
            long registrationId, int BookType)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // Unlike Add, any other valid book with the same ISBN in that type blocks the
                // update, whatever its title, subject or author. The BookId != Id term keeps a
                // book from clashing with itself. Example: book 7 keeping ISBN X passes, but if
                // book 9 of the same type also has X, the update is refused.
                if (await _context.Books.AnyAsync(p => p.ISBN == isbn && p.BookId != Id && p.IsValid == true && p.BookType == BookType))
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.AlreadyExists.Replace("@Type", "Book");
                }
                else
                {
                    // FindAsync has no IsValid filter, so a soft-deleted book can still be
                    // updated. IsValid is never touched here, so such a book stays hidden from
                    // lookups and lists.
                    Books response = await _context.Books.FindAsync(Id);
                    if (response != null)
                    {
                        response.Name = title;
                        response.BookType = bookType;
                        response.PublicationId = publicationId;
                        response.Description = description;
                        response.AuthorId = authorId;
                        response.SubjectId = subjectId;
                        response.CurrencyId = currencyId;
                        response.Year = year;
                        response.Price = price;
                        response.ISBN = isbn;
                        response.ImageAlt = imageAlt!;

                        response.MetaTitle = metaTitle;
                        response.MetaDescription = metaDescription;
                        response.MetaKeywords = metaKeywords;
                        response.MetaTags = metaTags;
                        response.IsActive = isActive;

                        response.IsBestSeller = isbestSeller;
                        response.IsUpcoming = isUpcoming;
                        response.IsLatest = isLatest;
                        response.IsExclusive = isExclusive;

                        response.ModifiedBy = registrationId;
                        response.ModifiedDate = DateTime.UtcNow;

                        // As in Delete, marking the entity Modified makes the save write a row
                        // even when no value changed, so resubmitting unchanged data still replies
                        // DataUpdated.
                        _context.Update(response);

                        if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                        {
                            ResponseMessage.IsSuccess = true;
                            ResponseMessage.Data = JsonConvert.SerializeObject(response);
                            ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Book");
                        }
                        else
                        {
                            ResponseMessage.IsSuccess = false;
                            ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Book");
                        }
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Book");
                    }
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one page of valid books for an admin list, searching titles only. The tuple's
        /// second item is the number of matches before paging.
        /// </summary>
        public async Task<Tuple<string, int>> LoadZenviVexsList(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(OrderBy))
                {
                    // With no sort field given, rows are ordered by CreatedDate. OrderDir is
                    // passed on as given to the string-based OrderBy from the imported extensions.
                    OrderBy = "CreatedDate";
                }
                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    SearchText = string.Empty;
                }
                // This is false only when SearchText is the literal text "null". Traces: blank
                // input becomes "" and gives true, and Contains("") matches every name. "abc"
                // gives true and keeps names containing abc in any case. "null" gives false, so
                // each name is compared with itself, which also matches every book.
                bool hasSearchText = string.IsNullOrWhiteSpace(SearchText) || SearchText != "null";
                // The count runs synchronously with the same filter as the page query, so
                // TotalCount is the number of matches across all pages, not the page size. The
                // Includes have no effect on the count.
                int TotalCount = _context.Books
                   .Include(p => p.authors)
                   .Include(p => p.subjects)
                   .Include(p => p.publications)
                   .Where(p => p.IsValid == true && p.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.Name.ToLower()))
                   .Count();

                // Sorting happens before Skip, so paging follows the chosen order. Pages are
                // 1-based: PageNumber 3 with PageSize 10 skips 20 rows and takes rows 21 to 30.
                // ReferenceLoopHandling.Ignore leaves out any reference back to an object already
                // being written instead of raising an error.
                return new Tuple<string, int>(JsonConvert.SerializeObject(await _context.Books
                     .Include(p => p.authors)
                     .Include(p => p.subjects)
                     .Include(p => p.publications)
                    .Where(p => p.IsValid == true && p.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.Name.ToLower()))
                     .OrderBy(OrderBy, OrderDir)
                     .Skip((PageNumber - 1) * PageSize)
                     .Take(PageSize)
                     .ToListAsync(), new JsonSerializerSettings()
                     {
                         ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                     }), TotalCount);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<string> MapFileUrl(long Id, string FileUrl,string fileName)
        {
            ResponseMessage = new ResponseModel();
            try
            {
                // There is no IsValid filter here, so a soft-deleted book can still be given a
                // file link.
                var response = await _context.Books.FindAsync(Id);
                if (response != null)
                {
                   // fileName chooses the column: "pdflink" in any letter case sets PDFLink, and
                   // every other value sets Image.
                   if(fileName.ToLower() == "pdflink")
                    {
                        // The URL is stored lowercased, so any uppercase letters in it are lost in
                        // both columns.
                        response.PDFLink = FileUrl.ToLower();
                    }
                    else
                    {
                        response.Image = FileUrl.ToLower();
                    }
                    // Only ModifiedDate is stamped. ModifiedBy keeps its earlier value because no
                    // user id is passed to this method.
                    response.ModifiedDate = DateTime.UtcNow;
                    _context.Update(response);
                    if (Convert.ToBoolean(await _context.SaveChangesAsync()))
                    {
                        ResponseMessage.IsSuccess = true;
                        ResponseMessage.SuccessMessage = Messages.DataUpdated.Replace("@Type", "Book");
                    }
                    else
                    {
                        ResponseMessage.IsSuccess = false;
                        ResponseMessage.ErrorMessage = Messages.DataNotUpdated.Replace("@Type", "Book");
                    }
                }
                else
                {
                    ResponseMessage.IsSuccess = false;
                    ResponseMessage.ErrorMessage = Messages.DataNotFound.Replace("@Type", "Book");
                }
                return JsonConvert.SerializeObject(ResponseMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Pages valid, active books of one type for the public side, matching the search on title,
        /// ISBN, author name or subject name.
        /// </summary>
        public async Task<Tuple<string, int>> LoadFrontEndDataWithPagination(string SearchText, int PageNumber, int PageSize,int BookType)
        {
            try
            {
                // A non-blank search returns one page of the matches, ordered by name. A blank
                // search goes through the branch below.
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    // SearchText is non-blank in this branch, so only the literal "null" makes
                    // hasSearchText false. In that case each term compares a field with itself,
                    // and every book of the type matches.
                    if (string.IsNullOrWhiteSpace(SearchText))
                    {
                        SearchText = string.Empty;
                    }
                    bool hasSearchText = string.IsNullOrWhiteSpace(SearchText) || SearchText != "null";
                    // A book matches when any one of the four fields contains the search text,
                    // ignoring case. Example: searching "sci" returns a book titled "Poems" whose
                    // subject is "Science". The count and the page share this filter, so
                    // TotalCount covers every page.
                    int TotalCount = _context.Books
                    .Include(p => p.subjects)
                    .Include(p => p.authors)
                    .Include(p => p.publications)
                    .Include(p => p.currencies)
                    .Where(p => p.IsValid == true && p.IsActive == true && p.BookType == BookType && (
                    p.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.Name.ToLower())
                    || p.ISBN.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.ISBN.ToLower()) ||
                    p.authors.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.authors.Name.ToLower())
                    || p.subjects.SubjectName.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.subjects.SubjectName.ToLower())
                    ))
                    .Count();
                    // Results are sorted by name before the 1-based Skip and Take, with the same
                    // page arithmetic as LoadZenviVexsList.
                    return new Tuple<string, int>(JsonConvert.SerializeObject(await _context.Books
               .Include(p => p.subjects)
               .Include(p => p.publications)
               .Include(p => p.currencies)
               .Include(p => p.authors)
              .Where(p => p.IsValid == true && p.IsActive == true && p.BookType == BookType && (
              p.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.Name.ToLower())
              || p.ISBN.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.ISBN.ToLower()) ||
              p.authors.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.authors.Name.ToLower())
              || p.subjects.SubjectName.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.subjects.SubjectName.ToLower())
              )).OrderBy(p => p.Name)
              .Skip((PageNumber - 1) * PageSize)
              .Take(PageSize)
               .ToListAsync(), new JsonSerializerSettings()
               {
                   ReferenceLoopHandling = ReferenceLoopHandling.Ignore
               }), TotalCount);
                }
                else
                {
                    // Here SearchText becomes "", hasSearchText is true, and Contains("") holds
                    // for every field. A blank search therefore returns all valid, active books of
                    // the type, paged by name, and TotalCount equals that whole set.
                    if (string.IsNullOrWhiteSpace(SearchText))
                    {
                        SearchText = string.Empty;
                    }
                    bool hasSearchText = string.IsNullOrWhiteSpace(SearchText) || SearchText != "null";
                    int TotalCount = _context.Books
                    .Include(p => p.subjects)
                    .Include(p => p.authors)
                    .Include(p => p.publications)
                    .Include(p => p.currencies)
                    .Where(p => p.IsValid == true && p.IsActive == true && p.BookType == BookType && (
                    p.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.Name.ToLower()) 
                    || p.ISBN.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.ISBN.ToLower()) ||
                    p.authors.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.authors.Name.ToLower())
                    || p.subjects.SubjectName.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.subjects.SubjectName.ToLower())
                    ))
                    .Count();
                    // This is the same filter and order as the search branch. Only the order of
                    // the Includes differs, which does not change the rows returned.
                    return new Tuple<string, int>(JsonConvert.SerializeObject(await _context.Books
               .Include(p => p.subjects)
               .Include(p => p.currencies)
               .Include(p => p.authors)
               .Include(p => p.publications)
              .Where(p => p.IsValid == true && p.IsActive == true && p.BookType == BookType && (
              p.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.Name.ToLower())
              || p.ISBN.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.ISBN.ToLower()) ||
              p.authors.Name.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.authors.Name.ToLower())
              || p.subjects.SubjectName.ToLower().Contains(hasSearchText ? SearchText.ToLower() : p.subjects.SubjectName.ToLower())
              ))
              .OrderBy(p => p.Name)
              .Skip((PageNumber - 1) * PageSize)
              .Take(PageSize)
               .ToListAsync(), new JsonSerializerSettings()
               {
                   ReferenceLoopHandling = ReferenceLoopHandling.Ignore
               }), TotalCount);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

    }

}
