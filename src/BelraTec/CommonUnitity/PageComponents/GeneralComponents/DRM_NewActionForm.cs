/*
 * Builds the HTML of a create form for an entity and stores it in HtmlContent. The constructor
 * sets the form status to "newData" and then builds the markup in one pass. For each facade item,
 * it finds the entity property with the same name by reflection and picks a start value. It passes
 * that value, with the validation item at the same index, to DRM_SingleLineInput.GetSingleInput
 * and appends the returned row. The form then gets save and reset buttons and a script block.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonServiceUltilities.DomainModelsValidationRules;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// 新建信息表单。新建一个objEntity 实体的Html 表单。
    /// </summary>
    public class DRM_NewActionForm
    {
        /// <summary>
        /// HTML 内容
        /// </summary>
        public string HtmlContent;
        /// <summary>
        /// Set only by the constructor; its value is written into the hidden actionFormStatus
        /// field, so the posted action sees "newData".
        /// </summary>
        private string _ActionFormStaus 
        {
            get;
            set;
        }

        public DRM_NewActionForm(object obj, string formTitle, string controllerName, string viewName, FacadeContainner objFC, ValidationContainer objVC)        
        {
            this._ActionFormStaus = "newData";
            // The status must be assigned before this call, because _SetHtmlContent reads it while
            // building the hidden field.
            this._SetHtmlContent(obj, formTitle, controllerName, viewName, objFC, objVC);
        }

        private void _SetHtmlContent(object obj, string formTitle, string controllerName, string viewName, FacadeContainner objFC, ValidationContainer objVC)
        {
            #region 前期准备：数据类型的定义

            StringBuilder sbHtmlContent;
            object valueObject;
            System.Reflection.PropertyInfo pInfo;
            string htmlInput;
            #endregion

            sbHtmlContent = new StringBuilder(); 
            sbHtmlContent.Append("<div class='DRMForm'>");
            //form名称
            sbHtmlContent.Append("<h3>" + formTitle + "</h3><hr>");
            //<form名称>
            sbHtmlContent.Append("<form name='"+viewName+"', action='../" + controllerName + "/" + viewName + "', method='post' ,id='" + viewName + "'>");
            // Whatever handles the post receives the status as an ordinary form value named
            // actionFormStatus.
            sbHtmlContent.Append("<input name='actionFormStatus' type='hidden'  id='actionFormStatus' value='" + this._ActionFormStaus + "'/>");

            #region 内容主体
            sbHtmlContent.Append("<table>");
            //单项的遍历
            for (int i = 0; i < objFC.FacadeItems.Count; i++)
            {
                // Reset on every pass, so a value picked for one facade item never carries over to
                // the next.
                valueObject = new object();

                // Reflection runs once per facade item; the same property list is rebuilt on each
                // pass.
                System.Reflection.PropertyInfo[] propertyInfos = obj.GetType().GetProperties();
                // First throws InvalidOperationException when no property has the facade item's
                // PropertyName, so every facade item must name a real property of obj.
                pInfo = propertyInfos.Where(sp => sp.Name == objFC.FacadeItems[i].PropertyName).First();

                if (pInfo != null)
                {
                    if (objFC.FacadeItems[i].RelevancePropertyName != null)
                    { 
                        // Items with a related property get a fresh default instance of the
                        // property type, which needs a public parameterless constructor or a value
                        // type; all other items get null.
                        valueObject = Activator.CreateInstance(pInfo.PropertyType);                                           
                    }
                    else
                    {
                        valueObject = null; 
                    }
                } 

                // Validation items are matched to facade items by position, so ValidationItems
                // needs at least as many entries as FacadeItems.
                htmlInput = DRM_SingleLineInput.GetSingleInput(valueObject,objFC.FacadeItems[i], objVC.ValidationItems[i], objFC.FacadeStatus, false, "");
                sbHtmlContent.Append(htmlInput);
            }
            //遍历结束：SingleInput 拥有构建name 的能力：
            #endregion

            sbHtmlContent.Append("</table>");
            sbHtmlContent.Append("<hr>");
            sbHtmlContent.Append("<div class='Submit'>");
            // The click handler runs before the browser submits the form.
            sbHtmlContent.Append(" &nbsp; <input id='btnSave' onclick='InputStatus();' type='submit' value=' 确认 ' />&nbsp;");
            sbHtmlContent.Append("<input id='btnReset' type='reset' value=' 重置 '/>");
            sbHtmlContent.Append("</div><br>");
            sbHtmlContent.Append("</form></div>");
            //--<form>
            sbHtmlContent.Append(this._GetJScriptContent());
            // HtmlContent is filled only here, after every part, including the script, has been
            // appended.
            this.HtmlContent = sbHtmlContent.ToString();
        }

        /// <summary>
        /// Returns a fixed script that does not depend on the form being built.
        /// </summary>
        private string _GetJScriptContent()
        {
            StringBuilder sbScript = new StringBuilder();
            sbScript.Append("<script  language='javascript' type='text/javascript'> ");
            // On save, writes 'n0' into the element whose id is OperationStatus.
            sbScript.Append("function InputStatus() {$('#OperationStatus').val('n0');}");
            sbScript.Append("$(function () {");
            // Applies the jQuery UI button style to buttons, submit inputs and links inside
            // .Submit; the next line does the same for reset inputs.
            sbScript.Append("$('button, input:submit, a', '.Submit').button();");
            sbScript.Append("$('button, input:reset, a', '.Submit').button();");
            // Links inside .Submit return false, which cancels their navigation.
            sbScript.Append("$('a', '.Submit').click(function () { return false; });");
            sbScript.Append("});");
            sbScript.Append("</script>");
            return sbScript.ToString();
        }
    }
}
