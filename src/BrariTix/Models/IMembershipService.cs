/*
 * Contract for membership: validating credentials, creating users with a status result, changing
 * passwords, and exposing the minimum password length.
 */
using System.Web;
using System.Web.Security;

namespace BrariTix.Models
{
    public interface IMembershipService
    {
        int MinPasswordLength { get; }

        bool ValidateUser(string userName, string password);
        MembershipCreateStatus CreateUser(string userName, string password, string email);
        bool ChangePassword(string userName, string oldPassword, string newPassword);
    }
}
