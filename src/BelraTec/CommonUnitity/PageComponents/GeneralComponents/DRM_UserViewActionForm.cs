/*
 * Builds HTML strings for list and detail pages from entity lists, using reflection and
 * FacadeContainner metadata to choose the columns, header texts and cell formats. GetPagingGrid
 * emits a whole list page: the paging and delete-dialog scripts, a search form that carries the
 * paging state in hidden fields, the result table with detail, approve and delete links, and a
 * footer pager. NoPagingGrid and SimpleGridForDetailPage emit only a bare table. The public
 * properties are shared state that GetPagingGrid and its scripts read, so they must be set before
 * it is called. Cell values are HTML-encoded, while titles, display names, action names and key
 * values are concatenated as given.
 */
namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using DRMIS_CommonBusinessEntities;
    using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
    using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
    using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

    ///    脚本页面创建接口类
    public class DRM_UserViewActionForm {
        /// <summary>
        /// First path segment of every URL built here: the form action, the detail, approve and
        /// delete targets, and the Index redirect after a delete, each as "../" + ControllerName +
        /// "/...".
        /// </summary>
        public string ControllerName { get; set; }

        /// <summary>
        /// Used as the form's name, its id and the action it posts to, so searching and paging post
        /// back to the same action that rendered the grid.
        /// </summary>
        public string ViewName { get; set; }

        public string NewObjectActionName { get; set; }

        /// <summary>
        /// When not the empty string, the first cell of each paged row links to this action with
        /// ObjectID and currentPage in the query. Only "" turns the link off, because null does not
        /// compare equal to "".
        /// </summary>
        public string DetailObjectActionName { get; set; }

        /// <summary>
        /// Its value never appears in a URL. Being non-empty only switches on the approval content
        /// of the operations cell, which links to a fixed Examin action.
        /// </summary>
        public string EditObjectActionName { get; set; }

        /// <summary>
        /// Serves as the action for both the delete script's AJAX post and NavigateToDeleteAction.
        /// When non-empty it also adds a delete link to each paged row.
        /// </summary>
        public string DeleteObectActionName { get; set; }

        /// <summary>
        /// Inserted into the h3 heading exactly as given, without encoding.
        /// </summary>
        public string GridTitle { get; set; }

        /// <summary>
        /// Only echoed into a hidden field so that it is posted back. The grid renders every item
        /// it is handed, so the caller must pass just the current page's slice.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Written to the TotalPages hidden field, which the script's 'last' action copies, and
        /// compared with currentPage to decide whether the next and last links appear.
        /// </summary>
        public long TotalPages { get; set; }

        /// <summary>
        /// Appears only in the footer's total-count text.
        /// </summary>
        public long TotalObjects { get; set; }

        /// <summary>
        /// Renders the full list page for one page of results. gridObjects must already be the
        /// slice for currentPage, which is 1-based because the pager treats 1 as the first page. A
        /// null list renders the form with no results table, and an empty list renders a no-match
        /// message. T needs a public parameterless constructor for Activator.CreateInstance.
        /// </summary>
        public string GetPagingGrid<T>(List<T> gridObjects, int currentPage) {
            // This template instance supplies the metadata for FacadeContainner and the type used
            // for the attribute and property lookups below. Its own property values are never
            // rendered.
            object obj = Activator.CreateInstance(typeof(T));

            FacadeContainner itemFacadeContainner = new FacadeContainner(obj);

            StringBuilder pageContents = new StringBuilder();
            // The scripts are emitted before the markup that calls objSearch, DeleteGridItem and
            // the paging functions. The delete confirmation div comes from the second script block
            // and sits outside the form.
            pageContents.Append(_GetPageJScript());
            pageContents.Append(_GetDeleteJScript(ControllerName, DeleteObectActionName));
            pageContents.Append("<div class='DRMForm'>");
            pageContents.Append("<h3>" + GridTitle + "</h3>");
            // The hidden fields after this line are inside the form, so every search or paging
            // submit posts CurrentPageNumber, TotalPages and PageSize back to
            // ControllerName/ViewName.
            pageContents.Append("<form name='" + ViewName + "', action='../" + ControllerName + "/" + ViewName + "', method='post' ,id='" + ViewName + "'>");
            // The page script rewrites this field before it submits. objSearch sets it to 1, so a
            // new search always starts at page one.
            pageContents.Append("<input name='CurrentPageNumber' type='hidden' id='CurrentPageNumber' value='" + currentPage + "' />");
            pageContents.Append("<input name='TotalPages' type='hidden' id='TotalPages' value='" + TotalPages + "' />   ");
            pageContents.Append("<input name='PageSize' type='hidden' id='PageSize' value='" + PageSize + "' />");

            pageContents.Append("<div id='SearchBar' class='SearchBar'><div class='ui-state-highlight ui-corner-all'>");
            pageContents.Append("<table style='width: 100%; border:solid 0px' cellspacing='2' cellpadding='2'>");
            pageContents.Append("<tr><td style='width: 190px'>请选择：");
            pageContents.Append("<select id='SelectedField' name='SearchFieldOption' >");

            pageContents.Append("<option></option>");
            // Only facade items flagged IsDisplay become options. An option has no value
            // attribute, so the posted SearchFieldOption is the DisplayName text, and the leading
            // empty option means no field was chosen.
            foreach (FacadeItem i in itemFacadeContainner.FacadeItems) if (i.IsDisplay) pageContents.Append("<option>" + i.DisplayName + "</option>");

            pageContents.Append("</select></td>");

            pageContents.Append("<td style='width: 290px; vallign:middle'>关键词：");
            pageContents.Append("<input style='width: 230px' value='' name='SearchKeyWord'  type='text' id='SearchKeyWordText' />");
            // The button runs objSearch, which resets the page number to 1 and submits the form.
            pageContents.Append("</td><td><input id='SearchData' onclick='objSearch();' type='submit' value='查询' /></td>");

            if (NewObjectActionName != "")
                pageContents.Append("<td align='right'>");
            else
                pageContents.Append("<td align='right'>");
            pageContents.Append("</td></tr></table></div></div>");
            pageContents.Append("<table><tr><td height='2'></td></tr></table>");
            pageContents.Append("<div id='DivObjectSearchResults'>");

            // A null list skips the results block and leaves an empty DivObjectSearchResults. An
            // empty list shows the no-match message and no pager.
            if (gridObjects != null) {
                if (gridObjects.Count() == 0) pageContents.Append("<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有匹配的数据。</td></tr></table>");
                else {
                    // rowCount drives the row striping. colCount ends up holding the last row's
                    // cell count, which the footer colspan uses.
                    int rowCount = 0;
                    int colCount = 0;

                    pageContents.Append("<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'>");

                    pageContents.Append("<thead><tr class='ui-widget-header ' height='28px'>");
                    // Header cells are the facade items flagged IsGridViewTitle, in facade order,
                    // followed by a fixed operations column.
                    foreach (FacadeItem i in itemFacadeContainner.FacadeItems) if (i.IsGridViewTitle) pageContents.Append("<th style='text-align: left'>&nbsp;" + i.DisplayName + "</th>");
                    pageContents.Append("<th style='text-align: left'>&nbsp;数据操作</th>");
                    pageContents.Append("</tr></thead>");

                    pageContents.Append("<tbody>");

                    foreach (T item in gridObjects) {
                        // The primary key name comes from an AttributesForEntity attribute on the
                        // type, matched by the string form of its TypeId. By default TypeId is the
                        // attribute's own type, so this compares full type names. Without the
                        // attribute, a property named "ID" is assumed.
                        Attribute[] attrs = Attribute.GetCustomAttributes(obj.GetType(), false);
                        IEnumerable<Attribute> entityFormAttributes = from t in attrs where t.TypeId.ToString() == "DRMIS_CommonBusinessEntities.AttributesForEntity" select t;
                        string PrimaryKeyName = "";
                        if (entityFormAttributes.Count() > 0) {
                            AttributesForEntity attr = (AttributesForEntity)entityFormAttributes.First();
                            PrimaryKeyName = attr.DbTablePrimaryKeyName;
                        }
                        else {
                            PrimaryKeyName = "ID";
                        }
                        // First throws InvalidOperationException if the type has no property with
                        // the key name. A null key value makes the ToString call below throw.
                        PropertyInfo keyProperty = (from p in obj.GetType().GetProperties() where p.Name == PrimaryKeyName select p).First();
                        // This string feeds the detail link, the Examin link, the DeleteGridItem
                        // call and the Guid lookup of the user record.
                        string ojectPrimaryKeyValue = keyProperty.GetValue(item, null).ToString();

                        // The background colour alternates starting from zero: rows 0, 2, 4 get
                        // #D3DCE5 and rows 1, 3, 5 get #ebeff2.
                        string cssClassName = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        pageContents.Append("<tr style='height:25px; color:Black; background-color:" + cssClassName + " '>");

                        // Joins the facade items to the type's properties by name and keeps those
                        // flagged IsGridViewTitle. Order follows the facade items because they are
                        // the outer source. A facade item with no matching property is dropped
                        // here but still got a header, so a row can have fewer cells than there
                        // are headers.
                        var inner = from contents in itemFacadeContainner.FacadeItems from properties in (obj.GetType().GetProperties()) select new { contents, properties } into mediate where mediate.contents.PropertyName == mediate.properties.Name && mediate.contents.IsGridViewTitle select new { mediate.contents, mediate.properties };
                        colCount = inner.Count();
                        int pCount = 0;

                        foreach (var i in inner) {
                            pageContents.Append("<td style=''>");
                            string tempDisplayValue = "";
                            // DisplayType picks the formatting. Any type without its own case
                            // falls through to default.
                            switch (i.contents.DisplayType) {
                                // A null value gives an empty cell. OperateType "input" shows the
                                // value's ToString. "relevance" treats the value as another object
                                // and shows its property named RelevancePropertyName. Any other
                                // OperateType shows a fixed placeholder text.
                                case "toption":
                                    if (i.properties.GetValue(item, null) == null) tempDisplayValue = "";
                                    else {
                                        if (i.contents.OperateType == "input") tempDisplayValue = (i.properties.GetValue(item, null)).ToString();
                                        else if (i.contents.OperateType == "relevance") {
                                            object relevanceObject = i.properties.GetValue(item, null);
                                            // Scans every property of the related object for the
                                            // matching name. If none matches, the cell stays
                                            // empty.
                                            foreach (PropertyInfo p in relevanceObject.GetType().GetProperties()) {
                                                if (p.Name == i.contents.RelevancePropertyName) if (p.GetValue(relevanceObject, null) == null) tempDisplayValue = ""; else tempDisplayValue = (p.GetValue(relevanceObject, null)).ToString();
                                            }
                                        }
                                        else tempDisplayValue = "不确定";
                                    }
                                    break;
                                // Gives the same result as "toption", with the null test written
                                // the other way round.
                                case "option":
                                    if (i.properties.GetValue(item, null) != null) {
                                        if (i.contents.OperateType == "input") tempDisplayValue = (i.properties.GetValue(item, null)).ToString();
                                        else if (i.contents.OperateType == "relevance") {
                                            object relevanceObject = i.properties.GetValue(item, null);
                                            foreach (PropertyInfo p in relevanceObject.GetType().GetProperties()) {
                                                if (p.Name == i.contents.RelevancePropertyName) if (p.GetValue(relevanceObject, null) == null) tempDisplayValue = ""; else tempDisplayValue = (p.GetValue(relevanceObject, null)).ToString();
                                            }
                                        }
                                        else tempDisplayValue = "不确定";
                                    }
                                    else tempDisplayValue = "";
                                    break;
                                // bool.ToString yields "True" or "False", which are mapped to yes
                                // and no labels. There is no null test, so the property value must
                                // not be null.
                                case "bool":
                                    tempDisplayValue = ((i.properties.GetValue(item, null)).ToString());
                                    if (tempDisplayValue == "True") tempDisplayValue = "是";
                                    else tempDisplayValue = "否";
                                    break;
                                // "True" maps to one fixed label and anything else to the other.
                                // As with "bool", a null value throws.
                                case "boolSex":
                                    tempDisplayValue = ((i.properties.GetValue(item, null)).ToString());
                                    if (tempDisplayValue == "True") tempDisplayValue = "男";
                                    else tempDisplayValue = "女";
                                    break;
                                // Same rules as "option": a null value is empty, "input" uses
                                // ToString, "relevance" reads the related object's property, and
                                // anything else shows the placeholder.
                                default:
                                    if (i.properties.GetValue(item, null) == null) tempDisplayValue = "";
                                    else if (i.contents.OperateType == "input") tempDisplayValue = (i.properties.GetValue(item, null)).ToString();
                                    else if (i.contents.OperateType == "relevance") {
                                        object relevanceObject = i.properties.GetValue(item, null);
                                        foreach (PropertyInfo p in relevanceObject.GetType().GetProperties()) {
                                            if (p.Name == i.contents.RelevancePropertyName) if (p.GetValue(relevanceObject, null) == null) tempDisplayValue = ""; else tempDisplayValue = (p.GetValue(relevanceObject, null)).ToString();
                                        }
                                    }
                                    else tempDisplayValue = "不确定";
                                    break;
                            }

                            // Only the first rendered cell (pCount 0) can carry the detail link.
                            // currentPage is passed along so the detail page can return to the
                            // same page.
                            if (pCount == 0) {
                                if (DetailObjectActionName != "")
                                    pageContents.Append("&nbsp;<a href='../" + ControllerName + "/" + DetailObjectActionName + "?ObjectID=" + ojectPrimaryKeyValue + "&currentPage=" + currentPage + "'><span style='color:blue'>" + WebUtility.HtmlEncode(tempDisplayValue) + "</span></a>");
                                else
                                    pageContents.Append("&nbsp;" + WebUtility.HtmlEncode(tempDisplayValue));
                            }
                            else
                                pageContents.Append("&nbsp;" + WebUtility.HtmlEncode(tempDisplayValue));

                            pageContents.Append("</td>");
                            pCount++;
                        }

                        // Each row loads a SystemUser by the row's key, so the key text must parse
                        // as a Guid, or new Guid throws FormatException. The approval status shown
                        // below comes from this record and not from the grid item.
                        DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet.SearchIndividualObjectValuesFromDB seaobj = new DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet.SearchIndividualObjectValuesFromDB();
                        DRMIS_CommonBusinessEntities.JobAndResponsibility.SystemUser user = seaobj.ByKeyIDValue<DRMIS_CommonBusinessEntities.JobAndResponsibility.SystemUser>(new Guid(ojectPrimaryKeyValue));
                        pageContents.Append("<td style='' align='left' >");

                        // An unapproved user gets a link to the controller's Examin action, and an
                        // approved one gets a static label. When EditObjectActionName is empty
                        // this content is skipped, but the user is still loaded.
                        if (EditObjectActionName != "") {
                            if (!user.IsApproved) {
                                pageContents.Append("&nbsp;<a href='../" + ControllerName + "/Examin?ObjectID=" + ojectPrimaryKeyValue + "' ><span style='color:blue'>审核</span></a>&nbsp;");
                            } else {
                                pageContents.Append("&nbsp;<span style='color:black'>已审核</span>&nbsp;");
                            }
                        }
                        // The link does not delete anything directly. It calls DeleteGridItem with
                        // the key and the current page, which opens the confirmation dialog from
                        // the delete script.
                        if (DeleteObectActionName != "")
                            pageContents.Append("&nbsp;<a href=\"javascript:DeleteGridItem('" + ojectPrimaryKeyValue + "'," + currentPage + ")\"><span style='color:blue'>删除</span></a>&nbsp;");
                        pageContents.Append("</td></tr>");
                    }

                    pageContents.Append("</tbody>");

                    // colspan is colCount + 1 so that the pager spans the data cells plus the
                    // operations column. For example, 4 matched columns give colspan 5.
                    pageContents.Append("<tfoot><tr  class='ui-widget-header ' ><td colspan='" + (colCount + 1) + "' style='height:28px; width: 100%; '>");

                    // On page 1 the first and previous entries are plain text. For example, page 1
                    // of 5 shows plain first and previous entries but live next and last links.
                    if (currentPage == 1) {
                        pageContents.Append("<div style='float:left;' id='Div1'>&nbsp;第一页&nbsp;|&nbsp;</div>");
                        pageContents.Append("<div style='float:left;' id='Div2'>前一页&nbsp;|&nbsp;</div>");
                    }
                    else {
                        pageContents.Append("<div style='float:left;' id='FirstPageLink'>&nbsp;<a href='javascript:FirstPage()' >第一页</a>&nbsp;|&nbsp;</div> ");
                        pageContents.Append("<div style='float:left;' id='PrevPageLink'><a href='javascript:PrevPage()'>前一页</a>&nbsp;|&nbsp;</div>");
                    }
                    // Next and last become plain text only when currentPage equals TotalPages
                    // exactly. For example, TotalPages 0 with currentPage 1 still shows both
                    // links.
                    if (currentPage == TotalPages) {
                        pageContents.Append("<div style='float:left;' id='Div3'>下一页&nbsp;|&nbsp;</div>");
                        pageContents.Append("<div style='float:left;' id='Div4'>最后页</div>");
                    }
                    else {
                        pageContents.Append("<div style='float:left;' id='NextPageLink'><a href='javascript:NextPage()'>下一页</a></u>&nbsp;|&nbsp;</div>");
                        pageContents.Append("<div style='float:left;' id='LastPageLink'><a href='javascript:LastPage()'>最后页</a></div>");
                    }
                    // The totals come from the TotalObjects and TotalPages properties and are not
                    // counted from gridObjects.
                    pageContents.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;共查找到：" + TotalObjects + "&nbsp;条数据");
                    pageContents.Append("&nbsp;&nbsp;&nbsp;当前页数：&nbsp;" + currentPage + "/" + TotalPages);

                    pageContents.Append("</td></tr></tfoot>");
                    pageContents.Append("</table>");
                }
            }
            pageContents.Append("</div>");

            pageContents.Append("</form>");
            pageContents.Append("</br></div>");

            return pageContents.ToString();
        }

        /// <summary>
        /// Renders a read-only grid with no links and no paging. obj is a list; its first generic
        /// argument supplies the facade used for headers, the key and the cell properties.
        /// </summary>
        public string NoPagingGrid(object obj) {
             // obj must be a generic type whose first generic argument is the element type, such
             // as a List of an entity. A non-generic object throws IndexOutOfRangeException. The
             // element type needs a public parameterless constructor.
             Type genericType = obj.GetType().GetGenericArguments()[0];
             object itemObj = Activator.CreateInstance(genericType);
            FacadeContainner itemFacadeContainner = new FacadeContainner(itemObj);
            // The items are copied into a List<object> through the non-generic IEnumerable, so the
            // loop below works without knowing the element type at compile time.
            List<object> transObj = ((System.Collections.IEnumerable)obj).Cast<object>().ToList();

            StringBuilder pageContents = new StringBuilder();
            if (transObj != null) {
                // An empty list renders the same no-match message as the paged grid.
                if (transObj.Count() == 0) pageContents.Append("<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有匹配的数据。</td></tr></table>");
                else {
                    int rowCount = 0;
                    int colCount = 0;

                    pageContents.Append("<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'>");

                    // Headers use the same IsGridViewTitle filter as the paged grid, but there is
                    // no operations column here.
                    pageContents.Append("<thead><tr class='ui-widget-header ' height='28px'>");
                    foreach (FacadeItem i in itemFacadeContainner.FacadeItems)
                        if (i.IsGridViewTitle) pageContents.Append("<th style='text-align: left'>&nbsp;" + i.DisplayName + "</th>");
                    pageContents.Append("</tr></thead>");
                    pageContents.Append("<tbody>");

                    foreach (object item in transObj) {
                        // The key lookup follows the same AttributesForEntity-or-"ID" rule as the
                        // paged grid. Each item must therefore have that property with a non-null
                        // value, or First or ToString throws.
                        Attribute[] attrs = Attribute.GetCustomAttributes(genericType, false);
                        IEnumerable<Attribute> entityFormAttributes = from t in attrs where t.TypeId.ToString() == "DRMIS_CommonBusinessEntities.AttributesForEntity" select t;
                        string PrimaryKeyName = "";
                        if (entityFormAttributes.Count() > 0) {
                            AttributesForEntity attr = (AttributesForEntity)entityFormAttributes.First();
                            PrimaryKeyName = attr.DbTablePrimaryKeyName;
                        }
                        else {
                            PrimaryKeyName = "ID";
                        }
                        PropertyInfo keyProperty = (from p in genericType.GetProperties() where p.Name == PrimaryKeyName select p).First();
                        string ojectPrimaryKeyValue = keyProperty.GetValue(item, null).ToString();

                        string cssClassName = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        pageContents.Append("<tr style='height:25px; color:Black; background-color:" + cssClassName + " '>");

                        // Uses the same name join between facade items and properties as the paged
                        // grid, keeping only the grid-title columns in facade order.
                        var inner = from contents in itemFacadeContainner.FacadeItems from properties in (genericType.GetProperties()) select new { contents, properties } into mediate where mediate.contents.PropertyName == mediate.properties.Name && mediate.contents.IsGridViewTitle select new { mediate.contents, mediate.properties };
                        colCount = inner.Count(); int pCount = 0;

                        foreach (var i in inner) {
                            pageContents.Append("<td style=''>");

                            string tempDisplayValue = "";
                            switch (i.contents.DisplayType) {
                                // Cells of DisplayType "toption" and "option" are left empty in
                                // this grid.
                                case "toption":
                                    break;
                                case "option":
                                    break;
                                // A null bool property throws, as there is no null test before
                                // ToString.
                                case "bool":
                                    tempDisplayValue = ((i.properties.GetValue(item, null)).ToString());
                                    if (tempDisplayValue == "True") tempDisplayValue = "是"; else tempDisplayValue = "否";
                                    break;
                                // A DisplayType with no case of its own, "boolSex" included, is
                                // formatted by the OperateType rules of the paged grid's default
                                // case.
                                default:
                                    if (i.properties.GetValue(item, null) == null) tempDisplayValue = "";
                                    else if (i.contents.OperateType == "input") tempDisplayValue = (i.properties.GetValue(item, null)).ToString();
                                    else if (i.contents.OperateType == "relevance") {
                                        object relevanceObject = i.properties.GetValue(item, null);
                                        foreach (PropertyInfo p in relevanceObject.GetType().GetProperties()) {
                                            if (p.Name == i.contents.RelevancePropertyName) if (p.GetValue(relevanceObject, null) == null) tempDisplayValue = ""; else tempDisplayValue = (p.GetValue(relevanceObject, null)).ToString();
                                        }
                                    }
                                    else tempDisplayValue = "不确定";
                                    break;
                            }

                            if (pCount == 0) {
                                if (DetailObjectActionName != "")
                                    pageContents.Append("&nbsp;" + WebUtility.HtmlEncode(tempDisplayValue));
                                else
                                    pageContents.Append("&nbsp;" + WebUtility.HtmlEncode(tempDisplayValue));
                            }
                            else
                                pageContents.Append("&nbsp;" + WebUtility.HtmlEncode(tempDisplayValue));

                            pageContents.Append("</td>");
                            pCount++;
                        }
                        pageContents.Append("</td></tr>");
                    }
                    pageContents.Append("</tbody>");
                    pageContents.Append("</table>");
                }
            }
            return pageContents.ToString();
        }

        /// <summary>
        /// Renders a read-only table for a detail page. obj is used only for its first generic
        /// argument. The rows are loaded from displayItem.DisplayValue, a comma-separated list of
        /// Guid keys, so "a,b" yields two rows in that order. A null or empty DisplayValue renders
        /// the no-match message.
        /// </summary>
        public string SimpleGridForDetailPage(object obj, FacadeItem displayItem) {
            Type objType = obj.GetType().GetGenericArguments()[0];
            object itemObj = Activator.CreateInstance(objType);
            FacadeContainner itemFacadeContainner = new FacadeContainner(itemObj);
            // The mapper, initialised from a template instance, supplies the key property name
            // assigned on each new instance below.
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(itemObj);

            string tableName = mapper.DbTableName;
            string keyName = mapper.PrimaryKeyName;

            List<object> transObj = new List<object>();
            
            if (displayItem.DisplayValue != "" && displayItem.DisplayValue != null) {
                string displayIDs = displayItem.DisplayValue;
                // Each segment must parse as a Guid. An empty segment, such as the one after a
                // trailing comma, makes Guid.Parse throw FormatException.
                string[] items = displayIDs.Split(',');
                if (items.Count() > 0) {
                    foreach (string id in items) {
                        object itemObject = Activator.CreateInstance(objType);
                        // First throws InvalidOperationException if the element type has no
                        // property named by the mapper's key name.
                        PropertyInfo mPrimaryKey = (from mKey in itemObject.GetType().GetProperties() where mKey.Name == keyName select mKey).First();
                        mPrimaryKey.SetValue(itemObject, Guid.Parse(id), null);

                        SimpleSqlServerUtilitiesTool sqlAdaptor = new SimpleSqlServerUtilitiesTool();
                        // Each instance holds only its key when it is handed to SetObjectValues.
                        // The cells below show whatever values it holds after that call.
                        sqlAdaptor.SetObjectValues(itemObject);

                        transObj.Add(itemObject);
                    }
                }
            }

            StringBuilder pageContents = new StringBuilder();
            if (transObj != null) {
                if (transObj.Count() == 0) pageContents.Append("<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有匹配的数据。</td></tr></table>");
                else {
                    int rowCount = 0;

                    pageContents.Append("<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'>");

                    pageContents.Append("<thead><tr class='ui-widget-header ' height='28px'>");
                    // Relevance columns are left out of the header here, matching the cell loop,
                    // so the header and cell counts stay aligned.
                    foreach (FacadeItem i in itemFacadeContainner.FacadeItems)
                        if (i.IsGridViewTitle && i.OperateType != "relevance") pageContents.Append("<th style='text-align: left'>&nbsp;" + i.DisplayName + "</th>");
                    pageContents.Append("</tr></thead>");
                    pageContents.Append("<tbody>");

                    foreach (object itemObject in transObj) {
                        // Uses the same two-colour striping as the other grids, and the rows have
                        // no links and no operations column.
                        string cssClassName = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        pageContents.Append("<tr style='height:25px; color:Black; background-color:" + cssClassName + " '>");

                        var inner = from contents in itemFacadeContainner.FacadeItems from properties in (itemObject.GetType().GetProperties()) select new { contents, properties } into mediate where mediate.contents.PropertyName == mediate.properties.Name && mediate.contents.IsGridViewTitle select new { mediate.contents, mediate.properties };

                        foreach (var i in inner) {
                            // Relevance columns are skipped in the cells, as in the header loop.
                            if (i.contents.OperateType != "relevance") {
                                pageContents.Append("<td style=''>");
                                string tempDisplayValue = "";
                                // Here "toption" and "option" stay empty and "bool" maps to yes or
                                // no. Every other type shows the raw ToString of a non-null value,
                                // with no OperateType handling.
                                switch (i.contents.DisplayType) {
                                    case "toption":
                                        break;
                                    case "option":
                                        break;
                                    case "bool":
                                        tempDisplayValue = ((i.properties.GetValue(itemObject, null)).ToString());
                                        if (tempDisplayValue == "True") tempDisplayValue = "是"; else tempDisplayValue = "否";
                                        break;
                                    default:
                                        if (i.properties.GetValue(itemObject, null) == null) tempDisplayValue = "";
                                        else tempDisplayValue = (i.properties.GetValue(itemObject, null)).ToString();
                                        break;
                                }

                                // Each value is HTML-encoded and padded with a non-breaking space
                                // on both sides.
                                pageContents.Append("&nbsp; " + WebUtility.HtmlEncode(tempDisplayValue) + "&nbsp; ");
                                pageContents.Append("</td>");
                            }
                        }
                        pageContents.Append("</tr>");
                    }
                    pageContents.Append("</tbody>");
                    pageContents.Append("</table>");
                }
            }
            return pageContents.ToString();
        }

        /// <summary>
        /// Returns an inline script that depends on jQuery and jQuery UI being loaded by the host
        /// page. Paging keeps its state in the CurrentPageNumber hidden field: the script adjusts
        /// that value and then resubmits the form, so the server renders the requested page.
        /// </summary>
        private string _GetPageJScript() {
            StringBuilder t = new StringBuilder();
            t.Append("<script language='javascript' type='text/javascript'>                                                                                   ");
            t.Append("    function objSearch() { $('#CurrentPageNumber').val('1'); PostSearchForm(); }                                            ");
            t.Append("    function NavigateToPage(action) {                                                                                                           ");
            t.Append("        currentPage = $('#CurrentPageNumber').val();                                                                                     ");
            // parseFloat turns the field's text into a number, so that "3" plus 1 gives 4 instead
            // of the string "31".
            t.Append("        currentPage = parseFloat(currentPage);                                                                                               ");
            t.Append("        if (action == 'next') currentPage = currentPage + 1;                                                                            ");
            // The script does not clamp the page number. The server markup simply omits the
            // previous link on page 1 and the next link on the last page.
            t.Append("        else if (action == 'prev') currentPage = currentPage - 1;                                                                      ");
            // 'last' copies the TotalPages field text unchanged into CurrentPageNumber.
            t.Append("        else if (action == 'last') { currentPage = $('#TotalPages').val(); }                                                             ");
            t.Append("        else if (action == 'first') { currentPage = 1; }                                                                                         ");
            t.Append("        $('#CurrentPageNumber').val(currentPage);                                                                                          ");
            t.Append("        PostSearchForm();                                                                                                                                ");
            t.Append("    }                                                                                                                                                               ");
            t.Append("                                                                                                                                                                    ");
            t.Append("    function NextPage() { NavigateToPage('next'); }                                                                                        ");
            t.Append("    function PrevPage() { NavigateToPage('prev'); }                                                                                         ");
            t.Append("    function LastPage() { NavigateToPage('last'); }                                                                                           ");
            t.Append("    function FirstPage() { NavigateToPage('first'); }                                                                                          ");
            // Submits the forms matched by $('form'). On this page that is the grid form, which
            // posts back to ControllerName/ViewName.
            t.Append("    function PostSearchForm() { $('form').submit(); }                                                                                       ");
            t.Append("    $(function() {                                                                                                                                            ");
            // On load, buttons, submit inputs and links inside the search bar are styled as jQuery
            // UI buttons. Links there are clicked once, and any dialog matching
            // '#dialog:ui-dialog' is destroyed.
            t.Append("        $('button, input:submit, a', '.SearchBar').button();                                                                                  ");
            t.Append("        $('a', '.SearchBar').click();                                                                                                                       ");
            t.Append("        $( '#dialog:ui-dialog' ).dialog( 'destroy' );                                                                                               ");
            t.Append("    });                                                                                                                                                             ");
            t.Append("</script>                                                                                                                                                     ");
            return t.ToString();
        }

        /// <summary>
        /// viewName receives DeleteObectActionName at the call site, so it is the delete action and
        /// not the grid's view. The emitted markup is the confirmation dialog's div, followed by a
        /// script whose page-level variables carry the chosen item and page from DeleteGridItem to
        /// the dialog's confirm button.
        /// </summary>
        private string _GetDeleteJScript(string controllerName, string viewName) {
            StringBuilder t = new StringBuilder();

            t.Append("<div id='delete-confirm' title='请确认是否删除当前数据？'>                                                                                                            ");
            t.Append("    <p><span class='ui-icon ui-icon-alert' style='float:left; margin:0 7px 20px 0;'></span>                                                           ");
            t.Append("     <div id='alertMessage'>您选择的数据将永久删除，请确认是否删除当前数据！</div>                                                                                                                   ");
            t.Append("    </p>                                                                                                                                                                                         ");
            t.Append("</div>                                                                                                                                                                                           ");
            t.Append("<script language='javascript' type='text/javascript'>                                                                                                                     ");

            t.Append("    var DeleteItemID = '';                                                                                                                                                                 ");
            t.Append("    var DeletePageNumber = 1;                                                                                                                                                       ");
            t.Append("    var OperationStatus = false;                                                                                                                                                                 ");
            t.Append("    var OperationMessage = '';                                                                                                                                                       ");

            // Resets the dialog text, remembers the row's key and page, and opens the dialog. No
            // request is sent until the user confirms.
            t.Append("    function DeleteGridItem(id,pn) {                                                                                                                                                 ");
            t.Append("        document.getElementById('alertMessage').innerHTML = '您选择的数据将永久删除，请确认是否删除当前数据！';  ");
            t.Append("        DeleteItemID = id;                                                                                                                                                                  ");
            t.Append("        DeletePageNumber = pn;                                                                                                                                                       ");
            t.Append("        $('#delete-confirm').dialog('open');                                                                                                                                          ");
            t.Append("    }                                                                                                                                                                                                 ");

            // Builds a GET URL to the delete action carrying both the item key and the page
            // number.
            t.Append("    function NavigateToDeleteAction() {                                                                                                                                                                           ");
            t.Append("        location.href = '../" + controllerName + "/" + viewName + "?DeleteItemID=' + DeleteItemID + '&DeletePageNumber=' + DeletePageNumber;            ");
            t.Append("    }                                                                                                                                                                                                 ");

            t.Append("    function isdelete() {");

            // The POST runs synchronously (async false), so OperationStatus and OperationMessage
            // are already set when the confirm handler reads them right after isdelete returns.
            t.Append("       $.ajax({              ");
            t.Append("           cache: false,  ");
            t.Append("           type: 'POST', ");
            t.Append("           async: false,   ");
            t.Append("           url:  '../" + controllerName + "/" + viewName + "?DeleteItemID='+DeleteItemID,");
            t.Append("           dataType: 'json',");
            t.Append("           success: function (simpleDeleteStatusModels) { ");
            t.Append("               $.each(simpleDeleteStatusModels, function (i) {                                       ");
            // Every iteration reads element 0 of the JSON response, so only the first element's
            // values take effect.
            t.Append("                   OperationStatus = simpleDeleteStatusModels[0].OperationStatus; ");
            t.Append("                   OperationMessage = simpleDeleteStatusModels[0].OperationMessage;       ");
            t.Append("               })                                                                                                 ");
            t.Append("           }                                                                                                      ");
            t.Append("       });                                                                                                        ");
            t.Append("    }                                                                                                                                                                                                 ");

            t.Append("    $(function () {                                                                                                                                                                             ");
            t.Append("        $('#dialog:ui-dialog').dialog('destroy');                                                                                                                                     ");

            // autoOpen false keeps the dialog hidden until DeleteGridItem opens it, and modal
            // blocks the page while it is open.
            t.Append("        $('#delete-confirm').dialog({                                                                                                                                                    ");
            t.Append("            autoOpen: false,                                                                                                                                                                 ");
            t.Append("            resizable: false,                                                                                                                                                                   ");
            t.Append("            height: 180,                                                                                                                                                                        ");
            t.Append("            modal: true,                                                                                                                                                                        ");
            t.Append("                                                                                                                                                                                                      ");
            t.Append("            buttons: {                                                                                                                                                                           ");
            t.Append("                '确认删除': function () {                                                                                                                                                    ");
            t.Append("                    isdelete();");
            // A truthy OperationStatus keeps the dialog open and shows OperationMessage after a
            // fixed prefix. Otherwise the dialog closes and the browser goes to the list. If the
            // request fails, the success callback does not run and the previous values are kept,
            // false on first use.
            t.Append("                    if(OperationStatus){ ");
            t.Append("                        document.getElementById('alertMessage').innerHTML = '删除操作错误：'+OperationMessage;  ");
            t.Append("                    }                                                                                                                                                  ");
            t.Append("                    else{                                                                                                                                                  ");
            t.Append("                    $(this).dialog('close');                                                                                                                                                  ");
            // The redirect always goes to the controller's Index action, whatever ViewName is,
            // with PageNumber set to the page the delete was started from.
            t.Append("                    location.href = '../" + controllerName + "/Index?PageNumber=' + DeletePageNumber; ");
            t.Append("                    }                                                                                                                                                  ");
            t.Append("                },                                                                                                                                                                                    ");
            t.Append("                '取消删除': function () {                                                                                                                                                    ");
            t.Append("                    $(this).dialog('close');                                                                                                                                                  ");
            t.Append("                }                                                                                                                                                                                     ");
            t.Append("            }                                                                                                                                                                                         ");
            t.Append("        });                                                                                                                                                                                           ");
            t.Append("    });                                                                                                                                                                                               ");
            t.Append("</script>                                                                                                                                                                                       ");
            return t.ToString();
        }
    }
}
