/*
 * Contract for author management; AuthorService implements it, returning each result as a
 * JSON-serialized ResponseModel, and its Delete only marks the row invalid.
 */
using System.Threading.Tasks;

namespace FenriLor.Auhtors
{
    public interface IAuthors
    {
        Task<string> List();
        Task<string> Delete(long Id,long registrationId);
        Task<string> GetDataById(long Id);
        Task<string> GetAuthorIdByName(string AuthorName);
        /// <summary>
        /// registrationId becomes CreatedBy here, and ModifiedBy in Update and Delete.
        /// </summary>
        Task<string> Add(string name,string imageAlt,string description,string expertise,long experience,string metaTitle,string metaKeywords,string metaDescription,string metaTags,bool isActive,long registrationId);
        Task<string> Update(long Id,string name, string imageAlt, string description, string expertise, long experience, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId); 
        Task<string> MapFileUrl(long Id,string FileUrl);
    }
}
