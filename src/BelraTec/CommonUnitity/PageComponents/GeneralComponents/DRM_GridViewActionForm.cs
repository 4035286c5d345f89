/*
 * Builds HTML markup strings for list and detail pages by reflecting over entity types and their
 * FacadeContainner metadata. GetPagingGrid emits a full page fragment: two script blocks, a form
 * with hidden paging fields, a search bar, a results table with detail, edit and delete links, and
 * a paging footer. NoPagingGrid and SimpleGridForDetailPage emit only a bare table.
 * SimpleGridForDetailPage first loads one child entity per comma-separated Guid key. In every
 * grid, columns come from FacadeItems flagged IsGridViewTitle, matched to entity properties by
 * name, and each cell's text is HTML-encoded before it is appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Web;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonBusinessEntities.FiledAttributes;
using DRMIS_CommonBusinessEntities;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// Configuration lives in instance properties that GetPagingGrid reads while it builds markup,
    /// so they must be set before that call. NoPagingGrid reads only DetailObjectActionName, and
    /// SimpleGridForDetailPage reads none of them.
    /// </summary>
    public class DRM_GridViewActionForm
    {

        /// <summary>
        /// First path segment of every link, form action and script URL, each built as "../" +
        /// ControllerName + "/" + action name.
        /// </summary>
        public  string ControllerName { get; set; }
        /// <summary>
        /// Used as the form's name, its id and the action it posts to, so the search button and the
        /// paging scripts all post back to this action.
        /// </summary>
        public  string ViewName { get; set; }
        /// <summary>
        /// Any value other than exactly "" renders the "new data" link, which carries currentPage.
        /// A null value is not equal to "", so it still renders a link with an empty action
        /// segment.
        /// </summary>
        public  string NewObjectActionName { get; set; }
        /// <summary>
        /// When not "", only the first cell of each row becomes a link to this action, carrying
        /// ObjectID (the URL-encoded key) and currentPage.
        /// </summary>
        public  string DetailObjectActionName { get; set; }
        /// <summary>
        /// When not "", each row's action column gets an edit link carrying only ObjectID, with no
        /// page number.
        /// </summary>
        public  string EditObjectActionName { get; set; }
        /// <summary>
        /// When not "", each row gets a delete link calling DeleteGridItem. GetPagingGrid also
        /// passes this value to _GetDeleteJScript as the target of the delete request, and that
        /// script is emitted even when the value is "".
        /// </summary>
        public string DeleteObectActionName { get; set; }
        /// <summary>
        /// Placed inside the h3 heading exactly as given.
        /// </summary>
        public string GridTitle { get; set; }

        /// <summary>
        /// Only echoed into the PageSize hidden field. No slicing of gridObjects uses it, so the
        /// caller passes rows that already belong to the current page.
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// Read in two places: the LastPage script copies it from the hidden field, and the footer
        /// compares currentPage with it to decide whether next and last appear as links or as plain
        /// text.
        /// </summary>
        public long TotalPages { get; set; }
        /// <summary>
        /// Shown as the result count in the footer text and used nowhere else.
        /// </summary>
        public long TotalObjects { get; set; }

        /// <summary>
        /// currentPage is treated as 1-based, since the footer disables first and previous when it
        /// equals 1. The search form is always rendered. The results area is left empty when
        /// gridObjects is null, shows a "no matching data" message when it is empty, and otherwise
        /// shows the table.
        /// </summary>
        public string GetPagingGrid<T>(List<T> gridObjects, int currentPage)
        {
            // T must have a public parameterless constructor. The instance is only a template: it
            // feeds FacadeContainner and reflection over T's properties, and it is never rendered
            // itself.
            object obj = Activator.CreateInstance(typeof(T));

            // The same FacadeItems sequence, in the same order, drives the search field dropdown,
            // the header cells and the row cells below.
            FacadeContainner facadeContainner = new FacadeContainner(obj);
            StringBuilder sbHTMLTable = new StringBuilder();

            // Both script blocks are placed before the form. The delete block also adds the
            // confirmation dialog's div, which jQuery UI turns into a hidden modal on page load.
            sbHTMLTable.Append(_GetPageJScript());
            sbHTMLTable.Append(_GetDeleteJScript(ControllerName, DeleteObectActionName));

            sbHTMLTable.Append("<div class='DRMForm'>");


            sbHTMLTable.Append("<h3>" + GridTitle + "</h3>");
            // Posts back to ../ControllerName/ViewName, carrying the hidden paging fields together
            // with SearchFieldOption and SearchKeyWord.
            sbHTMLTable.Append("<form name='" + ViewName +
                               "', action='../" + ControllerName + "/" + ViewName + "', method='post' ,id='" + ViewName + "'>");

            // The page number the server receives on a post comes from this field. objSearch sets
            // it to 1 and the paging functions rewrite it before each submit.
            sbHTMLTable.Append("<input name='CurrentPageNumber' type='hidden' id='CurrentPageNumber' value='" +
                               currentPage + "' />");
            // LastPage copies this value into CurrentPageNumber as the target page.
            sbHTMLTable.Append("<input name='TotalPages' type='hidden' id='TotalPages' value='" + TotalPages + "' />   ");
            sbHTMLTable.Append("<input name='PageSize' type='hidden' id='PageSize' value='" + PageSize + "' />");

            sbHTMLTable.Append("<div id='SearchBar' class='SearchBar'>");
            sbHTMLTable.Append("<div class='ui-state-highlight ui-corner-all'>");


            // 搜索条
            sbHTMLTable.Append(
                "<table style='width: 100%; border:solid 0px' cellspacing='2' cellpadding='2'>" +
                "<tr>" +
                "<td style='width: 190px'>请选择：" +
                "<select id='SelectedField' name='SearchFieldOption' >" +
                "<option></option>");
            // The options have no value attribute, so the browser submits the option text
            // (DisplayName) as SearchFieldOption. The leading empty option submits an empty string
            // when no field is chosen. Only items with IsDisplay set are offered.
            foreach (FacadeItem contents in facadeContainner.FacadeItems)
            {
                if (contents.IsDisplay)
                    sbHTMLTable.Append("<option>" + contents.DisplayName + "</option>");
            }

            sbHTMLTable.Append("</select></td>");
            sbHTMLTable.Append("<td style='width: 290px; vallign:middle'>关键词：");
            sbHTMLTable.Append(
                "<input style='width: 230px' value='' name='SearchKeyWord'  type='text' id='SearchKeyWordText' />");
            // onclick runs objSearch, which sets the page to 1 before posting, so each new search
            // starts from the first page.
            sbHTMLTable.Append("</td>" +
                               "<td><input id='SearchData' onclick='objSearch();' type='submit' value='查询' /></td>");

            if (NewObjectActionName != "")
            {
                sbHTMLTable.Append("<td align='right'><a id='NewData'  href='../" +
                                   ControllerName + "/" + NewObjectActionName + "?currentPage=" + currentPage +
                                   "' >新增数据</a>&nbsp;");
            }
            else
                sbHTMLTable.Append("<td align='right'>");

            sbHTMLTable.Append("</td></tr></table>");




            sbHTMLTable.Append("</div></div>");

            sbHTMLTable.Append("<table><tr><td height='2'></td></tr></table>");

            sbHTMLTable.Append("<div id='DivObjectSearchResults'>");

            // 表格
            #region
            if (gridObjects != null)
            {
                if (gridObjects.Count() == 0)
                {
                    sbHTMLTable.Append(
                        "<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有匹配的数据。</td></tr></table>");
                }
                else
                {
                    // Header cells are the IsGridViewTitle items in FacadeItems order, followed by
                    // one fixed operations column.
                    sbHTMLTable.Append(
                        "<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'><thead><tr class='ui-widget-header ' height='28px'>");
                    foreach (FacadeItem contents in facadeContainner.FacadeItems)
                    {
                        if (contents.IsGridViewTitle)
                            sbHTMLTable.Append("<th style='text-align: left'>&nbsp;" + contents.DisplayName + "</th>");
                    }

                    sbHTMLTable.Append("<th style='text-align: left'>&nbsp;数据操作</th></tr></thead><tbody>");

                    // rowCount drives the alternating row colour. gridColumnCount is reassigned on
                    // every row and read after the loop to size the footer's colspan.
                    int rowCount = 0;
                    int gridColumnCount = 0;


                    foreach (T result in gridObjects)
                    {
                        // TypeId of an Attribute is its type by default, so this compares full
                        // type names to find AttributesForEntity. The cast on the next lines
                        // depends on that match. The result depends only on T, so it is the same
                        // for every row.
                        var attribute = Attribute.GetCustomAttributes(obj.GetType(), false)
                            .Where(t => t.TypeId.ToString() == "DRMIS_CommonBusinessEntities.AttributesForEntity");

                        string PrimaryKeyName = "";
                        if (attribute.Count() > 0)
                        {
                            var TableAttribute = (AttributesForEntity)attribute.First();
                            PrimaryKeyName = TableAttribute.DbTablePrimaryKeyName;

                        }
                        else
                        {
                            // Entities without AttributesForEntity are assumed to have a key
                            // property named exactly "ID".
                            PrimaryKeyName = "ID";

                        }

                        // First() throws InvalidOperationException if T has no property with this
                        // name. The next line throws NullReferenceException if a row's key value
                        // is null.
                        PropertyInfo pkeyProperties = obj.GetType().GetProperties()
                            .Where(p => p.Name == PrimaryKeyName).First();

                        // The key's string form is URL-encoded for the detail and edit links, and
                        // JavaScript-string-encoded and then attribute-encoded for the delete
                        // link.
                        var keyValue = pkeyProperties.GetValue(result, null).ToString();


                        // Post-increment means row 0 uses "#D3DCE5", row 1 uses "#ebeff2", and row
                        // 2 returns to "#D3DCE5".
                        var rowStyle = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        sbHTMLTable.Append("<tr style='height:25px; color:Black; background-color:" + rowStyle +
                                           " '>");

                        // Each pair joins a facade item to the property of T with the same name,
                        // ordered by FacadeItems. The query is deferred, so it runs once for
                        // Count() and again for the foreach.
                        var tuples =
                            from contents in facadeContainner.FacadeItems
                            from properties in obj.GetType().GetProperties()
                            where contents.PropertyName == properties.Name && contents.IsGridViewTitle
                            select new
                            {
                                contents,
                                properties
                            };


                        // Holds the same value on every row. With 4 matched columns, for example,
                        // the footer's colspan becomes 4 + 1 = 5 to cover the operations column.
                        gridColumnCount = tuples.Count();


                        // Counts cells within the row so that only the cell at index 0 can carry
                        // the detail link.
                        var gridColumnIndex = 0;

                        foreach (var tuple in tuples)
                        {
                            sbHTMLTable.Append("<td style=''>");
                            var tdValue = "";
                            // "toption", "option" and default share one rule. A null value gives
                            // "". OperateType "input" gives the value's ToString(). "relevance"
                            // reads a named property of the related object. Any other OperateType
                            // gives a fixed "uncertain" text.
                            switch (tuple.contents.DisplayType)
                            {
                                case "toption":
                                    if (tuple.properties.GetValue(result, null) == null)
                                    {
                                        tdValue = "";
                                    }
                                    else
                                    {
                                        if (tuple.contents.OperateType == "input")
                                            tdValue = tuple.properties.GetValue(result, null).ToString();
                                        else if (tuple.contents.OperateType == "relevance")
                                        {
                                            // The related object's runtime properties are scanned
                                            // for RelevancePropertyName. If none matches, tdValue
                                            // stays "", and a null nested value also gives "".
                                            var immObject = tuple.properties.GetValue(result, null);
                                            foreach (PropertyInfo immProperty in immObject.GetType().GetProperties())
                                            {
                                                if (immProperty.Name == tuple.contents.RelevancePropertyName)
                                                    if (immProperty.GetValue(immObject, null) == null)
                                                        tdValue = "";
                                                    else
                                                        tdValue = immProperty.GetValue(immObject, null).ToString();
                                            }
                                        }
                                        else
                                            tdValue = "不确定";
                                    }
                                    break;
                                case "option":
                                    if (tuple.properties.GetValue(result, null) == null)
                                    {
                                        tdValue = "";
                                    }
                                    else
                                    {
                                        if (tuple.contents.OperateType == "input")
                                            tdValue = tuple.properties.GetValue(result, null).ToString();
                                        else if (tuple.contents.OperateType == "relevance")
                                        {
                                            var immObject = tuple.properties.GetValue(result, null);
                                            foreach (PropertyInfo immProperty in immObject.GetType().GetProperties())
                                            {
                                                if (immProperty.Name == tuple.contents.RelevancePropertyName)
                                                    if (immProperty.GetValue(immObject, null) == null)
                                                        tdValue = "";
                                                    else
                                                        tdValue = immProperty.GetValue(immObject, null).ToString();
                                            }
                                        }
                                        else
                                            tdValue = "不确定";
                                    }
                                    break;
                                case "bool":
                                    // There is no null check in this case, so a null property
                                    // value throws NullReferenceException. Only "True", which is
                                    // what a true bool's ToString() returns, maps to the "yes"
                                    // text, and everything else maps to "no".
                                    tdValue = tuple.properties.GetValue(result, null).ToString();
                                    if (tdValue == "True")
                                        tdValue = "是";
                                    else
                                        tdValue = "否";
                                    break;

                                case "boolSex":
                                    // Same rule as "bool", but "True" maps to the male label and
                                    // any other value to the female label. A null value throws
                                    // here as well.
                                    tdValue = tuple.properties.GetValue(result, null).ToString();
                                    if (tdValue == "True")
                                        tdValue = "男";
                                    else
                                        tdValue = "女";
                                    break;
                                default:
                                    if (tuple.properties.GetValue(result, null) == null)
                                    {
                                        tdValue = "";
                                    }
                                    else
                                    {
                                        if (tuple.contents.OperateType == "input")
                                            tdValue = tuple.properties.GetValue(result, null).ToString();
                                        else if (tuple.contents.OperateType == "relevance")
                                        {
                                            var immObject = tuple.properties.GetValue(result, null);
                                            foreach (PropertyInfo immProperty in immObject.GetType().GetProperties())
                                            {
                                                if (immProperty.Name == tuple.contents.RelevancePropertyName)
                                                    if (immProperty.GetValue(immObject, null) == null)
                                                        tdValue = "";
                                                    else
                                                        tdValue = immProperty.GetValue(immObject, null).ToString();
                                            }
                                        }
                                        else
                                            tdValue = "不确定";
                                    }
                                    break;
                            }
                            // Encoded after formatting, so the display text and the looked-up
                            // relevance values both reach the HTML escaped.
                            tdValue = HttpUtility.HtmlEncode(tdValue);
                            if (gridColumnIndex == 0)
                            {
                                // The detail link passes the page number so the detail view can
                                // link back to the same page.
                                if (DetailObjectActionName != "")
                                    sbHTMLTable.Append("&nbsp;<a href='../" +
                                                       ControllerName + "/" + DetailObjectActionName + "?ObjectID=" +
                                                       HttpUtility.UrlEncode(keyValue) +
                                                       "&currentPage=" + currentPage +
                                                       "'><span style='color:blue'>" + tdValue + "</span></a>");
                                else
                                    sbHTMLTable.Append("&nbsp;" + tdValue);
                            }
                            else
                                sbHTMLTable.Append("&nbsp;" + tdValue);
                            sbHTMLTable.Append("</td>");
                            gridColumnIndex++;
                        }
                        sbHTMLTable.Append("<td style='' align='left' >");

                        // The edit link passes only ObjectID and carries no currentPage.
                        if (EditObjectActionName != "")
                        {
                            sbHTMLTable.Append("&nbsp;<a href='../" +
                                               ControllerName + "/" + EditObjectActionName + "?ObjectID=" +
                                               HttpUtility.UrlEncode(keyValue) +
                                               "' ><span style='color:blue'>编辑</span></a>&nbsp;");
                        }

                        if (DeleteObectActionName != "")
                        {
                            // The key sits inside a single-quoted JavaScript string within a
                            // double-quoted href. That is why it is JavaScript-string-encoded
                            // first and attribute-encoded second. currentPage is written as a bare
                            // number and becomes DeletePageNumber in DeleteGridItem.
                            sbHTMLTable.Append("&nbsp;<a href=\"javascript:DeleteGridItem('" +
                                               HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(keyValue)) + "'," + currentPage +
                                               ")\"><span style='color:blue'>删除</span></a>&nbsp;");

                        }
                        sbHTMLTable.Append("</td>");

                        sbHTMLTable.Append("</tr>");
                    }

                    // The footer is written only when rows exist, since it sits inside the
                    // non-empty branch.
                    sbHTMLTable.Append("</tbody>");
                    // 表格底部组件
                    sbHTMLTable.Append("<tfoot><tr  class='ui-widget-header ' ><td colspan='" +
                                       (gridColumnCount + 1) +
                                       "' style='height:28px; width: 100%; '>");
                    // On page 1, first and previous are plain text and not links. For example,
                    // currentPage 1 with TotalPages 5 shows first and previous disabled, while
                    // next and last stay as links.
                    if (currentPage == 1)
                    {
                        sbHTMLTable.Append("<div style='float:left;' id='Div1'>&nbsp;第一页&nbsp;|&nbsp;</div>");
                        sbHTMLTable.Append("<div style='float:left;' id='Div2'>前一页&nbsp;|&nbsp;</div>");
                    }
                    else
                    {
                        sbHTMLTable.Append(
                            "<div style='float:left;' id='FirstPageLink'>&nbsp;<a href='javascript:FirstPage()' >第一页</a>&nbsp;|&nbsp;</div> ");
                        sbHTMLTable.Append(
                            "<div style='float:left;' id='PrevPageLink'><a href='javascript:PrevPage()'>前一页</a>&nbsp;|&nbsp;</div>");
                    }

                    // This is an equality test against the long TotalPages. With currentPage 5 and
                    // TotalPages 5, next and last become plain text. A single page (1 of 1)
                    // disables all four links.
                    if (currentPage == TotalPages)
                    {
                        sbHTMLTable.Append("<div style='float:left;' id='Div3'>下一页&nbsp;|&nbsp;</div>");
                        sbHTMLTable.Append("<div style='float:left;' id='Div4'>最后页</div>");
                    }
                    else
                    {
                        sbHTMLTable.Append(
                            "<div style='float:left;' id='NextPageLink'><a href='javascript:NextPage()'>下一页</a></u>&nbsp;|&nbsp;</div>");
                        sbHTMLTable.Append(
                            "<div style='float:left;' id='LastPageLink'><a href='javascript:LastPage()'>最后页</a></div>");
                    }
                    // Shows TotalObjects and the "current/total" page text, for example "3/7".
                    sbHTMLTable.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;共查找到：" + TotalObjects + "&nbsp;条数据");
                    sbHTMLTable.Append("&nbsp;&nbsp;&nbsp;当前页数：&nbsp;" + currentPage + "/" + TotalPages);
                    sbHTMLTable.Append("</td></tr></tfoot></table>");
                }
            }
            #endregion

            // Closes DivObjectSearchResults, then the form, then the outer DRMForm div, in reverse
            // order of opening.
            sbHTMLTable.Append("</div>");
            sbHTMLTable.Append("</form>");

            sbHTMLTable.Append("</br>");

            sbHTMLTable.Append("</div>");


            return sbHTMLTable.ToString();
        }



        /// <summary>
        /// Renders the list as a plain table with no form, search bar, paging, action column or
        /// scripts. obj is a list whose generic argument is the entity type.
        /// </summary>
        public string NoPagingGrid(object obj)
        {

            // The first generic argument of obj's type gives the entity type; the key and the
            // properties are read from that type, not from the list's.
            Type objectType = obj.GetType().GetGenericArguments()[0];//获取对象的类型
            // The element type must have a public parameterless constructor. The instance serves
            // only as a template for FacadeContainner.
            object objTemp = Activator.CreateInstance(objectType);
            FacadeContainner facadeContainner = new FacadeContainner(objTemp);



            // obj must implement IEnumerable. Each element is boxed as object, and all reflection
            // below uses objectType rather than each element's runtime type.
            List<Object> objList = ((System.Collections.IEnumerable)obj).Cast<Object>().ToList();


            StringBuilder sbHTMLTable = new StringBuilder();



     
            // 表格
            #region
            if (objList != null)
            {
                // An empty list renders the same "no matching data" table as GetPagingGrid.
                if (objList.Count() == 0)
                {
                    sbHTMLTable.Append(
                        "<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有匹配的数据。</td></tr></table>");
                }
                else
                {
                    // Headers follow IsGridViewTitle items, with no operations column.
                    sbHTMLTable.Append(
                        "<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'><thead><tr class='ui-widget-header ' height='28px'>");
                    foreach (FacadeItem contents in facadeContainner.FacadeItems)
                    {
                        if (contents.IsGridViewTitle)
                            sbHTMLTable.Append("<th style='text-align: left'>&nbsp;" + contents.DisplayName + "</th>");
                    }

                    sbHTMLTable.Append("</tr></thead><tbody>");

                    int rowCount = 0;
                    int gridColumnCount = 0;


                    foreach (object result in objList)
                    {
                        // The key is still resolved for every row, so a type lacking the key
                        // property, or a row whose key is null, throws here exactly as in
                        // GetPagingGrid.
                        var attribute = Attribute.GetCustomAttributes(objectType, false)
                            .Where(t => t.TypeId.ToString() == "DRMIS_CommonBusinessEntities.AttributesForEntity");

                        string PrimaryKeyName = "";
                        if (attribute.Count() > 0)
                        {
                            var TableAttribute = (AttributesForEntity)attribute.First();
                            PrimaryKeyName = TableAttribute.DbTablePrimaryKeyName;

                        }
                        else
                        {
                            PrimaryKeyName = "ID";

                        }

                        PropertyInfo pkeyProperties = objectType.GetProperties()
                            .Where(p => p.Name == PrimaryKeyName).First();

                        var keyValue = pkeyProperties.GetValue(result, null).ToString();


                        // Alternates the same two colours as GetPagingGrid, starting with
                        // "#D3DCE5".
                        var rowStyle = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        sbHTMLTable.Append("<tr style='height:25px; color:Black; background-color:" + rowStyle +
                                           " '>");

                        // Joins IsGridViewTitle items to objectType's properties by name, in
                        // FacadeItems order.
                        var tuples =
                            from contents in facadeContainner.FacadeItems
                            from properties in objectType.GetProperties()
                            where contents.PropertyName == properties.Name && contents.IsGridViewTitle
                            select new
                            {
                                contents,
                                properties
                            };


                        gridColumnCount = tuples.Count();


                        var gridColumnIndex = 0;

                        foreach (var tuple in tuples)
                        {
                            sbHTMLTable.Append("<td style=''>");
                            var tdValue = "";
                            // Unlike GetPagingGrid, option and toption columns render as empty
                            // cells here. There is no "boolSex" case, so such columns fall through
                            // to the default rule.
                            switch (tuple.contents.DisplayType)
                            {
                                case "toption":
                                case "option":
                                    break;
                                case "bool":
                                    // A null value throws NullReferenceException. "True" maps to
                                    // the "yes" text and any other value to "no".
                                    tdValue = tuple.properties.GetValue(result, null).ToString();
                                    if (tdValue == "True")
                                        tdValue = "是";
                                    else
                                        tdValue = "否";
                                    break;

                                default:
                                    if (tuple.properties.GetValue(result, null) == null)
                                    {
                                        tdValue = "";
                                    }
                                    else
                                    {
                                        // Same rule as GetPagingGrid's default: "input" gives
                                        // ToString(), "relevance" reads RelevancePropertyName from
                                        // the related object, and any other OperateType gives the
                                        // "uncertain" text.
                                        if (tuple.contents.OperateType == "input")
                                            tdValue = tuple.properties.GetValue(result, null).ToString();
                                        else if (tuple.contents.OperateType == "relevance")
                                        {
                                            var immObject = tuple.properties.GetValue(result, null);
                                            foreach (PropertyInfo immProperty in immObject.GetType().GetProperties())
                                            {
                                                if (immProperty.Name == tuple.contents.RelevancePropertyName)
                                                    if (immProperty.GetValue(immObject, null) == null)
                                                        tdValue = "";
                                                    else
                                                        tdValue = immProperty.GetValue(immObject, null).ToString();
                                            }
                                        }
                                        else
                                            tdValue = "不确定";
                                    }
                                    break;
                            }
                            // Each cell is HTML-encoded and prefixed with a non-breaking space.
                            // Cells carry no links.
                            tdValue = HttpUtility.HtmlEncode(tdValue);
                            if (gridColumnIndex == 0)
                            {
                                if (DetailObjectActionName != "")
                                    sbHTMLTable.Append("&nbsp;" + tdValue);
                                else
                                    sbHTMLTable.Append("&nbsp;" + tdValue);
                            }
                            else
                                sbHTMLTable.Append("&nbsp;" + tdValue);
                            sbHTMLTable.Append("</td>");
                            gridColumnIndex++;
                        }

                        sbHTMLTable.Append("</td></tr>");
                    }

                    sbHTMLTable.Append("</tbody>");

                    sbHTMLTable.Append("</table>");
                }
            }
            #endregion

            return sbHTMLTable.ToString();
        }


        /// <summary>
        /// 详情字段，基本详情页面的搜索对象。
        /// 主要是把数据库中得到的以逗号隔开的Guid格式的，如Name：“1，2，3”（3个城市的guid）
        /// 分开来，返回显示出来。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="displayItem">要搜索的【子实体类型】；置入的propertyName;；置入的PropertyList;</param>
        /// <returns></returns>

        public string SimpleGridForDetailPage(Object obj,FacadeItem displayItem)
        {
            // obj is a generic collection whose first type argument is the child entity type. Its
            // items are ignored: the rows are loaded below from the keys in
            // displayItem.DisplayValue.
            Type objectType = obj.GetType().GetGenericArguments()[0];//获取对象的类型
            object objectTemp = Activator.CreateInstance(objectType);
            // Supplies the column metadata for the child type.
            FacadeContainner facadeContainner = new FacadeContainner(objectTemp);//获取相应的属性
            // 找到原子实体子单元

            FieldsParameterMapper prm = new FieldsParameterMapper();
            // The mapper, initialized from the template, provides idKey, the name of the child's
            // primary-key property used to build each lookup object.
            prm.Initializer(objectTemp);

            string tableName = prm.DbTableName;
            string idKey = prm.PrimaryKeyName;

            //tempObject是传变过来的需要搜索的 【子实体类型】事例，displayItem.DisplayValue是要搜索的主体实体的外键字符穿，即二者之间的关系是1对多的关系，现在是从多的角度来看问题
            List<object> itemObjList = new List<object>();
            // A null or empty DisplayValue leaves itemObjList empty, which renders the "no
            // matching data" table.
            if (displayItem.DisplayValue != "" && displayItem.DisplayValue != null)
            {
                string strTemp = displayItem.DisplayValue;
                // This splits on ASCII commas only. For example, "g1,g2,g3" yields three lookups.
                // Each piece goes to Guid.Parse, so an empty piece, such as the one left by a
                // trailing comma, throws FormatException.
                string[] strs = strTemp.Split(',');//通过逗号拆分数据库中的guid

                if (strs.Count() > 0)
                {
                    foreach (string str in strs)
                    {
                        //生成子实体类型的搜索对象，记录单元对象的检索条件。
                        object itemObject = Activator.CreateInstance(objectType);
                        // First() throws if the child type has no property named idKey. SetValue
                        // then needs that property to accept a Guid.
                        PropertyInfo pKeyInfo = itemObject.GetType().GetProperties()
                            .Where(mKey => mKey.Name == idKey).First();

                        pKeyInfo.SetValue(itemObject, Guid.Parse(str), null);

                        // A new tool is created for each key. itemObject is passed with only its
                        // key set and is added to the list afterwards, so each row shows whatever
                        // state SetObjectValues leaves on the object.
                        SimpleSqlServerUtilitiesTool rtm = new SimpleSqlServerUtilitiesTool();
                        rtm.SetObjectValues(itemObject);//获得满足条件的值

                        itemObjList.Add(itemObject);
                    }
                }
            }



            StringBuilder sbHTMLTable = new StringBuilder();
            // Rows are rendered in the same order as the keys in DisplayValue.
            if (itemObjList != null)
            {
                if (itemObjList.Count() == 0)
                {
                    sbHTMLTable.Append(
                        "<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有匹配的数据。</td></tr></table>");
                }
                else
                {
                    sbHTMLTable.Append(
                        "<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'><thead><tr class='ui-widget-header ' height='28px'>");
                    foreach (FacadeItem contents in facadeContainner.FacadeItems)
                    {
                        // Relevance items are left out of the headers so the header count matches
                        // the cells, which skip the same items below.
                        if (contents.IsGridViewTitle && contents.OperateType != "relevance")
                            sbHTMLTable.Append("<th style='text-align: left'>&nbsp;" + contents.DisplayName + "</th>");
                    }



                    sbHTMLTable.Append("</tr></thead><tbody>");
                    int rowCount = 0;
                    foreach (object itemObject in itemObjList)
                    {

                        // Uses the same alternating colours as the other grids, with the first row
                        // "#D3DCE5".
                        var rowStyle = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        sbHTMLTable.Append("<tr style='height:25px; color:Black; background-color:" + rowStyle +
                                           " '>");

                        // Joins facade items to the loaded object's runtime properties by name,
                        // keeping IsGridViewTitle items only.
                        var tuples =
                            from contents in facadeContainner.FacadeItems
                            from properties in itemObject.GetType().GetProperties()
                            where contents.PropertyName == properties.Name && contents.IsGridViewTitle
                            select new
                            {
                                contents,
                                properties
                            };

                        foreach (var tuple in tuples)
                        {
                            // Relevance columns are skipped here, as in the headers above.
                            if (tuple.contents.OperateType != "relevance")
                            {
                                sbHTMLTable.Append("<td style=''>");//绘制表格的结果分开表格行
                                var tdValue = "";
                                // option and toption give empty cells. bool maps "True" to the
                                // "yes" text and anything else to "no", throwing on null. The
                                // default is a plain ToString(), or "" for null, with no
                                // OperateType check.
                                switch (tuple.contents.DisplayType)
                                {
                                    case "toption":
                                    case "option":
                                        break;
                                    case "bool":
                                        tdValue = tuple.properties.GetValue(itemObject, null).ToString();
                                        if (tdValue == "True")
                                            tdValue = "是";
                                        else
                                            tdValue = "否";
                                        break;

                                    default:
                                        if (tuple.properties.GetValue(itemObject, null) == null)
                                        {
                                            tdValue = "";
                                        }
                                        else
                                        {
                                            tdValue = tuple.properties.GetValue(itemObject, null).ToString();
                                        }
                                        break;
                                }
                                //显示搜索的结果显示字段：
                                sbHTMLTable.Append("&nbsp; " + HttpUtility.HtmlEncode(tdValue) + "&nbsp; ");
                                // Every cell is encoded and padded with a non-breaking space on
                                // both sides.
                                sbHTMLTable.Append("</td>");

                            }
                        }

                        //字段显示到前端内容完成
                        sbHTMLTable.Append("</tr>");

                    }
                    sbHTMLTable.Append("</tbody>");
                    sbHTMLTable.Append("</table>");
                }
            }

            // Returns only the table markup, with no form or scripts.
            return sbHTMLTable.ToString();
        }




        /// <summary>
        /// 返回视图的Script
        /// </summary>
        /// <returns></returns>
        private string _GetPageJScript()
        {
            // These functions act on the CurrentPageNumber and TotalPages hidden fields that
            // GetPagingGrid writes, and the footer links call NextPage, PrevPage, FirstPage and
            // LastPage.
            StringBuilder sbJScript = new StringBuilder();
            sbJScript.Append(
                "<script language='javascript' type='text/javascript'>                                                                                   ");
            // Resets to page 1 before posting, so a changed search never lands on a later page of
            // the old result set.
            sbJScript.Append("    function objSearch() { $('#CurrentPageNumber').val('1'); PostSearchForm(); }                                            ");
            sbJScript.Append("    function NavigateToPage(action) {                                                                                                           ");
            // The hidden value is a string, so it is parsed before any arithmetic. For example,
            // "2" with 'next' becomes 3. The script applies no bounds of its own: the
            // server-rendered footer only shows a link when the move is possible.
            sbJScript.Append("        currentPage = $('#CurrentPageNumber').val();                                                                                     ");
            sbJScript.Append("        currentPage = parseFloat(currentPage);                                                                                               ");
            sbJScript.Append("        if (action == 'next') currentPage = currentPage + 1;                                                                            ");
            sbJScript.Append("        else if (action == 'prev') currentPage = currentPage - 1;                                                                      ");
            // 'last' writes TotalPages back unchanged, as a string, and 'first' writes 1.
            sbJScript.Append("        else if (action == 'last') { currentPage = $('#TotalPages').val(); }                                                             ");
            sbJScript.Append("        else if (action == 'first') { currentPage = 1; }                                                                                         ");
            sbJScript.Append("        $('#CurrentPageNumber').val(currentPage);                                                                                          ");
            sbJScript.Append("        PostSearchForm();                                                                                                                                ");
            sbJScript.Append("    }                                                                                                                                                               ");
            sbJScript.Append("                                                                                                                                                                    ");
            sbJScript.Append("    function NextPage() { NavigateToPage('next'); }                                                                                        ");
            sbJScript.Append("    function PrevPage() { NavigateToPage('prev'); }                                                                                         ");
            sbJScript.Append("    function LastPage() { NavigateToPage('last'); }                                                                                           ");
            sbJScript.Append("    function FirstPage() { NavigateToPage('first'); }                                                                                          ");
            // $('form') matches every form element on the page, not only the grid form, and
            // submits them all.
            sbJScript.Append("    function PostSearchForm() { $('form').submit(); }                                                                                       ");
            sbJScript.Append("    $(function() {                                                                                                                                            ");
            // Applies jQuery UI button styling to the search bar's buttons, submits and links once
            // the DOM is ready.
            sbJScript.Append("        $('button, input:submit, a', '.SearchBar').button();                                                                                  ");
            sbJScript.Append("        $('a', '.SearchBar').click();                                                                                                                       ");
            sbJScript.Append("        $( '#dialog:ui-dialog' ).dialog( 'destroy' );                                                                                               ");
            sbJScript.Append("    });                                                                                                                                                             ");
            sbJScript.Append("</script>                                                                                                                                                     ");

            return sbJScript.ToString();
        }


        /// <summary>
        /// viewName receives DeleteObectActionName from GetPagingGrid and becomes the action in
        /// both delete URLs. The returned markup pairs a dialog div with the script that drives it.
        /// </summary>
        private string _GetDeleteJScript(string controllerName, string viewName)
        {
            StringBuilder sbDeleteJScript = new StringBuilder();
            // The dialog div is plain markup until the ready handler below makes it a jQuery UI
            // dialog with autoOpen false, which keeps it hidden until DeleteGridItem opens it.
            sbDeleteJScript.Append("<div id='delete-confirm' title='请确认是否删除当前数据？'>                                                                                                            ");
            sbDeleteJScript.Append("    <p><span class='ui-icon ui-icon-alert' style='float:left; margin:0 7px 20px 0;'></span>                                                           ");
            sbDeleteJScript.Append("     <div id='alertMessage'>您选择的数据将永久删除，请确认是否删除当前数据！</div>                                                                                                                   ");
            sbDeleteJScript.Append("    </p>                                                                                                                                                                                         ");
            sbDeleteJScript.Append("</div>                                                                                                                                                                                           ");

            sbDeleteJScript.Append(
                "<script language='javascript' type='text/javascript'>                                                                                                                     ");
            // These page-level variables carry the pending delete from DeleteGridItem to the
            // dialog's buttons and the server's reply from isdelete to the confirm handler.
            sbDeleteJScript.Append("    var DeleteItemID = '';                                                                                                                                                                 ");
            sbDeleteJScript.Append("    var DeletePageNumber = 1;                                                                                                                                                       ");
            sbDeleteJScript.Append("    var OperationStatus = false;                                                                                                                                                                 ");
            sbDeleteJScript.Append("    var OperationMessage = '';                                                                                                                                                       ");
            sbDeleteJScript.Append("    function DeleteGridItem(id,pn) {                                                                                                                                                 ");
            // The message is reset on every open, because a failed delete replaces it with the
            // error text.
            sbDeleteJScript.Append("        document.getElementById('alertMessage').innerHTML = '您选择的数据将永久删除，请确认是否删除当前数据！';  ");
            sbDeleteJScript.Append("        DeleteItemID = id;                                                                                                                                                                  ");
            sbDeleteJScript.Append("        DeletePageNumber = pn;                                                                                                                                                       ");
            sbDeleteJScript.Append("        $('#delete-confirm').dialog('open');                                                                                                                                          ");
            sbDeleteJScript.Append("    }                                                                                                                                                                                                 ");
            sbDeleteJScript.Append(
                "    function NavigateToDeleteAction() {                                                                                                                                                                           ");
            // Builds a GET navigation to the delete action with both the item id and the page
            // number as query parameters.
            sbDeleteJScript.Append("        location.href = '../" + controllerName + "/" + viewName +
                                   "?DeleteItemID=' + DeleteItemID + '&DeletePageNumber=' + DeletePageNumber;            ");
            sbDeleteJScript.Append(
                "    }                                                                                                                                                                                                 ");
            // The POST is synchronous (async: false), so OperationStatus and OperationMessage are
            // already set when the confirm handler checks them right after calling isdelete.
            sbDeleteJScript.Append("    function isdelete() {");
            sbDeleteJScript.Append("       $.ajax({              ");
            sbDeleteJScript.Append("           cache: false,  ");
            sbDeleteJScript.Append("           type: 'POST', ");
            sbDeleteJScript.Append("           async: false,   ");
            sbDeleteJScript.Append("           url:  '../" + controllerName + "/" + viewName + "?DeleteItemID='+DeleteItemID,");
            sbDeleteJScript.Append("           dataType: 'json',");
            sbDeleteJScript.Append("           success: function (simpleDeleteStatusModels) { ");
            // The reply is expected to be a JSON array. Every iteration reads element [0], so only
            // the first entry's status and message are kept.
            sbDeleteJScript.Append("               $.each(simpleDeleteStatusModels, function (i) {                                       ");
            sbDeleteJScript.Append("                   OperationStatus = simpleDeleteStatusModels[0].OperationStatus; ");
            sbDeleteJScript.Append("                   OperationMessage = simpleDeleteStatusModels[0].OperationMessage;       ");
            sbDeleteJScript.Append("               })                                                                                                 ");
            sbDeleteJScript.Append("           }                                                                                                      ");
            sbDeleteJScript.Append("       });                                                                                                        ");
            sbDeleteJScript.Append("    }                                                                                                                                                                                                 ");
            sbDeleteJScript.Append("    $(function () {                                                                                                                                                                             ");
            sbDeleteJScript.Append("        $('#dialog:ui-dialog').dialog('destroy');                                                                                                                                     ");

            sbDeleteJScript.Append("        $('#delete-confirm').dialog({                                                                                                                                                    ");
            sbDeleteJScript.Append("            autoOpen: false,                                                                                                                                                                 ");
            sbDeleteJScript.Append("            resizable: false,                                                                                                                                                                   ");
            sbDeleteJScript.Append("            height: 180,                                                                                                                                                                        ");
            sbDeleteJScript.Append("            modal: true,                                                                                                                                                                        ");
            sbDeleteJScript.Append("                                                                                                                                                                                                      ");
            sbDeleteJScript.Append("            buttons: {                                                                                                                                                                           ");
            // A truthy OperationStatus is treated as failure: the dialog stays open and shows the
            // returned message. A falsy one closes the dialog and reloads the list.
            sbDeleteJScript.Append("                '确认删除': function () {                                                                                                                                                    ");
            sbDeleteJScript.Append("                    isdelete();");
            sbDeleteJScript.Append("                    if(OperationStatus){ ");
            sbDeleteJScript.Append("                        document.getElementById('alertMessage').innerHTML = '删除操作错误：'+OperationMessage;  ");
            sbDeleteJScript.Append("                    }                                                                                                                                                  ");
            sbDeleteJScript.Append("                    else{                                                                                                                                                  ");
            sbDeleteJScript.Append("                    $(this).dialog('close');                                                                                                                                                  ");
            // Redirects to the controller's Index action, not to ViewName, with PageNumber set to
            // the page the delete was started from.
            sbDeleteJScript.Append("                    location.href = '../" + controllerName + "/Index?PageNumber=' + DeletePageNumber; ");
            sbDeleteJScript.Append("                    }                                                                                                                                                  ");
            sbDeleteJScript.Append("                },                                                                                                                                                                                    ");
            // Cancel only closes the dialog. DeleteItemID and DeletePageNumber keep their values
            // until the next DeleteGridItem call overwrites them.
            sbDeleteJScript.Append("                '取消删除': function () {                                                                                                                                                    ");
            sbDeleteJScript.Append("                    $(this).dialog('close');                                                                                                                                                  ");
            sbDeleteJScript.Append("                }                                                                                                                                                                                     ");
            sbDeleteJScript.Append("            }                                                                                                                                                                                         ");
            sbDeleteJScript.Append("        });                                                                                                                                                                                           ");
            sbDeleteJScript.Append("    });                                                                                                                                                                                               ");
            sbDeleteJScript.Append("</script>                                                                                                                                                                                       ");


            return sbDeleteJScript.ToString();

        }


    }
}
