using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BelraTec.CommonUnitity.PageComponents.GeneralComponents;
using DRMIS_CommonBusinessEntities;
using DRMIS_CommonBusinessEntities.FiledAttributes;
using DRMIS_CommonBusinessEntities.JobAndResponsibility.Common;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonServiceUltilities.DomainModelsValidationRules;
using Xunit;

namespace BrariTix.Tests
{
    /// <summary>
    /// A caller's own entity: a category whose parent is a category; a top-level one is its own parent.
    /// </summary>
    [AttributesForEntity("Category", "CategoryID")]
    public class Category
    {
        public Guid CategoryID { get; set; }

        [AttributesForFacade("类别名称", IsGridViewTitle = true)]
        public string CategoryName { get; set; }

        /// <summary>
        /// An entity-typed property, so the mapper treats it as a column and ValueToText writes it
        /// as the parent's key; grids show the parent's CategoryName in its place.
        /// </summary>
        [AttributesForFacade("上级类别", OperateType = "relevance", RelevancePropertyName = "CategoryName", IsGridViewTitle = true)]
        public Category ParentID { get; set; }
    }

    [AttributesForEntity("Ticket", "TicketID")]
    public class Ticket
    {
        public Guid TicketID { get; set; }

        [AttributesForFacade("影片", IsGridViewTitle = true)]
        public string MovieName { get; set; }

        /// <summary>
        /// Marked for display as bool, so the grid renders 是 for true.
        /// </summary>
        [AttributesForFacade("已付款", DisplayType = "bool", IsGridViewTitle = true)]
        public bool Paid { get; set; }
    }

    public class PageComponentsTests : IDisposable
    {
        /// <summary>
        /// Unseeded; the constructor creates the Category table itself before storing any rows.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// Five rows in two trees: drinks has coffee and tea under it, latte sits under coffee, and
        /// food stands on its own.
        /// </summary>
        private readonly Category drinks, coffee, tea, latte, food;

        public PageComponentsTests()
        {
            // ParentID holds the parent's key as a uniqueidentifier, the same text ValueToText
            // gives for the entity-typed property.
            DataBaseConnection.Execute("CREATE TABLE [Category] ([CategoryID] uniqueidentifier NOT NULL PRIMARY KEY, [CategoryName] nvarchar(50), [ParentID] uniqueidentifier)");
            drinks = Add("饮品", null);
            coffee = Add("咖啡", drinks);
            tea = Add("茶", drinks);
            latte = Add("拿铁", coffee);
            food = Add("点心", null);
        }

        public void Dispose() { db.Dispose(); }

        private static Category Add(string name, Category parent)
        {
            Category category = new Category() { CategoryID = Guid.NewGuid(), CategoryName = name };
            // A top-level category points at itself, so ParentID is never null; the trees and
            // indented lists treat such rows as roots.
            category.ParentID = parent ?? category;
            new CommonPersistenceWithDB().Insert(category);
            return category;
        }

        private static FacadeItem Item(string displayType, string value, string relevance = "CategoryName")
        {
            // Every test item is called Pick and relates to CategoryName, so the element names and
            // ids in the expected HTML start with Pick.
            return new FacadeItem() { PropertyName = "Pick", DisplayName = "类别", DisplayType = displayType, DisplayValue = value, IsDisplay = true, OperateType = "relevance", RelevancePropertyName = relevance, Width = 200, Height = 4 };
        }

        private static readonly ValidationItem OK = new ValidationItem() { IsOK = true };

        /// <summary>
        /// Counts non-overlapping occurrences, since splitting gives one more piece than there are
        /// matches: "x&lt;b&gt;y&lt;b&gt;" split on "&lt;b&gt;" gives 3 pieces, so 2.
        /// </summary>
        private static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

        [Fact]
        public void TicketGridRendersRowsChangeAndRefundLinksAndThePagingFooter()
        {
            Ticket ticket = new Ticket() { TicketID = Guid.NewGuid(), MovieName = "大闹天宫", Paid = true };
            // One row per page, three pages, and page 2 passed below, so the grid sits in the
            // middle and needs both the Prev and Next links.
            MovieTicketActionForm grid = new MovieTicketActionForm() { ControllerName = "Ticket", ViewName = "Index", NewObjectActionName = "New", DetailObjectActionName = "Detail", EditObjectActionName = "Change", DeleteObectActionName = "Refund", GridTitle = "票据", PageSize = 1, TotalPages = 3, TotalObjects = 3 };
            string html = grid.GetPagingGrid(new List<Ticket>() { ticket }, 2);
            // The detail link carries the current page; this grid form labels edit as 改票 and
            // delete as 退票, and passes the page to DeleteGridItem.
            Assert.Contains("<a href='../Ticket/Detail?ObjectID=" + ticket.TicketID + "&currentPage=2'><span style='color:blue'>大闹天宫</span></a>", html);
            Assert.Contains("&nbsp;是</td>", html);
            Assert.Contains("<a href='../Ticket/Change?ObjectID=" + ticket.TicketID + "' ><span style='color:blue'>改票</span></a>", html);
            Assert.Contains("DeleteGridItem('" + ticket.TicketID + "',2)\"><span style='color:blue'>退票</span>", html);
            Assert.Contains("href='javascript:PrevPage()'", html);
            Assert.Contains("href='javascript:NextPage()'", html);
            // Runs of three &nbsp; are removed first, so the check sees only the single one that
            // follows the label.
            Assert.Contains("当前页数：&nbsp;2/3", html.Replace("&nbsp;&nbsp;&nbsp;", ""));
        }

        [Fact]
        public void TreeViewsRenderRootsWithTheirChildrenInOrder()
        {
            // The arguments are the title, key column, parent column, name column, link URL and
            // frame target; the two self-parented rows give two <strong> roots.
            string fromTable = DRM_TreeView.GetTreeViewHtmlContent<Category>("商品类别", "CategoryID", "ParentID", "CategoryName", "#", "_self");
            Assert.Contains("<h3>商品类别 &nbsp;</h3>", fromTable);
            Assert.Equal(2, Count(fromTable, "<strong>"));
            // Names are written as numeric character references, so the expected text spells the
            // drinks branch that way: its first child holds a nested list with one grandchild, and
            // its second child has none, in that order.
            string drinksBranch = fromTable.Substring(fromTable.IndexOf("<strong>&#39278;&#21697;</strong>"));
            Assert.StartsWith("<strong>&#39278;&#21697;</strong></a><ul><li><a href='#' target='_self'>&#21654;&#21857;</a><ul><li><a href='#' target='_self'>&#25343;&#38081;</a></li></ul></li><li><a href='#' target='_self'>&#33590;</a></li></ul>", drinksBranch);

            // The parameterless overload builds its own sample tree with the title shown, more
            // than one root and nested lists.
            string builtIn = DRM_TreeView.GetTreeViewHtmlContent();
            Assert.Contains("<h3>测试的树 &nbsp;</h3>", builtIn);
            Assert.True(Count(builtIn, "<strong>") > 1);
            Assert.Contains("<ul><li>", builtIn);

            // Two requests at once each get their own title and nodes.
            System.Threading.Tasks.Task<List<string>>[] requests = new[] { "甲", "乙" }.Select(title => System.Threading.Tasks.Task.Run(() => Enumerable.Range(0, 20).Select(i => DRM_TreeView.GetTreeViewHtmlContent<Category>(title, "CategoryID", "ParentID", "CategoryName", "#", "_self")).ToList())).ToArray();
            // Each task renders the tree twenty times; every result must equal the first rendering
            // with only the title changed, so nothing from the other task's tree may appear.
            Assert.All(requests[0].Result, tree => Assert.Equal(fromTable.Replace("商品类别", "甲"), tree));
            Assert.All(requests[1].Result, tree => Assert.Equal(fromTable.Replace("商品类别", "乙"), tree));
        }

        [Fact]
        public void UnpagedGridsListTheItemsOfATypedList()
        {
            List<Category> list = new List<Category>() { coffee, tea };
            // All three grid forms must render the same header and one row per list item.
            foreach (string html in new[] { new DRM_GridViewActionForm().NoPagingGrid(list), new DRM_UserViewActionForm().NoPagingGrid(list), new MovieTicketActionForm().NoPagingGrid(list) })
            {
                Assert.Contains("<th style='text-align: left'>&nbsp;类别名称</th>", html);
                // The text is decoded before searching, because the markup may carry names as
                // character references; the parent name appears through the relevance column.
                Assert.Contains("咖啡", System.Net.WebUtility.HtmlDecode(html));
                Assert.Contains("饮品", System.Net.WebUtility.HtmlDecode(html));
                Assert.Equal(2, Count(html, "<tr style='height:25px"));
            }
            // An empty list renders the no-data message instead of rows.
            Assert.Contains("没有匹配的数据。", new DRM_GridViewActionForm().NoPagingGrid(new List<Category>()));
        }

        [Fact]
        public void DetailPageGridLoadsTheListedKeysWithOneCellPerHeader()
        {
            // The keys are comma-separated, the form ValueToText gives for an entity list; the
            // empty List<Category> supplies only the row type.
            FacadeItem item = Item("multiObjects", coffee.CategoryID + "," + tea.CategoryID);
            foreach (string html in new[] { new DRM_GridViewActionForm().SimpleGridForDetailPage(new List<Category>(), item), new DRM_UserViewActionForm().SimpleGridForDetailPage(new List<Category>(), item), new MovieTicketActionForm().SimpleGridForDetailPage(new List<Category>(), item) })
            {
                string text = System.Net.WebUtility.HtmlDecode(html);
                Assert.Contains("咖啡", text);
                Assert.Contains("茶", text);
                Assert.Equal(1, Count(html, "<th "));
                // One header cell, and one cell for each of the two listed keys.
                Assert.Equal(2, Count(html, "<td style=''>"));
            }
            FacadeItem noDate = new FacadeItem() { PropertyName = "SoldOn", DisplayName = "售出日期", DisplayType = "datetime", DisplayValue = "", IsDisplay = true };
            // A datetime item with no value shows 暂无 on the single display line.
            Assert.Contains("售出日期：</td><td align='left'>暂无</td>", DRM_SingleLineDisplay.GetSingleDisplay(null, noDate, OK, "EditData"));
        }

        [Fact]
        public void OptionListsAreFlatOrIndentedByLevelWithTheStoredValueSelected()
        {
            List<DRM_OptionWithPlainRelationship.OptionItem> plain = DRM_OptionWithPlainRelationship.GetOptionItems(new Category(), "CategoryName");
            // The flat list holds one option per row, with the key as text for the value.
            Assert.Equal(5, plain.Count);
            Assert.Contains(plain, o => o.OptionName == "茶" && o.OptionValue == tea.CategoryID.ToString());

            List<DRM_OptionWithHierarchicalRelationship.OptionItem> tree = DRM_OptionWithHierarchicalRelationship.GetOptionItems(new Category(), "CategoryName", "ParentID");
            // Roots come first, each followed depth-first by its children, which are indented with
            // one full-width space per level.
            Assert.Equal(new[] { "饮品", "　咖啡", "　　拿铁", "　茶", "点心" }, tree.Select(o => o.OptionName));
            Add("果汁", null);
            // A later call sees the new row, while the list returned earlier keeps its five items,
            // so each call builds a new list.
            Assert.Equal(6, DRM_OptionWithHierarchicalRelationship.GetOptionItems(new Category(), "CategoryName", "ParentID").Count);
            Assert.Equal(new[] { "饮品", "　咖啡", "　　拿铁", "　茶", "点心" }, tree.Select(o => o.OptionName));

            string toption = DRM_SingleLineInput.GetSingleInput(new Category(), Item("toption", coffee.CategoryID.ToString()), OK, "EditData", true, "");
            // toption uses the indented list and marks the stored key as selected, keeping its
            // indentation.
            Assert.Contains("<option value='" + coffee.CategoryID + "' selected='selected'>　咖啡</option>", toption);
            string option = DRM_SingleLineInput.GetSingleInput(new Category(), Item("option", tea.CategoryID.ToString()), OK, "EditData", true, "");
            // option uses the flat list, so the names carry no indentation.
            Assert.Contains("<option value='" + food.CategoryID + "'>点心</option>", option);
            Assert.Contains("<option value='" + tea.CategoryID + "' selected='selected'>茶</option>", option);
        }

        [Fact]
        public void CheckBoxesAndRadiosComeFromTheTable()
        {
            Assert.Equal(5, DRM_CheckBox.GetCheckBoxItems(new Category(), "CategoryName").Count);
            Assert.Contains(new DRM_Radio().GetCheckBoxItems(new Category(), "CategoryName"), r => r.ItemName == "拿铁" && r.ItemValue == latte.CategoryID.ToString());

            string boxes = DRM_SingleLineInput.GetSingleInput(new Category(), Item("checkbox", coffee.CategoryID + "," + tea.CategoryID), OK, "EditData", true, "");
            Assert.Contains("<input name='Pick4' type='checkbox'  id='Pick4'", boxes);
            Assert.Contains("value='" + tea.CategoryID + "' checked='checked'/>茶", boxes);
            // Both stored keys come back checked, and no other box.
            Assert.Equal(2, Count(boxes, "checked='checked'"));
            string radios = DRM_SingleLineInput.GetSingleInput(new Category(), Item("radio", latte.CategoryID.ToString()), OK, "EditData", true, "");
            // The radios list all five rows, with only the stored key checked.
            Assert.Equal(5, Count(radios, "<input name='Pick' type='Radio'"));
            Assert.Contains("value='" + latte.CategoryID + "' checked='checked'/>拿铁", radios);
            Assert.Equal(1, Count(radios, "checked='checked'"));

            // Names are shown as text, not read as markup.
            Add("果汁<鲜榨>", null);
            // The < and > in the stored name come out as &lt; and &gt; in both the check box label
            // and the option text.
            Assert.Contains("/>果汁&lt;鲜榨&gt;", DRM_SingleLineInput.GetSingleInput(new Category(), Item("checkbox", ""), OK, "EditData", true, ""));
            Assert.Contains(">果汁&lt;鲜榨&gt;</option>", DRM_SingleLineInput.GetSingleInput(new Category(), Item("option", ""), OK, "EditData", true, ""));
        }

        [Fact]
        public void PickerInputsNameTheStoredObjectsAndCarryTheirDialogs()
        {
            string single = DRM_SingleLineInput.GetSingleInput(new Category(), Item("individualObject", tea.CategoryID.ToString()), OK, "EditData", true, "");
            // The span names the stored object by its CategoryName, and the dialog title joins
            // 请选择： with the display name.
            Assert.Contains("<span id='sPick' name='sPick'>茶</span>", single);
            Assert.Contains("<div id='dialog-Pick' title='请选择：类别'", single);
            // Spaces and line breaks are removed, so only the call and its first four arguments
            // are compared: the lookup action, table, key column and name column.
            Assert.Contains("getRadioPick('SimpleCommonModel/GetSimpleCommonModels','Category','CategoryID','CategoryName'", single.Replace("\n", "").Replace(" ", ""));

            string none = DRM_SingleLineInput.GetSingleInput(new Category(), Item("individualObject", Guid.NewGuid().ToString()), OK, "EditData", true, "");
            // A key with no matching row shows the prompt instead of a name.
            Assert.Contains("<span id='sPick' name='sPick'>请选择 →</span>", none);

            string many = DRM_SingleLineInput.GetSingleInput(new List<Category>(), Item("multiObjects", coffee.CategoryID + "," + tea.CategoryID), OK, "EditData", true, "");
            // The names of the listed keys are joined with commas in the span.
            Assert.Contains("<span id='sPick' name='sPick'>咖啡,茶</span>", many);
            Assert.Contains("value='" + tea.CategoryID + "'", many);
            Assert.Contains("'Category','CategoryID','CategoryName'", many);

            // A search that lists one row: document.all.item gives that input itself, not a collection.
            Assert.Equal(tea.CategoryID.ToString(), ChosenInBrowser(single, "selectByRadioPick()"));
            // With the same single ticked row, the multi-object picker's function is expected to
            // return the chosen name rather than the key.
            Assert.Equal("茶", ChosenInBrowser(many, "selectBycheckboxPick()"));
            // A listed name is shown as text; choosing again replaces the earlier choice.
            Assert.Contains("{\"text\":\"奶茶<大杯>\"}", RunScripts(single, "ROWS = [{ ObjectID: '1', ObjectName: '奶茶<大杯>' }];", "getRadioPick('', 'Category', 'CategoryID', 'CategoryName', '奶茶'); console.log(JSON.stringify(LOG));"));
            // console.log gets three arguments and prints them on one line, so EndsWith checks
            // only the last: the calls made on #multiObjectsPick, cleared and then appended for
            // each choice.
            string twice = ChosenInBrowser(many, "selectBycheckboxPick(), selectBycheckboxPick(), JSON.stringify(LOG.filter(function (c) { return c[0] == '#multiObjectsPick'; }).map(function (c) { return c[1]; }))");
            Assert.EndsWith("[\"empty\",\"append\",\"empty\",\"append\"]", twice);

            string failed = DRM_SingleLineInput.GetSingleInput(new Category(), Item("individualObject", tea.CategoryID.ToString()), new ValidationItem() { IsOK = false, ErrorMessage = "请选择类别。" }, "EditData", true, "");
            // A failed rule puts its message in red in a cell after the input, and the stored key
            // stays in the input.
            Assert.Contains("id='Pick' value='" + tea.CategoryID + "' /></td><td><span style='color: #FF0000;'>请选择类别。</span>", failed);
        }

        /// <summary>
        /// Runs the picker's own script in node after one row (tea) was listed and ticked.
        /// </summary>
        private string ChosenInBrowser(string html, string call)
        {
            // ITEM stands for the single ticked input that document.all.item returns when one row
            // is listed; the pick list is set in calls, which run after the page scripts, so it
            // replaces whatever they declare.
            return RunScripts(html, "var ITEM = { checked: true, value: '" + tea.CategoryID + "' };",
                "simpleCommonModelsJsonPick = [{ ObjectID: '" + tea.CategoryID + "', ObjectName: '茶' }];\nconsole.log(" + call + ");");
        }

        /// <summary>
        /// Runs the page's scripts in node over a stand-in for jQuery that logs each call in LOG: the
        /// server answers ROWS, document.all.item gives ITEM, val() gives VAL and click runs its handler.
        /// </summary>
        internal static string RunScripts(string html, string setup, string calls)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".js");
            File.WriteAllText(file, "var LOG = [], ROWS = [], ITEM = null, VAL = '';\n" + setup + "\n"
                + "function $(s) { var q = { sel: s }; ['dialog', 'attr', 'button', 'click', 'empty', 'text', 'append', 'val'].forEach(function (m) { q[m] = function () { var a = [].slice.call(arguments); LOG.push([String(s), m].concat(a)); if (m == 'click' && typeof a[0] == 'function') a[0](); return m == 'val' ? VAL : q; }; }); return q; }\n"
                + "$.each = function (a, f) { for (var i = 0; i < a.length; i++) f(i, a[i]); };\n"
                + "$.ajax = function (o) { LOG.push(['ajax', o.url]); o.success(ROWS); };\n"
                + "$.post = function (u, d) { LOG.push(['post', u, d]); };\n"
                + "var document = { all: { item: function () { return ITEM; } }, getElementById: function () { return {}; }, createTextNode: function (t) { return { text: t }; } };\n"
                + string.Concat(System.Text.RegularExpressions.Regex.Matches(html, "<script[^>]*>([\\s\\S]*?)</script>").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value + "\n"))
                + calls);
            // Needs node on the PATH; UTF-8 keeps the Chinese text intact in the output.
            using (Process node = Process.Start(new ProcessStartInfo("node", file) { RedirectStandardOutput = true, UseShellExecute = false, StandardOutputEncoding = System.Text.Encoding.UTF8 }))
            {
                // Reading all the output before WaitForExit keeps node from blocking on a full
                // pipe.
                string output = node.StandardOutput.ReadToEnd().Trim();
                node.WaitForExit();
                File.Delete(file);
                return output;
            }
        }

        [Fact]
        public void FilesInputListsTheObjectsAttachments()
        {
            Guid owner = Guid.NewGuid();
            // Two attachments belong to owner and one to another object; their upload times
            // differ, so the list order can be checked.
            new CommonPersistenceWithDB().Insert(new Attachment() { AttachmentID = Guid.NewGuid(), ObjectID = owner, UploadPath = "../Uploads/", FileName = "a.pdf", TimeUploaded = new DateTime(2026, 1, 1) });
            new CommonPersistenceWithDB().Insert(new Attachment() { AttachmentID = Guid.NewGuid(), ObjectID = owner, UploadPath = "../Uploads/", FileName = "b.pdf", TimeUploaded = new DateTime(2026, 2, 1) });
            new CommonPersistenceWithDB().Insert(new Attachment() { AttachmentID = Guid.NewGuid(), ObjectID = Guid.NewGuid(), UploadPath = "../Uploads/", FileName = "other.pdf", TimeUploaded = new DateTime(2026, 3, 1) });

            // The last argument is the owner's key, which selects the attachments to list.
            string html = DRM_SingleLineInput.GetSingleInput(new Category(), Item("files", ""), OK, "EditData", true, owner.ToString());
            // The later upload is listed first.
            Assert.True(html.IndexOf(">b.pdf</td>") < html.IndexOf(">a.pdf</td>"));
            // Each link joins UploadPath and FileName.
            Assert.Contains("href='../Uploads/a.pdf'", html);
            Assert.DoesNotContain("other.pdf", html);
            Assert.Contains("<a href='#' id='Uploadbt'>上传文件</a>", html);
        }

        [Fact]
        public void SaleFormInputsShowTheValuesAndTheFailedRule()
        {
            FacadeItem text = new FacadeItem() { PropertyName = "Seat", DisplayName = "座位", DisplayType = "text", DisplayValue = "5排8座", IsDisplay = true, OperateType = "input", Width = 120 };
            // A passing rule gives a plain text input with the value and no error class.
            string ok = DRM_SingleLineInput.GetSingleInputBySale(null, text, OK, "EditData", false, "");
            Assert.Contains("name='Seat' type='text'", ok);
            Assert.Contains("value='5排8座' />", ok);
            Assert.DoesNotContain("ui-state-error", ok);
            string failed = DRM_SingleLineInput.GetSingleInputBySale(null, text, new ValidationItem() { IsOK = false, ErrorMessage = "座位已售出。" }, "EditData", false, "");
            // A failed rule adds the ui-state-error class and shows the message in red.
            Assert.Contains("ui-state-error", failed);
            Assert.Contains("<span style='color: #FF0000;'>座位已售出。</span>", failed);

            FacadeItem area = new FacadeItem() { PropertyName = "Note", DisplayName = "备注", DisplayType = "textarea", DisplayValue = "<靠窗>", IsDisplay = true, Width = 30, Height = 3 };
            // Width and Height become cols and rows, and the value is HTML-encoded inside the
            // textarea.
            Assert.Contains("cols='30' rows='3'  name='Note'  id='Note'>&lt;靠窗&gt;</textarea>", DRM_SingleLineInput.GetSingleInputBySale(null, area, OK, "EditData", false, ""));

            string picker = DRM_SingleLineInput.GetSingleInputBySale(new Category(), Item("individualObject", coffee.CategoryID.ToString()), OK, "EditData", true, "");
            // The sale form's picker also shows the stored object's name.
            Assert.Contains(">咖啡</span>", picker);
        }
    }
}
