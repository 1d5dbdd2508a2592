/*
 * Contract for currencies, each with a name and a symbol; GetCurrencyIdByName resolves a name to
 * an id of the kind IBooks.Add takes as currencyId.
 */
using System.Threading.Tasks;

namespace FenriLor.Currencies
{
    public interface ICurrencies
    {
        Task<string> List();
        Task<string> Delete(long Id);
        Task<string> GetDataById(long Id);
        Task<string> GetCurrencyIdByName(string currencyName);
        Task<string> Update(long Id, string Name,string symbol);
        Task<string> Add(string Name, string symbol);
    }
}
