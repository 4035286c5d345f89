/*
 * Configures the MVC application at start-up: area registration, a global error-handling filter,
 * and the default controller/action/id route.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;



namespace BrariTix
{
    // 注意: 若要启用 IIS6 或 IIS7 经典模式的 URL 重写, 
    // 请访问 http://go.microsoft.com/?LinkId=9394801

    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Keeps requests for .axd handlers out of MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // A bare URL maps to Home/Index. /Orders/Edit/5 gives controller Orders, action Edit
            // and id 5, and the id part may be omitted.
            routes.MapRoute(
                "Default", // 路由名称
                "{controller}/{action}/{id}", // 带有参数的 URL
                new
                {
                    controller = "Home",
                    action = "Index",
                    id = UrlParameter.Optional
                } // 参数默认值
            );
        }

        protected void Application_Start()
        {
            // Areas are registered before the default route is added, so their routes are tried
            // first.
            AreaRegistration.RegisterAllAreas();

            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
        }
    }
}
