/*
 * Contract for publications, shaped like IAuthors but with an establishment year in place of
 * expertise and experience. GetPublicationIdByName gives an id of the kind that IBooks, IJournals
 * and IPublishers take as their publication id.
 */
using System.Threading.Tasks;

namespace FenriLor.Publications
{
    public interface IPublications
    {
        Task<string> List();
        Task<string> Delete(long Id, long registrationId);
        Task<string> GetDataById(long Id);
        Task<string> GetPublicationIdByName(string pubName);
        Task<string> Add(string name, string imageAlt, string description, int establishmentYear, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId);
        Task<string> Update(long Id, string name, string imageAlt, string description, int establishmentYear, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId);
        Task<string> MapFileUrl(long Id, string FileUrl);
    }
}
