/*
 * Drives the back-office controllers end to end against a seeded test database. Each test builds a
 * controller through a WebContext signed in as admin, calls an action, and checks either the HTML
 * the action leaves in ViewBag.HtmlContent or the JSON it returns. It then reads the database back
 * to confirm what was stored. xUnit creates a new instance for each test, so every test gets its
 * own TestDatabase and disposes of it afterwards. Uploads write real files under the context's
 * SiteFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using BrariTix.Controllers;
using DRMIS_CommonBusinessEntities.CommonEntities;
using DRMIS_CommonBusinessEntities.JobAndResponsibility;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using Xunit;

namespace BrariTix.Tests
{
    public class BackOfficeTests : IDisposable
    {
        /// <summary>
        /// seed: true stores the rows these tests take for granted, such as the employee behind
        /// AdminEmployeeID and the signed-in admin's details.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase(seed: true);
        public void Dispose() { db.Dispose(); }

        private static readonly Guid AdminID = new Guid("9a3e7b14-6c2d-4f85-b0e1-7d4c2a8f5b02");
        /// <summary>
        /// Must match an employee in the seeded data: the Examin page is expected to offer it as an
        /// option, and approval stores it on the user.
        /// </summary>
        private static readonly Guid AdminEmployeeID = new Guid("5f0c6a2e-8d1b-4c3e-9a47-2b6f1d9e0a01");

        /// <summary>
        /// Casts straight to ViewResult, so an action that redirects or answers JSON makes the
        /// helper throw instead of returning null.
        /// </summary>
        private static string Html(ActionResult result) { return (string)((ViewResult)result).ViewBag.HtmlContent; }
        private static string JsonText(ActionResult result) { return Newtonsoft.Json.JsonConvert.SerializeObject(((JsonResult)result).Data); }

        private static Service AddService(string name, decimal price)
        {
            Service service = new Service() { ServiceID = Guid.NewGuid(), ServiceName = name, Description = name + "说明", ServicePrice = price };
            new CommonPersistenceWithDB().Insert(service);
            return service;
        }

        [Fact]
        public void IndexListsSearchesAndPages()
        {
            AddService("洗车", 30); AddService("打蜡", 80); AddService("洗车精洗", 60);
            ServiceController services = new WebContext("admin").Controller<ServiceController>();

            // With every argument null, the action lists all rows and the New link starts from
            // page 1.
            string all = Html(services.Index(null, null, null, null, null));
            Assert.Contains("共查找到：3", all);
            Assert.Contains("<a id='NewData'  href='../Service/New?currentPage=1' >", all);

            // Searches by the field's display name and a value, so the count drops from 3 to 2 and
            // the non-matching name disappears.
            string found = Html(services.Index(null, 1, 10, "服务名称", "洗车"));
            Assert.Contains("共查找到：2", found);
            Assert.DoesNotContain("打蜡", found);

            // Three rows at page size 2 give ceil(3 / 2) = 2 pages, while the total still reports
            // all 3.
            string page2 = Html(services.Index(null, 2, 2, null, null));
            Assert.Contains("当前页数：&nbsp;2/2", page2);
            Assert.Contains("共查找到：3", page2);
            // The page number is also taken from the first argument when the second is null.
            Assert.Contains("当前页数：&nbsp;2/2", Html(services.Index(2, null, 2, null, null)));
        }

        [Fact]
        public void NewShowsTheFailedRulesThenStoresAGoodRecord()
        {
            string form = Html(new WebContext("admin").Controller<EmployeeController>().New());
            Assert.Contains("name='EmployeeName'", form);
            Assert.Contains("id='actionFormStatus' value='newData'", form);

            // A required name left empty and a phone that fails its pattern each show their rule's
            // message, and the entered address is written back into the form.
            string failed = Html(new WebContext("admin").Controller<EmployeeController>().New(new Employee() { EmployeeName = "", Address = "北京", TEL = "abc" }));
            Assert.Contains("请填写员工姓名。", failed);
            Assert.Contains("电话只能是数字和“-”。", failed);
            Assert.Contains("value='北京'", failed);

            // No EmployeeID is set here; a valid model redirects to Index, and the stored row is
            // expected to have been given a non-empty key.
            ActionResult stored = new WebContext("admin").Controller<EmployeeController>().New(new Employee() { EmployeeName = "张三", Sex = true, TEL = "123" });
            Assert.Equal("Index", ((RedirectToRouteResult)stored).RouteValues["action"]);
            Employee employee = new SearchIndividualObjectValuesFromDB().ByConditionString<Employee>("select * from Employee where EmployeeName='张三'");
            Assert.NotEqual(Guid.Empty, employee.EmployeeID);
        }

        [Fact]
        public void DetailAndEditShowTheStoredRecordAndEditStoresTheChange()
        {
            Employee employee = new Employee() { EmployeeID = Guid.NewGuid(), EmployeeName = "王五", Sex = true, Address = "上海", TEL = "1" };
            new CommonPersistenceWithDB().Insert(employee);
            EmployeeController controller = new WebContext("admin").Controller<EmployeeController>();

            // The second argument is the page number, carried into the hidden CurrentPageNumber
            // field; Sex true is shown as 男.
            string detail = Html(controller.Detail(employee.EmployeeID, "3"));
            Assert.Contains("王五", detail);
            Assert.Contains("男 ", detail);
            Assert.Contains("id='CurrentPageNumber' value='3'", detail);

            string edit = Html(controller.Edit(employee.EmployeeID));
            Assert.Contains("name='EmployeeID' type='hidden' id='EmployeeID' value='" + employee.EmployeeID + "'", edit);
            Assert.Contains("<input  checked='checked' name='Sex' id='Sex' type='radio' value='true'/>男", edit);

            // A model that fails validation comes back as the form with its message; the next
            // call, with a valid model, is read back to confirm the update.
            Assert.Contains("请填写员工姓名。", Html(controller.Edit(new Employee() { EmployeeID = employee.EmployeeID, EmployeeName = "" })));
            controller.Edit(new Employee() { EmployeeID = employee.EmployeeID, EmployeeName = "王六", Sex = false, Address = "上海", TEL = "2" });
            Employee changed = new SearchIndividualObjectValuesFromDB().ByKeyIDValue<Employee>(employee.EmployeeID);
            Assert.Equal("王六", changed.EmployeeName);
            Assert.False(changed.Sex);
        }

        [Fact]
        public void DeleteAnswersTheJsonTheDialogReads()
        {
            Service service = AddService("洗车", 30);
            ServiceController controller = new WebContext("admin").Controller<ServiceController>();
            // The first Delete removes the row and answers a one-element array with
            // OperationStatus false and an empty message; a second Delete of the now missing key
            // answers true.
            Assert.Equal("[{\"OperationStatus\":false,\"OperationMessage\":\"\"}]", JsonText(controller.Delete(service.ServiceID)));
            Assert.Null(new SearchIndividualObjectValuesFromDB().ByKeyIDValue<Service>(service.ServiceID));
            Assert.Contains("\"OperationStatus\":true", JsonText(controller.Delete(service.ServiceID)));
        }

        [Fact]
        public void ProductPictureIsUploadedListedShownAndDeleted()
        {
            Product product = new Product() { ProductId = Guid.NewGuid(), ProductName = "咖啡", Price = 12 };
            new CommonPersistenceWithDB().Insert(product);
            Assert.DoesNotContain("<img", Html(new WebContext("admin").Controller<ProductController>().Detail(product.ProductId, "1")));
            WebContext context = new WebContext("admin");
            // The posted name carries a client path; only cup.PNG is expected to remain as the
            // stored file name.
            context.PostFile(@"C:\photos\cup.PNG", new byte[] { 1, 2, 3 });
            Assert.Contains("\"success\":true", JsonText(context.Controller<UploadFilesController>().FileUpload(product.ProductId)));
            // A second upload with the same file name but another owner shares the site folder;
            // because each attachment's folder is named by its ID, it must not overwrite the first
            // file, which the byte check below confirms.
            WebContext again = new WebContext("admin") { SiteFolder = context.SiteFolder };
            again.PostFile("cup.PNG", new byte[] { 4 });
            again.Controller<UploadFilesController>().FileUpload(Guid.NewGuid());

            string listed = JsonText(new WebContext("admin").Controller<UploadFilesController>().GetUploadFiles(product.ProductId));
            Attachment_ attachment = new Attachment_(listed);
            string url = "../Uploads/" + attachment.ID.ToString("N") + "/cup.PNG";
            Assert.Contains("\"UploadPath\":\"../Uploads/" + attachment.ID.ToString("N") + "/\",\"FileName\":\"cup.PNG\"", listed);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(context.SiteFolder, "Uploads", attachment.ID.ToString("N"), "cup.PNG")));

            string edit = Html(new WebContext("admin").Controller<ProductController>().Edit(product.ProductId));
            Assert.Contains("<img alt='images' border='0' src='" + url + "'", edit);
            // The list the dialog draws again after an upload shows a name such as a&b.gif as text.
            string redrawn = PageComponentsTests.RunScripts(edit, "ROWS = [{ AttachmentID: '1', ObjectID: '2', UploadPath: '../Uploads/1/', FileName: 'a&b.gif' }];", "getUploadFiles('2'); console.log(JSON.stringify(LOG));");
            // LOG is printed with JSON.stringify, so attribute quotes appear escaped, and the
            // ampersand in the name is expected as &amp; in both href and src.
            Assert.Contains("href=\\\"../Uploads/1/a&amp;b.gif\\\"><img alt=\\\"images\\\" src=\\\"../Uploads/1/a&amp;b.gif\\\"", redrawn);
            string detail = Html(new WebContext("admin").Controller<ProductController>().Detail(product.ProductId, "1"));
            Assert.Contains("产品图片：</td><td align='left'><img alt='images' border='0' src='" + url + "'", detail);

            // Deleting the only attachment answers an empty JSON array and removes the
            // attachment's folder.
            Assert.Equal("[]", JsonText(context.Controller<UploadFilesController>().DeleteUploadFiles(attachment.ID, product.ProductId)));
            Assert.False(Directory.Exists(Path.Combine(context.SiteFolder, "Uploads", attachment.ID.ToString("N"))));
        }

        private class Attachment_
        {
            public Guid ID;
            /// <summary>
            /// Reads the first AttachmentID value out of the raw JSON by splitting on its key text;
            /// the indexing throws if no attachment is listed.
            /// </summary>
            public Attachment_(string json) { ID = new Guid(json.Split(new[] { "\"AttachmentID\":\"" }, StringSplitOptions.None)[1].Split('"')[0]); }
        }

        [Fact]
        public void PickerLookupAnswersMatchingRows()
        {
            Service service = AddService("洗车", 30);
            AddService("打蜡", 80);
            SimpleCommonModelController picker = new WebContext("admin").Controller<SimpleCommonModelController>();
            // The lookup takes the table, key column and name column, and answers
            // ObjectID/ObjectName pairs for the rows whose name matches the text; here 洗 matches
            // only one service.
            Assert.Equal("[{\"ObjectID\":\"" + service.ServiceID + "\",\"ObjectName\":\"洗车\"}]",
                JsonText(picker.GetSimpleCommonModels("Service", "ServiceID", "ServiceName", "洗")));
            // A table argument that carries a second statement after a semicolon answers an empty
            // list.
            Assert.Equal("[]", JsonText(picker.GetSimpleCommonModels("Service;drop table Service", "ServiceID", "ServiceName", "")));
        }

        [Fact]
        public void ExaminApprovesTheUserWithTheChosenEmployee()
        {
            new Models.SystemUserMembershipService().CreateUser("cash1", "123456", "c@example.com");
            SystemUser user = Models.SystemUserMembershipService.GetUser("cash1");
            WebContext context = new WebContext("admin");

            string grid = Html(context.Controller<SystemUserController>().Index(null, null, null, null, null));
            Assert.Contains("../SystemUser/Examin?ObjectID=" + user.SystemUserID, grid);

            string examin = Html(context.Controller<SystemUserController>().Examin(user.SystemUserID.ToString()));
            Assert.Contains("<option value='" + AdminEmployeeID + "'>系统管理员</option>", examin);
            // ExaminSuccess gets only the employee ID; it is called on the same WebContext right
            // after Examin for this user.
            context.Controller<SystemUserController>().ExaminSuccess(AdminEmployeeID);

            SystemUser approved = Models.SystemUserMembershipService.GetUser("cash1");
            Assert.True(approved.IsApproved);
            Assert.Equal(AdminEmployeeID, approved.EmployeeID);
            Assert.True(new Models.SystemUserMembershipService().ValidateUser("cash1", "123456"));
        }

        [Fact]
        public void PersonalInfoShowsTheSignedInUser()
        {
            string html = Html(new WebContext("admin").Controller<SystemUserController>().AdminDetail());
            Assert.Contains("<h4>admin</h4>", html);
            Assert.Contains("<h4>男</h4>", html);
            Assert.Contains("<h4>010-00000000</h4>", html);
        }
    }
}
