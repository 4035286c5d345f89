/*
 * Produces the two halves of a jQuery UI picker for choosing one related record.
 * GetIndividualObjectInputDialog emits the dialog markup: a keyword box, a search link and an
 * empty radio container, each with an id ending in idName. GetIndividualObjectJScript emits the
 * script that drives it. Both must be given the same idName, and the page must also contain
 * #get{idName}, #clear{idName}, the value input #{idName} and the label #s{idName}. A search posts
 * synchronously to SimpleCommonModel/GetSimpleCommonModels, using the table and key names from the
 * model's ORM mapping. The returned records become radio buttons and are cached in a global
 * variable per idName. Confirming the dialog copies the chosen ObjectID into #{idName} and its
 * ObjectName into #s{idName}.
 */
using System;
using System.Linq;
using System.Web;


using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using System.Text;
using DRMIS_CommonBusinessEntities.JobAndResponsibility.Common;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// Holds only static methods. The names of the generated elements and functions all include
    /// idName, so several pickers can share one page.
    /// </summary>
    public class DRM_DialogForGetIndividualObject
    {
        /// <summary>
        /// radio input form
        /// </summary>
        public static string GetIndividualObjectInputDialog(string idName, string diplayName)
        {
            // Every element id here ends in idName. The script from GetIndividualObjectJScript
            // finds the elements by those exact ids.
            StringBuilder sbDialogObject = new StringBuilder();
            // The class 'dialog-'+idName is the selector the script uses to turn the dialog's
            // links into jQuery UI buttons.
            sbDialogObject.Append("\n\n<div id='dialog-" + idName + "' title='请选择：" + diplayName + "' class='dialog-" + idName + "'>");
            // This div shows the search hint, and updateTips replaces its text when a search finds
            // nothing.
            sbDialogObject.Append("\n<br><div name='validateTips" + idName + "' id='validateTips" + idName + "'>请输入" + diplayName + "名字进行查找。</div><hr>");
            sbDialogObject.Append("\n    <table>");
            sbDialogObject.Append("\n        <tr>");
            sbDialogObject.Append("\n\t        <td align='right'><label for='UserName'>请输入：</label></td>");
            // The search click handler reads this box, so its id must stay 'searchKeyWord'+idName.
            sbDialogObject.Append("\n\t        <td><input type='text' name='searchKeyWord" + idName + "' id='searchKeyWord" + idName + "' class='text ui-widget-content ui-corner-all' size='15' />");
            sbDialogObject.Append("\n          &nbsp;<a href='#' id='search" + idName + "' name='search" + idName + "' >查找</a>");
            sbDialogObject.Append("\n         </td>");
            sbDialogObject.Append("\n        </tr>");
            sbDialogObject.Append("\n        <tr>");
            sbDialogObject.Append("\n\t        <td align='right' valign='top'><label for='Password'>请选择：</label></td>");
            sbDialogObject.Append("\n\t        <td>");
            // The search function empties this div and fills it with one radio button per returned
            // record.
            sbDialogObject.Append("\n                <div name='radio" + idName + "' id='radio" + idName + "'></div>");
            sbDialogObject.Append("\n         </td>");
            sbDialogObject.Append("\n        </tr>");
            sbDialogObject.Append("\n    </table>");
            sbDialogObject.Append("\n</div>");
            return sbDialogObject.ToString();
        }

        /// <summary>
        /// The dialog markup must already be in the document when this script runs. The tips lookup
        /// and the dialog setup run at once, not on document ready.
        /// </summary>
        public static string GetIndividualObjectJScript(Object obj, string idName, string relProperty)
        {  
            // The mapper, set up from the model object, supplies the table name and primary key
            // that are sent with each search.
            FieldsParameterMapper FDM = new FieldsParameterMapper();
            FDM.Initializer(obj);
            string controllerURL = "SimpleCommonModel/GetSimpleCommonModels";
            string tableName = FDM.DbTableName;
            string keyName = FDM.PrimaryKeyName;
            // The related property name is sent as the column whose value is shown next to each
            // radio button.
            string displayName = relProperty;
            StringBuilder sbInitUploadDialog = new StringBuilder();
            sbInitUploadDialog.Append("\n<script type=\"text/javascript\">\n");
            // This global holds the records of the last search. It stays null when a search
            // returns none, which is how checkRadio detects an empty result.
            sbInitUploadDialog.Append("\nvar simpleCommonModelsJson"+idName+" = null;");
            // For idName "Dept" these names become selectByRadioDept, getRadioDept and radioDept.
            // selectByRadioDept is also the name attribute of the generated radio buttons.
            string SelectByRadio = "selectByRadio"+idName;
            string GetJSONRadio = "getRadio"+idName;
            string RadioDiv = "radio"+idName;
            sbInitUploadDialog.Append(_GetCheckedRadioValue(SelectByRadio,idName));
            sbInitUploadDialog.Append(_GetJsonRadioValue(GetJSONRadio, RadioDiv, idName));
            sbInitUploadDialog.Append("\n $(function() {");
            sbInitUploadDialog.Append("\n     $( 'button, input:submit, a', '."+ idName +"' ).button();");
            sbInitUploadDialog.Append("\n     $( 'button, input:submit, a', '.dialog-"+ idName +"').button();        ");
            // The dialog is created with autoOpen false, so clicking #get{idName} is the only way
            // this script opens it.
            sbInitUploadDialog.Append("\n     $( '#get" + idName + "' ).click(function() { $('#dialog-"+ idName +"').dialog('open'); });");
            // Clear empties the stored value and puts the placeholder text back in the #s{idName}
            // label.
            sbInitUploadDialog.Append("\n     $( '#clear" + idName + "' ).click(function() {");
            sbInitUploadDialog.Append("\n        $('#"+idName+"').attr('value','');  ");
            sbInitUploadDialog.Append("\n        document.getElementById('s"+idName+"').innerHTML = '请选择 →';  ");
            sbInitUploadDialog.Append("\n        });");
            sbInitUploadDialog.Append("\n     $( '#search" + idName + "' ).click(function() { ");
            sbInitUploadDialog.Append("\n        searchKeyWord=$('#searchKeyWord" + idName + "').val();");
            // The table, key and display names are placed in single-quoted JavaScript literals,
            // while the keyword is passed as a variable.
            sbInitUploadDialog.Append(GetJSONRadio+"('" + controllerURL + "','"+tableName+"','"+keyName+"','"+displayName+"',searchKeyWord); ");
            sbInitUploadDialog.Append("\n        });");
            sbInitUploadDialog.Append("\n     $('#dialog:ui-dialog').dialog('destroy');");
            sbInitUploadDialog.Append("\n }); ");
            // Runs immediately, outside the ready handler, so #validateTips{idName} must already
            // exist or the jQuery set will be empty.
            sbInitUploadDialog.Append("\n var tips"+idName+" = $('#validateTips" + idName + "');");
            sbInitUploadDialog.Append("\n function updateTips"+idName+"(t) { ");
            sbInitUploadDialog.Append("\n tips"+idName+".text(t); ");
            sbInitUploadDialog.Append("\n } ");
            // Returns false and shows the no-data message when the last search left the cache
            // null.
            sbInitUploadDialog.Append("\n function checkRadio"+idName+"(radioObject) { ");
            sbInitUploadDialog.Append("\n 	if (null==radioObject) { ");
            sbInitUploadDialog.Append("\n 		updateTips"+idName+"('无符合检索条件的数据，重新检索或取消选择。'); ");
            sbInitUploadDialog.Append("\n 		return false; ");
            sbInitUploadDialog.Append("\n 	} else { ");
            sbInitUploadDialog.Append("\n 		return true; ");
            sbInitUploadDialog.Append("\n 	} ");
            sbInitUploadDialog.Append("\n } ");
            sbInitUploadDialog.Append("\n$('#dialog-"+ idName +"').dialog({          ");
            sbInitUploadDialog.Append("\n	autoOpen: false,");
            sbInitUploadDialog.Append("\n	resizable: true,");
            sbInitUploadDialog.Append("\n	height: 370,");
            sbInitUploadDialog.Append("\n	width: 330,");
            sbInitUploadDialog.Append("\n	modal: true,");
            sbInitUploadDialog.Append("\n	buttons: {");
            sbInitUploadDialog.Append("\n		'确定': function () {");
            // The dialog closes only when the check passes; otherwise it stays open with the tip
            // showing.
            sbInitUploadDialog.Append("\n         var validro=true; ");
            sbInitUploadDialog.Append("\n         validro=checkRadio"+idName+"(simpleCommonModelsJson"+idName+"); ");
            sbInitUploadDialog.Append("\n         if(validro) { ");
            // The value is an empty string when no radio is checked.
            sbInitUploadDialog.Append("\n             var valradio = "+SelectByRadio+"();");
            sbInitUploadDialog.Append("\n             var valradioName = "+SelectByRadio+"Content(valradio);");
            sbInitUploadDialog.Append("\n             $('#"+idName+"').attr('value',valradio);");
            // No checked radio means no matching ObjectID, so the name is empty and the label
            // falls back to the placeholder.
            sbInitUploadDialog.Append("\n             if(valradioName=='') ");
            sbInitUploadDialog.Append("\n                valradioName='请选择 →';");
            sbInitUploadDialog.Append("\n             $('#s" + idName + "').text(valradioName);");
            sbInitUploadDialog.Append("\n    			$(this).dialog('close');");
            sbInitUploadDialog.Append("\n         }");
            sbInitUploadDialog.Append("\n		},");
            sbInitUploadDialog.Append("\n		'取消': function () {");
            sbInitUploadDialog.Append("\n			$(this).dialog('close');");
            sbInitUploadDialog.Append("\n		}");
            sbInitUploadDialog.Append("\n	}");
            sbInitUploadDialog.Append("\n});");
            sbInitUploadDialog.Append("\n</script>");
            return sbInitUploadDialog.ToString();
        }

        /// <summary>
        /// Emits two JavaScript functions. The first returns the value of the checked radio whose
        /// name is radioName. The second maps an ObjectID to its ObjectName using the cached search
        /// results.
        /// </summary>
        private static string _GetCheckedRadioValue(string radioName, string idName)
        {
            StringBuilder sbGetCheckedRadioValue = new StringBuilder();
            sbGetCheckedRadioValue.Append("\n function "+radioName+"() {");
            // document.all.item returns nothing when no element has this name, and the function
            // then returns undefined.
            sbGetCheckedRadioValue.Append("\n           var row = document.all.item('"+radioName+"');");
            sbGetCheckedRadioValue.Append("\n             if ( null == row )");
            sbGetCheckedRadioValue.Append("\n                   return;");
            // document.all.item gives the radio itself when only one has this name, and a collection when several do.
            sbGetCheckedRadioValue.Append("\n             if (row.length == undefined) row = [row];");
            sbGetCheckedRadioValue.Append("\n             var selectValue = '';");
            sbGetCheckedRadioValue.Append("\n             if (row.length > 0)");
            sbGetCheckedRadioValue.Append("\n             {");
            sbGetCheckedRadioValue.Append("\n                 for (var i = 0; i < row.length; i++) {");
            sbGetCheckedRadioValue.Append("\n                     if(row[i].checked == true)");
            sbGetCheckedRadioValue.Append("\n                     {");
            sbGetCheckedRadioValue.Append("\n                       selectValue = row[i].value;");
            sbGetCheckedRadioValue.Append("\n                       break;");
            sbGetCheckedRadioValue.Append("\n                     }");
            sbGetCheckedRadioValue.Append("\n                 }");
            sbGetCheckedRadioValue.Append("\n             }");
            sbGetCheckedRadioValue.Append("\n             return selectValue;");
            sbGetCheckedRadioValue.Append("\n    }");
            
            // Scans every cached record and keeps the ObjectName of the last one whose ObjectID
            // matches. It returns '' when none match.
            sbGetCheckedRadioValue.Append("\n function "+radioName+"Content(rID) {");
            sbGetCheckedRadioValue.Append("\n             var selectValue = '';");
            // This scan relies on checkRadio having already confirmed that the cache is not null.
            sbGetCheckedRadioValue.Append("\n             $.each(simpleCommonModelsJson"+idName+", function (i)  {");
            sbGetCheckedRadioValue.Append("\n                 if(simpleCommonModelsJson"+idName+"[i].ObjectID == rID)");
            sbGetCheckedRadioValue.Append("\n                 {");
            sbGetCheckedRadioValue.Append("\n                   selectValue = simpleCommonModelsJson" + idName + "[i].ObjectName;");
            sbGetCheckedRadioValue.Append("\n                 }");
            sbGetCheckedRadioValue.Append("\n             });");
            sbGetCheckedRadioValue.Append("\n             return selectValue;");
            sbGetCheckedRadioValue.Append("\n    }");
            return sbGetCheckedRadioValue.ToString();
        }
        /// <summary>
        /// Emits the search function. It clears the previous results, fetches the matching records
        /// as JSON and adds one radio button per record to radioDivName.
        /// </summary>
        private static string _GetJsonRadioValue(string functionName, string radioDivName, string idName)
        {
            //SimpleCommonModel/GetSimpleCommonModels
            StringBuilder sbGetJsonRadioValue = new StringBuilder();
            sbGetJsonRadioValue.Append("\n function "+functionName+"(controllerURL,tableName, keyName, displayName, searchKeyWord) {");
            // The cache and the radio list are reset before the request. Without this, an empty
            // search would leave the previous choices in place.
            sbGetJsonRadioValue.Append("\n\t\t    simpleCommonModelsJson" + idName + "=null; ");
            sbGetJsonRadioValue.Append("\n document.getElementById('" + radioDivName + "').innerHTML = '';  ");
            sbGetJsonRadioValue.Append("\n\t$.ajax({");
            sbGetJsonRadioValue.Append("\n\t\tcache: false,");
            sbGetJsonRadioValue.Append("\n\t\ttype: 'POST',");
            // The request is synchronous, so the cache and the radio buttons are ready when the
            // function returns.
            sbGetJsonRadioValue.Append("\n\t\tasync: false,");
            sbGetJsonRadioValue.Append("\n\t\turl: '../SimpleCommonModel/GetSimpleCommonModels'");
            sbGetJsonRadioValue.Append("\n\t        + '/?tableName=' + tableName");
            sbGetJsonRadioValue.Append("\n\t        + '&keyName=' + keyName");
            sbGetJsonRadioValue.Append("\n\t        + '&displayName=' + displayName");
            // Only the keyword goes through encodeURIComponent.
            sbGetJsonRadioValue.Append("\n\t        + '&searchKeyWord=' + encodeURIComponent(searchKeyWord), ");
            sbGetJsonRadioValue.Append("\n\t\tdataType: 'json',");
            sbGetJsonRadioValue.Append("\n\t\tsuccess: function (simpleCommonModels) {");
            // isGetItems stays -1 when the result list is empty, so the cache stays null.
            sbGetJsonRadioValue.Append("\n\t\t    var isGetItems=-1; ");
            sbGetJsonRadioValue.Append("\n\t\t\t$.each(simpleCommonModels, function (i) {");
            sbGetJsonRadioValue.Append("\n             isGetItems=i;");
            // This name matches radioName in _GetCheckedRadioValue, which is how the checked value
            // is found later.
            sbGetJsonRadioValue.Append("\n             rName='selectByRadio" + idName + "';");
            // Each id gets the record index as a suffix, for example selectByRadioDept0,
            // selectByRadioDept1.
            sbGetJsonRadioValue.Append("\n             rID='selectByRadio" + idName + "'+i;");
            sbGetJsonRadioValue.Append("\n             rValue=simpleCommonModels[i].ObjectID;");
            sbGetJsonRadioValue.Append("\n             rtype='Radio';");
            sbGetJsonRadioValue.Append("\n             rDispaly=simpleCommonModels[i].ObjectName;");
            sbGetJsonRadioValue.Append("\n\t\t\t\t$( '#" + radioDivName + "').append( ");
            // The display name is added as a text node, so its content is shown as text and not
            // parsed as markup.
            sbGetJsonRadioValue.Append("\n                    $(\"<input type='radio' />\").attr({ name: rName, id: rID, value: rValue }), document.createTextNode(rDispaly), '</br>');    ");
            sbGetJsonRadioValue.Append("\n\t\t\t});");
            sbGetJsonRadioValue.Append("\n\t\t    if(isGetItems!=-1) {simpleCommonModelsJson" + idName + "=simpleCommonModels;} ");
            sbGetJsonRadioValue.Append("\n\t\t}");
            sbGetJsonRadioValue.Append("\n\t});");
            sbGetJsonRadioValue.Append("\n }");
            return sbGetJsonRadioValue.ToString();
        }
    }
}
