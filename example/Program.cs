/*
 * Runs one pass through the catalogue services against the SQLite file named in appsettings.json
 * and prints each JSON answer. The services share one DatabaseContext and the settings built here.
 * The currency, subject, author and publication are added first because the book add needs the ids
 * their answers return. The home page and the enquiry come after the book exists.
 */
using System;
using System.IO;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using FenriLor.Books;
using FenriLor.Currencies;
using FenriLor.Enquiries;
using FenriLor.Auhtors;
using FenriLor.Publications;
using FenriLor.Subjects;
using FenriLor.Website;
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.UtilityModel;
using ZenviVexAdminUtility.Email;
using ZenviVexAdminUtility.EncryptDecrypt;

// The caller's part: the site would build these from its own configuration and hand them in.
JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));
DbContextOptions<DatabaseContext> options = new DbContextOptionsBuilder<DatabaseContext>()
    .UseSqlite($"Data Source={settings["DatabaseFile"]}").Options;
using DatabaseContext context = new DatabaseContext(options);
// Dropping and recreating the schema makes every run start empty. Without the drop, a second run
// would meet the first run's rows, and adding the same currency again would be refused as a
// duplicate.
context.Database.EnsureDeleted();
context.Database.EnsureCreated();

EncryptDecrypt encrypt = new EncryptDecrypt((string)settings["EncryptionKey"]);
// No UserName is set, so EmailService sends to the local SMTP port without credentials.
IOptions<SmtpOptions> smtp = Options.Create(new SmtpOptions
{
    Host = "127.0.0.1",
    Port = (int)settings["SmtpPort"],
    SenderEmail = (string)settings["SenderEmail"],
    AdminEmail = (string)settings["AdminEmail"]
});
EmailService email = new EmailService(smtp);
IOptions<WebLinkConfiguration> weblinks = Options.Create(new WebLinkConfiguration { WebsiteLink = (string)settings["WebsiteLink"] });

string Show(string call, string answer)
{
    Console.WriteLine($"{call}: {answer}");
    return answer;
}
// An answer's Data is a JSON string inside the JSON answer, so it is parsed twice: a Data of
// {"CurrencyId":1} gives 1. If an add is refused and its answer has no Data, the parse throws and
// the run stops.
long IdOf(string answer, string key) => (long)JObject.Parse((string)JObject.Parse(answer)["Data"])[key];

long currencyId = IdOf(Show("Currency Add", await new CurrencyService(context, encrypt, email, weblinks).Add("Indian Rupee", "INR")), "CurrencyId");
long subjectId = IdOf(Show("Subject Add", await new SubjectsService(context, encrypt, email, weblinks)
    .Add("Physics", "Physics", "Books on physics", "Physics", "physics", "Physics books", "physics", true, 1)), "SubjectId");
long authorId = IdOf(Show("Author Add", await new AuthorService(context, encrypt, email, weblinks)
    .Add("H. C. Verma", "H. C. Verma", "Physicist and teacher", "Physics", 40, "H. C. Verma", "verma", "Author", "author", true, 1)), "AuthorId");
long publicationId = IdOf(Show("Publication Add", await new PublicationService(context, encrypt, email, weblinks)
    .Add("Bharati Bhawan", "Bharati Bhawan", "Publisher of textbooks", 1970, "Bharati Bhawan", "bharati", "Publication", "publication", true, 1)), "PublicationId");
Show("Book Add", await new BookService(context, encrypt, email, weblinks).Add(1, "Concepts of Physics", publicationId, subjectId,
    "9788177091878", authorId, 495m, currencyId, 2022, "Cover", "Two volumes on physics", true, false, true, false,
    "Concepts of Physics", "physics", "Concepts of Physics", "physics", true, 1));
Show("Home Page", await new WebsiteService(context, encrypt, email, weblinks).HomePageBinding(4));
Show("Enquiry Add", await new EnquiryService(context, email, weblinks, smtp)
    .Add("Asha Rao", "asha@reader.test", "9800000000", "Is the second volume in stock?"));
