/*
 * Contract for storing and listing enquiries and sending invitations; TypeOfEnquiry defaults to 1
 * for calls made through this interface.
 */
using System.Threading.Tasks;

namespace FenriLor.Enquiries
{
    public interface IEnquiry
    {
        Task<string> Add(string Name, string Email, string Mobile, string Description,int TypeOfEnquiry = 1);
        Task<string> List(int TypeOfEnquiry = 1);
        Task<string> SendInvitation(string FirstName, string LastName, string Email, string Mobile, string AttachementPath);
    }
}
