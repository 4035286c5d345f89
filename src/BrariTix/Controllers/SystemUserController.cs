/*
 * Reuses the generic admin pages for SystemUser, with the inherited Authorize, and replaces the
 * grid so that its edit action opens Examin. Examin stores the chosen user id in session.
 * ExaminSuccess then approves that user, links the posted employee, and clears the key. The three
 * personal-detail actions share one method that shows the signed-in user's own record.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using BelraTec.CommonUnitity.PageComponents.GeneralComponents;
using BrariTix.Common;
using BrariTix.Models;
using DRMIS_CommonBusinessEntities.JobAndResponsibility;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BrariTix.Controllers
{
    /// <summary>
    /// 系统用户：列表、审核、删除和个人信息。
    /// </summary>
    public class SystemUserController : EntityPagesController<SystemUser>
    {
        private const string ExaminUserKey = "ExaminUserID";

        protected override string EntityTitle { get { return "系统用户信息"; } }

        protected override string GetGridHtml(List<SystemUser> pageObjects, int currentPage, int pageSize, long totalPages, long totalObjects)
        {
            DRM_UserViewActionForm grid = new DRM_UserViewActionForm()
            {
                ControllerName = ControllerName,
                ViewName = "Index",
                NewObjectActionName = "",
                DetailObjectActionName = "Detail",
                EditObjectActionName = "Examin",
                DeleteObectActionName = "Delete",
                GridTitle = EntityTitle + "列表",
                PageSize = pageSize,
                TotalPages = totalPages,
                TotalObjects = totalObjects
            };
            return grid.GetPagingGrid(pageObjects, currentPage);
        }

        #region 审核
        public ActionResult Examin(string ObjectID)
        {
            // Kept in session because the approval post carries only the chosen employee, not the
            // user.
            Session[ExaminUserKey] = ObjectID;
            return Page("系统用户审核", RightWorkArea.Examin(ObjectID));
        }

        /// <summary>
        /// 审核页面的脚本只送来所选员工：审核的是 Examin 打开的那个用户。
        /// </summary>
        [HttpPost]
        public ActionResult ExaminSuccess(Guid ename)
        {
            string userID = Session[ExaminUserKey] as string;
            // The stored id must parse as a Guid; without one, or when the user is not found, the
            // action returns 404.
            SystemUser user = userID == null ? null : new SearchIndividualObjectValuesFromDB().ByKeyIDValue<SystemUser>(Guid.Parse(userID));
            if (user == null)
                return HttpNotFound();
            user.IsApproved = true;
            user.EmployeeID = ename;
            new CommonPersistenceWithDB().Update(user);
            // Cleared after saving, so a second post without reopening Examin returns 404.
            Session.Remove(ExaminUserKey);
            return Json(new { OperationStatus = true });
        }
        #endregion

        #region 个人信息
        /// <summary>
        /// All three actions show the same page for the signed-in user.
        /// </summary>
        public ActionResult AdminDetail() { return _PersonalDetail(); }
        public ActionResult SaleDetail() { return _PersonalDetail(); }
        public ActionResult FinaceDetail() { return _PersonalDetail(); }

        private ActionResult _PersonalDetail()
        {
            SystemUser user = SystemUserMembershipService.GetUser(User.Identity.Name);
            return Page("个人信息", RightWorkArea.User(user == null ? null : user.SystemUserID.ToString()));
        }
        #endregion
    }
}
