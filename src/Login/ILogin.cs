using System;

namespace FenriLor.Login
{
    /// <summary>
    /// Login and user management. These methods are synchronous, unlike the other services.
    /// </summary>
    public interface ILogin
    {
        string Login(string EmailId, string Password);
        string ChangePassword(string OldPassword, string NewPassword, long RegistrationID);
        string ResetPassword(string EmailId);
        /// <summary>
        /// The Guid identifies a password reset link, the same one that CheckResetLinkAvailabitity
        /// checks.
        /// </summary>
        string SetPassword(string Password, Guid ID);
        bool CheckResetLinkAvailabitity(Guid Id);
        /// <summary>
        /// LoginUserID is the user performing the action. On success, Data holds the new user's
        /// generated password, for the admin to hand on.
        /// </summary>
        string AddUser(string Name, string Email, string Mobile, int RoleId, long LoginUserID);
        string UpdateUser(string Name, string Email, string Mobile, int RoleId, long LoginUserID, long RegistrationId);
        string GetUserById(long RegistrationId);
        string DeleteUser(long LoginUserId, long RegistrationID);
        string ListOfSubUser();
    }
}
