/*
 * Holds the fixed answer texts. Callers swap @Type for a subject word, so AlreadyExists with
 * Author Name reads Author Name already exists., as the tests expect.
 */
namespace ZenviVexAdminUtility.StaticMessages
{
    /// <summary>
    /// The texts of the services' answers. Callers replace @Type with what the message is about.
    /// </summary>
    public static class Messages
    {
        public const string AlreadyExists = "@Type already exists.";
        public const string DataAdded = "@Type added successfully.";
        public const string DataNotAdded = "@Type could not be added.";
        public const string DataUpdated = "@Type updated successfully.";
        public const string DataNotUpdated = "@Type could not be updated.";
        public const string DataDeleted = "@Type deleted successfully.";
        public const string DataNotDeleted = "@Type could not be deleted.";
        /// <summary>
        /// DataNotFound answers a lookup by id, while NoDataFound answers a list that came back
        /// empty: Book not found. versus No Book found.
        /// </summary>
        public const string DataNotFound = "@Type not found.";
        public const string NoDataFound = "No @Type found.";
        public const string ChangeMessage = "@Type changed successfully.";
        public const string PasswordNotMatch = "@Type password does not match.";
        /// <summary>
        /// These three texts carry no placeholder and are used as they stand.
        /// </summary>
        public const string UserIdPasswordWrong = "The email or password is wrong.";
        public const string ResetSentEmail = "A link to reset the password has been sent to your email.";
        public const string ResetNotSentEmail = "The link to reset the password could not be sent.";
    }
}
