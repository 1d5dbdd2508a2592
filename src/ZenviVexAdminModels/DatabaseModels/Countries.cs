/*
 * A country with only a name and no IsValid flag; deleting a country removes its row.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenviVexAdminModels.DatabaseModels
{
    public class Countries
    {
        [Key]
        public long CountryId { get; set; }
        public string CountryName { get; set; }
    }
}
