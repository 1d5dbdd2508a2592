/*
 * Contract for the public site: home page and exclusive lists, stock per author, publication or
 * subject, books for one of those by id, and cart contents from a string of Ids. BookType defaults
 * to 1 and Size to 0 for calls through this interface.
 */
using ZenviVexAdminModels.ResponseModel;
using System.Threading.Tasks;

namespace FenriLor.Website
{
    public interface IWebsite
    {
        Task<string> HomePageBinding(int Size = 0, int BookType = 1);
        Task<string> Exclusive(int Size = 0, int BookType = 1);
        Task<string> AuthorStock(int BookType = 1);
        Task<string> PublicationStock(int BookType = 1);
        Task<string> SubjectStock(int BookType = 1);
        Task<string> AuthorWiseBook(long Id, int BookType = 1);
        Task<string> PublicationWiseBook(long Id, int BookType = 1);
        Task<string> SubjectWiseBook(long Id, int BookType = 1);
        Task<string> GetCartList(string Ids);
    }

}
