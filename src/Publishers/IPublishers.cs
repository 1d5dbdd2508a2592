/*
 * Contract for publishers, which, like journals, link to a publication and a country by id and
 * carry a description, a website link and meta fields, but take no name or title of their own.
 */
using System.Threading.Tasks;

namespace FenriLor.Publishers
{
    public interface IPublishers
    {
        Task<string> List();
        Task<string> Delete(long Id, long registrationId);
        Task<string> GetDataById(long Id);
        Task<string> Add(long PublicationId, long CountryId, string Description, string WebsiteLink, string MetaTitle, string MetaKeywords, string MetaDescription, string MetaTags, bool IsActive, long registrationId);
        Task<string> Update(long Id, long PublicationId, long CountryId, string Description, string WebsiteLink, string MetaTitle, string MetaKeywords, string MetaDescription, string MetaTags, bool IsActive, long registrationId);
    }
}
