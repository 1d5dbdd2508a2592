/*
 * Pairs one author with a list of book rows for the website.
 */
using System.Collections.Generic;
using ZenviVexAdminModels.DatabaseModels;

namespace ZenviVexAdminModels.WebsiteModel
{
    public class AuthorWiseBook
    {
        public List<Books> Books { get; set; }
        public Authors Authors { get; set; }
    }
}
