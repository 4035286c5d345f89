/*
 * Renders one field of an edit form as HTML table rows: a label cell, a control cell chosen by the
 * display item's type, and a cell for the validation message. Each public method takes the object
 * being edited, its display and validation settings, a form status string and a persistence flag,
 * and returns markup that the caller joins into a three-column table. The form status "NewData"
 * marks an unsaved record. For such a record, error styling and messages are held back and
 * relation pickers are replaced by a notice. Related-record pickers and attachments get their
 * dialogs and scripts from helper classes, and a private helper reads a related record's name from
 * the database by ID. The second public method handles fewer types and renders the rest as a plain
 * text box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonServiceUltilities.DomainModelsValidationRules;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state and can be made in any
    /// order from any page.
    /// </summary>
    public class DRM_SingleLineInput
    {
        /// <summary>
        /// Returns an empty string when the item is hidden and has no repeat-entry rule. Otherwise
        /// it returns a field row plus a grey separator row, then a repeat row when that rule
        /// applies. isPersistenceObj must be true for relation pickers and attachment widgets to
        /// appear on a saved record. KeyIdValue is only passed on to the attachment helpers.
        /// </summary>
        public static string GetSingleInput(object obj,FacadeItem displayItem, ValidationItem validationItem, string fStatus,bool isPersistenceObj,string KeyIdValue)
        {
            // All markup goes into this one builder in document order, so the order of the Append
            // calls is exactly the order of the resulting HTML.
            StringBuilder aStringBuilder = new StringBuilder();
           
            // A hidden item emits no field row, but the repeat-entry check below still runs. A
            // hidden item with that rule therefore yields only the repeat row.
            if (displayItem.IsDisplay)
            {
                // DisplayName goes into the label cell as given, without HTML encoding, followed
                // by a full-width colon.
                aStringBuilder.Append("<tr><td align='right' valign='top' >" + displayItem.DisplayName + "：</td>");
                aStringBuilder.Append("<td align='left'>");
                // DisplayType is matched as an exact, case-sensitive string. Any unlisted value,
                // including null, falls to the default text box at the end.
                switch (displayItem.DisplayType)
                {
                        
                    // Renders a yes/no pair of radio buttons that share the property name, so the
                    // form posts the text "true" or "false" under that name.
                    case "bool" :
                        // An empty value is written back into displayItem as "false", so the
                        // caller's item changes and 否 (no) is checked. Otherwise bool.Parse needs
                        // "true" or "false" in any case and throws on null or other text.
                        if (displayItem.DisplayValue == "")
                            displayItem.DisplayValue = "false";
                        if (bool.Parse(displayItem.DisplayValue))
                        {
                            aStringBuilder.Append("<input checked='checked' name='" + displayItem.PropertyName + "' type='radio' value='true'/>是 ");
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' type='radio' value='false' />否");
                        }
                        else
                        {
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' type='radio' value='true'/>是 ");
                            aStringBuilder.Append("<input checked='checked' name='" + displayItem.PropertyName + "' type='radio' value='false' />否");
                        }
                        break;
                    // Same shape as the bool case, but labelled 男/女 (male/female), and an empty
                    // value defaults to "true", so 男 is checked. Both buttons are also given the
                    // property name as id.
                    case "boolSex":
                        if (displayItem.DisplayValue == "")
                            displayItem.DisplayValue = "true";
                        if (bool.Parse(displayItem.DisplayValue))
                        {
                            aStringBuilder.Append("<input  checked='checked' name='" + displayItem.PropertyName + "' id='" + displayItem.PropertyName + "' type='radio' value='true'/>男 ");
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' id='" + displayItem.PropertyName + "' type='radio' value='false' />女");
                        }
                        else
                        {
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' id='" + displayItem.PropertyName + "' type='radio' value='true'/>男 ");
                            aStringBuilder.Append("<input  checked='checked' name='" + displayItem.PropertyName + "' id='" + displayItem.PropertyName + "' type='radio' value='false' />女");
                        }
                        break;

                    // Width and Height become the textarea's cols and rows, counted in characters
                    // and lines, not pixels.
                    case "textarea":
                        // The three-way styling choice repeated in most cases. A passing value
                        // gets normal styling. A failing value on a new record also looks normal,
                        // because no errors are shown before the first save. A failing value on a
                        // saved record gets the ui-state-error class and a pale yellow background.
                        if (validationItem.IsOK == true)
                        {
                            aStringBuilder.Append("<textarea class='text ui-widget-content ui-corner-all' cols='" + displayItem.Width + "' rows='" + displayItem.Height + "'  name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                        }
                        else
                        {
                            if (fStatus == "NewData")
                                aStringBuilder.Append("<textarea class='text ui-widget-content ui-corner-all' cols='" + displayItem.Width + "' rows='" + displayItem.Height + "'  name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                            else
                                aStringBuilder.Append("<textarea  class='text ui-widget-content ui-corner-all ui-state-error' style='background-color: #FFFFCC' cols='" + displayItem.Width + "' rows='" + displayItem.Height + "' name='" + displayItem.PropertyName + "' id='" + displayItem.PropertyName + "'>");
                        }
                        // The value is HTML-encoded between the tags, so characters such as < or &
                        // show as text and cannot end the textarea early.
                        aStringBuilder.Append(HttpUtility.HtmlEncode(displayItem.DisplayValue) + "</textarea>");
                        break;
                    // Emits a jQuery UI datepicker bound by element id, so PropertyName must be
                    // unique on the page for the picker to attach to the right input.
                    case "datetime":
                        // The script comes before the input, but $(function(){...}) defers binding
                        // until the document is ready, when the input exists.
                        aStringBuilder.Append("<script>");
                        aStringBuilder.Append("$(function(){$( '#" + displayItem.PropertyName + "' ).datepicker({");
                        // In jQuery UI date formats 'yy' means a four-digit year, so picked dates
                        // are written year-month-day with dashes. The button image path is
                        // resolved relative to the current page's URL.
                        aStringBuilder.Append("showOn:'button',buttonImage: '../Content/Images/calendar.gif',buttonImageOnly: true,dateFormat:'yy-mm-dd'");
                        aStringBuilder.Append("});});");
                        aStringBuilder.Append("</script>");
                        // Unlike the default text box, no width style is set for date inputs.
                        if (validationItem.IsOK == true)
                        {
                            aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                        }
                        else
                        {
                            if (fStatus == "NewData")
                                aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                            else
                                aStringBuilder.Append("<input  class='text ui-widget-content ui-corner-all ui-state-error' style='background-color: #FFFFCC'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                        }
                           // Each branch above leaves the input tag open so that this shared value
                           // attribute can complete it with the encoded current value.
                           aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");
                        break;
                    // Builds a drop-down from the flat list of items that
                    // DRM_OptionWithPlainRelationship returns for obj and RelevancePropertyName.
                    case "option":
                         if (validationItem.IsOK == true)
                        {
                            aStringBuilder.Append("<select class='text ui-widget-content ui-corner-all' name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                        }
                         else
                         {
                             if (fStatus == "NewData")
                                 aStringBuilder.Append("<select class='text ui-widget-content ui-corner-all' name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                             else
                                 aStringBuilder.Append("<select class='text ui-widget-content ui-corner-all ui-state-error' name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>"); 
                         }
                         // A leading empty option lets the select show no choice when DisplayValue
                         // matches none of the items, and posts an empty string if left there.
                         aStringBuilder.Append("<option></option>");
                         List<DRM_OptionWithPlainRelationship.OptionItem> aList = DRM_OptionWithPlainRelationship.GetOptionItems(obj, displayItem.RelevancePropertyName);
                         foreach (DRM_OptionWithPlainRelationship.OptionItem anOptItem in aList)
                         {
                             // An option is selected only when its value equals DisplayValue
                             // exactly; for example, an option value "3" against DisplayValue "03"
                             // stays unselected. Both value and visible name are HTML-encoded.
                             aStringBuilder.Append("<option value='" + HttpUtility.HtmlEncode(anOptItem.OptionValue) + "'" + (anOptItem.OptionValue == displayItem.DisplayValue ? " selected='selected'" : "") + ">" + HttpUtility.HtmlEncode(anOptItem.OptionName) + "</option>");
                         }
                         aStringBuilder.Append("</select>");
                        break;
                    // Like the option case, but the items come from
                    // DRM_OptionWithHierarchicalRelationship, called with "ParentID" as a third
                    // argument. The selection rule is the same exact string match.
                    case "toption":
                        if (validationItem.IsOK == true)
                        {
                            aStringBuilder.Append("<select class='text ui-widget-content ui-corner-all' name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                        }
                        else
                        {
                            if (fStatus == "NewData")
                                aStringBuilder.Append("<select class='text ui-widget-content ui-corner-all' name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                            else
                                aStringBuilder.Append("<select class='text ui-widget-content ui-corner-all ui-state-error' name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                        }
                        aStringBuilder.Append("<option></option>");
                         List<DRM_OptionWithHierarchicalRelationship.OptionItem> ListOpitem = DRM_OptionWithHierarchicalRelationship.GetOptionItems(obj, displayItem.RelevancePropertyName,"ParentID");
                         foreach (DRM_OptionWithHierarchicalRelationship.OptionItem anOptItem in ListOpitem)
                        {
                            if (anOptItem.OptionValue == displayItem.DisplayValue)
                                aStringBuilder.Append("<option value='" + HttpUtility.HtmlEncode(anOptItem.OptionValue) + "' selected='selected'>" + HttpUtility.HtmlEncode(anOptItem.OptionName) + "</option>");
                            else
                                aStringBuilder.Append("<option value='" + HttpUtility.HtmlEncode(anOptItem.OptionValue) + "'>" + HttpUtility.HtmlEncode(anOptItem.OptionName) + "</option>");
                        }
                        aStringBuilder.Append("</select>");
                        break;
                    // Writes nothing, so the control cell stays empty for this type while the
                    // label and error cells are still written.
                    case "list":
                        break;
                    // Checkbox items come from DRM_CheckBox for the relevance property. Each box
                    // gets its own name and id, the property name plus a zero-based index. Every
                    // ticked box therefore posts as a separate field.
                    case "checkbox":
                        List<DRM_CheckBox.CheckBoxItem> ListCBitem = DRM_CheckBox.GetCheckBoxItems(obj, displayItem.RelevancePropertyName);
                        int checkBoxIndex = 0;
                        foreach (DRM_CheckBox.CheckBoxItem anOptItem in ListCBitem)
                        {
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + checkBoxIndex + "' type='checkbox'  id='" + displayItem.PropertyName + checkBoxIndex + "'");
                            // A box is ticked when its value equals one of the comma-separated
                            // parts of DisplayValue. With DisplayValue "2,5", property Tags and
                            // items 1, 2, 5, boxes Tags1 and Tags2 are ticked. A part written " 5"
                            // with a space would not match, and a null DisplayValue makes Split
                            // throw.
                            aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(anOptItem.ItemValue) + "'" + (displayItem.DisplayValue.Split(',').Contains(anOptItem.ItemValue) ? " checked='checked'" : "") + "/>" + HttpUtility.HtmlEncode(anOptItem.ItemName));
                            checkBoxIndex++;
                        }
                        break;
                    // Radio buttons share one name so that at most one value posts, while their
                    // ids carry the index to stay distinct. Items come from the same helper as the
                    // checkbox case.
                    case "radio":
                        List<DRM_CheckBox.CheckBoxItem> ListCBitem2 = DRM_CheckBox.GetCheckBoxItems(obj, displayItem.RelevancePropertyName);
                        int radioIndex = 0;
                        foreach (DRM_CheckBox.CheckBoxItem anOptItem in ListCBitem2)
                        {
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' type='Radio'  id='" + displayItem.PropertyName + radioIndex + "'");
                            // A button is checked when its item value equals the whole
                            // DisplayValue string.
                            aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(anOptItem.ItemValue) + "'" + (anOptItem.ItemValue == displayItem.DisplayValue ? " checked='checked'" : "") + "/>" + HttpUtility.HtmlEncode(anOptItem.ItemName));
                            radioIndex++;
                        }
                        break;
                    // Width is applied as a pixel width; the same three-way styling choice as the
                    // other inputs decides the classes.
                    case "password":
                        if (validationItem.IsOK == true)
                        {
                            aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' style='width:" + displayItem.Width + "px'   name='" + displayItem.PropertyName + "' type='password'  id='" + displayItem.PropertyName + "'");
                        }
                        else
                        {
                            if (fStatus == "NewData")
                                aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' style='width:" + displayItem.Width + "px'   name='" + displayItem.PropertyName + "' type='password'  id='" + displayItem.PropertyName + "'");
                            else
                                aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all ui-state-error' style='width:" + displayItem.Width + "px'   name='" + displayItem.PropertyName + "' type='password'  id='" + displayItem.PropertyName + "'");
                        }
                     
                        // The password box is prefilled with the current value, HTML-encoded, so a
                        // form shown again after a failed save keeps what was typed.
                        aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "'/>");
                        break;
                    // Single related-record picker. A hidden input named after the property holds
                    // the related ID, and a span with id s plus the property name shows its name.
                    // The select and clear links are bound by the script from
                    // DRM_DialogForGetIndividualObject.
                    case "individualObject":
                        // Only a failing value on a saved record skips the picker. The else branch
                        // then shows an error-styled plain text box holding the raw value, so the
                        // rejected input stays visible.
                        if (validationItem.IsOK == true || fStatus == "NewData")
                        {
                            aStringBuilder.Append("<div class='" + displayItem.PropertyName + "'>");
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' type='hidden'  id='" + displayItem.PropertyName + "' value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");

                            // For a new record the span carries a notice that this can be handled
                            // once the new data has been created, and no select or clear links are
                            // written.
                            if (fStatus == "NewData")
                            {
                                aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                            }
                            else
                            {
                                // A saved record that is not marked persistent gets the same
                                // notice instead of the picker links.
                                if (isPersistenceObj)
                                {
                                    // Looks up the display name of the related record whose ID is
                                    // the current value, using obj's type to find the table and
                                    // key column.
                                    string selText = _GetRelevancePropertyName(obj, displayItem.RelevancePropertyName, displayItem.DisplayValue);
                                    // When the lookup returns this exact text (roughly "not
                                    // processed or missing matching result"), it is replaced by
                                    // the prompt 请选择 → ("please select →").
                                    if (selText == "没有处理或者缺少配套结果")
                                        selText = "请选择 →";
                                    aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>" + HttpUtility.HtmlEncode(selText) + "</span> ");
                                    // The 选择数据 (select data) and 清除数据 (clear data) links point at
                                    // # and act only through the dialog script appended below.
                                    aStringBuilder.Append("&nbsp;<a href='#' id='get" + displayItem.PropertyName + "' name='get" + displayItem.PropertyName + "' >选择数据</a>");
                                    aStringBuilder.Append("&nbsp;<a href='#' id='clear" + displayItem.PropertyName + "' name='get" + displayItem.PropertyName + "' >清除数据</a>");
                                }
                                else
                                {
                                    aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                                }
                            }
                            aStringBuilder.Append("</div>");
                            // The dialog markup and its script are appended for new and saved
                            // records alike, after the field's wrapper div is closed.
                            string sDiv = DRM_DialogForGetIndividualObject.GetIndividualObjectInputDialog(displayItem.PropertyName, displayItem.DisplayName);
                            aStringBuilder.Append(sDiv);
                            // The script is built from obj, the property name and the relevance
                            // property. It is what ties the get and clear links, the hidden input
                            // and the s-prefixed span together on the client.
                            string sJS = DRM_DialogForGetIndividualObject.GetIndividualObjectJScript(obj, displayItem.PropertyName, displayItem.RelevancePropertyName);
                            aStringBuilder.Append(sJS);
                        }
                        else
                        {
                            // Error fallback: a plain text input with error class and the
                            // property's width, posting the raw value under the same name as the
                            // hidden input would.
                            aStringBuilder.Append("<input  class='text ui-widget-content ui-corner-all ui-state-error' style='width:" + displayItem.Width + "px'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");
                        }
                        break;
                    // Multi-record picker. Unlike individualObject, it ignores the validation
                    // result entirely. Selected IDs are held as one hidden input per ID inside a
                    // div with id multiObjects plus the property name, and names are shown in the
                    // s-prefixed span.
                    case "multiObjects":
                        aStringBuilder.Append("<div class='" + displayItem.PropertyName + "'>");
                        // New records get an empty container and the notice, with no select or
                        // clear links; the dialog and script are still appended after the wrapper.
                        if (fStatus == "NewData")
                        {
                            aStringBuilder.Append("<div  id='multiObjects" + displayItem.PropertyName + "' name='multiObjects" + displayItem.PropertyName + "'>");
                            aStringBuilder.Append("</div>");
                            aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                        }
                        else
                        {
                            if (isPersistenceObj)
                            {
                                // A null or empty value goes to the empty-container branch with
                                // the 请选择 → prompt.
                                if (displayItem.DisplayValue != "" && (displayItem.DisplayValue != null))
                                {
                                    string ObjValues = displayItem.DisplayValue;
                                    // Split on a non-empty string gives at least one element, and
                                    // empty parts from doubled commas are kept and looked up like
                                    // any other ID.
                                    string[] ObjArr = ObjValues.Split(',');
                                    if (ObjArr.Count() > 0)
                                    {
                                        string selText = "";
                                        aStringBuilder.Append("<div  id='multiObjects" + displayItem.PropertyName + "' name='multiObjects" + displayItem.PropertyName + "'>");
                                        for (int i = 0; i < ObjArr.Count(); i++)
                                        {
                                            // Hidden inputs are named after the property plus a
                                            // zero-based index. For example, a value "7,9" on
                                            // property Members gives Members0 holding 7 and
                                            // Members1 holding 9.
                                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + i + "' type='hidden'  id='" + displayItem.PropertyName + i + "'  value='" + HttpUtility.HtmlEncode(ObjArr[i]) + "' />");
                                            // A new instance of obj's first generic type argument
                                            // is created for each ID so the lookup can read that
                                            // type's table. Without a generic argument,
                                            // GetGenericArguments()[0] throws. Activator also
                                            // throws if that type has no public parameterless
                                            // constructor.
                                            object obj2 = System.Activator.CreateInstance(obj.GetType().GetGenericArguments()[0]);
                                            // Each looked-up name is followed by a comma; for two
                                            // IDs whose names are A and B this gives "A,B,". Each
                                            // ID costs one call to the lookup helper.
                                            selText = selText + _GetRelevancePropertyName(obj2, displayItem.RelevancePropertyName, ObjArr[i]) + ",";
                                        }
                                        // Removes the final comma, turning "A,B," into "A,B". The
                                        // string cannot be empty here because the loop ran at
                                        // least once and appended a comma.
                                        selText = selText.Substring(0, selText.Length - 1);
                                        aStringBuilder.Append("</div>");
                                        aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>" + HttpUtility.HtmlEncode(selText) + "</span> ");
                                    }
                                    else
                                    {
                                        aStringBuilder.Append("<div  id='multiObjects" + displayItem.PropertyName + "' name='multiObjects" + displayItem.PropertyName + "'>");
                                        aStringBuilder.Append("</div>");
                                        aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>请选择 →</span> ");
                                    }
                                }
                                else
                                {
                                    aStringBuilder.Append("<div  id='multiObjects" + displayItem.PropertyName + "' name='multiObjects" + displayItem.PropertyName + "'>");
                                    aStringBuilder.Append("</div>");
                                    aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>请选择 →</span> ");
                                }
                                // Select and clear links are written for every saved persistent
                                // record, whether or not any IDs were present.
                                aStringBuilder.Append("&nbsp;<a href='#' id='get" + displayItem.PropertyName + "' name='get" + displayItem.PropertyName + "' >选择数据</a>");
                                aStringBuilder.Append("&nbsp;<a href='#' id='clear" + displayItem.PropertyName + "' name='get" + displayItem.PropertyName + "' >清除数据</a>");
                            }
                            else
                            {
                                aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                            }
                        }
                        aStringBuilder.Append("</div>");
                        // Dialog markup and script come from DRM_DialogForGetColletionOfObject and
                        // are appended for every status, after the outer wrapper div closes.
                        string MultiDialog = DRM_DialogForGetColletionOfObject.GetmultiObjectsInputDialog(displayItem.PropertyName, displayItem.DisplayName);
                        aStringBuilder.Append(MultiDialog);
                        string MultiJS = DRM_DialogForGetColletionOfObject.GetmultiObjectsJScript(obj, displayItem.PropertyName, displayItem.RelevancePropertyName);
                        aStringBuilder.Append(MultiJS);
                        break;
                    // Image attachments. The hidden input keeps the stored value so it posts back
                    // unchanged. Only a saved persistent record gets the widget from
                    // DRM_DialogForIndividualImage, and that widget is keyed by KeyIdValue, not by
                    // the property's own value.
                    case "images":
                        // When validation failed on a saved record, nothing at all is written in
                        // the control cell, leaving only the red message in the next cell.
                        if (validationItem.IsOK == true || fStatus == "NewData")
                        {
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' type='hidden'  id='" + displayItem.PropertyName + "' value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");

                            if (fStatus == "NewData")
                            {
                                aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                            }
                            else
                            {
                                if (isPersistenceObj)
                                {
                                    aStringBuilder.Append(DRM_DialogForIndividualImage.IndividualAttachment(KeyIdValue));
                                }
                                else
                                {
                                    aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                                }
                            }
                        }
                        
                        break;
                    // Same layout and conditions as the images case, but a saved persistent record
                    // gets its widget from DRM_DialogForAttachment, keyed by KeyIdValue.
                    case "files":
                         if (validationItem.IsOK == true || fStatus == "NewData")
                        {
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' type='hidden'  id='" + displayItem.PropertyName + "' value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");

                            if (fStatus == "NewData")
                            {
                                aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                            }
                            else
                            {
                                if (isPersistenceObj)
                                {
                                    string selText = _GetRelevancePropertyName(obj, displayItem.RelevancePropertyName, displayItem.DisplayValue);
                                    // The attachment widget depends only on KeyIdValue; the name
                                    // read into selText is not written to the output.
                                    aStringBuilder.Append(DRM_DialogForAttachment.IndividualAttachment(KeyIdValue));
                                }
                                else
                                {
                                    aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                                }
                            }
                        }
                        break;
                    // Fallback single-line text box for any DisplayType not matched above; Width
                    // is applied as a pixel width.
                    default :
                        if (validationItem.IsOK == true)
                        {
                            aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' style='width:" + displayItem.Width + "px'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                        }
                        else
                        {
                            if (fStatus == "NewData")
                                aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' style='width:" + displayItem.Width + "px'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                            else
                                aStringBuilder.Append("<input  class='text ui-widget-content ui-corner-all ui-state-error' style='width:" + displayItem.Width + "px'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "'");
                        }
                       aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");
                        break;
                                 
                }
               
                // Closes the control cell; the third cell holds the validation message.
                aStringBuilder.Append("</td>");
                aStringBuilder.Append("<td>");
                // The red message appears only for a failing value on a saved record, matching the
                // rule that new records show no error styling.
                if (validationItem.IsOK == false&&fStatus!="NewData")
                {
                    // ErrorMessage is inserted as given, without HTML encoding.
                    aStringBuilder.Append("<span style='color: #FF0000;'>" + validationItem.ErrorMessage + "</span>");
                }

                aStringBuilder.Append("</td>");
                aStringBuilder.Append("</tr>");
                // A 1px grey row spanning all three columns separates this field from the next
                // one.
                aStringBuilder.Append("<tr style='background-color:#CCCCCC; height:1px'><td colspan='3'></td></tr>");
            }
            //=================================密码的第二次校验==================================
            if (validationItem.BusinessRegulation == "两次校验")
            {
                // Repeat-entry row for the rule text 两次校验 (two-pass check), labelled 请重复 ("please
                // repeat") plus the display name. Its password box is named Repeat plus the
                // property name, so the posted form carries both values for comparison.
                aStringBuilder.Append("<tr><td align='right'>请重复" + displayItem.DisplayName + "：</td>");
                aStringBuilder.Append("<td align='left'>");
                // Uses the item's Width as pixels, like the main password box, and always plain
                // styling regardless of validation state.
                aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' style='width:" + displayItem.Width + "px'   name='Repeat" + displayItem.PropertyName + "' type='password'  id='Repeat" + displayItem.PropertyName + "'");
                // Prefilled with the same encoded value as the main field, so both boxes match
                // when the form is shown again.
                aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "'/>");
                aStringBuilder.Append("</td>");
                aStringBuilder.Append("<td>");
                aStringBuilder.Append("</td></tr>");
            }

            // The result may be empty, one field row with its separator, or those rows followed by
            // the repeat row.
            return aStringBuilder.ToString();
        }

        /// <summary>
        /// Resolves an ID to a readable value. The mapper, initialised from relObject, supplies the
        /// table name and primary key column. The SQL tool then reads propertyName from the row
        /// whose key equals IDValue. Callers pass either the edited object or a newly created
        /// instance of a collection's item type.
        /// </summary>
        private static string _GetRelevancePropertyName(object relObject, string propertyName, string IDValue)
        {
            RelevanceParameterMapper aRPM = new RelevanceParameterMapper();
            // Initializer must run before PrimaryKeyName and DbTableName are read, since both come
            // from it.
            aRPM.Initializer(relObject);
            string sPrimaryKeyName = aRPM.PrimaryKeyName;
            string sTableName = aRPM.DbTableName;
            SimpleSqlServerUtilitiesTool uit = new SimpleSqlServerUtilitiesTool();
            // Each call creates a new mapper and SQL tool, so a multiObjects field with n IDs
            // makes n separate calls per render.
            return uit.GetObjectNameByID(sPrimaryKeyName, IDValue, sTableName, propertyName);
        }



        /// <summary>
        /// A variant of GetSingleInput with cases only for textarea, datetime, individualObject and
        /// multiObjects. Every other type, including bool, option, checkbox, radio, password,
        /// images, files and list, renders as a plain text box. The label, error cell, separator
        /// and repeat-entry row follow the same rules as in GetSingleInput.
        /// </summary>
        public static string GetSingleInputBySale(object obj, FacadeItem displayItem, ValidationItem validationItem, string fStatus, bool isPersistenceObj, string KeyIdValue)
        {
            StringBuilder aStringBuilder = new StringBuilder();

            if (displayItem.IsDisplay)
            {
                aStringBuilder.Append("<tr><td align='right' valign='top' >" + displayItem.DisplayName + "：</td>");
                aStringBuilder.Append("<td align='left'>");
                switch (displayItem.DisplayType)
                {
                    // Same markup and three-way styling as the textarea case of GetSingleInput,
                    // with Width and Height as cols and rows.
                    case "textarea":
                        if (validationItem.IsOK == true)
                        {
                            aStringBuilder.Append("<textarea class='text ui-widget-content ui-corner-all' cols='" + displayItem.Width + "' rows='" + displayItem.Height + "'  name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                        }
                        else
                        {
                            if (fStatus == "NewData")
                                aStringBuilder.Append("<textarea class='text ui-widget-content ui-corner-all' cols='" + displayItem.Width + "' rows='" + displayItem.Height + "'  name='" + displayItem.PropertyName + "'  id='" + displayItem.PropertyName + "'>");
                            else
                                aStringBuilder.Append("<textarea  class='text ui-widget-content ui-corner-all ui-state-error' style='background-color: #FFFFCC' cols='" + displayItem.Width + "' rows='" + displayItem.Height + "' name='" + displayItem.PropertyName + "' id='" + displayItem.PropertyName + "'>");
                        }
                        aStringBuilder.Append(HttpUtility.HtmlEncode(displayItem.DisplayValue) + "</textarea>");
                        break;
                    // Same datepicker script and input as in GetSingleInput; the script binds by
                    // id once the document is ready.
                    case "datetime":
                        aStringBuilder.Append("<script>");
                        aStringBuilder.Append("$(function(){$( '#" + displayItem.PropertyName + "' ).datepicker({");
                        aStringBuilder.Append("showOn:'button',buttonImage: '../Content/Images/calendar.gif',buttonImageOnly: true,dateFormat:'yy-mm-dd'");
                        aStringBuilder.Append("});});");
                        aStringBuilder.Append("</script>");
                        if (validationItem.IsOK == true)
                        {
                            aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                        }
                        else
                        {
                            if (fStatus == "NewData")
                                aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                            else
                                aStringBuilder.Append("<input  class='text ui-widget-content ui-corner-all ui-state-error' style='background-color: #FFFFCC'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                        }
                        aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");
                        break;
                    // Matches the individualObject case of GetSingleInput: a picker unless the
                    // value failed on a saved record, then an error-styled text box.
                    case "individualObject":
                        if (validationItem.IsOK == true || fStatus == "NewData")
                        {
                            aStringBuilder.Append("<div class='" + displayItem.PropertyName + "'>");
                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + "' type='hidden'  id='" + displayItem.PropertyName + "' value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");

                            if (fStatus == "NewData")
                            {
                                aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                            }
                            else
                            {
                                if (isPersistenceObj)
                                {
                                    // One database lookup for the related record's name; the same
                                    // sentinel text is swapped for the 请选择 → prompt.
                                    string selText = _GetRelevancePropertyName(obj, displayItem.RelevancePropertyName, displayItem.DisplayValue);
                                    if (selText == "没有处理或者缺少配套结果")
                                        selText = "请选择 →";
                                    aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>" + HttpUtility.HtmlEncode(selText) + "</span> ");
                                    aStringBuilder.Append("&nbsp;<a href='#' id='get" + displayItem.PropertyName + "' name='get" + displayItem.PropertyName + "' >选择数据</a>");
                                    aStringBuilder.Append("&nbsp;<a href='#' id='clear" + displayItem.PropertyName + "' name='get" + displayItem.PropertyName + "' >清除数据</a>");
                                }
                                else
                                {
                                    aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                                }
                            }
                            aStringBuilder.Append("</div>");
                            string sDiv = DRM_DialogForGetIndividualObject.GetIndividualObjectInputDialog(displayItem.PropertyName, displayItem.DisplayName);
                            aStringBuilder.Append(sDiv);
                            string sJS = DRM_DialogForGetIndividualObject.GetIndividualObjectJScript(obj, displayItem.PropertyName, displayItem.RelevancePropertyName);
                            aStringBuilder.Append(sJS);
                        }
                        else
                        {
                            aStringBuilder.Append("<input  class='text ui-widget-content ui-corner-all ui-state-error' style='width:" + displayItem.Width + "px'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");
                        }
                        break;
                    // Matches the multiObjects case of GetSingleInput, including ignoring the
                    // validation result and writing one indexed hidden input per ID.
                    case "multiObjects":
                        aStringBuilder.Append("<div class='" + displayItem.PropertyName + "'>");
                        if (fStatus == "NewData")
                        {
                            aStringBuilder.Append("<div  id='multiObjects" + displayItem.PropertyName + "' name='multiObjects" + displayItem.PropertyName + "'>");
                            aStringBuilder.Append("</div>");
                            aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                        }
                        else
                        {
                            if (isPersistenceObj)
                            {
                                if (displayItem.DisplayValue != "" && (displayItem.DisplayValue != null))
                                {
                                    string ObjValues = displayItem.DisplayValue;
                                    string[] ObjArr = ObjValues.Split(',');
                                    if (ObjArr.Count() > 0)
                                    {
                                        string selText = "";
                                        aStringBuilder.Append("<div  id='multiObjects" + displayItem.PropertyName + "' name='multiObjects" + displayItem.PropertyName + "'>");
                                        for (int i = 0; i < ObjArr.Count(); i++)
                                        {
                                            aStringBuilder.Append("<input name='" + displayItem.PropertyName + i + "' type='hidden'  id='" + displayItem.PropertyName + i + "'  value='" + HttpUtility.HtmlEncode(ObjArr[i]) + "' />");
                                            // Same requirement as in GetSingleInput: obj must be a
                                            // generic type whose first type argument can be
                                            // created without constructor arguments.
                                            object obj2 = System.Activator.CreateInstance(obj.GetType().GetGenericArguments()[0]);
                                            selText = selText + _GetRelevancePropertyName(obj2, displayItem.RelevancePropertyName, ObjArr[i]) + ",";
                                        }
                                        // Strips the trailing comma from the joined names, for
                                        // example "A,B," becoming "A,B".
                                        selText = selText.Substring(0, selText.Length - 1);
                                        aStringBuilder.Append("</div>");
                                        aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>" + HttpUtility.HtmlEncode(selText) + "</span> ");
                                    }
                                    else
                                    {
                                        aStringBuilder.Append("<div  id='multiObjects" + displayItem.PropertyName + "' name='multiObjects" + displayItem.PropertyName + "'>");
                                        aStringBuilder.Append("</div>");
                                        aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>请选择 →</span> ");
                                    }
                                }
                                else
                                {
                                    aStringBuilder.Append("<div  id='multiObjects" + displayItem.PropertyName + "' name='multiObjects" + displayItem.PropertyName + "'>");
                                    aStringBuilder.Append("</div>");
                                    aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>请选择 →</span> ");
                                }
                                aStringBuilder.Append("&nbsp;<a href='#' id='get" + displayItem.PropertyName + "' name='get" + displayItem.PropertyName + "' >选择数据</a>");
                                aStringBuilder.Append("&nbsp;<a href='#' id='clear" + displayItem.PropertyName + "' name='get" + displayItem.PropertyName + "' >清除数据</a>");
                            }
                            else
                            {
                                aStringBuilder.Append("<span id='s" + displayItem.PropertyName + "' name='s" + displayItem.PropertyName + "'>新建数据完成后才能处理。</span> ");
                            }
                        }
                        aStringBuilder.Append("</div>");
                        string MultiDialog = DRM_DialogForGetColletionOfObject.GetmultiObjectsInputDialog(displayItem.PropertyName, displayItem.DisplayName);
                        aStringBuilder.Append(MultiDialog);
                        string MultiJS = DRM_DialogForGetColletionOfObject.GetmultiObjectsJScript(obj, displayItem.PropertyName, displayItem.RelevancePropertyName);
                        aStringBuilder.Append(MultiJS);
                        break;
                    // Folds the two passing conditions into one test, which gives the same styling
                    // as the nested form in GetSingleInput. A password type lands here and is
                    // rendered with type='text'.
                    default:
                        if (validationItem.IsOK == true || fStatus == "NewData")
                        {
                            aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' style='width:" + displayItem.Width + "px'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "' ");
                        }
                        else
                        {
                            aStringBuilder.Append("<input  class='text ui-widget-content ui-corner-all ui-state-error' style='width:" + displayItem.Width + "px'  name='" + displayItem.PropertyName + "' type='text'  id='" + displayItem.PropertyName + "'");
                        }
                        aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "' />");
                        break;

                }

                aStringBuilder.Append("</td>");
                aStringBuilder.Append("<td>");
                // The red message appears only for a failing value on a saved record, as in
                // GetSingleInput.
                if (validationItem.IsOK == false && fStatus != "NewData")
                {
                    aStringBuilder.Append("<span style='color: #FF0000;'>" + validationItem.ErrorMessage + "</span>");
                }

                aStringBuilder.Append("</td>");
                aStringBuilder.Append("</tr>");
                aStringBuilder.Append("<tr style='background-color:#CCCCCC; height:1px'><td colspan='3'></td></tr>");
            }
            //=================================密码的第二次校验==================================
            if (validationItem.BusinessRegulation == "两次校验")
            {
                // Same repeat-entry row as in GetSingleInput, written even when the item itself is
                // hidden.
                aStringBuilder.Append("<tr><td align='right'>请重复" + displayItem.DisplayName + "：</td>");
                aStringBuilder.Append("<td align='left'>");
                aStringBuilder.Append("<input class='text ui-widget-content ui-corner-all' style='width:" + displayItem.Width + "px'   name='Repeat" + displayItem.PropertyName + "' type='password'  id='Repeat" + displayItem.PropertyName + "'");
                aStringBuilder.Append("value='" + HttpUtility.HtmlEncode(displayItem.DisplayValue) + "'/>");
                aStringBuilder.Append("</td>");
                aStringBuilder.Append("<td>");
                aStringBuilder.Append("</td></tr>");
            }

            // Returns the accumulated rows, or an empty string when nothing applied.
            return aStringBuilder.ToString();
        }
    }
}
