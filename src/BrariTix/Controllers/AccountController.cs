/*
 * Signs system users in and out through the membership and forms-authentication services, and
 * signs VIP members in by storing a VIPModel in session. The session keys from SiteMenu are shared
 * with the sale and log controllers. A system login removes the VIP model, and a VIP login signs
 * out forms authentication, so only one kind of identity is active at a time. Registration creates
 * the membership user first and then saves the Position on the stored SystemUser. Password change
 * works only for the signed-in user.
 */
using System;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using BrariTix.Common;
using BrariTix.Models;
using BrariTix.Models.JobAndResponsibility;
using DRMIS_CommonBusinessEntities.JobAndResponsibility;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BrariTix.Controllers
{
    public class AccountController : Controller
    {
        public IFormsAuthenticationService FormsService { get; set; }
        public IMembershipService MembershipService { get; set; }

        /// <summary>
        /// Defaults are created only when a service has not been assigned beforehand, and this
        /// happens before base.Initialize runs any action.
        /// </summary>
        protected override void Initialize(RequestContext requestContext)
        {
            if (FormsService == null) { FormsService = new FormsAuthenticationService(); }
            if (MembershipService == null) { MembershipService = new SystemUserMembershipService(); }

            base.Initialize(requestContext);
        }

        #region 系统用户登录、退出
        public ActionResult LogOn()
        {
            return View();
        }

        [HttpPost]
        public ActionResult LogOn(LogOnModel model, string returnUrl)
        {
            if (ModelState.IsValid)
            {
                if (MembershipService.ValidateUser(model.UserName, model.Password))
                {
                    // SaleController treats any session holding this key as a VIP, so it is
                    // cleared when a system user signs in.
                    Session.Remove(SiteMenu.VIPModelKey);
                    // LogController stamps each new WorkLog with this time.
                    Session[SiteMenu.LoginTimeKey] = DateTime.Now;
                    FormsService.SignIn(model.UserName, model.RememberMe);
                    // IsLocalUrl is false for null, empty or absolute URLs to other hosts, and
                    // those cases fall through to Home.
                    if (Url.IsLocalUrl(returnUrl))
                        return Redirect(returnUrl);
                    return RedirectToAction("Index", "Home");
                }
                // Added only when ValidateUser fails; the message also covers users who have not
                // yet been approved.
                ModelState.AddModelError("", "用户名或密码不正确，或者用户尚未审核。");
            }
            return View(model);
        }

        public ActionResult LogOff()
        {
            FormsService.SignOut();
            Session.Clear();
            return RedirectToAction("Index", "Home");
        }
        #endregion

        #region VIP会员登录
        [HttpPost]
        public ActionResult VIPLogOn(string vipUserName, string vipPassword)
        {
            VIPModel vip = new VIPModel(vipUserName, vipPassword);
            if (vip.IsLegality)
            {
                // Attaches the left navigation menu to the VIP model before the model is stored in
                // session.
                vip.OperationMenu = LeftNavigationMenu.Left05();
                // Signs out any forms login, so afterwards the VIP identity exists only in
                // session.
                FormsService.SignOut();
                Session[SiteMenu.VIPModelKey] = vip;
                // SaleController.Settle uses this name as the card to look up the VIPCustomer by
                // UserName.
                Session[SiteMenu.VIPUserNameKey] = vipUserName;
                return RedirectToAction("Index", "Home");
            }
            // On failure the LogOn view shows the model's LoginState instead of ModelState errors.
            ViewBag.LoginState = vip.LoginState;
            return View("LogOn");
        }
        #endregion

        #region 注册
        public ActionResult Register()
        {
            ViewBag.PasswordLength = MembershipService.MinPasswordLength;
            return View();
        }

        [HttpPost]
        public ActionResult Register(RegisterModel model)
        {
            // The mismatch is added before the IsValid check, so it alone blocks account creation.
            if (model.Password != model.ConfirmPassword)
                ModelState.AddModelError("ConfirmPassword", "两次输入的密码不一致。");
            if (ModelState.IsValid)
            {
                MembershipCreateStatus createStatus = MembershipService.CreateUser(model.UserName, model.Password, model.Email);
                if (createStatus == MembershipCreateStatus.Success)
                {
                    // CreateUser takes no position, so the stored user is loaded and updated once
                    // creation succeeds.
                    SystemUser user = SystemUserMembershipService.GetUser(model.UserName);
                    user.Position = model.Position;
                    new CommonPersistenceWithDB().Update(user);
                    return View("RegisterSuccess");
                }
                ModelState.AddModelError("", ErrorCodeToString(createStatus));
            }
            // Set again because the form is re-rendered with errors and the view still needs the
            // minimum length.
            ViewBag.PasswordLength = MembershipService.MinPasswordLength;
            return View(model);
        }
        #endregion

        #region 修改密码
        [Authorize]
        public ActionResult ChangePassword()
        {
            ViewBag.PasswordLength = MembershipService.MinPasswordLength;
            return View();
        }

        [Authorize]
        [HttpPost]
        public ActionResult ChangePassword(ChangePasswordModel model)
        {
            if (model.NewPassword != model.ConfirmPassword)
                ModelState.AddModelError("ConfirmPassword", "两次输入的新密码不一致。");
            if (ModelState.IsValid)
            {
                // The account changed is always the signed-in user's identity name, never a name
                // from the form.
                if (MembershipService.ChangePassword(User.Identity.Name, model.OldPassword, model.NewPassword))
                    return View("ChangePasswordSuccess");
                ModelState.AddModelError("", "当前密码不正确或新密码无效。");
            }
            ViewBag.PasswordLength = MembershipService.MinPasswordLength;
            return View(model);
        }
        #endregion

        /// <summary>
        /// Only duplicate-user-name and invalid-password get specific text; every other status maps
        /// to the generic message.
        /// </summary>
        private static string ErrorCodeToString(MembershipCreateStatus createStatus)
        {
            switch (createStatus)
            {
                case MembershipCreateStatus.DuplicateUserName:
                    return "用户名已存在，请另选一个用户名。";
                case MembershipCreateStatus.InvalidPassword:
                    return "密码无效，请输入有效的密码。";
                default:
                    return "注册失败，请重试。";
            }
        }
    }
}
