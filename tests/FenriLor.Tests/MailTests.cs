/*
 * Tests services whose effects go beyond the database: enquiries and invitations that send mail,
 * sign-in and password handling for admin users, and the log kept for spreadsheet imports. Mail
 * tests read what the loopback SMTP server received, parse it, and check sender, body and
 * attachments.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace FenriLor.Tests
{
    public class EnquiryTests : Harness
    {
        [Fact]
        public async Task EnquiryIsStoredAndMailedToVisitorAndAdmin()
        {
            // The final argument of Add is 2, and the next two lines show that List(2) finds the
            // enquiry while List with no argument finds none.
            Ok(await Enquiry.Add("Asha", "asha@reader.test", "9800000000", "Is Godaan in stock?", 2));
            Assert.Equal("Asha", (string)Ok(await Enquiry.List(2)).Single()["Name"]);
            Refused(await Enquiry.List(), "No Enquiry found.");
            // One enquiry produces two mails, one to the visitor and one to the admin.
            var mails = Mails(2);
            // The sender comes from SenderEmail in the harness's SMTP options.
            Assert.Equal("noreply@site.test", To(mails, "asha@reader.test").From.Address);
            Assert.Contains("Is Godaan in stock?", To(mails, AdminEmail).Body);
        }

        [Fact]
        public async Task InvitationCarriesTheSpreadsheetAndNotifiesTheAdmin()
        {
            // A Guid in the name keeps the temporary file from colliding with other runs.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            File.WriteAllText(path, "Title,ISBN");
            Ok(await Enquiry.SendInvitation("Ravi", "Kumar", "ravi@press.test", "9811111111", path));
            var mails = Mails(2);
            // The visitor's mail carries exactly one attachment, named after the file and holding
            // its exact contents.
            Attachment attachment = To(mails, "ravi@press.test").Attachments.Single();
            Assert.Equal(Path.GetFileName(path), attachment.Name);
            Assert.Equal("Title,ISBN", new StreamReader(attachment.ContentStream).ReadToEnd());
            Assert.Contains("Ravi Kumar", To(mails, AdminEmail).Body);
            File.Delete(path);
        }
    }

    public class LoginTests : Harness
    {
        /// <summary>
        /// AddUser is synchronous and answers with the generated password in Data. The row is read
        /// with AsNoTracking so the shared context does not hand back an entity it is already
        /// tracking.
        /// </summary>
        private async Task<(long, string)> User(string email, int roleId = 2)
        {
            string password = (string)Ok(Login.AddUser("Meera", email, "9800000000", roleId, 1));
            var user = await Context.Registrations.AsNoTracking().SingleAsync(p => p.Email == email);
            return (user.RegistrationID, password);
        }

        [Fact]
        public async Task SignInAndChangePassword()
        {
            var (id, password) = await User("meera@site.test");
            Assert.Equal(id, (long)Ok(Login.Login("meera@site.test", password))["RegistrationID"]);
            Ok(Login.ChangePassword(password, "new-secret", id));
            Ok(Login.Login("meera@site.test", "new-secret"));
            // After the change the old password no longer signs in.
            Refused(Login.Login("meera@site.test", password), "The email or password is wrong.");
            // Change needs the current password, and the old one is now wrong.
            Refused(Login.ChangePassword(password, "other", id), "Old password does not match.");
        }

        [Fact]
        public async Task ResetAForgottenPassword()
        {
            var (id, _) = await User("meera@site.test");
            Ok(Login.ResetPassword("meera@site.test"));
            // The reset stores a link row whose id is the token put in the mail, after the
            // WebsiteLink prefix.
            Guid link = Context.ResetPasswordLinks.AsNoTracking().Single().ResetPasswodID;
            Assert.Contains($"http://site.test/Accounts/SetPassword/{link}", To(Mails(1), "meera@site.test").Body);
            Assert.True(Login.CheckResetLinkAvailabitity(link));
            Ok(Login.SetPassword("chosen", link));
            Ok(Login.Login("meera@site.test", "chosen"));
            // A link stops being valid once it has been used to set a password.
            Assert.False(Login.CheckResetLinkAvailabitity(link));
        }

        [Fact]
        public async Task ExpiredOrUnknownLinksAndUnknownEmailsAreRefused()
        {
            await User("meera@site.test");
            Refused(Login.ResetPassword("nobody@site.test"), "No Email found.");
            Ok(Login.ResetPassword("meera@site.test"));
            // The tracked entity is changed and saved here to push its expiry a minute into the
            // past.
            var link = Context.ResetPasswordLinks.Single();
            link.ExpiryDate = DateTime.UtcNow.AddMinutes(-1);
            Context.SaveChanges();
            Assert.False(Login.CheckResetLinkAvailabitity(link.ResetPasswodID));
            Assert.False(Login.CheckResetLinkAvailabitity(Guid.NewGuid()));
            // Setting a password with a token that was never issued is refused.
            Refused(Login.SetPassword("chosen", Guid.NewGuid()), "No Link found.");
        }

        [Fact]
        public async Task ManageAdminUsers()
        {
            var (id, password) = await User("meera@site.test");
            Assert.Equal("meera@site.test", (string)Ok(Login.ListOfSubUser()).Single()["Email"]);
            Ok(Login.UpdateUser("Meera Nair", "meera@site.test", "9822222222", 4, 1, id));
            Assert.Equal("Meera Nair", (string)Ok(Login.GetUserById(id))["Name"]);
            // Deleting keeps the row and only marks it invalid.
            Ok(Login.DeleteUser(1, id));
            Assert.False(Context.Registrations.AsNoTracking().Single().IsValid);
            Refused(Login.ListOfSubUser(), "No User found.");
            // An invalidated user can no longer sign in.
            Refused(Login.Login("meera@site.test", password), "The email or password is wrong.");
        }

        [Fact]
        public async Task UserRulesAndUnknownIds()
        {
            var (id, _) = await User("meera@site.test");
            // Users with roles 1, 3 and 4 are added so the list below shows which roles it leaves
            // out.
            await User("owner@site.test", 1);
            await User("viewer@site.test", 3);
            await User("clerk@site.test", 4);
            Refused(Login.AddUser("Copy", "meera@site.test", "", 2, 1), "Email Id already exists.");
            // Changing a user's email to one another user holds is refused.
            Refused(Login.UpdateUser("Meera", "clerk@site.test", "", 2, 1, id), "Email Id already exists.");
            Ok(Login.DeleteUser(1, id));
            // With Meera deleted, only the role 4 user is listed; the role 1 and role 3 users are
            // not.
            Assert.Equal("clerk@site.test", (string)Ok(Login.ListOfSubUser()).Single()["Email"]);
            Refused(Login.UpdateUser("X", "x@site.test", "", 2, 1, 99), "User not found.");
            Refused(Login.GetUserById(99), "User not found.");
            Refused(Login.DeleteUser(1, 99), "User not found.");
        }
    }

    public class ExcelLogTests : Harness
    {
        [Fact]
        public async Task ImportLogRecordsItemsAndTotals()
        {
            // The second argument is stored as UploadedBy, as the check below shows.
            long id = (long)Ok(await ExcelLog.Add("books.xlsx", 7))["ExcelLogId"];
            Ok(await ExcelLog.AddDetailLog(id, "Godaan", "111", "Skipped: already exists"));
            DateTime done = new DateTime(2026, 12, 1, 10, 0, 0);
            // Totals of 10 records, 1 skipped and 9 inserted are written with the completion time.
            Ok(await ExcelLog.Update(id, 10, 1, 9, done));
            var log = Context.ExcelLog.AsNoTracking().Single();
            Assert.Equal(("books.xlsx", 7L, 10, 1, 9, done), (log.ExcelName, log.UploadedBy, log.ExcelTotalRecords, log.RecordsSkipped, log.RecordsInserted, log.UploadCompleteDate));
            // The detail line is linked to its log by ExcelLogId.
            Assert.Equal(id, Context.ExcelDetailLog.Single(p => p.ItemCode == "111").ExcelLogId);
        }
    }
}
