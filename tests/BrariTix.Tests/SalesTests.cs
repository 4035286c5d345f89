/*
 * Exercises the sales side of the site against a freshly seeded SQLite database: the product and
 * service sale pages, settling carts into stored orders, the VIP card lookup, monthly turnover
 * reports and the work log. xUnit builds a new instance for every test. The database field is
 * created first, then the constructor inserts two products, one service and one VIP customer
 * through the DRMIS persistence layer. Controllers come from WebContext, either signed in as admin
 * for the cashier side or through Member, which runs a real VIP sign-in first. Results are read
 * from the HTML an action puts in ViewBag or from its serialized JSON.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using BrariTix.Controllers;
using BrariTix.Models;
using DRMIS_CommonBusinessEntities.CommonEntities;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using Xunit;

namespace BrariTix.Tests
{
    /// <summary>
    /// Implementing IDisposable makes xUnit call Dispose after each test, which clears the
    /// connection settings and deletes that test's database folder.
    /// </summary>
    public class SalesTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the schema and seed exist before
        /// the constructor inserts its rows.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase(seed: true);
        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// Actions return their page as a string in ViewBag.HtmlContent; if an action returns
        /// anything other than a ViewResult, the cast throws and fails the test.
        /// </summary>
        private static string Html(ActionResult result) { return (string)((ViewResult)result).ViewBag.HtmlContent; }
        /// <summary>
        /// Serializes the JsonResult payload with Json.NET, so assertions can match property text
        /// such as "OperationStatus":true whatever object type sits behind Data.
        /// </summary>
        private static string JsonText(ActionResult result) { return Newtonsoft.Json.JsonConvert.SerializeObject(((JsonResult)result).Data); }

        public SalesTests()
        {
            CommonPersistenceWithDB persistence = new CommonPersistenceWithDB();
            // The unit prices 13, 20 and 30 are what the settling test multiplies by the quantity
            // to check the stored totals.
            persistence.Insert(new Product() { ProductId = Guid.NewGuid(), ProductName = "咖啡", ProductComposition = "热饮", Price = 13 });
            persistence.Insert(new Product() { ProductId = Guid.NewGuid(), ProductName = "蛋糕", ProductComposition = "甜点", Price = 20 });
            persistence.Insert(new Service() { ServiceID = Guid.NewGuid(), ServiceName = "洗车", Description = "外观", ServicePrice = 30 });
            // Member signs in with this card number and password, and the settle and lookup tests
            // pass the same card number.
            persistence.Insert(new VIPCustomer() { VIPCustomerID = Guid.NewGuid(), UserName = "8001", Password = "vip123", VIPName = "赵六" });
        }

        /// <summary>
        /// Returns the context that VIPLogOn ran on, so its session holds the member state.
        /// Controllers must be created from this context after the sign-in for them to see that
        /// state.
        /// </summary>
        private static WebContext Member()
        {
            WebContext context = new WebContext();
            AccountController account = context.Controller<AccountController>();
            // Swapped in before VIPLogOn so the sign-in only records nothing instead of going
            // through the default forms service.
            account.FormsService = new NoForms();
            account.VIPLogOn("8001", "vip123");
            return context;
        }

        /// <summary>
        /// Ignores both calls; these tests only need the session state that VIPLogOn leaves on the
        /// context.
        /// </summary>
        private class NoForms : IFormsAuthenticationService
        {
            public void SignIn(string userName, bool createPersistentCookie) { }
            public void SignOut() { }
        }

        [Fact]
        public void SalePagesServeTheTillToCashiersAndTheOnlineShopToMembers()
        {
            // Signed in as admin, the sale page is the till, with the loginon() button and the
            // cart table body. The member version must not contain loginon().
            string till = Html(new WebContext("admin").Controller<ProductOrderController>().ProductSale());
            Assert.Contains("onclick='loginon()'", till);
            Assert.Contains("<tbody id='byCartProduct'>", till);

            string online = Html(Member().Controller<ProductOrderController>().ProductSale());
            Assert.DoesNotContain("loginon()", online);
            Assert.Contains("onclick='settleAccounts()'", online);
            // The number of split pieces minus one counts the occurrences: two markers give three
            // pieces, so 3 - 1 = 2 tables opened and 2 closed.
            Assert.Equal(2, online.Split(new[] { "<table style" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(2, online.Split(new[] { "</table><br></div>" }, StringSplitOptions.None).Length - 1);

            // The service sale pages use their own handler names, loginons for the till and
            // settleAccountss for members.
            Assert.Contains("onclick='loginons()'", Html(new WebContext("admin").Controller<ServiceOrderController>().ServiceSale()));
            Assert.Contains("onclick='settleAccountss()'", Html(Member().Controller<ServiceOrderController>().ServiceSale()));
            // A context with no user name has an empty, unauthenticated identity, and the product
            // sale action is expected to answer 401.
            Assert.IsType<HttpUnauthorizedResult>(new WebContext().Controller<ProductOrderController>().ProductSale());
        }

        [Fact]
        public void SettlingStoresOneOrderPerRowWithTotalsAndTheVipName()
        {
            // These are parallel arrays: names, quantities and unit prices line up by index, and
            // the last argument is the VIP card number. Here the rows are 2 × 13 and 1 × 20.
            ActionResult till = new WebContext("admin").Controller<ProductOrderController>().Index(new[] { "咖啡", "蛋糕" }, new[] { 2, 1 }, new[] { 13m, 20m }, "8001");
            Assert.Contains("\"OperationStatus\":true", JsonText(till));
            // An empty card string is expected to store an empty VipName, which is checked below.
            new WebContext("admin").Controller<ProductOrderController>().Index(new[] { "咖啡" }, new[] { 1 }, new[] { 13m }, "");
            // The member passes null for the card, yet the test expects the stored service order
            // to carry the member's name.
            Member().Controller<ServiceOrderController>().Index(new[] { "洗车" }, new[] { 3 }, new[] { 30m }, null);

            bool ok; string message;
            // Reads every ProductOrder row without conditions or paging; the ok and message
            // outputs are not checked.
            var orders = new SearchCollectionOfObjectsValuesFromDB().ByNoConditionStringNoPage<ProductOrder>(out ok, out message);
            // 2 × 13 = 26. Quantity 2 separates this row from the single-unit order of the same
            // product.
            Assert.Equal(26m, orders.Single(o => o.ProductName == "咖啡" && o.Qua == 2).TotalPrice);
            Assert.Equal("赵六", orders.Single(o => o.ProductName == "蛋糕").VipName);
            Assert.Equal("", orders.Single(o => o.ProductName == "咖啡" && o.Qua == 1).VipName);
            // Single also asserts that exactly one service order exists; its total is 3 × 30 = 90.
            ServiceOrder service = new SearchCollectionOfObjectsValuesFromDB().ByNoConditionStringNoPage<ServiceOrder>(out ok, out message).Single();
            Assert.Equal(90m, service.ServiceTotalPrice);
            Assert.Equal("赵六", service.ServiceVipName);
        }

        [Fact]
        public void AnEmptyCartIsRefused()
        {
            // Null arrays and empty arrays are both expected to be refused with OperationStatus
            // false, and the service controller's refusal message is checked as well.
            Assert.Contains("\"OperationStatus\":false", JsonText(new WebContext("admin").Controller<ProductOrderController>().Index(null, null, null, null)));
            Assert.Contains("购物车是空的", JsonText(new WebContext("admin").Controller<ServiceOrderController>().Index(new string[0], new int[0], new decimal[0], null)));
        }

        [Fact]
        public void VipCardLookUpKnowsMembersOnly()
        {
            ProductOrderController controller = new WebContext("admin").Controller<ProductOrderController>();
            // An unknown card number still returns a JSON object, with VIPName null instead of an
            // error.
            Assert.Equal("{\"VIPName\":\"赵六\"}", JsonText(controller.GetVIPName("8001")));
            Assert.Equal("{\"VIPName\":null}", JsonText(controller.GetVIPName("9999")));
        }

        [Fact]
        public void ReportsFilterByMonthAndSumTheTurnover()
        {
            // No orders exist before this point, so only these five rows feed the reports, and
            // their fixed times exercise the month filter.
            CommonPersistenceWithDB persistence = new CommonPersistenceWithDB();
            persistence.Insert(new ProductOrder() { ProductOrderID = Guid.NewGuid(), ProductName = "咖啡", BuyTime = new DateTime(2026, 11, 3), Qua = 2, TotalPrice = 26 });
            persistence.Insert(new ProductOrder() { ProductOrderID = Guid.NewGuid(), ProductName = "蛋糕", BuyTime = new DateTime(2026, 11, 20), Qua = 1, TotalPrice = 20.5m });
            persistence.Insert(new ProductOrder() { ProductOrderID = Guid.NewGuid(), ProductName = "茶", BuyTime = new DateTime(2026, 10, 1), Qua = 1, TotalPrice = 8 });
            persistence.Insert(new ServiceOrder() { ServiceOrderID = Guid.NewGuid(), ServiceName = "洗车", ServiceBuyTime = new DateTime(2026, 11, 5), ServiceQua = 1, ServiceTotalPrice = 30 });
            persistence.Insert(new ServiceOrder() { ServiceOrderID = Guid.NewGuid(), ServiceName = "打蜡", ServiceBuyTime = new DateTime(2026, 9, 5), ServiceQua = 1, ServiceTotalPrice = 80 });

            // The month filter keeps the two product orders in that month, 26 + 20.5 = 46.5, and
            // leaves out the 8 from the earlier month.
            string november = Html(new WebContext("admin").Controller<ProductOrderController>().ReportSheet("202611"));
            Assert.Contains("营业额:46.5<", november);
            Assert.DoesNotContain("<td>茶</td>", november);
            // Both null and "0" are expected to mean no filter, which sums all three orders: 26 +
            // 20.5 + 8 = 54.5.
            Assert.Contains("营业额:54.5<", Html(new WebContext("admin").Controller<ProductOrderController>().ReportSheet(null)));
            Assert.Contains("营业额:54.5<", Html(new WebContext("admin").Controller<ProductOrderController>().ReportSheet("0")));

            // Service orders: 30 falls in the filtered month, and 30 + 80 = 110 without a filter.
            Assert.Contains("营业额:30<", Html(new WebContext("admin").Controller<ServiceOrderController>().ReportSheet("202611")));
            Assert.Contains("营业额:110<", Html(new WebContext("admin").Controller<ServiceOrderController>().ReportSheet(null)));

            // 查询 posts the chosen month to the report action.
            Assert.Contains("[\"post\",\"../ProductOrder/ReportSheet\",{\"stime\":\"202611\"}]", PageComponentsTests.RunScripts(november, "VAL = '202611';", "console.log(JSON.stringify(LOG));"));
            // RunScripts runs the page's script with VAL set before it and dumps LOG after it. The
            // recorded call must be a post to the service report action carrying the month.
            string services = Html(new WebContext("admin").Controller<ServiceOrderController>().ReportSheet("202611"));
            Assert.Contains("[\"post\",\"../ServiceOrder/ReportSheet\",{\"stime\":\"202611\"}]", PageComponentsTests.RunScripts(services, "VAL = '202611';", "console.log(JSON.stringify(LOG));"));
        }

        [Fact]
        public void WorkLogEntryIsWrittenListedAndShown()
        {
            // One context is reused so the login time put in its session is seen by every
            // controller created from it.
            WebContext context = new WebContext("admin");
            DateTime signedIn = new DateTime(2026, 12, 1, 8, 30, 0);
            // The test expects the log list to show this session sign-in time, formatted to
            // minutes.
            context.Session[SiteMenu.LoginTimeKey] = signedIn;
            context.Controller<LogController>().WriteLogDesc("盘点库存", "完成了盘点");

            string list = Html(context.Controller<LogController>().WriteLogDesc());
            Assert.Contains("2026-12-01 08:30", list);
            // Takes the text after the first ShowLog link marker, up to the next single quote. If
            // the list has no link, indexing [1] throws and the test fails.
            string logID = list.Split(new[] { "ShowLog?logid=" }, StringSplitOptions.None)[1].Split('\'')[0];

            string shown = Html(context.Controller<LogController>().ShowLog(logID));
            // The shown entry is expected to contain the admin's display name along with the title
            // and body that were written.
            Assert.Contains("系统管理员", shown);
            Assert.Contains("盘点库存", shown);
            Assert.Contains("完成了盘点", shown);
        }
    }
}
