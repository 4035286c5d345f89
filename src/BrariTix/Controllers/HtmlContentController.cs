using System.Web.Mvc;

namespace BrariTix.Controllers
{
    /// <summary>
    /// 页面内容由 RightWorkArea 或 BelraTec.CommonUnitity 的组件生成 HTML，放入共用的 HtmlContent 视图。
    /// </summary>
    public abstract class HtmlContentController : Controller
    {
        protected virtual ActionResult Page(string title, string htmlContent)
        {
            ViewBag.Title = title;
            ViewBag.HtmlContent = htmlContent;
            return View("HtmlContent");
        }
    }
}
