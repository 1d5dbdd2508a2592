/*
 * Checks journals and publishers through add, list, read, update and delete, and the uniqueness
 * rules each service enforces. The private wrappers fix every argument but the ones each test
 * varies.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenriLor.Tests
{
    public class JournalTests : Harness
    {
        /// <summary>
        /// Only the title, publication and country vary; the description is empty and the final
        /// argument is 1.
        /// </summary>
        private Task<string> Add(string title, long publicationId, long countryId) =>
            Journals.Add(title, publicationId, countryId, "", "http://journal.test", "", "", "", "", true, 1);

        /// <summary>
        /// Sets the description to "Quarterly" and passes 2 as the final argument, so a test can
        /// see that the update was applied.
        /// </summary>
        private Task<string> Update(long id, string title, long publicationId, long countryId) =>
            Journals.Update(id, title, publicationId, countryId, "Quarterly", "", "", "", "", "", true, 2);

        [Fact]
        public async Task ManageJournals()
        {
            long country = await Country("India");
            long publication = await Publication("Sage");
            long id = (long)Ok(await Add("Economic Review", publication, country))["JournalId"];
            // Single asserts that exactly one journal is listed, and the listed item carries its
            // country and publication as nested objects.
            JToken listed = Ok(await Journals.List()).Single();
            Assert.Equal(("India", "Sage"), ((string)listed["countries"]["CountryName"], (string)listed["publications"]["Name"]));
            Assert.Equal("Economic Review", (string)Ok(await Journals.GetDataById(id))["Title"]);
            // Update answers with the updated record, so its Description shows the change took
            // effect.
            Assert.Equal("Quarterly", (string)Ok(await Update(id, "Economic Review", publication, country))["Description"]);
            Ok(await Journals.Delete(id, 2));
            // Once the only journal is deleted, List answers with a failure instead of an empty
            // array, and deleted journals are left out.
            Refused(await Journals.List(), "No Journal found.");
        }

        [Fact]
        public async Task TitleIsUniqueWithinAPublicationAndUnknownIdsAreRefused()
        {
            long country = await Country("India");
            long sage = await Publication("Sage");
            long elsevier = await Publication("Elsevier");
            long id = (long)Ok(await Add("Review", sage, country))["JournalId"];
            await Add("Letters", sage, country);
            // Same title under the same publication is refused, but the next line shows the same
            // title under another publication is accepted.
            Refused(await Add("Review", sage, country), "Journal already exists.");
            Ok(await Add("Review", elsevier, country));
            // Saving a journal under its own title is accepted, so the duplicate check leaves out
            // the record being updated.
            Ok(await Update(id, "Review", sage, country));
            // Taking the title of another journal under the same publication is refused.
            Refused(await Update(id, "Letters", sage, country), "Journal already exists.");
            // Id 99 was never created here, so every call on it must be refused.
            Refused(await Update(99, "New", sage, country), "Journal not found.");
            Refused(await Journals.GetDataById(99), "Journal not found.");
            Refused(await Journals.Delete(99, 1), "Journal not found.");
        }
    }

    /// <summary>
    /// Checks publishers, which are unique per pair of publication and country.
    /// </summary>
    public class PublisherTests : Harness
    {
        private Task<string> Add(long publicationId, long countryId) =>
            Publishers.Add(publicationId, countryId, "", "http://publisher.test", "", "", "", "", true, 1);

        private Task<string> Update(long id, long publicationId, long countryId) =>
            Publishers.Update(id, publicationId, countryId, "Since 1949", "", "", "", "", "", true, 2);

        [Fact]
        public async Task ManagePublishers()
        {
            long country = await Country("India");
            long publication = await Publication("Rupa");
            long id = (long)Ok(await Add(publication, country))["PublishersId"];
            JToken listed = Ok(await Publishers.List()).Single();
            Assert.Equal(("India", "Rupa"), ((string)listed["countries"]["CountryName"], (string)listed["publications"]["Name"]));
            Assert.Equal(publication, (long)Ok(await Publishers.GetDataById(id))["PublicationId"]);
            Assert.Equal("Since 1949", (string)Ok(await Update(id, publication, country))["Description"]);
            Ok(await Publishers.Delete(id, 2));
            Refused(await Publishers.List(), "No Publisher found.");
        }

        [Fact]
        public async Task OnePublisherPerPublicationAndCountryAndUnknownIdsAreRefused()
        {
            long country = await Country("India");
            long nepal = await Country("Nepal");
            long rupa = await Publication("Rupa");
            long penguin = await Publication("Penguin");
            long id = (long)Ok(await Add(rupa, country))["PublishersId"];
            await Add(penguin, country);
            Refused(await Add(rupa, country), "Publisher already exists.");
            // The same publication in a second country is a new pair and is accepted.
            long inNepal = (long)Ok(await Add(rupa, nepal))["PublishersId"];
            Ok(await Update(id, rupa, country));
            // Moving the first publisher onto Penguin in India clashes with the publisher added
            // just before and is refused.
            Refused(await Update(id, penguin, country), "Publisher already exists.");
            // Penguin has no publisher in Nepal yet, so this update is accepted.
            Ok(await Update(inNepal, penguin, nepal));
            Ok(await Publishers.Delete(id, 2));
            // After deletion the same pair can be added again, so deleted publishers do not count
            // toward uniqueness.
            Ok(await Add(rupa, country));
            // Orient is a real publication, so the refusal comes from the unknown id alone.
            Refused(await Update(99, await Publication("Orient"), country), "Publisher not found.");
            Refused(await Publishers.GetDataById(99), "Publisher not found.");
            Refused(await Publishers.Delete(99, 1), "Publisher not found.");
        }
    }
}
