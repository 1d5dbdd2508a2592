/*
 * Pairs one subject with a list of book rows for the website.
 */
using System.Collections.Generic;
using ZenviVexAdminModels.DatabaseModels;

namespace ZenviVexAdminModels.WebsiteModel
{
    public class SubjectWiseBook
    {
        public List<Books> Books { get; set; }
        public Subjects Subjects { get; set; }
    }
}
