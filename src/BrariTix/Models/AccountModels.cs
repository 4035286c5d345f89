/*
 * Form models for password change, log-on and registration carry the required-field messages and
 * display names. The services check user names and passwords against SystemUser rows and issue or
 * clear the forms-authentication cookie. Every service lookup goes through GetUser, which reads by
 * exact UserName. A user can sign in only after IsApproved is set elsewhere, since CreateUser
 * always writes false.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Security;
using DRMIS_CommonBusinessEntities.JobAndResponsibility;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BrariTix.Models
{
    #region 模型
    public class ChangePasswordModel
    {
        [Required(ErrorMessage = "请输入当前密码。")]
        [Display(Name = "当前密码")]
        public string OldPassword { get; set; }

        [Required(ErrorMessage = "请输入新密码。")]
        [Display(Name = "新密码")]
        public string NewPassword { get; set; }

        /// <summary>
        /// No attribute here ties ConfirmPassword to NewPassword, and ChangePassword does not take
        /// it as an argument.
        /// </summary>
        [Display(Name = "确认新密码")]
        public string ConfirmPassword { get; set; }
    }

    public class LogOnModel
    {
        [Required(ErrorMessage = "请输入用户名。")]
        [Display(Name = "用户名")]
        public string UserName { get; set; }

        [Required(ErrorMessage = "请输入密码。")]
        [Display(Name = "密码")]
        public string Password { get; set; }

        [Display(Name = "记住我?")]
        public bool RememberMe { get; set; }
    }

    public class RegisterModel
    {
        [Required(ErrorMessage = "请输入用户名。")]
        [Display(Name = "用户名")]
        public string UserName { get; set; }

        [Display(Name = "电子邮件地址")]
        public string Email { get; set; }

        [Required(ErrorMessage = "请输入职位。")]
        [Display(Name = "职位")]
        public string Position { get; set; }

        [Required(ErrorMessage = "请输入密码。")]
        [Display(Name = "密码")]
        public string Password { get; set; }

        [Display(Name = "确认密码")]
        public string ConfirmPassword { get; set; }
    }
    #endregion

    #region 服务
    /// <summary>
    /// SystemUser 表上的成员资格：只有审核通过的用户才能登录；新注册的用户未审核。
    /// </summary>
    public class SystemUserMembershipService : IMembershipService
    {
        private readonly CommonPersistenceWithDB _Persistence = new CommonPersistenceWithDB();

        /// <summary>
        /// Fixed at 6, so CreateUser and ChangePassword reject a 5-character password and accept a
        /// 6-character one.
        /// </summary>
        public int MinPasswordLength
        {
            get { return 6; }
        }

        public bool ValidateUser(string userName, string password)
        {
            SystemUser user = GetUser(userName);
            // No such user, an unapproved user and a different password all give the same false,
            // so the caller cannot tell which one happened. The comparison is exact and
            // case-sensitive.
            return user != null && user.IsApproved && user.Password == password;
        }

        public MembershipCreateStatus CreateUser(string userName, string password, string email)
        {
            // The password is checked before the name, so a short password under a taken name
            // reports InvalidPassword.
            if (String.IsNullOrEmpty(password) || password.Length < MinPasswordLength)
                return MembershipCreateStatus.InvalidPassword;
            if (GetUser(userName) != null)
                return MembershipCreateStatus.DuplicateUserName;
            // Position and EmployeeID are not set here, so the inserted object has a null Position
            // and EmployeeID equal to Guid.Empty.
            _Persistence.Insert(new SystemUser() { SystemUserID = Guid.NewGuid(), UserName = userName, Password = password, Email = email, IsApproved = false });
            return MembershipCreateStatus.Success;
        }

        public bool ChangePassword(string userName, string oldPassword, string newPassword)
        {
            SystemUser user = GetUser(userName);
            // The old password must match exactly and the new one must meet MinPasswordLength. Any
            // failure returns false with nothing written.
            if (user == null || user.Password != oldPassword || String.IsNullOrEmpty(newPassword) || newPassword.Length < MinPasswordLength)
                return false;
            user.Password = newPassword;
            // Update rewrites every mapped column of the row from this object, not only Password.
            _Persistence.Update(user);
            return true;
        }

        /// <summary>
        /// 按用户名读出系统用户；没有时为 null。
        /// </summary>
        public static SystemUser GetUser(string userName)
        {
            // If several rows share a name, the first one the database returns is used.
            // CreateUser's duplicate check relies on this same lookup.
            return DataBaseConnection.QueryObjects<SystemUser>("select * from SystemUser where UserName = @p0", userName).FirstOrDefault();
        }
    }

    public class FormsAuthenticationService : IFormsAuthenticationService
    {
        public void SignIn(string userName, bool createPersistentCookie)
        {
            // Throws ArgumentException for a null or empty name before any cookie is set.
            if (String.IsNullOrEmpty(userName)) throw new ArgumentException("Value cannot be null or empty.", "userName");
            FormsAuthentication.SetAuthCookie(userName, createPersistentCookie);
        }

        public void SignOut()
        {
            FormsAuthentication.SignOut();
        }
    }
    #endregion
}
