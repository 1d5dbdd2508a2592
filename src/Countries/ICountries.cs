/*
 * Contract for countries, which carry only a Name; unlike most contracts here, Delete takes no
 * registrationId.
 */
using System.Threading.Tasks;

namespace FenriLor.Countries
{
    public interface ICountries
    {
        Task<string> List();
        Task<string> Delete(long Id);
        Task<string> GetDataById(long Id);
       Task<string> Update(long Id,string Name);
        Task<string> Add(string Name);
    }
}
