using System.Web.Mvc;
using BrariTix.Common;

namespace BrariTix.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "首页";
            ViewBag.HtmlContent = new RightWorkArea().HtmlContent();
            return View("HtmlContent");
        }
    }
}
