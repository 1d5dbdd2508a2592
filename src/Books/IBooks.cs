/*
 * Contract for book records: listing by book type, lookup by id or by ISBN together with type,
 * name and subject, add, update, delete, file mapping and two paged queries.
 */
using System;
using System.Threading.Tasks;

namespace FenriLor.Books
{
    public interface IBooks
    {
        Task<string> List(int BookType);
        Task<string> Delete(long Id, long registrationId);
        Task<string> GetDataById(long Id);
        Task<string> GetBookDetailsByISBN(string isbn,int bookType,string bookName,long subjectId);
        /// <summary>
        /// Books refer to other records by publicationId, subjectId, authorId and currencyId; an
        /// author id can be found from a name through IAuthors.GetAuthorIdByName.
        /// </summary>
        Task<string> Add(int bookType,string title,long publicationId,
            long subjectId, string isbn, long authorId,
            decimal price, long currencyId, int year, string imageAlt,
            string description, bool isbestSeller, bool isUpcoming,
            bool isLatest, bool isExclusive, string metaTitle,
            string metaKeywords, string metaDescription, string metaTags, 
            bool isActive, long registrationId
            );
        Task<string> Update(long Id,int bookType,string title, long publicationId,
            long subjectId, string isbn, long authorId,
            decimal price, long currencyId, int year, string imageAlt,
            string description, bool isbestSeller, bool isUpcoming,
            bool isLatest, bool isExclusive, string metaTitle,
            string metaKeywords, string metaDescription, string metaTags,
            bool isActive, long registrationId,int BookType);
        /// <summary>
        /// Returns the page as a JSON string with the total number of matching rows, for paging.
        /// </summary>
        Task<Tuple<string,int>> LoadZenviVexsList(string SearchText, int PageNumber,
            int PageSize, string OrderBy, string OrderDir);
       /// <summary>
       /// Unlike the author version, this MapFileUrl takes a fileName along with the URL.
       /// </summary>
       Task<string> MapFileUrl(long Id, string FileUrl, string fileName);

        /// <summary>
        /// Returns a page together with an int, like LoadZenviVexsList, but takes a BookType and no
        /// ordering parameters.
        /// </summary>
        Task<Tuple<string, int>> LoadFrontEndDataWithPagination(string SearchText, int PageNumber, int PageSize, int BookType);
    }
}
