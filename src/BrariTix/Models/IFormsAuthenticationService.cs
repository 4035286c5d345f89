/*
 * Contract for signing a user in, with an optional persistent cookie, and out.
 */
using System.Web;
using System.Web.Security;

namespace BrariTix.Models
{
    public interface IFormsAuthenticationService
    {
        void SignIn(string userName, bool createPersistentCookie);
        void SignOut();
    }
}
