/*
 * Builds a test fixture that wires the real services together over an in-memory SQLite database
 * and a netDumbster SMTP server bound to loopback on a random port. Each test class derives from
 * it, and xUnit creates a new instance for every test, so each test gets its own empty database
 * and its own mail server. Every service property builds a new service object, and all of them
 * share one DatabaseContext. Ok and Refused unpack the JSON envelope that every service returns.
 * The Author, Publication, Subject, Currency, Country and Book helpers add rows and return their
 * ids, and Mails waits for delivered mail.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using FenriLor.Auhtors;
using FenriLor.Books;
using FenriLor.Countries;
using FenriLor.Currencies;
using FenriLor.Enquiries;
using FenriLor.ExcelLog;
using FenriLor.Journals;
using FenriLor.Login;
using FenriLor.Publications;
using FenriLor.Publishers;
using FenriLor.Subjects;
using FenriLor.Website;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using netDumbster.smtp;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenviVexAdminDataLayer;
using ZenviVexAdminModels.UtilityModel;
using ZenviVexAdminUtility.Email;
using ZenviVexAdminUtility.EncryptDecrypt;

namespace FenriLor.Tests
{
    /// <summary>
    /// Joins the real services as a caller would: SQLite in memory on one open connection, the real
    /// EncryptDecrypt, and the real EmailService sending to a netDumbster server on loopback.
    /// </summary>
    public class Harness : IDisposable
    {
        public const string AdminEmail = "admin@site.test";
        /// <summary>
        /// An in-memory SQLite database exists only while a connection to it stays open, so this
        /// one connection is opened once and handed to EF Core; a connection string alone would
        /// give each new connection a fresh, empty database.
        /// </summary>
        public readonly SqliteConnection Connection = new SqliteConnection("DataSource=:memory:");
        public readonly DatabaseContext Context;
        /// <summary>
        /// Built in the field initializer so its port is known when the constructor builds
        /// SmtpOptions; the random port keeps servers from different test instances apart.
        /// </summary>
        public readonly SimpleSmtpServer Smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        public readonly EncryptDecrypt Encrypt = new EncryptDecrypt("test-secret");
        public readonly IOptions<WebLinkConfiguration> Weblinks = Options.Create(new WebLinkConfiguration { WebsiteLink = "http://site.test/" });
        /// <summary>
        /// Assigned in the constructor rather than inline because it needs the port of the SMTP
        /// server.
        /// </summary>
        public readonly IOptions<SmtpOptions> SmtpOptions;
        public readonly EmailService Email;

        public Harness()
        {
            // Must come before EnsureCreated, or the schema would be created on a connection that
            // closes and takes the database with it.
            Connection.Open();
            Context = new DatabaseContext(new DbContextOptionsBuilder<DatabaseContext>().UseSqlite(Connection).Options);
            // Creates the tables straight from the EF model, with no migrations.
            Context.Database.EnsureCreated();
            // The host matches the loopback address the server listens on; AdminEmail is the
            // address the tests look up to find the admin's copy of a mail.
            SmtpOptions = Options.Create(new SmtpOptions { Host = "127.0.0.1", Port = Smtp.Configuration.Port, SenderEmail = "noreply@site.test", AdminEmail = AdminEmail });
            Email = new EmailService(SmtpOptions);
        }

        /// <summary>
        /// Each access constructs a new service, but all of them share Context, so they share one
        /// change tracker and see each other's saved rows at once.
        /// </summary>
        public AuthorService Authors => new AuthorService(Context, Encrypt, Email, Weblinks);
        public BookService Books => new BookService(Context, Encrypt, Email, Weblinks);
        public CountryService Countries => new CountryService(Context, Encrypt, Email, Weblinks);
        public CurrencyService Currencies => new CurrencyService(Context, Encrypt, Email, Weblinks);
        public EnquiryService Enquiry => new EnquiryService(Context, Email, Weblinks, SmtpOptions);
        public ExcelLogService ExcelLog => new ExcelLogService(Context, Email);
        public JournalsService Journals => new JournalsService(Context, Encrypt, Email, Weblinks);
        public LoginService Login => new LoginService(Context, Encrypt, Email, Weblinks);
        public PublicationService Publications => new PublicationService(Context, Encrypt, Email, Weblinks);
        public PublishersService Publishers => new PublishersService(Context);
        public SubjectsService Subjects => new SubjectsService(Context, Encrypt, Email, Weblinks);
        public WebsiteService Website => new WebsiteService(Context, Encrypt, Email, Weblinks);

        /// <summary>
        /// Asserts that the answer is a success and returns its Data parsed.
        /// </summary>
        public static JToken Ok(string answer)
        {
            // The envelope carries IsSuccess, Data and ErrorMessage, and Data is itself a JSON
            // string, so it is parsed a second time; for example Data "{\"AuthorId\":3}" yields an
            // object whose AuthorId is 3. The whole answer is the assertion message, so a failure
            // shows what came back.
            JObject response = JObject.Parse(answer);
            Assert.True((bool)response["IsSuccess"], answer);
            // A null Data gives null rather than a token, so callers that index the result need a
            // service that returns data.
            return response["Data"].Type == JTokenType.Null ? null : JToken.Parse((string)response["Data"]);
        }

        /// <summary>
        /// Asserts that the answer is a failure with the given message.
        /// </summary>
        public static void Refused(string answer, string message)
        {
            JObject response = JObject.Parse(answer);
            Assert.False((bool)response["IsSuccess"], answer);
            // The message must match exactly, including the closing full stop.
            Assert.Equal(message, (string)response["ErrorMessage"]);
        }

        /// <summary>
        /// Hold zero until Catalogue runs; the book helpers in derived tests rely on them being set
        /// first.
        /// </summary>
        protected long author, publication, subject, currency;

        /// <summary>
        /// Adds one author, publication, subject and currency for the books of a test.
        /// </summary>
        protected async Task Catalogue()
        {
            author = await Author("Premchand");
            publication = await Publication("Rajkamal");
            subject = await Subject("Fiction");
            currency = await Currency("Rupee", "INR");
        }

        /// <summary>
        /// The name fills both of the first two arguments; isActive lets a test create an author
        /// who should not show on the website.
        /// </summary>
        public async Task<long> Author(string name, bool isActive = true) =>
            (long)Ok(await Authors.Add(name, name, "", "", 1, "", "", "", "", isActive, 1))["AuthorId"];

        public async Task<long> Publication(string name) =>
            (long)Ok(await Publications.Add(name, name, "", 2000, "", "", "", "", true, 1))["PublicationId"];

        public async Task<long> Subject(string name) =>
            (long)Ok(await Subjects.Add(name, name, "", "", "", "", "", true, 1))["SubjectId"];

        public async Task<long> Currency(string name, string symbol) =>
            (long)Ok(await Currencies.Add(name, symbol))["CurrencyId"];

        /// <summary>
        /// The id is read back from the table by name instead of from Data, so Single throws if two
        /// countries share a name.
        /// </summary>
        public async Task<long> Country(string name)
        {
            Ok(await Countries.Add(name));
            return Context.Countries.Single(p => p.CountryName == name).CountryId;
        }

        /// <summary>
        /// Adds a book of the given type; flags is any of "bestseller", "latest", "upcoming",
        /// "exclusive", "inactive".
        /// </summary>
        public async Task<long> Book(string title, string isbn, long authorId, long publicationId, long subjectId, long currencyId, int bookType = 1, string flags = "")
        {
            // Flags are matched as substrings, so words can appear in any order, separated by
            // anything; price 10 and year 2020 are fixed, and "inactive" clears the active flag.
            // The booleans go to Add in the order bestseller, upcoming, latest, exclusive.
            return (long)Ok(await Books.Add(bookType, title, publicationId, subjectId, isbn, authorId, 10m, currencyId, 2020, "alt", "",
                flags.Contains("bestseller"), flags.Contains("upcoming"), flags.Contains("latest"), flags.Contains("exclusive"),
                "", "", "", "", !flags.Contains("inactive"), 1))["BookId"];
        }

        /// <summary>
        /// Keeps the order of the array, so tests can assert the order in which a service lists
        /// books.
        /// </summary>
        public static string[] Names(JToken books) => books.Select(p => (string)p["Name"]).ToArray();

        /// <summary>
        /// Waits until the SMTP server holds count mails, and returns them.
        /// </summary>
        public SmtpMessage[] Mails(int count)
        {
            // Delivery is asynchronous, so this polls up to 100 times at 50 ms, about five
            // seconds, before giving up.
            for (int i = 0; i < 100 && Smtp.ReceivedEmailCount < count; i++)
            {
                Thread.Sleep(50);
            }
            // Asserts an exact count, so a stray extra mail fails the test as surely as a missing
            // one.
            Assert.Equal(count, Smtp.ReceivedEmailCount);
            return Smtp.ReceivedEmail;
        }

        /// <summary>
        /// The received mail sent to the given address, parsed.
        /// </summary>
        public static MailMessage To(SmtpMessage[] mails, string address) =>
            MailMessageMimeParser.ParseMessage(mails.Single(p => p.ToAddresses.Single().Address == address).Data);

        public void Dispose()
        {
            // The context goes before the connection it uses; closing the connection drops the
            // in-memory database.
            Context.Dispose();
            Connection.Dispose();
            Smtp.Dispose();
        }
    }
}
