/*
 * Holds three independent book lists, named for best sellers, latest releases and upcoming
 * editions.
 */
using System.Collections.Generic;
using ZenviVexAdminModels.DatabaseModels;

namespace ZenviVexAdminModels.WebsiteModel
{
    public class HomePage
    {
        public List<Books> BestSellers { get; set; }
        public List<Books> LatestRelease { get; set; }
        public List<Books> UpcomingEdition { get; set; }
    }
}
