/*
 * Builds HTML grid markup for lists of entity objects by reflection and returns it as strings for
 * a view to embed. GetPagingGrid writes a complete search-and-page form. Its two private helpers
 * put jQuery scripts for paging and a jQuery UI delete-confirmation dialog ahead of the form. The
 * form holds a search bar whose field list comes from FacadeContainner metadata, and rows with
 * detail, edit and delete links keyed by each object's primary key. NoPagingGrid and
 * SimpleGridForDetailPage render bare tables from the same metadata; the latter first builds its
 * rows from a comma-separated key list. The settable properties are read during rendering, so they
 * must be set before any grid method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Web;
using System.ComponentModel.DataAnnotations;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonBusinessEntities;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// Holds the routing names and paging totals that the grid methods read. No member of this
    /// class assigns them, so the caller sets them all before rendering.
    /// </summary>
    public class MovieTicketActionForm
    {
        #region Field and Property String,int,etc type.

        /// <summary>
        /// Controller segment of every generated URL, all built as ../Controller/Action: the form
        /// action, the detail, edit and delete links, and the script's delete and Index redirects.
        /// </summary>
        public string ControllerName{get;set;}
        /// <summary>
        /// Used as the form's name, id and action segment, so the search and paging scripts post
        /// back to ../Controller/ViewName.
        /// </summary>
        public string ViewName{get;set;}
        /// <summary>
        /// Only compared with the empty string when the search bar's last cell is written; it is
        /// not placed in any URL.
        /// </summary>
        public string NewObjectActionName { get; set; }
        /// <summary>
        /// When not empty, the first cell of each paged row links to
        /// ../Controller/DetailObjectActionName with ObjectID and currentPage. The check compares
        /// with "", so only an empty string turns the link off and null still produces one.
        /// </summary>
        public string DetailObjectActionName{get;set;}
        /// <summary>
        /// When not empty, each paged row gets an edit link that carries ObjectID only, not the
        /// page number.
        /// </summary>
        public string EditObjectActionName { get; set; }
        /// <summary>
        /// When not empty, each row gets a link that calls the script's DeleteGridItem. The same
        /// name is passed to _GetDeleteJScript as the action that the confirmation request posts
        /// to.
        /// </summary>
        public string DeleteObectActionName { get; set; }
        /// <summary>
        /// Written into the h3 heading above the search bar of the paged grid.
        /// </summary>
        public string GridTitle { get; set; }
        /// <summary>
        /// Only echoed into the PageSize hidden input so it travels back with each post. This class
        /// renders every item it is given and never slices the list by this value.
        /// </summary>
        public int PageSize{get;set;}
        /// <summary>
        /// Echoed to the TotalPages hidden input, which the LastPage script reads, and compared
        /// with currentPage to disable the next and last links. With TotalPages 1 and currentPage
        /// 1, all four paging entries render as plain text.
        /// </summary>
        public long TotalPages { get; set; }
        /// <summary>
        /// Shown only as the record count in the paged grid's footer.
        /// </summary>
        public long TotalObjects { get; set; }

        #endregion

        #region public methods
        /// <summary>
        /// Renders the full paged grid as one string: scripts, then a form holding hidden paging
        /// inputs, the search bar and the results. T needs a public parameterless constructor
        /// because a blank instance is created to read metadata from. A null list gives the form
        /// with an empty results div and an empty list gives the no-data message; otherwise a table
        /// is rendered whose footer is driven by currentPage, TotalPages and TotalObjects.
        /// </summary>
        public string GetPagingGrid<T>(
                                            List<T> gridObjects,
                                            int currentPage
                                      )
        {

            // The blank instance only feeds FacadeContainner and the reflection lookups; row
            // values always come from the list items.
            T obj = (T)Activator.CreateInstance(typeof(T));
            FacadeContainner fContainner = new FacadeContainner(obj);
            StringBuilder objGridContent = new StringBuilder();
            // The scripts are emitted before the form and call jQuery and jQuery UI, which the
            // embedding page must already have loaded.
            objGridContent.Append(this._GetPageJScript());
            // The delete action name becomes the script's request target, so the confirmation
            // request and the row delete links both rely on DeleteObectActionName.
            objGridContent.Append(this._GetDeleteJScript(this.ControllerName ,this.DeleteObectActionName));

            objGridContent.Append("<div class='DRMForm'>");
            objGridContent.Append("<h3>" + this.GridTitle + "</h3>");
            
            // The form posts back to its own view. The paging and search scripts rewrite
            // CurrentPageNumber and submit, so the server receives the requested page together
            // with the search field and keyword.
            objGridContent.Append("<form name='" + this.ViewName + "', action='../" + this.ControllerName + "/" +this.ViewName+ "', method='post' ,id='"+this.ViewName+"'>");
            // The paging script reads and rewrites this value; for example, Next on page 3 sets it
            // to 4 before submitting.
            objGridContent.Append("<input name='CurrentPageNumber' type='hidden' id='CurrentPageNumber' value='" + currentPage + "' />");
            objGridContent.Append("<input name='TotalPages' type='hidden' id='TotalPages' value='" + TotalPages + "' />   ");
            objGridContent.Append("<input name='PageSize' type='hidden' id='PageSize' value='" + PageSize + "' />");

            objGridContent.Append("<div id='SearchBar' class='SearchBar'>");
            objGridContent.Append("<div class='ui-state-highlight ui-corner-all'>");
            objGridContent.Append("<table style='width: 100%; border:solid 0px' cellspacing='2' cellpadding='2'>");
            objGridContent.Append("<tr><td style='width: 190px'>请选择：");
            // The options carry no value attribute, so the browser submits the option text, the
            // DisplayName, as SearchFieldOption. The leading blank option submits an empty string.
            objGridContent.Append("<select id='SelectedField' name='SearchFieldOption' >");
            objGridContent.Append("<option></option>");
            // Only items flagged IsDisplay become search choices. This set can differ from the
            // grid columns, which are chosen by IsGridViewTitle.
            foreach (FacadeItem facadeItem in fContainner.FacadeItems)
            {
                if(facadeItem.IsDisplay)
                objGridContent.Append("<option>" + facadeItem.DisplayName + "</option>");
            }
            objGridContent.Append("</select></td>");
            objGridContent.Append("<td style='width: 290px; vallign:middle'>关键词：");
            objGridContent.Append("<input style='width: 230px' value='' name='SearchKeyWord'  type='text' id='SearchKeyWordText' />");
            // The button is a submit input whose click handler first resets CurrentPageNumber to
            // 1, so every new search starts at the first page.
            objGridContent.Append("</td><td><input id='SearchData' onclick='objSearch();' type='submit' value='查询' /></td>");
            if (this.NewObjectActionName != "")
                objGridContent.Append("<td align='right'></a>&nbsp;");
            else
                objGridContent.Append("<td align='right'>");
            objGridContent.Append("</td></tr></table>");
            objGridContent.Append("</div></div>");
            objGridContent.Append("<table><tr><td height='2'></td></tr></table>");


            objGridContent.Append("<div id='DivObjectSearchResults'>");
            // A null list skips the results entirely and leaves the div empty, while an empty list
            // shows the fixed no-data message.
            if (gridObjects != null)
            {
                if (gridObjects.Count() == 0)
                    objGridContent.Append("<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有要查找的票据信息，请检查输入信息。</td></tr></table>");
                else
                {
                  
          
                    objGridContent.Append("<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'>");
                    objGridContent.Append("<thead><tr class='ui-widget-header ' height='28px'>");

                    // Header cells follow FacadeItems order and use the IsGridViewTitle filter,
                    // the same order and filter used for the body cells, plus one extra action
                    // column.
                    foreach (FacadeItem facadeItem in fContainner.FacadeItems)
                    {
                        if (facadeItem.IsGridViewTitle)
                            objGridContent.Append("<th style='text-align: left'>&nbsp;" + facadeItem.DisplayName + "</th>");
                    }
                    objGridContent.Append("<th style='text-align: left'>&nbsp;数据操作</th></tr></thead>");



                    objGridContent.Append("<tbody>");
                    // rowCount drives the alternating row colour. cellCount keeps the column count
                    // of the last row, for the footer colspan.
                    int rowCount = 0;
                    int cellCount = 0;
                    foreach (T item in gridObjects)
                    {
                        // The entity attribute and key property are looked up for every row, but
                        // they depend only on the blank instance's type, so each row gets the same
                        // key name.
                        Attribute[] attrs = Attribute.GetCustomAttributes(obj.GetType(), false);
                        // Attribute.TypeId defaults to the attribute's Type, whose ToString is the
                        // full type name. This keeps only AttributesForEntity attributes declared
                        // on the class itself, because inherit is false.
                        var attributesForEntity = attrs.Where(t => t.TypeId.ToString() == "DRMIS_CommonBusinessEntities.AttributesForEntity");
                        string PrimaryKeyName = "";
                        // Without that attribute, the key falls back to a property named ID.
                        if (attributesForEntity.Count() > 0)
                        {
                            AttributesForEntity attributeForEntity = (AttributesForEntity)attributesForEntity.First();
                            PrimaryKeyName = attributeForEntity.DbTablePrimaryKeyName;
                        }
                        else
                        {
                            PrimaryKeyName = "ID";
                        }

                        // First throws InvalidOperationException when no public property has the
                        // key name, and the next line throws on a null key value, so every item
                        // needs a non-null key.
                        PropertyInfo primaryKeyPropertyInfo = obj.GetType().GetProperties().Where(p => p.Name == PrimaryKeyName).First();
                        // The key's string form goes into the detail and edit URLs and into the
                        // delete call; for a Guid key it is the usual hyphenated text.
                        string recordkeyValue = primaryKeyPropertyInfo.GetValue(item, null).ToString();




                        // Post-increment means row 0 gets #D3DCE5, row 1 gets #ebeff2, row 2 gets
                        // #D3DCE5 again, and so on.
                        string grayBgColor = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        objGridContent.Append("<tr style='height:25px; color:Black; background-color:" + grayBgColor + " '>");

                        // Pairs every FacadeItem with every public property and keeps the pairs
                        // whose names match on grid-title items, so each cell has both its
                        // metadata and the PropertyInfo to read. Order follows FacadeItems, which
                        // matches the header.
                        var fconItems = fContainner.FacadeItems.SelectMany(contents => obj.GetType().GetProperties(), (contents, properties) => new { contents, properties })
                                                                .Where(i => i.contents.PropertyName == i.properties.Name && i.contents.IsGridViewTitle);

                        // Count enumerates the lazy query once here, and it is enumerated again by
                        // the loop below.
                        cellCount = fconItems.Count();

                        // colIndex marks the first rendered cell, the only one that can carry the
                        // detail link.
                        int colIndex = 0;
                        foreach (var igrid in fconItems)
                        {
                            objGridContent.Append("<td style=''>");

                            string showMessage = "";

                            #region  displaytype

                            // DisplayType selects how the raw property value becomes cell text.
                            // toption, option and any unlisted value share the same null, input
                            // and relevance handling.
                            switch (igrid.contents.DisplayType)
                            {
                                // A null value gives an empty cell. With OperateType input the
                                // value's ToString is shown. With relevance the value is a related
                                // object and the text comes from its property named
                                // RelevancePropertyName. Any other OperateType shows a fixed
                                // placeholder label.
                                case "toption":
                                    if (igrid.properties.GetValue(item, null) == null)
                                    { showMessage = ""; }
                                    else
                                    {
                                        if (igrid.contents.OperateType == "input")
                                            showMessage = igrid.properties.GetValue(item, null).ToString();
                                        else
                                            if (igrid.contents.OperateType == "relevance")
                                            {
                                                // If the related object has no property with that
                                                // name, showMessage stays empty; a null on that
                                                // property also gives an empty cell.
                                                object relevanceObj = igrid.properties.GetValue(item, null);
                                                foreach (PropertyInfo p in relevanceObj.GetType().GetProperties())
                                                {
                                                    if (p.Name == igrid.contents.RelevancePropertyName)
                                                        if (p.GetValue(relevanceObj, null) == null)
                                                            showMessage = "";
                                                        else
                                                            showMessage = p.GetValue(relevanceObj, null).ToString();
                                                }
                                            }
                                            else
                                                showMessage = "不确定";
                                    }
                                    break;
                                case "option":
                                    if (igrid.properties.GetValue(item, null) == null)
                                    { showMessage = ""; }
                                    else
                                    {
                                        if (igrid.contents.OperateType == "input")
                                            showMessage = igrid.properties.GetValue(item, null).ToString();
                                        else
                                            if (igrid.contents.OperateType == "relevance")
                                            {
                                                object relevanceObj = igrid.properties.GetValue(item, null);
                                                foreach (PropertyInfo p in relevanceObj.GetType().GetProperties())
                                                {
                                                    if (p.Name == igrid.contents.RelevancePropertyName)
                                                        if (p.GetValue(relevanceObj, null) == null)
                                                            showMessage = "";
                                                        else
                                                            showMessage = p.GetValue(relevanceObj, null).ToString();
                                                }
                                            }
                                            else
                                                showMessage = "不确定";
                                    }
                                    break;
                                // Expects a non-null bool: ToString gives True or False, True maps
                                // to the first label and anything else to the second. This case
                                // does not check for null, so a null value makes ToString throw
                                // NullReferenceException.
                                case "bool":
                                    showMessage = igrid.properties.GetValue(item, null).ToString();
                                    if (showMessage == "True")
                                        showMessage = "是";
                                    else
                                        showMessage = "否";
                                    break;
                                // Same True/False mapping as bool with a different pair of labels,
                                // and it also needs a non-null value.
                                case "boolSex":
                                    showMessage = igrid.properties.GetValue(item, null).ToString();
                                    if (showMessage == "True")
                                        showMessage = "男";
                                    else
                                        showMessage = "女";
                                    break;
                                // Any DisplayType not listed, including null, lands here and is
                                // handled exactly like option.
                                default:
                                    if (igrid.properties.GetValue(item, null) == null)
                                    { showMessage = ""; }
                                    else
                                    {
                                        if (igrid.contents.OperateType == "input")
                                            showMessage = igrid.properties.GetValue(item, null).ToString();
                                        else
                                            if (igrid.contents.OperateType == "relevance")
                                            {
                                                object relevanceObj = igrid.properties.GetValue(item, null);
                                                foreach (PropertyInfo p in relevanceObj.GetType().GetProperties())
                                                {
                                                    if (p.Name == igrid.contents.RelevancePropertyName)
                                                        if (p.GetValue(relevanceObj, null) == null)
                                                            showMessage = "";
                                                        else
                                                            showMessage = p.GetValue(relevanceObj, null).ToString();
                                                }
                                            }
                                            else
                                                showMessage = "不确定";
                                    }
                                    break;
                            }
                            #endregion


                            // Only the first column can link to the detail action, and that link
                            // passes both ObjectID and the current page. The cell text is
                            // HTML-encoded in every branch.
                            if (colIndex == 0)
                            {
                                if (this.DetailObjectActionName != "")
                                {
                                    objGridContent.Append("&nbsp;<a href='../" + this.ControllerName + "/" + this.DetailObjectActionName + "?ObjectID=" + recordkeyValue + "&currentPage=" + currentPage + "'><span style='color:blue'>" + HttpUtility.HtmlEncode(showMessage) + "</span></a>");
                                }
                                else
                                    objGridContent.Append("&nbsp;" + HttpUtility.HtmlEncode(showMessage));
                            }
                            else
                                objGridContent.Append("&nbsp;" + HttpUtility.HtmlEncode(showMessage));




                            objGridContent.Append("</td>");
                            colIndex++;
                        }

                        // This trailing action cell matches the extra header column; it stays
                        // empty when both the edit and delete names are empty.
                        objGridContent.Append("<td style='' align='left' >");

                        // The edit link passes only ObjectID, unlike the detail link, which also
                        // passes currentPage.
                        if (this.EditObjectActionName != "")
                        {
                            objGridContent.Append("&nbsp;<a href='../" + this.ControllerName + "/" + this.EditObjectActionName + "?ObjectID=" + recordkeyValue + "' ><span style='color:blue'>改票</span></a>&nbsp;");
                        }

                        // The delete link does not navigate. It calls DeleteGridItem with the
                        // quoted key and the page number, which opens the confirmation dialog from
                        // _GetDeleteJScript.
                        if (this.DeleteObectActionName != "")
                        {
                            objGridContent.Append("&nbsp;<a href=\"javascript:DeleteGridItem('" + recordkeyValue + "'," + currentPage + ")\"><span style='color:blue'>退票</span></a>&nbsp;");
                        }

                        objGridContent.Append("</td></tr>");
                    }
                    objGridContent.Append("</tbody>");
                    // colspan is one more than the data columns so that it also spans the action
                    // column; for example, 4 grid-title columns give colspan 5. cellCount comes
                    // from the last row rendered.
                    objGridContent.Append("<tfoot><tr  class='ui-widget-header ' ><td colspan='" + (cellCount + 1) + "' style='height:28px; width: 100%; '>");
                    // On page 1 the first and previous entries are plain text, so the script is
                    // never asked to compute page 0 from this footer.
                    if (currentPage == 1)
                    {
                        objGridContent.Append("<div style='float:left;' id='Div1'>&nbsp;第一页&nbsp;|&nbsp;</div>");
                        objGridContent.Append("<div style='float:left;' id='Div2'>前一页&nbsp;|&nbsp;</div>");
                    }
                    else
                    {
                        objGridContent.Append("<div style='float:left;' id='FirstPageLink'>&nbsp;<a href='javascript:FirstPage()' >第一页</a>&nbsp;|&nbsp;</div> ");
                        objGridContent.Append("<div style='float:left;' id='PrevPageLink'><a href='javascript:PrevPage()'>前一页</a>&nbsp;|&nbsp;</div>");
                    }

                    // currentPage is compared with the long TotalPages, and when they are equal
                    // the next and last entries become plain text. A currentPage above TotalPages
                    // keeps both links active.
                    if (currentPage == TotalPages)
                    {
                        objGridContent.Append("<div style='float:left;' id='Div3'>下一页&nbsp;|&nbsp;</div>");
                        objGridContent.Append("<div style='float:left;' id='Div4'>最后页</div>");
                    }
                    else
                    {
                       objGridContent.Append("<div style='float:left;' id='NextPageLink'><a href='javascript:NextPage()'>下一页</a></u>&nbsp;|&nbsp;</div>");
                       objGridContent.Append("<div style='float:left;' id='LastPageLink'><a href='javascript:LastPage()'>最后页</a></div>");
                    }


                    // The footer reports TotalObjects and currentPage/TotalPages as given; for
                    // example, 95 records on page 2 of 10 shows 95 and 2/10. None of these values
                    // are computed from the list.
                    objGridContent.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;共查找到："+this.TotalObjects+"&nbsp;条数据");
                    objGridContent.Append("&nbsp;&nbsp;&nbsp;当前页数：&nbsp;" + (currentPage) + "/" + TotalPages);
                    objGridContent.Append("</td></tr></tfoot>");

                    objGridContent.Append("</table>");
                }

            }

            objGridContent.Append("</div>");
            objGridContent.Append("</form>");
            objGridContent.Append("</br></div>");
            return objGridContent.ToString();
        }

        /// <summary>
        /// Renders an unpaged table with no links. obj is a list; its generic argument gives the
        /// column metadata, the key and the cell properties.
        /// </summary>
        public string NoPagingGrid(
                                           object obj
                                    )
        {
           
            //list Generic type name
            Type gType=obj.GetType().GetGenericArguments()[0];
            //element instance
            object element = Activator.CreateInstance(gType);
            // Metadata comes from a blank instance of the list's first generic argument, so that
            // type needs a public parameterless constructor. GetGenericArguments()[0] throws
            // IndexOutOfRangeException when obj's type is not generic.
            FacadeContainner fContainner = new FacadeContainner(element);
            //list object
            List<object> gridObjects=((System.Collections.IEnumerable)obj).Cast<object>().ToList();


            // gridObjects comes from ToList and cannot be null here, so only the empty check
            // chooses between the no-data message and the table.
            StringBuilder objGridView = new StringBuilder();
            if (gridObjects != null)
            {
                if (gridObjects.Count() == 0)
                    objGridView.Append("<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有要查找的票据信息，请检查输入信息。</td></tr></table>");
                else
                {
                    // Unlike the paged grid, there is no action column, search bar, form or
                    // footer.
                    objGridView.Append("<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'>");
                    objGridView.Append("<thead><tr class='ui-widget-header ' height='28px'>");
                    foreach (FacadeItem facadeItem in fContainner.FacadeItems)
                    {
                        if (facadeItem.IsGridViewTitle)
                            objGridView.Append("<th style='text-align: left'>&nbsp;" + facadeItem.DisplayName + "</th>");
                    }
                    objGridView.Append("</tr></thead>");

                    objGridView.Append("<tbody>");
                    int rowCount = 0;
                    int cellCount = 0;
                    foreach (object item in gridObjects)
                    {
                        // These lookups use the item type, the list's generic argument.
                        Attribute[] attrs = Attribute.GetCustomAttributes(gType, false);
                        var attributesForEntity = attrs.Where(t => t.TypeId.ToString() == "DRMIS_CommonBusinessEntities.AttributesForEntity");
                        string PrimaryKeyName = "";
                        if (attributesForEntity.Count() > 0)
                        {
                            AttributesForEntity attributeForEntity = (AttributesForEntity)attributesForEntity.First();
                            PrimaryKeyName = attributeForEntity.DbTablePrimaryKeyName;
                        }
                        else
                        {
                            PrimaryKeyName = "ID";
                        }

                        // The key value is not used afterwards in this method.
                        PropertyInfo primaryKeyPropertyInfo = ((gType.GetProperties()).Where(p => p.Name == PrimaryKeyName)).First();
                        // GetValue and ToString still run, so each item needs a key property that
                        // exists and is non-null, or this line throws.
                        string recordkeyValue = primaryKeyPropertyInfo.GetValue(item, null).ToString();


                        string grayBgColor = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        objGridView.Append("<tr style='height:25px; color:Black; background-color:" + grayBgColor + " '>");

                        // Same name pairing as the paged grid, but matched against the element
                        // type's properties.
                        var fconItems = fContainner.FacadeItems.SelectMany(contents => gType.GetProperties(), (contents, properties) => new { contents, properties })
                                                                .Where(i => i.contents.PropertyName == i.properties.Name && i.contents.IsGridViewTitle);

                        cellCount = fconItems.Count();

                        int colIndex = 0;
                        foreach (var igrid in fconItems)
                        {
                            objGridView.Append("<td style=''>");

                            string showMessage = "";

                            #region  displaytype

                            // Here toption and option always render empty cells because neither
                            // reads the value; only bool and the default case produce text.
                            switch (igrid.contents.DisplayType)
                            {
                                case "toption":
                                case "option":
                                    break;
                                // As in the paged grid, bool needs a non-null value before
                                // ToString.
                                case "bool":
                                    showMessage = igrid.properties.GetValue(item, null).ToString();
                                    if (showMessage == "True")
                                        showMessage = "是";
                                    else
                                        showMessage = "否";
                                    break;
                                // The default case keeps the paged grid's null, input, relevance
                                // and placeholder handling.
                                default:
                                    if (igrid.properties.GetValue(item, null) == null)
                                    { showMessage = ""; }
                                    else
                                        if (igrid.contents.OperateType == "input")
                                            showMessage = igrid.properties.GetValue(item, null).ToString();
                                        else
                                            if (igrid.contents.OperateType == "relevance")
                                            {
                                                object relevanceObj = igrid.properties.GetValue(item, null);
                                                foreach (PropertyInfo p in relevanceObj.GetType().GetProperties())
                                                {
                                                    if (p.Name == igrid.contents.RelevancePropertyName)
                                                        if (p.GetValue(relevanceObj, null) == null)
                                                            showMessage = "";
                                                        else
                                                            showMessage = p.GetValue(relevanceObj, null).ToString();
                                                }
                                            }
                                            else
                                                showMessage = "不确定";
                                    break;
                            }
                            #endregion


                            if (colIndex == 0)
                            {
                                if (this.DetailObjectActionName != "")
                                    objGridView.Append("&nbsp;" + HttpUtility.HtmlEncode(showMessage));
                                else
                                    objGridView.Append("&nbsp;" + HttpUtility.HtmlEncode(showMessage));
                            }
                            else
                                objGridView.Append("&nbsp;" + HttpUtility.HtmlEncode(showMessage));

                            objGridView.Append("</td>");
                            colIndex++;
                        }
                        objGridView.Append("</td></tr>");
                    }
                    objGridView.Append("</tbody>");
                    objGridView.Append("</table>");
                }

            }


            return objGridView.ToString();
        }

        /// <summary>
        /// Renders a detail-page table from a list and a key string. obj supplies only the element
        /// type, and the rows are new instances built from the comma-separated keys in
        /// displayItem.DisplayValue. Columns are grid-title items whose OperateType is not
        /// relevance; there are no links, action column or footer.
        /// </summary>
        public string SimpleGridForDetailPage(
                                                 object obj,
                                                 FacadeItem displayItem
                                              )
        {
             //list Generic type name
            Type gType=obj.GetType().GetGenericArguments()[0];
            //element instance
            object element = Activator.CreateInstance(gType);
            // The blank element feeds both FacadeContainner and the field mapper, so the element
            // type needs a public parameterless constructor.
            FacadeContainner fContainner = new FacadeContainner(element);

            // The mapper, initialised from the blank element, supplies the key property name that
            // each parsed Guid is written to.
            FieldsParameterMapper sParameterMapper = new FieldsParameterMapper();
            sParameterMapper.Initializer(element);
            string tName=sParameterMapper.DbTableName;


            // The key property must accept a Guid, since SetValue below assigns the output of
            // Guid.Parse to it.
            string keyName =  sParameterMapper.PrimaryKeyName;

            List<Object> gridObjects =new List<object>();
            // A null or empty DisplayValue leaves the list empty, which yields the no-data
            // message.
            if (!(displayItem.DisplayValue == "") && displayItem.DisplayValue != null)
            {
                string stuffKeys = displayItem.DisplayValue;
                // Split keeps empty segments, so "a,,b" yields three strings. Every segment must
                // parse as a Guid, or Guid.Parse throws FormatException and no table is returned.
                string[] keyArray = stuffKeys.Split(new char[] { ',' });
                if (keyArray.Count() > 0)
                {

                    foreach (string id in keyArray)
                    {
                        // Each key produces a new instance whose only assigned member is its key
                        // when SetObjectValues receives it. Rows keep the order of the keys,
                        // duplicates included.
                        var thisObj = Activator.CreateInstance(gType);
                        PropertyInfo primaryKeyPropertyInfo = ((thisObj.GetType().GetProperties()).Where(mKey => mKey.Name == keyName)).First();
                        primaryKeyPropertyInfo.SetValue(thisObj, Guid.Parse(id), null);
                        // A new SimpleSqlServerUtilitiesTool is created for each key, and its
                        // SetObjectValues call runs before the object is added, so the columns
                        // show whatever values that call leaves on the object.
                        SimpleSqlServerUtilitiesTool ssUt = new SimpleSqlServerUtilitiesTool();
                        ssUt.SetObjectValues(thisObj);
                        gridObjects.Add(thisObj);
                    }
                }
            }





            StringBuilder objGridView = new StringBuilder();
            if (gridObjects != null)
            {
                if (gridObjects.Count() == 0)
                    objGridView.Append("<table style='width: 100%;font-size: 1.2em' cellspacing='0' cellpadding='0'><tr><td>&nbsp;</td></tr><tr><td>没有要查找的票据信息，请检查输入信息。</td></tr></table>");
                else
                {
                    objGridView.Append("<table class='ui-widget ui-widget-content' style='width: 100%;' cellspacing='1px' cellpadding='0px'>");
                    objGridView.Append("<thead><tr class='ui-widget-header ' height='28px'>");
                    foreach (FacadeItem facadeItem in fContainner.FacadeItems)
                    {
                        // Grid-title items whose OperateType is relevance get no header cell,
                        // which keeps the header count equal to the body cells.
                        if (facadeItem.IsGridViewTitle && facadeItem.OperateType != "relevance")
                            objGridView.Append("<th style='text-align: left'>&nbsp;" + facadeItem.DisplayName + "</th>");
                    }
                    objGridView.Append("</tr></thead>");


                    objGridView.Append("<tbody>");
                    int rowCount = 0;
                    // Rows have no links or action cell, and the alternating colours follow the
                    // same even/odd rule as the other grids.
                    foreach (object itemObject in gridObjects)
                    {
                        string grayBgColor = rowCount++ % 2 == 0 ? "#D3DCE5" : "#ebeff2";
                        objGridView.Append("<tr style='height:25px; color:Black; background-color:" + grayBgColor + " '>");
                        // Matches against the actual row object's properties.
                        var fconItems = fContainner.FacadeItems.SelectMany(contents => itemObject.GetType().GetProperties(), (contents, properties) => new { contents, properties })
                                                                .Where(i => i.contents.PropertyName == i.properties.Name && i.contents.IsGridViewTitle);

                        foreach (var igrid in fconItems)
                        {
                            // "relevance" columns are skipped in the body, as in the header.
                            if (igrid.contents.OperateType != "relevance")
                            {
                                objGridView.Append("<td style=''>");

                                string showMessage = "";

                                #region  displaytype

                                // toption and option give empty cells. The default case shows the
                                // value's ToString with no OperateType handling, and a null value
                                // gives an empty cell.
                                switch (igrid.contents.DisplayType)
                                {
                                    case "toption":
                                    case "option":
                                        break;
                                    // bool needs a non-null value here as well, since ToString is
                                    // called without a null check.
                                    case "bool":
                                        showMessage = igrid.properties.GetValue(itemObject, null).ToString();
                                        if (showMessage == "True")
                                            showMessage = "是";
                                        else
                                            showMessage = "否";
                                        break;
                                    default:
                                        if (igrid.properties.GetValue(itemObject, null) == null)
                                        { showMessage = ""; }
                                        else
                                            showMessage = igrid.properties.GetValue(itemObject, null).ToString();
                                        break;
                                }
                                #endregion

                                // The cell text is HTML-encoded and padded with a non-breaking
                                // space on each side.
                                objGridView.Append("&nbsp; " + HttpUtility.HtmlEncode(showMessage) + "&nbsp; ");

                                objGridView.Append("</td>");
                            }
                        }

                        objGridView.Append("</tr>");
                    }
                    objGridView.Append("</tbody>");
                    objGridView.Append("</table>");
                }

            }


            return objGridView.ToString();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Returns the paging script. objSearch resets CurrentPageNumber to 1, and NavigateToPage
        /// reads the number, moves it by action and submits. With page 3 showing, PrevPage sets 2,
        /// NextPage 4, FirstPage 1, and LastPage copies the TotalPages hidden input.
        /// </summary>
        private string _GetPageJScript()
        {
            StringBuilder objMessage = new StringBuilder();
            objMessage.Append("<script language='javascript' type='text/javascript'>                                                                                   ");
            objMessage.Append("    function objSearch() { $('#CurrentPageNumber').val('1'); PostSearchForm(); }                                            ");
            objMessage.Append("    function NavigateToPage(action) {                                                                                                           ");
            objMessage.Append("        currentPage = $('#CurrentPageNumber').val();                                                                                     ");
            // parseFloat turns the hidden input's text into a number so that + 1 adds rather than
            // concatenates; without it, '3' + 1 would give '31'.
            objMessage.Append("        currentPage = parseFloat(currentPage);                                                                                               ");
            objMessage.Append("        if (action == 'next') currentPage = currentPage + 1;                                                                            ");
            objMessage.Append("        else if (action == 'prev') currentPage = currentPage - 1;                                                                      ");
            // last takes the TotalPages text as it is. The script itself checks no bounds and
            // relies on the footer showing prev and first as text on page 1 and next and last as
            // text on the last page.
            objMessage.Append("        else if (action == 'last') { currentPage = $('#TotalPages').val(); }                                                             ");
            objMessage.Append("        else if (action == 'first') { currentPage = 1; }                                                                                         ");
            objMessage.Append("        $('#CurrentPageNumber').val(currentPage);                                                                                          ");
            objMessage.Append("        PostSearchForm();                                                                                                                                ");
            objMessage.Append("    }                                                                                                                                                               ");
            objMessage.Append("                                                                                                                                                                    ");
            objMessage.Append("    function NextPage() { NavigateToPage('next'); }                                                                                        ");
            objMessage.Append("    function PrevPage() { NavigateToPage('prev'); }                                                                                         ");
            objMessage.Append("    function LastPage() { NavigateToPage('last'); }                                                                                           ");
            objMessage.Append("    function FirstPage() { NavigateToPage('first'); }                                                                                          ");
            // $('form').submit() targets every form element on the page, not just the grid's form
            // by its id.
            objMessage.Append("    function PostSearchForm() { $('form').submit(); }                                                                                       ");
            // On document ready, controls inside the SearchBar become jQuery UI buttons, links
            // there are clicked once, and dialogs matched by the '#dialog:ui-dialog' selector are
            // destroyed.
            objMessage.Append("    $(function() {                                                                                                                                            ");
            objMessage.Append("        $('button, input:submit, a', '.SearchBar').button();                                                                                  ");
            objMessage.Append("        $('a', '.SearchBar').click();                                                                                                                       ");
            objMessage.Append("        $( '#dialog:ui-dialog' ).dialog( 'destroy' );                                                                                               ");
            objMessage.Append("    });                                                                                                                                                             ");
            objMessage.Append("</script>                                                                                                                                                     ");
            return objMessage.ToString();
        }

        /// <summary>
        /// Returns the hidden confirmation dialog and its script. The viewName argument becomes the
        /// action segment of the delete request URL, and GetPagingGrid passes
        /// DeleteObectActionName. DeleteGridItem stores the key and page in page-level variables
        /// and opens the dialog; the confirm button calls isdelete and then reads the status it
        /// left.
        /// </summary>
        private string _GetDeleteJScript(string controllerName, string viewName)
        {
            StringBuilder objMessage = new StringBuilder();

            // The div becomes a jQuery UI dialog with autoOpen false, so it stays hidden until
            // DeleteGridItem opens it.
            objMessage.Append("<div id='delete-confirm' title='请确认是否退票？'>                                                                                                            ");
            objMessage.Append("    <p><span class='ui-icon ui-icon-alert' style='float:left; margin:0 7px 20px 0;'></span>                                                           ");
            objMessage.Append("     <div id='alertMessage'>您选择的票据将永久无效，请确认是否退票！</div>                                                                                                                   ");
            objMessage.Append("    </p>                                                                                                                                                                                         ");
            objMessage.Append("</div>                                                                                                                                                                                           ");

            objMessage.Append("<script language='javascript' type='text/javascript'>                                                                                                                     ");
            objMessage.Append("    var DeleteItemID = '';                                                                                                                                                                 ");
            objMessage.Append("    var DeletePageNumber = 1;                                                                                                                                                       ");
            objMessage.Append("    var OperationStatus = false;                                                                                                                                                                 ");
            objMessage.Append("    var OperationMessage = '';                                                                                                                                                       ");
            objMessage.Append("    function DeleteGridItem(id,pn) {                                                                                                                                                 ");
            // The message is reset on each open because an attempt that reports a status
            // overwrites it with an error text.
            objMessage.Append("        document.getElementById('alertMessage').innerHTML = '您选择的票据将永久无效，请确认是否退票！';  ");
            objMessage.Append("        DeleteItemID = id;                                                                                                                                                                  ");
            objMessage.Append("        DeletePageNumber = pn;                                                                                                                                                       ");
            objMessage.Append("        $('#delete-confirm').dialog('open');                                                                                                                                          ");
            objMessage.Append("    }                                                                                                                                                                                                 ");
            objMessage.Append("    function NavigateToDeleteAction() {                                                                                                                                                                           ");
            objMessage.Append("        location.href = '../"+controllerName+ "/" + viewName +"?DeleteItemID=' + DeleteItemID + '&DeletePageNumber=' + DeletePageNumber;            ");
            objMessage.Append("    }                                                                                                                                                                                                 ");
            objMessage.Append("    function isdelete() {");
            // async false makes the POST block until the JSON reply arrives, so OperationStatus
            // and OperationMessage are set before the confirm handler tests them; with an async
            // call, the test would read the previous values.
            objMessage.Append("       $.ajax({              ");
            objMessage.Append("           cache: false,  ");
            objMessage.Append("           type: 'POST', ");
            objMessage.Append("           async: false,   ");
            objMessage.Append("           url:  '../" + controllerName + "/" + viewName + "?DeleteItemID='+DeleteItemID,");
            objMessage.Append("           dataType: 'json',");
            objMessage.Append("           success: function (simpleDeleteStatusModels) { ");
            // The reply is expected to be an array. Each iteration reads element 0, so only the
            // first entry's status and message matter.
            objMessage.Append("               $.each(simpleDeleteStatusModels, function (i) {                                       ");
            objMessage.Append("                   OperationStatus = simpleDeleteStatusModels[0].OperationStatus; ");
            objMessage.Append("                   OperationMessage = simpleDeleteStatusModels[0].OperationMessage;       ");
            objMessage.Append("               })                                                                                                 ");
            objMessage.Append("           }                                                                                                      ");
            objMessage.Append("       });                                                                                                        ");
            objMessage.Append("    }                                                                                                                                                                                                 ");
            objMessage.Append("    $(function () {                                                                                                                                                                             ");
            objMessage.Append("        $('#dialog:ui-dialog').dialog('destroy');                                                                                                                                     ");
            objMessage.Append("        $('#delete-confirm').dialog({                                                                                                                                                    ");
            objMessage.Append("            autoOpen: false,                                                                                                                                                                 ");
            objMessage.Append("            resizable: false,                                                                                                                                                                   ");
            objMessage.Append("            height: 180,                                                                                                                                                                        ");
            objMessage.Append("            modal: true,                                                                                                                                                                        ");
            objMessage.Append("                                                                                                                                                                                                      ");
            objMessage.Append("            buttons: {                                                                                                                                                                           ");
            objMessage.Append("                '确认删除': function () {                                                                                                                                                    ");
            objMessage.Append("                    isdelete();");
            // A true OperationStatus keeps the dialog open and shows the message; false closes it
            // and loads the controller's Index with the stored page number. No error handler is
            // set, so a failed request leaves both variables at their earlier values.
            objMessage.Append("                    if(OperationStatus){ ");
            objMessage.Append("                        document.getElementById('alertMessage').innerHTML = '删除操作错误：'+OperationMessage;  ");
            objMessage.Append("                    }                                                                                                                                                  ");
            objMessage.Append("                    else{                                                                                                                                                  ");
            objMessage.Append("                    $(this).dialog('close');                                                                                                                                                  ");
            objMessage.Append("                    location.href = '../" + controllerName + "/Index?PageNumber=' + DeletePageNumber; ");
            objMessage.Append("                    }                                                                                                                                                  ");
            objMessage.Append("                },                                                                                                                                                                                    ");
            objMessage.Append("                '取消删除': function () {                                                                                                                                                    ");
            objMessage.Append("                    $(this).dialog('close');                                                                                                                                                  ");
            objMessage.Append("                }                                                                                                                                                                                     ");
            objMessage.Append("            }                                                                                                                                                                                         ");
            objMessage.Append("        });                                                                                                                                                                                           ");
            objMessage.Append("    });                                                                                                                                                                                               ");
            objMessage.Append("</script>                                                                                                                                                                                       ");
            return objMessage.ToString();
        }


        #endregion
    }
}
