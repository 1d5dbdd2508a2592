/*
 * Tests the public website queries: home page lists, exclusive books, stock counts, books by
 * author, publication or subject, and the cart. Each test first calls Catalogue so that books have
 * an author, publication, subject and currency. It then adds books that are active, inactive,
 * deleted, of another type or by an inactive author, and checks which ones each query shows.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenriLor.Tests
{
    public class WebsiteTests : Harness
    {
        /// <summary>
        /// Uses the title as ISBN and the ids Catalogue set, so Catalogue must run before it.
        /// </summary>
        private Task<long> Book(string title, string flags = "", int bookType = 1) =>
            Book(title, title, author, publication, subject, currency, bookType, flags);

        [Fact]
        public async Task HomePageListsBestSellersLatestAndUpcomingAndExclusive()
        {
            await Catalogue();
            await Book("Godaan", "bestseller exclusive");
            await Book("Gaban", "bestseller latest");
            await Book("Nirmala", "upcoming");
            // The inactive, other-type and deleted books carry every flag, so they would show up
            // in every list if filtering failed.
            await Book("Hidden", "bestseller latest upcoming exclusive inactive");
            await Book("Other Type", "bestseller latest upcoming exclusive", 2);
            Ok(await Books.Delete(await Book("Deleted", "bestseller latest upcoming exclusive"), 1));
            JToken page = Ok(await Website.HomePageBinding());
            // The expected order is Gaban then Godaan, the reverse of the order they were added.
            Assert.Equal(new[] { "Gaban", "Godaan" }, Names(page["BestSellers"]));
            Assert.Equal(new[] { "Gaban" }, Names(page["LatestRelease"]));
            Assert.Equal(new[] { "Nirmala" }, Names(page["UpcomingEdition"]));
            Assert.Equal("Premchand", (string)page["BestSellers"][0]["authors"]["Name"]);
            // Passing 1 leaves Gaban as the only best seller.
            page = Ok(await Website.HomePageBinding(1));
            Assert.Equal(new[] { "Gaban" }, Names(page["BestSellers"]));
            Assert.Equal(new[] { "Godaan" }, Names(Ok(await Website.Exclusive())));
            // With (1, 2) the exclusive list returns the book of type 2 instead.
            Assert.Equal(new[] { "Other Type" }, Names(Ok(await Website.Exclusive(1, 2))));
        }

        [Fact]
        public async Task StockCountsLeaveOutInactiveAndDeletedBooksAndInactiveAuthors()
        {
            await Catalogue();
            await Book("Godaan");
            await Book("Gaban");
            await Book("Hidden", "inactive");
            await Book("Other Type", "", 2);
            Ok(await Books.Delete(await Book("Deleted"), 1));
            // An inactive author whose book must not make the author appear in the author stock.
            long hiddenAuthor = await Author("Retired", false);
            await Book("Retired Work", "Retired Work", hiddenAuthor, publication, subject, currency);
            JToken authors = Ok(await Website.AuthorStock());
            // Premchand counts only Godaan and Gaban, so inactive, deleted and type 2 books are
            // left out, and Single shows the retired author is not listed; Type tags the kind of
            // stock, here 1.
            Assert.Equal(("Premchand", author, 2, 1), ((string)authors.Single()["Name"], (long)authors[0]["Id"], (int)authors[0]["TitleCount"], (int)authors[0]["Type"]));
            JToken publications = Ok(await Website.PublicationStock());
            // Publication and subject stock report 3 titles, with Type 2 and 3.
            Assert.Equal(("Rajkamal", 3, 2), ((string)publications.Single()["Name"], (int)publications[0]["TitleCount"], (int)publications[0]["Type"]));
            JToken subjects = Ok(await Website.SubjectStock());
            Assert.Equal(("Fiction", 3, 3), ((string)subjects.Single()["Name"], (int)subjects[0]["TitleCount"], (int)subjects[0]["Type"]));
        }

        [Fact]
        public async Task BooksByAuthorPublicationAndSubject()
        {
            await Catalogue();
            await Book("Godaan");
            await Book("Hidden", "inactive");
            long poetry = await Subject("Poetry");
            await Book("Gitanjali", "Gitanjali", await Author("Tagore"), await Publication("Visva-Bharati"), poetry, currency);
            JToken byAuthor = Ok(await Website.AuthorWiseBook(author));
            // Only Godaan is listed for Premchand, since Hidden is inactive and Gitanjali has
            // another author.
            Assert.Equal(("Premchand", "Godaan"), ((string)byAuthor["Authors"]["Name"], string.Join(",", Names(byAuthor["Books"]))));
            JToken byPublication = Ok(await Website.PublicationWiseBook(publication));
            Assert.Equal(("Rajkamal", "Godaan"), ((string)byPublication["Publications"]["Name"], string.Join(",", Names(byPublication["Books"]))));
            JToken bySubject = Ok(await Website.SubjectWiseBook(poetry));
            Assert.Equal(("Poetry", "Gitanjali"), ((string)bySubject["Subjects"]["SubjectName"], string.Join(",", Names(bySubject["Books"]))));
        }

        [Fact]
        public async Task CartDropsInactiveAndUnknownIds()
        {
            await Catalogue();
            long godaan = await Book("Godaan");
            long other = await Book("Other Type", "", 2);
            long hidden = await Book("Hidden", "inactive");
            // Ids are passed as one comma-separated string; the inactive book and the unknown id
            // 999 are dropped, while the type 2 book stays.
            JToken cart = Ok(await Website.GetCartList($"{godaan},{other},{hidden},999"));
            // The cart's order is not asserted, so names are sorted before comparing.
            Assert.Equal(new[] { "Godaan", "Other Type" }, Names(cart).OrderBy(p => p));
            Assert.Equal("INR", (string)cart[0]["currencies"]["CurrencyIcon"]);
            // An empty id list still succeeds, with an empty array.
            Assert.Empty(Ok(await Website.GetCartList("")));
        }
    }
}
