/*
 * Puts the author, publication, subject, country and currency services through the same round:
 * add, list, read by id, name lookup where there is one, update, file path mapping and delete. It
 * then checks the answers for duplicates and unknown ids. No row in these tests reaches id 9, so
 * calls with it must answer not found. Authors are deleted by clearing IsValid and countries by
 * removing the row. The refusal texts follow the Messages patterns, with the entity's name in
 * place of @Type.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenriLor.Subjects;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenriLor.Tests
{
    public class AuthorTests : Harness
    {
        [Fact]
        public async Task ManageAuthors()
        {
            long id = await Author("Ruskin Bond");
            Assert.Equal("Ruskin Bond", (string)Ok(await Authors.List()).Single()["Name"]);
            Assert.Equal("Ruskin Bond", (string)Ok(await Authors.GetDataById(id))["Name"]);
            // The name lookup answers with the id itself rather than an object.
            Assert.Equal(id, (long)Ok(await Authors.GetAuthorIdByName("Ruskin Bond")));
            // Update answers with the updated author, so the new Description can be read straight
            // back.
            Assert.Equal("Stories", (string)Ok(await Authors.Update(id, "Ruskin Bond", "alt", "Stories", "Fiction", 60, "", "", "", "", true, 2))["Description"]);
            Ok(await Authors.MapFileUrl(id, "Img/Bond.PNG"));
            Assert.Equal("img/bond.png", Context.Authors.AsNoTracking().Single().Image);
            // Deleting an author keeps the row and clears IsValid; the list then treats it as
            // gone.
            Ok(await Authors.Delete(id, 2));
            Assert.False(Context.Authors.AsNoTracking().Single().IsValid);
            Refused(await Authors.List(), "No Author found.");
        }

        [Fact]
        public async Task NameIsUniqueAndUpdateKeepsItsOwn()
        {
            long id = await Author("A");
            await Author("B");
            // Add and Update refuse a duplicate name with different texts: Author Name already
            // exists. for an add, Author already exists. for an update.
            Refused(await Authors.Add("A", "", "", "", 1, "", "", "", "", true, 1), "Author Name already exists.");
            // Saving an author under its own name does not count as a duplicate.
            Ok(await Authors.Update(id, "A", "", "", "", 1, "", "", "", "", true, 1));
            Refused(await Authors.Update(id, "B", "", "", "", 1, "", "", "", "", true, 1), "Author already exists.");
        }

        [Fact]
        public async Task UnknownIdsAreNotFound()
        {
            // With no authors added, id 9 and the name Nobody match nothing, and each call answers
            // Author not found.
            Refused(await Authors.GetDataById(9), "Author not found.");
            Refused(await Authors.GetAuthorIdByName("Nobody"), "Author not found.");
            Refused(await Authors.Update(9, "X", "", "", "", 1, "", "", "", "", true, 1), "Author not found.");
            Refused(await Authors.Delete(9, 1), "Author not found.");
            Refused(await Authors.MapFileUrl(9, "x.png"), "Author not found.");
        }
    }

    public class PublicationTests : Harness
    {
        [Fact]
        public async Task ManagePublications()
        {
            long id = await Publication("Penguin");
            Assert.Equal("Penguin", (string)Ok(await Publications.List()).Single()["Name"]);
            // The publication helper sets the establishment year to 2000, which Update then moves
            // to 1935 and returns.
            Assert.Equal(2000, (int)Ok(await Publications.GetDataById(id))["EstablishmentYear"]);
            Assert.Equal(id, (long)Ok(await Publications.GetPublicationIdByName("Penguin")));
            Assert.Equal(1935, (int)Ok(await Publications.Update(id, "Penguin", "alt", "", 1935, "", "", "", "", true, 2))["EstablishmentYear"]);
            Ok(await Publications.MapFileUrl(id, "Logo/Penguin.PNG"));
            Assert.Equal("logo/penguin.png", Context.Publications.AsNoTracking().Single().Image);
            Ok(await Publications.Delete(id, 2));
            Refused(await Publications.List(), "No Publication found.");
        }

        [Fact]
        public async Task DuplicateNamesAndUnknownIdsAreRefused()
        {
            long id = await Publication("Penguin");
            await Publication("Rupa");
            // Publications follow the author pattern: Publication Name already exists. for an add,
            // Publication already exists. for an update onto another's name.
            Refused(await Publications.Add("Penguin", "", "", 1, "", "", "", "", true, 1), "Publication Name already exists.");
            Ok(await Publications.Update(id, "Penguin", "", "", 1, "", "", "", "", true, 1));
            Refused(await Publications.Update(id, "Rupa", "", "", 1, "", "", "", "", true, 1), "Publication already exists.");
            Refused(await Publications.Update(9, "X", "", "", 1, "", "", "", "", true, 1), "Publication not found.");
            Refused(await Publications.GetDataById(9), "Publication not found.");
            Refused(await Publications.GetPublicationIdByName("X"), "Publication not found.");
            Refused(await Publications.Delete(9, 1), "Publication not found.");
            Refused(await Publications.MapFileUrl(9, "x.png"), "Publication not found.");
        }
    }

    public class SubjectTests : Harness
    {
        [Fact]
        public async Task ManageSubjects()
        {
            long id = await Subject("History");
            Assert.Equal("History", (string)Ok(await Subjects.List()).Single()["SubjectName"]);
            Assert.Equal("History", (string)Ok(await Subjects.GetDataById(id))["SubjectName"]);
            Assert.Equal(id, (long)Ok(await Subjects.GetSubjectIdByName("History")));
            Assert.Equal("World History", (string)Ok(await Subjects.Update(id, "World History", "alt", "", "", "", "", "", true, 2))["SubjectName"]);
            // ModifiedDate is set on update in UTC, within the last minute of the test's own
            // clock.
            Assert.InRange(Context.Subjects.AsNoTracking().Single().ModifiedDate.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            // The image path is stored lower-cased: Img/History.JPG becomes img/history.jpg.
            Ok(await Subjects.MapFileUrl(id, "Img/History.JPG"));
            Assert.Equal("img/history.jpg", Context.Subjects.AsNoTracking().Single().Image);
            Ok(await Subjects.Delete(id, 2));
            Refused(await Subjects.List(), "No Subject found.");
        }

        [Fact]
        public async Task DuplicateNamesAndUnknownIdsAreRefused()
        {
            long id = await Subject("History");
            await Subject("Science");
            Refused(await Subjects.Add("History", "", "", "", "", "", "", true, 1), "Subject Name already exists.");
            Ok(await Subjects.Update(id, "History", "", "", "", "", "", "", true, 1));
            Refused(await Subjects.Update(id, "Science", "", "", "", "", "", "", true, 1), "Subject already exists.");
            Refused(await Subjects.Update(9, "X", "", "", "", "", "", "", true, 1), "Subject not found.");
            Refused(await Subjects.GetDataById(9), "Subject not found.");
            Refused(await Subjects.GetSubjectIdByName("X"), "Subject not found.");
            Refused(await Subjects.Delete(9, 1), "Subject not found.");
            Refused(await Subjects.MapFileUrl(9, "x.png"), "Subject not found.");
        }

        [Fact]
        public async Task AnAnswerCarriesNothingFromAnEarlierCall()
        {
            // One service object answers all three calls, so any message or data left from the add
            // would show in the later answers.
            SubjectsService subjects = Subjects;
            Ok(await subjects.Add("History", "", "", "", "", "", "", true, 1));
            JObject answer = JObject.Parse(await subjects.GetDataById(9));
            // A failed lookup after a successful add carries neither the add's success message nor
            // any Data.
            Assert.Equal((false, null, null), ((bool)answer["IsSuccess"], (string)answer["SuccessMessage"], (string)answer["Data"]));
            answer = JObject.Parse(await subjects.List());
            // A successful list carries no success message, and no error message is left from the
            // failed lookup.
            Assert.Equal((true, null, null), ((bool)answer["IsSuccess"], (string)answer["SuccessMessage"], (string)answer["ErrorMessage"]));
        }
    }

    public class CountryTests : Harness
    {
        [Fact]
        public async Task ManageCountries()
        {
            long id = await Country("India");
            Assert.Equal("India", (string)Ok(await Countries.List()).Single()["CountryName"]);
            Assert.Equal("India", (string)Ok(await Countries.GetDataById(id))["CountryName"]);
            Ok(await Countries.Update(id, "Bharat"));
            Assert.Equal("Bharat", Context.Countries.AsNoTracking().Single().CountryName);
            // Deleting a country needs no user id and removes the row, unlike an author's delete,
            // which keeps it.
            Ok(await Countries.Delete(id));
            Assert.Empty(Context.Countries);
            Refused(await Countries.List(), "No Country found.");
        }

        [Fact]
        public async Task DuplicateNamesAndUnknownIdsAreRefused()
        {
            long id = await Country("India");
            await Country("Nepal");
            Refused(await Countries.Add("India"), "Country already exists.");
            Ok(await Countries.Update(id, "India"));
            // Countries use Country already exists. for both an add and an update.
            Refused(await Countries.Update(id, "Nepal"), "Country already exists.");
            Refused(await Countries.Update(9, "X"), "Country not found.");
            Refused(await Countries.GetDataById(9), "Country not found.");
            Refused(await Countries.Delete(9), "Country not found.");
        }
    }

    public class CurrencyTests : Harness
    {
        [Fact]
        public async Task ManageCurrencies()
        {
            long id = await Currency("Rupee", "INR");
            Assert.Equal("INR", (string)Ok(await Currencies.List()).Single()["CurrencyIcon"]);
            Assert.Equal("Rupee", (string)Ok(await Currencies.GetDataById(id))["CurrencyName"]);
            // The currency lookup finds the same id by name or by symbol.
            Assert.Equal(id, (long)Ok(await Currencies.GetCurrencyIdByName("Rupee")));
            Assert.Equal(id, (long)Ok(await Currencies.GetCurrencyIdByName("INR")));
            // The symbol round-trips as a non-ASCII character.
            Assert.Equal("₹", (string)Ok(await Currencies.Update(id, "Rupee", "₹"))["CurrencyIcon"]);
            Ok(await Currencies.Delete(id));
            Refused(await Currencies.List(), "No Currency found.");
        }

        [Fact]
        public async Task NameOrSymbolMakesADuplicateAndUnknownIdsAreRefused()
        {
            long id = await Currency("Rupee", "INR");
            await Currency("Dollar", "USD");
            // A clash on either the name or the symbol alone makes a duplicate: Rupee with RS
            // clashes on the name, and Indian Rupee with INR on the symbol.
            Refused(await Currencies.Add("Rupee", "RS"), "Currency already exists.");
            Refused(await Currencies.Add("Indian Rupee", "INR"), "Currency already exists.");
            // Keeping its own name while taking the unused symbol RS is accepted; taking Dollar,
            // the other currency's name, is not.
            Ok(await Currencies.Update(id, "Rupee", "RS"));
            Refused(await Currencies.Update(id, "Dollar", "RS"), "Currency already exists.");
            // Id 9 and the name Euro match nothing, so each call answers Currency not found.
            Refused(await Currencies.Update(9, "X", "X"), "Currency not found.");
            Refused(await Currencies.GetDataById(9), "Currency not found.");
            Refused(await Currencies.GetCurrencyIdByName("Euro"), "Currency not found.");
            Refused(await Currencies.Delete(9), "Currency not found.");
        }
    }
}
