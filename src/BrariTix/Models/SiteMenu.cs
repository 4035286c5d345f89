/*
 * Picks the left-menu string for the current request. A VIP model in session wins over an
 * authenticated system user, whose menu is chosen by Position, and every other case yields an
 * empty string.
 */
using System.Web;
using BrariTix.Common;
using BrariTix.Models.JobAndResponsibility;
using DRMIS_CommonBusinessEntities.JobAndResponsibility;

namespace BrariTix.Models
{
    /// <summary>
    /// 左侧菜单：VIP会员为其 VIPModel.OperationMenu；系统用户按职位：管理员 Left01，收银员 Left03，统计员 Left04。
    /// </summary>
    public static class SiteMenu
    {
        public const string VIPModelKey = "VIPModel";
        public const string VIPUserNameKey = "VIPUserName";
        public const string LoginTimeKey = "LoginTime";

        public static string ByPosition(string position)
        {
            // Positions are compared exactly, and any other value, including null, gets no menu.
            switch (position)
            {
                case "管理员": return LeftNavigationMenu.Left01();
                case "收银员": return LeftNavigationMenu.Left03();
                case "统计员": return LeftNavigationMenu.Left04();
                default: return "";
            }
        }

        public static string ForRequest(HttpContextBase context)
        {
            // Requests without session state skip the VIP check rather than failing.
            VIPModel vip = context.Session == null ? null : context.Session[VIPModelKey] as VIPModel;
            if (vip != null)
                return vip.OperationMenu;
            if (context.Request.IsAuthenticated)
            {
                // An authenticated name with no SystemUser row gets an empty menu.
                SystemUser user = SystemUserMembershipService.GetUser(context.User.Identity.Name);
                return user == null ? "" : ByPosition(user.Position);
            }
            return "";
        }
    }
}
