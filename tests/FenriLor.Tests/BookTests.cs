/*
 * Checks the book service on a fresh catalogue through its JSON answers: adding, reading with
 * related rows, updating, file paths and deletion. It also covers which fields make a duplicate,
 * unknown ids, the admin grid's search, order and paging, and the storefront search. Each test
 * awaits Catalogue() before adding books that refer to the ids in author, publication, subject and
 * currency.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenriLor.Tests
{
    public class BookTests : Harness
    {
        /// <summary>
        /// Updates with type 1, price 20, year 2021 and all four flags off, so only the id, title,
        /// ISBN and author vary between calls.
        /// </summary>
        private Task<string> Update(long id, string title, string isbn, long authorId) =>
            Books.Update(id, 1, title, publication, subject, isbn, authorId, 20m, currency, 2021, "alt", "", false, false, false, false, "", "", "", "", true, 1, 1);

        [Fact]
        public async Task ManageBooks()
        {
            await Catalogue();
            long id = await Book("Godaan", "111", author, publication, subject, currency);
            Assert.Equal("Godaan", (string)Ok(await Books.List(1)).Single()["Name"]);
            JToken book = Ok(await Books.GetDataById(id));
            // The single read nests the author, publication, currency and subject under the
            // lower-case navigation names.
            Assert.Equal("Premchand", (string)book["authors"]["Name"]);
            Assert.Equal("Rajkamal", (string)book["publications"]["Name"]);
            Assert.Equal("INR", (string)book["currencies"]["CurrencyIcon"]);
            Assert.Equal("Fiction", (string)book["subjects"]["SubjectName"]);
            Assert.Equal(id, (long)Ok(await Books.GetBookDetailsByISBN("111", 1, "Godaan", subject))["BookId"]);
            Assert.Equal(20m, (decimal)Ok(await Update(id, "Godaan", "111", author))["Price"]);
            // The selector PdfLink fills PDFLink and image fills Image. Both paths are stored
            // lower-cased, so Files/Godaan.PDF becomes files/godaan.pdf.
            Ok(await Books.MapFileUrl(id, "Files/Godaan.PDF", "PdfLink"));
            Ok(await Books.MapFileUrl(id, "Img/Godaan.JPG", "image"));
            var stored = Context.Books.AsNoTracking().Single();
            Assert.Equal(("files/godaan.pdf", "img/godaan.jpg"), (stored.PDFLink, stored.Image));
            Ok(await Books.Delete(id, 2));
            Refused(await Books.GetDataById(id), "Book not found.");
            Refused(await Books.List(1), "No Book found.");
        }

        [Fact]
        public async Task DuplicateNeedsIsbnSubjectTitleTypeAndAuthorTogether()
        {
            await Catalogue();
            long other = await Author("Tagore");
            long id = await Book("Godaan", "111", author, publication, subject, currency);
            long second = await Book("Gaban", "222", author, publication, subject, currency);
            Ok(await Update(id, "Godaan", "111", author));
            // Taking ISBN 111 while keeping the first book's author, publication, subject and type
            // is refused, though the title stays Gaban.
            Refused(await Update(second, "Gaban", "111", author), "Book already exists.");
            Refused(await Books.Add(1, "Godaan", publication, subject, "111", author, 1m, currency, 2020, "", "", false, false, false, false, "", "", "", "", true, 1), "Book already exists.");
            // Each add repeats the first book with one part changed: the author, the book type or
            // the title.
            await Book("Godaan", "111", other, publication, subject, currency);
            await Book("Godaan", "111", author, publication, subject, currency, bookType: 2);
            await Book("Godaan 2", "111", author, publication, subject, currency);
        }

        [Fact]
        public async Task UnknownIdsAreNotFound()
        {
            await Catalogue();
            Refused(await Books.List(1), "No Book found.");
            Refused(await Books.GetDataById(9), "Book not found.");
            Refused(await Books.GetBookDetailsByISBN("111", 1, "Godaan", subject), "Book not found.");
            Refused(await Update(9, "X", "999", author), "Book not found.");
            Refused(await Books.Delete(9, 1), "Book not found.");
            Refused(await Books.MapFileUrl(9, "x.pdf", "pdflink"), "Book not found.");
        }

        [Fact]
        public async Task AdminGridSearchesOrdersAndPages()
        {
            await Catalogue();
            foreach (string title in new[] { "Gaban", "Godaan", "Nirmala", "Karmabhoomi" })
            {
                await Book(title, title, author, publication, subject, currency);
            }
            // By Name the four sort as Gaban, Godaan, Karmabhoomi, Nirmala. Page 1 of size 2 holds
            // the first two, and Item2 counts all 4 rows, not the page.
            var page = await Books.LoadZenviVexsList("", 1, 2, "Name", "asc");
            Assert.Equal(new[] { "Gaban", "Godaan" }, Names(JArray.Parse(page.Item1)));
            Assert.Equal(4, page.Item2);
            // Descending gives Nirmala, Karmabhoomi, Godaan, Gaban, so page 2 is Godaan then
            // Gaban; a null search acts like the empty one.
            page = await Books.LoadZenviVexsList(null, 2, 2, "Name", "desc");
            Assert.Equal(new[] { "Godaan", "Gaban" }, Names(JArray.Parse(page.Item1)));
            // AN matches without regard to case, in Gaban and Godaan only, so Item2 is 2. With no
            // sort column, the expected order is the order of adding.
            page = await Books.LoadZenviVexsList("AN", 1, 10, null, null);
            Assert.Equal(new[] { "Gaban", "Godaan" }, Names(JArray.Parse(page.Item1)));
            Assert.Equal(2, page.Item2);
        }

        [Fact]
        public async Task StorefrontSearchMatchesTitleIsbnAuthorAndSubject()
        {
            await Catalogue();
            long tagore = await Author("Tagore");
            long poetry = await Subject("Poetry");
            await Book("Godaan", "978-111", author, publication, subject, currency);
            await Book("Gitanjali", "978-222", tagore, publication, poetry, currency);
            await Book("Gora", "978-333", tagore, publication, subject, currency);
            await Book("Hidden", "978-444", tagore, publication, poetry, currency, flags: "inactive");
            await Book("Other Type", "978-555", tagore, publication, poetry, currency, bookType: 2);
            // One book per page with the fourth argument 1. The inactive book and the one added
            // with bookType 2 never show up.
            async Task<string[]> Search(string text, int page = 1) => Names(JArray.Parse((await Books.LoadFrontEndDataWithPagination(text, page, 1, 1)).Item1));
            Assert.Equal(new[] { "Godaan" }, await Search("godaan"));
            Assert.Equal(new[] { "Gitanjali" }, await Search("222"));
            // An author name matches in any case: the second author's two visible books come one
            // per page, Gitanjali then Gora.
            Assert.Equal(new[] { "Gitanjali" }, await Search("TAGORE"));
            Assert.Equal(new[] { "Gora" }, await Search("TAGORE", 2));
            Assert.Equal(2, (await Books.LoadFrontEndDataWithPagination("TAGORE", 1, 1, 1)).Item2);
            Assert.Equal(new[] { "Gitanjali" }, await Search("poetry"));
            // A blank search filters nothing: the visible books Godaan, Gitanjali and Gora leave
            // Gora alone on page 2 of size 2.
            var blank = await Books.LoadFrontEndDataWithPagination(" ", 2, 2, 1);
            Assert.Equal(new[] { "Gora" }, Names(JArray.Parse(blank.Item1)));
            Assert.Equal(3, blank.Item2);
        }
    }
}
