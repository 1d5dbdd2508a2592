/*
 * Pairs one publication with a list of book rows for the website.
 */
using System.Collections.Generic;
using ZenviVexAdminModels.DatabaseModels;

namespace ZenviVexAdminModels.WebsiteModel
{
    public class PublicationWiseBook
    {
        public List<Books> Books { get; set; }
        public Publications Publications { get; set; }
    }
}
