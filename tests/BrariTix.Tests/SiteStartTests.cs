/*
 * Covers the site's start-up behaviour: the home page components, administrator and VIP sign-in,
 * registration, password change, the position-based menu and the jQuery component classes. Every
 * test gets a freshly seeded database. Account takes the controller built on a WebContext and
 * checks that it starts with the default FormsAuthenticationService. It then swaps in
 * RecordingForms, so a sign-in can be observed without the ASP.NET host. Sign-in state lives in
 * the context's session, so tests that inspect it keep the same context across several
 * controllers.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using BrariTix.Common;
using BrariTix.Common.jQueryComponets;
using BrariTix.Controllers;
using BrariTix.Models;
using BrariTix.Models.JobAndResponsibility;
using DRMIS_CommonBusinessEntities.CommonEntities;
using DRMIS_CommonBusinessEntities.JobAndResponsibility;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using Xunit;

namespace BrariTix.Tests
{
    public class SiteStartTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase(seed: true);
        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// FormsAuthentication needs the ASP.NET host (.ci/run signs in through the running site);
        /// here the controller's forms service only records the sign-in.
        /// </summary>
        private class RecordingForms : IFormsAuthenticationService
        {
            /// <summary>
            /// Holds the last name signed in; it is null before any sign-in and after SignOut.
            /// </summary>
            public string SignedIn;
            public void SignIn(string userName, bool createPersistentCookie) { SignedIn = userName; }
            public void SignOut() { SignedIn = null; }
        }

        /// <summary>
        /// Each call builds a new controller on the given context, so ModelState starts empty but
        /// the session is shared with earlier calls.
        /// </summary>
        private static AccountController Account(WebContext context, RecordingForms forms)
        {
            AccountController account = context.Controller<AccountController>();
            Assert.IsType<FormsAuthenticationService>(account.FormsService);
            account.FormsService = forms;
            return account;
        }

        private static string Html(ActionResult result)
        {
            return (string)((ViewResult)result).ViewBag.HtmlContent;
        }

        [Fact]
        public void HomePageHoldsTheAccordionAndTabsWithTheirScript()
        {
            // The home page needs no signed-in user.
            string html = Html(new WebContext().Controller<HomeController>().Index());
            Assert.Contains("<div id='accordion'><div><h4><a href='#'>当前的基本数据</a></h4>", html);
            Assert.Contains("<li><a href='#tabs-2'>卡片二</a></li>", html);
            // The accordion is built with h4 headers, so its init script must pass header: 'h4'
            // for the sections to work.
            Assert.Contains("$('#accordion').accordion({ header: 'h4' });$( '#tabs' ).tabs();", html);
        }

        [Fact]
        public void SeededAdministratorSignsInAndWrongPasswordIsRefused()
        {
            WebContext context = new WebContext();
            RecordingForms forms = new RecordingForms();
            AccountController account = Account(context, forms);
            // A wrong password returns the form view with a model error instead of redirecting.
            ActionResult wrong = account.LogOn(new LogOnModel() { UserName = "admin", Password = "wrong" }, null);
            Assert.IsType<ViewResult>(wrong);
            Assert.False(account.ModelState.IsValid);

            // This uses a new controller on the same context. On success the action redirects to
            // Index, signs in through the forms service and stores the sign-in time in the
            // session.
            ActionResult right = Account(context, forms).LogOn(new LogOnModel() { UserName = "admin", Password = "admin123" }, null);
            Assert.Equal("Index", ((RedirectToRouteResult)right).RouteValues["action"]);
            Assert.Equal("admin", forms.SignedIn);
            Assert.IsType<DateTime>(context.Session[SiteMenu.LoginTimeKey]);

            // A user created straight through the membership service is expected to stay on the
            // form view, like the unapproved registration in the next test.
            new SystemUserMembershipService().CreateUser("newcomer", "123456", null);
            Assert.IsType<ViewResult>(Account(new WebContext(), forms).LogOn(new LogOnModel() { UserName = "newcomer", Password = "123456" }, null));
        }

        [Fact]
        public void RegistrationIsRefusedForShortPasswordAndTakenNameAndNewUserWaitsForApproval()
        {
            // A three-character password fails validation, and no user row is written.
            AccountController account = new WebContext().Controller<AccountController>();
            account.Register(new RegisterModel() { UserName = "cashier", Password = "123", ConfirmPassword = "123", Position = "收银员" });
            Assert.False(account.ModelState.IsValid);
            Assert.Null(SystemUserMembershipService.GetUser("cashier"));

            // A fresh controller for each case keeps errors from the previous case out of
            // ModelState.
            account = new WebContext().Controller<AccountController>();
            account.Register(new RegisterModel() { UserName = "admin", Password = "123456", ConfirmPassword = "123456", Position = "收银员" });
            // The taken-name error is added under the empty key, which makes it a model-level
            // error and not one tied to a field.
            Assert.Contains("用户名已存在", account.ModelState[""].Errors[0].ErrorMessage);

            account = new WebContext().Controller<AccountController>();
            // A valid registration shows the RegisterSuccess view and stores the chosen position,
            // but the account stays unapproved, so ValidateUser refuses it.
            ViewResult done = (ViewResult)account.Register(new RegisterModel() { UserName = "cashier", Email = "c@example.com", Password = "123456", ConfirmPassword = "123456", Position = "收银员" });
            Assert.Equal("RegisterSuccess", done.ViewName);
            SystemUser user = SystemUserMembershipService.GetUser("cashier");
            Assert.Equal("收银员", user.Position);
            Assert.False(user.IsApproved);
            Assert.False(new SystemUserMembershipService().ValidateUser("cashier", "123456"));
        }

        [Fact]
        public void PasswordChangeNeedsTheOldPassword()
        {
            IMembershipService membership = new SystemUserMembershipService();
            // The wrong old password returns false and leaves the password unchanged, which the
            // next line proves by succeeding with the original password.
            Assert.False(membership.ChangePassword("admin", "wrong", "newpass1"));
            Assert.True(membership.ChangePassword("admin", "admin123", "newpass1"));
            Assert.True(membership.ValidateUser("admin", "newpass1"));
        }

        [Fact]
        public void VipMemberSignsInWithTheMemberMenuOrSeesTheLoginState()
        {
            // The member row is inserted directly, and both sign-in attempts below use its card
            // number.
            new CommonPersistenceWithDB().Insert(new VIPCustomer() { VIPCustomerID = Guid.NewGuid(), UserName = "8001", Password = "vip123", VIPName = "赵六" });
            WebContext context = new WebContext();
            ViewResult refused = (ViewResult)Account(context, new RecordingForms()).VIPLogOn("8001", "bad");
            // After a bad password, the view carries the login-state message and no VIP model is
            // put in the session.
            Assert.Equal("用户名或者密码错误。", refused.ViewBag.LoginState);
            Assert.Null(context.Session[SiteMenu.VIPModelKey]);

            Account(context, new RecordingForms()).VIPLogOn("8001", "vip123");
            // On success, the session's VIPModel carries the Left05 menu, and SiteMenu.ForRequest
            // returns the same menu for this context.
            Assert.Equal(LeftNavigationMenu.Left05(), ((VIPModel)context.Session[SiteMenu.VIPModelKey]).OperationMenu);
            Assert.Equal(LeftNavigationMenu.Left05(), SiteMenu.ForRequest(context));
        }

        [Fact]
        public void MenuFollowsTheSignedInUsersPosition()
        {
            // admin gets Left01 and an anonymous request gets an empty string. ByPosition maps a
            // position name to a menu that contains that role's pages.
            Assert.Equal(LeftNavigationMenu.Left01(), SiteMenu.ForRequest(new WebContext("admin")));
            Assert.Equal("", SiteMenu.ForRequest(new WebContext()));
            Assert.Contains("../ProductOrder/ProductSale", SiteMenu.ByPosition("收银员"));
            Assert.Contains("../ProductOrder/ReportSheet", SiteMenu.ByPosition("统计员"));
        }

        [Fact]
        public void JQueryComponentsRenderTheirHtmlAndScript()
        {
            jQC_Accordion accordion = new jQC_Accordion("acc", "h3", new List<jQC_Accordion.AccordionUnit>() { new jQC_Accordion.AccordionUnit() { Title = "T", Content = "C" } });
            // Each unit renders as a div holding the chosen header tag, which wraps a link with
            // the title, followed by a div with the content.
            Assert.Equal("<div id='acc'><div><h3><a href='#'>T</a></h3><div>C</div></div></div>", accordion.jQCHtmlContent);
            jQC_Tabs tabs = new jQC_Tabs("tt", new List<jQC_Tabs.TabsUnit>() { new jQC_Tabs.TabsUnit() { Title = "A", Content = "1" }, new jQC_Tabs.TabsUnit() { Title = "B", Content = "2" } });
            // Tab links and panels are numbered from 1 with the tabs id as prefix, for example
            // tt-1 and tt-2.
            Assert.Equal("<div id='tt'><ul><li><a href='#tt-1'>A</a></li><li><a href='#tt-2'>B</a></li></ul><div id='tt-1'>1</div><div id='tt-2'>2</div></div>", tabs.jQCHtmlContent);
            jQC_Toggle toggle = new jQC_Toggle("tg", new jQC_Toggle.Toggle() { Title = "标题", Content = "<b>内容</b>" });
            Assert.Contains("id='tg'><h3>标题</h3><b>内容</b></div>", toggle.jQCHtmlContent);

            // SettJScript runs after every component is added. It writes one ready handler that
            // initializes the accordions, then the tabs, and the toggle adds no script text.
            jQComponent component = new jQComponent() { jToggle = toggle };
            component.jAccordions.Add(accordion);
            component.jTabs.Add(tabs);
            component.SettJScript();
            Assert.Equal("<script type='text/javascript'>$(function(){$('#acc').accordion({ header: 'h3' });$( '#tt' ).tabs();}); </script>", component.JScript);
        }
    }
}
