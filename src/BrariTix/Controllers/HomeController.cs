/*
 * The home page renders RightWorkArea's HTML into the shared HtmlContent view.
 */
using System.Web.Mvc;
using BrariTix.Common;

namespace BrariTix.Controllers
{
    public class HomeController : HtmlContentController
    {
        public ActionResult Index()
        {
            return Page("首页", new RightWorkArea().HtmlContent());
        }
    }
}
