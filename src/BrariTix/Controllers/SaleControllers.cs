/*
 * Forms the base for the product and service checkout controllers. Pages and checkout answer 401
 * unless the session holds a VIP model or the request is authenticated. Settle checks that the
 * cart arrays line up, resolves the VIP name, and inserts one order per line through a factory
 * supplied by the derived controller, summing the line totals. OfMonth narrows report rows to one
 * month. Derived controllers show online sale pages to VIPs and counter pages to system users, and
 * their reports also require forms sign-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BrariTix.Common;
using BrariTix.Models;
using BrariTix.Models.JobAndResponsibility;
using DRMIS_CommonBusinessEntities.CommonEntities;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BrariTix.Controllers
{
    /// <summary>
    /// 收银：系统用户在收银台售出，VIP会员在网上预订；结账时购物车的每一行存为一条销售记录。
    /// </summary>
    public abstract class SaleController : HtmlContentController
    {
        /// <summary>
        /// True only when AccountController.VIPLogOn has stored a VIPModel in session.
        /// </summary>
        protected bool IsVIPMember
        {
            get { return Session[SiteMenu.VIPModelKey] is VIPModel; }
        }

        /// <summary>
        /// Every page built through Page in the sale controllers passes this check first.
        /// </summary>
        protected override ActionResult Page(string title, string htmlContent)
        {
            if (!IsVIPMember && !Request.IsAuthenticated)
                return new HttpUnauthorizedResult();
            return base.Page(title, htmlContent);
        }

        protected static List<T> All<T>()
        {
            bool isSucceed;
            string failedRemark;
            return new SearchCollectionOfObjectsValuesFromDB().ByNoConditionStringNoPage<T>(out isSucceed, out failedRemark);
        }

        protected static VIPCustomer FindVIPCustomer(string card)
        {
            // A null card becomes "" so the parameter is never null; the first customer with that
            // UserName is used.
            return DataBaseConnection.QueryObjects<VIPCustomer>("select * from VIPCustomer where UserName = @p0", card ?? "").FirstOrDefault();
        }

        /// <summary>
        /// 会员卡号查询：答 {VIPName}，不是会员时 VIPName 为 null。
        /// </summary>
        [HttpPost]
        public ActionResult GetVIPName(string card)
        {
            VIPCustomer customer = FindVIPCustomer(card);
            // VIPName falls back to UserName, and a card with no matching customer yields null.
            return Json(new { VIPName = customer == null ? null : customer.VIPName ?? customer.UserName });
        }

        /// <summary>
        /// 结账：name、qua、price 为购物车各行；VIP姓名为登录会员的，或收银台查到的会员卡（vipCard）的，否则为空。
        /// </summary>
        protected ActionResult Settle(string[] name, int[] qua, decimal[] price, string vipCard, Func<string, int, decimal, string, object> newOrder)
        {
            // Settle answers JSON rather than calling Page, so it repeats the access check.
            if (!IsVIPMember && !Request.IsAuthenticated)
                return new HttpUnauthorizedResult();
            // All three arrays must be non-null, non-empty and of equal length; for example, 2
            // names with 1 quantity is rejected. Here OperationStatus false means failure, the
            // opposite of the Delete dialog's convention.
            if (name == null || name.Length == 0 || qua == null || price == null || qua.Length != name.Length || price.Length != name.Length)
                return Json(new { OperationStatus = false, OperationMessage = "购物车是空的，请先加入商品。" });
            // A signed-in VIP always buys under their own user name, whatever card was posted.
            if (IsVIPMember)
                vipCard = (string)Session[SiteMenu.VIPUserNameKey];
            VIPCustomer customer = FindVIPCustomer(vipCard);
            // With no matching customer the orders store an empty VIP name.
            string vipName = customer == null ? "" : customer.VIPName ?? customer.UserName;
            CommonPersistenceWithDB persistence = new CommonPersistenceWithDB();
            decimal total = 0;
            for (int i = 0; i < name.Length; i++)
            {
                // For example, price 12.5 times quantity 3 gives a line total of 37.5, which is
                // both stored on the order and added to the total.
                decimal lineTotal = price[i] * qua[i];
                persistence.Insert(newOrder(name[i], qua[i], lineTotal, vipName));
                total += lineTotal;
            }
            // The total is formatted with decimal's default ToString for the current culture.
            return Json(new { OperationStatus = true, OperationMessage = "结账成功，共 " + total + " 元。" });
        }

        /// <summary>
        /// stime 为 yyyyMM 时只留该月的记录；没有或为 0 时留全部。
        /// </summary>
        protected static List<T> OfMonth<T>(List<T> orders, string stime, Func<T, DateTime> buyTime)
        {
            DateTime month;
            // Empty, "0" or any text that does not parse as exactly yyyyMM (four-digit year,
            // two-digit month) returns all orders.
            if (String.IsNullOrEmpty(stime) || stime == "0" ||
                !DateTime.TryParseExact(stime, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out month))
                return orders;
            // Keeps orders whose buy time has the same year and month as the parsed value.
            return orders.Where(o => buyTime(o).Year == month.Year && buyTime(o).Month == month.Month).ToList();
        }
    }

    public class ProductOrderController : SaleController
    {
        public ActionResult ProductSale()
        {
            List<Product> products = All<Product>();
            return Page("产品收银", IsVIPMember ? RightWorkArea.OnlineProductSale(products) : RightWorkArea.ProductSale(products));
        }

        [HttpPost]
        public ActionResult Index(string[] name, int[] qua, decimal[] price, string vipCard)
        {
            // Each cart line becomes a ProductOrder with a new id, stamped with the current time.
            return Settle(name, qua, price, vipCard, (n, q, total, vip) =>
                new ProductOrder() { ProductOrderID = Guid.NewGuid(), ProductName = n, BuyTime = DateTime.Now, Qua = q, VipName = vip, TotalPrice = total });
        }

        /// <summary>
        /// Authorize requires forms sign-in, so a VIP session alone cannot open the report.
        /// </summary>
        [Authorize]
        public ActionResult ReportSheet(string stime)
        {
            return Page("产品报表", RightWorkArea.ProductReport(stime, OfMonth(All<ProductOrder>(), stime, o => o.BuyTime)));
        }
    }

    public class ServiceOrderController : SaleController
    {
        public ActionResult ServiceSale()
        {
            List<Service> services = All<Service>();
            return Page("服务收银", IsVIPMember ? RightWorkArea.OnlineServiceSale(services) : RightWorkArea.ServiceSale(services));
        }

        [HttpPost]
        public ActionResult Index(string[] name, int[] qua, decimal[] price, string vipCard)
        {
            // Each cart line becomes a ServiceOrder with a new id, stamped with the current time.
            return Settle(name, qua, price, vipCard, (n, q, total, vip) =>
                new ServiceOrder() { ServiceOrderID = Guid.NewGuid(), ServiceName = n, ServiceBuyTime = DateTime.Now, ServiceQua = q, ServiceVipName = vip, ServiceTotalPrice = total });
        }

        [Authorize]
        public ActionResult ReportSheet(string stime)
        {
            return Page("服务报表", RightWorkArea.ServiceReport(stime, OfMonth(All<ServiceOrder>(), stime, o => o.ServiceBuyTime)));
        }
    }
}
