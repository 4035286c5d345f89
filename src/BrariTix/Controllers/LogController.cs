/*
 * Lets a signed-in user write work logs and list their own. The user is found by identity name,
 * and when no user matches, the list is empty and nothing is inserted. The POST inserts a WorkLog
 * stamped with the login time that AccountController stored in session, then redirects back to the
 * GET. The GET queries the WorkLog table by user id and builds the form and list as HTML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Mvc;
using BrariTix.Common;
using BrariTix.Models;
using DRMIS_CommonBusinessEntities.JobAndResponsibility;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BrariTix.Controllers
{
    /// <summary>
    /// 个人工作日志：写日志，列出并查看自己的日志。
    /// </summary>
    [Authorize]
    public class LogController : HtmlContentController
    {
        public ActionResult WriteLogDesc()
        {
            SystemUser user = SystemUserMembershipService.GetUser(User.Identity.Name);
            // A user that cannot be found gets the form with an empty list.
            return Page("个人工作日志", _GetWriteLogHtml(user == null ? new List<WorkLog>() : _WorkLogs(user.SystemUserID)));
        }

        [HttpPost]
        public ActionResult WriteLogDesc(string WorkContent, string Descrition)
        {
            SystemUser user = SystemUserMembershipService.GetUser(User.Identity.Name);
            if (user != null)
            {
                // LoginTime comes from the time stored at sign-in; if that session value is gone,
                // the current time is used.
                new CommonPersistenceWithDB().Insert(new WorkLog()
                {
                    WorkLogID = Guid.NewGuid(),
                    UserID = user.SystemUserID,
                    WorkContent = WorkContent,
                    Descrition = Descrition,
                    LoginTime = Session[SiteMenu.LoginTimeKey] as DateTime? ?? DateTime.Now
                });
            }
            // Redirects even when nothing was saved, so a refresh does not post again.
            return RedirectToAction("WriteLogDesc");
        }

        public ActionResult ShowLog(string logid)
        {
            return Page("工作日志", RightWorkArea.ShowLog(logid));
        }

        private static List<WorkLog> _WorkLogs(Guid userID)
        {
            // The user id is passed as the @p0 parameter, and rows come back oldest login first.
            return DataBaseConnection.QueryObjects<WorkLog>("select * from WorkLog where UserID = @p0 order by LoginTime", userID);
        }

        private static string _GetWriteLogHtml(List<WorkLog> logs)
        {
            StringBuilder text = new StringBuilder();
            text.Append("<div class='DRMForm'>");
            text.Append("<h3>写工作日志</h3><hr>");
            text.Append("<form action='../Log/WriteLogDesc' method='post'>");
            text.Append("<table>");
            text.Append("<tr><td align='right'>工作内容：</td><td><input class='text ui-widget-content ui-corner-all' style='width:300px' name='WorkContent' id='WorkContent' type='text' /></td></tr>");
            text.Append("<tr><td align='right' valign='top'>描述：</td><td><textarea class='text ui-widget-content ui-corner-all' cols='40' rows='4' name='Descrition' id='Descrition'></textarea></td></tr>");
            text.Append("</table>");
            text.Append("<div class='Submit'><input id='btnSave' type='submit' value=' 保存 ' /></div>");
            text.Append("</form></div>");
            text.Append("<div class='DRMForm'>");
            text.Append("<h3>我的工作日志</h3>");
            text.Append("<table cellpadding='3' cellspacing='0'>");
            text.Append("<thead><th>登录时间</th><th>工作内容</th></thead><tbody>");
            foreach (WorkLog log in logs)
            {
                // Content and time are HTML-encoded; the Guid id goes into the ShowLog link as it
                // is.
                text.Append("<tr><td>" + HttpUtility.HtmlEncode(log.LoginTime.ToString("yyyy-MM-dd HH:mm")) + "</td><td><a href='../Log/ShowLog?logid=" + log.WorkLogID + "'>" + HttpUtility.HtmlEncode(log.WorkContent) + "</a></td></tr>");
            }
            text.Append("</tbody></table></div>");
            return text.ToString();
        }
    }
}
