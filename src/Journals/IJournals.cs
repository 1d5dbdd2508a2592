/*
 * Contract for journals, each linked to a publication and a country by id, with a description, a
 * website link and meta fields. Delete, Add and Update take a registrationId, as the author
 * methods do.
 */
using System.Threading.Tasks;

namespace FenriLor.Journals
{
    public interface IJournals
    {
        Task<string> List();
        Task<string> Delete(long Id, long registrationId);
        Task<string> GetDataById(long Id);
        Task<string> Add(string Title,long PublicationId,long CountryId,string Description,string WebsiteLink,string MetaTitle,string MetaKeywords,string MetaDescription,string MetaTags,bool IsActive, long registrationId);
        Task<string> Update(long Id,string Title,long PublicationId,long CountryId,string Description,string WebsiteLink,string MetaTitle,string MetaKeywords,string MetaDescription,string MetaTags,bool IsActive, long registrationId);
    }
}
