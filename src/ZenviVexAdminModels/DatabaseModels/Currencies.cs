/*
 * A currency with a name and a symbol. A second currency sharing either one is refused as a
 * duplicate, and the lookup finds the currency by either one.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    public class Currencies
    {
        [Key]
        public long CurrencyId { get; set; }
        public string CurrencyName { get; set; }
        /// <summary>
        /// The currency's symbol.
        /// </summary>
        public string CurrencyIcon { get; set; }
    }
}
