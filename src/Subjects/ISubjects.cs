/*
 * Contract for subjects, shaped like IAuthors without expertise or experience; GetSubjectIdByName
 * gives an id of the kind IBooks takes as subjectId, and MapFileUrl attaches a file URL.
 */
using System.Threading.Tasks;

namespace FenriLor.Subjects
{
    public interface ISubjects
    {
        Task<string> List();
        Task<string> Delete(long Id, long registrationId);
        Task<string> GetDataById(long Id);
        Task<string> GetSubjectIdByName(string subject);
        Task<string> Add(string name, string imageAlt, string description, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId);
        Task<string> Update(long Id, string name, string imageAlt, string description, string metaTitle, string metaKeywords, string metaDescription, string metaTags, bool isActive, long registrationId);
        Task<string> MapFileUrl(long Id, string FileUrl);
    }
}
