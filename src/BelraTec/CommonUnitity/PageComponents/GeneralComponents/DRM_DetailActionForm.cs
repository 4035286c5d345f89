/*
 * Builds the HTML for a form that shows one model object. The form has a title and posts to
 * ../ControllerName/ViewName. GetHtmlContent needs FormTitle, ControllerName, ViewName and
 * CurrentPage set before it is called. It stores the finished markup in HtmlContent and also
 * returns it. For each facade item of the model it finds the model property with the same name,
 * and DRM_SingleLineDisplay renders that item together with the validation item at the same index
 * and the facade status. After the form it adds a short jQuery script that styles the submit area.
 */
using System;
using System.Linq;
using System.Web;

using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using System.Text;
using System.Reflection;
using DRMIS_CommonServiceUltilities.DomainModelsValidationRules;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// Generate DetailActionForm
    /// </summary>
    public class DRM_DetailActionForm
    {
        public string FormTitle { get; set; }
        public string ControllerName { get; set; }
        public string ViewName { get; set; }
        public string CurrentPage { get; set; }
        public string HtmlContent { get; set; }

        /// <summary>
        /// Get HTML content string get model name object.
        /// </summary>
        /// <param name="obj">model name</param>
        /// <returns>Html content string</returns>
        public string GetHtmlContent(Object obj)
        {            
            // The facade and validation containers are both built from the same object, and the
            // loop below reads them in step by index.
            FacadeContainner objFC = new FacadeContainner(obj);
            ValidationContainer VC = new ValidationContainer(obj);        
            string controllerName = ControllerName;
            var viewName = ViewName;
            var searchObj = CurrentPage; 
            var strHTML = new StringBuilder();
            strHTML.Append("<div class='DRMForm'>");
            strHTML.Append("<h3>"+ FormTitle +"</h3><hr>");
            // The form name, id and action all come from ViewName, so the post goes to
            // ../ControllerName/ViewName.
            strHTML.Append("<form name='" + viewName + "', action='../" + controllerName + "/" + viewName +"', method='post' ,id='" + viewName + "'>");
            // This hidden field sends the fixed "DetailData" status back with the post.
            strHTML.Append("<input name='actionFormStatus' type='hidden'  id='actionFormStatus' value='" + _ActionFormStaus + "'/>");
            // CurrentPage is sent back as CurrentPageNumber, so the handler receiving the post can
            // return to the same page of a list.
            strHTML.Append("<input name='CurrentPageNumber' type='hidden' id='CurrentPageNumber' value='" + searchObj + "' />");
            strHTML.Append("<table>");
            // ValidationItems is read with the same index i, so it must hold at least as many
            // entries as FacadeItems, in the same order.
            for (int i = 0; i < objFC.FacadeItems.Count; i++)
            {
                Object tmpObj;
                PropertyInfo[] PIs = obj.GetType().GetProperties();                
                // First() throws InvalidOperationException when no public property of the model
                // has the facade item's PropertyName.
                PropertyInfo propertyInfo = PIs.Where(sp => sp.Name == objFC.FacadeItems[i].PropertyName)
                    .First();                
                // A fresh instance is made only for items that have a RelevancePropertyName.
                // Activator.CreateInstance needs the property type to have a parameterless
                // constructor. For every other item the renderer gets null.
                if (propertyInfo != null && objFC.FacadeItems[i].RelevancePropertyName != null)
                    tmpObj = Activator.CreateInstance(propertyInfo.PropertyType);
                else
                    tmpObj = null;
                strHTML.Append(DRM_SingleLineDisplay.GetSingleDisplay(tmpObj, objFC.FacadeItems[i], VC.ValidationItems[i], objFC.FacadeStatus));
            }
            strHTML.Append("</table>");
            strHTML.Append("<hr>");
            strHTML.Append("<div class='Submit'>");
            // The click handler calls InputStatus, which is defined in the script appended after
            // the form.
            strHTML.Append(" &nbsp; <input id='btnSave' onclick='InputStatus();' type='submit' value=' 确认 ' />&nbsp;");
            strHTML.Append("</div><br>");
            strHTML.Append("</form></div>");
            strHTML.Append(_GetJScriptContent());
            HtmlContent = strHTML.ToString();
            return HtmlContent;
        }

        /// <summary>
        /// Returns the script block added after the form. InputStatus sets the element with id
        /// OperationStatus to 'n0', so that element must exist elsewhere on the page. On document
        /// ready, the buttons, submit inputs and links inside .Submit become jQuery UI buttons, and
        /// those links cancel their own navigation.
        /// </summary>
        private string _GetJScriptContent()
        {
            StringBuilder sbSelectedOperationJScript = new StringBuilder();
            sbSelectedOperationJScript.Append("<script  language='javascript' type='text/javascript'> ");
            sbSelectedOperationJScript.Append("function InputStatus() {$('#OperationStatus').val('n0');}");
            sbSelectedOperationJScript.Append("$(function () {");
            sbSelectedOperationJScript.Append("$('button, input:submit, a', '.Submit').button();");
            sbSelectedOperationJScript.Append("$('button, input:reset, a', '.Submit').button();");
            sbSelectedOperationJScript.Append("$('a', '.Submit').click(function () { return false; });");
            sbSelectedOperationJScript.Append("});");
            sbSelectedOperationJScript.Append("</script>");      
            return sbSelectedOperationJScript.ToString();
        }
        /// <summary>
        /// Written into the hidden actionFormStatus field of every form built here.
        /// </summary>
        private string _ActionFormStaus = "DetailData";
    }
}
