/*
 * Builds the HTML and jQuery script for a modal multi-select dialog that searches rows of an
 * entity's table and lets the user tick several of them. GetmultiObjectsInputDialog writes the
 * dialog body, and GetmultiObjectsJScript writes the script that drives it, pulling in two private
 * helpers for its JavaScript functions. Both calls take the same idName, which is spliced into
 * element ids and script names so several dialogs can share a page. The markup has to be in the
 * page before the script runs, because the script looks up the dialog and tips elements as soon as
 * it is parsed. Searching fills the checkbox list and keeps the returned rows in a per-dialog
 * global array, and OK turns the ticked boxes into hidden inputs and a comma-joined label.
 */
using System;
using System.Linq;
using System.Text;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    public class DRM_DialogForGetColletionOfObject
    {
        /// <summary>
        /// Returns only the dialog body: a tips line, a keyword box with a search link, and an
        /// empty div into which search results are later written as checkboxes. All ids end in
        /// idName, matching the selectors in the generated script.
        /// </summary>
        public static string GetmultiObjectsInputDialog(string idName,string diplayName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\n<div id='dialog-" + idName + "' title='请选择：" + diplayName + "' class='dialog-" + idName + "'>");
            sb.Append("\n<br><div name='validateTips" + idName + "' id='validateTips" + idName + "'>请输入" + diplayName + "名字进行查找。</div><hr>");
            sb.Append("\n    <table>");
            sb.Append("\n        <tr>");
            sb.Append("\n	        <td align='right'>请输入：</td>");
            sb.Append("\n	        <td><input type='text' name='searchKeyWord" + idName + "' id='searchKeyWord" + idName + "' class='text ui-widget-content ui-corner-all' size='15' />");
            sb.Append("\n          &nbsp;<a href='#' id='search" + idName + "' name='search" + idName + "' >查找</a>");
            sb.Append("\n         </td>");
            sb.Append("\n        </tr>");
            sb.Append("\n        <tr>");
            sb.Append("\n	         <td align='right' valign='top'>请选择：</td>");
            sb.Append("\n	         <td>");
            sb.Append("\n                 <div name='checkbox" + idName + "' id='checkbox" + idName + "'></div>");
            sb.Append("\n          </td>");
            sb.Append("\n        </tr>");
            sb.Append("\n    </table>");
            sb.Append("\n</div>");
            return sb.ToString();
        }
        public static string GetmultiObjectsJScript(object obj, string idName, string relProperty)
        {
            // obj must be an instance of a generic type, such as a list of entities, whose first
            // type argument is the entity type. A non-generic obj makes the index throw, and
            // Activator needs the entity to have a public parameterless constructor.
            Type multiObjectType = obj.GetType().GetGenericArguments()[0];
            object multiObjectInstance = Activator.CreateInstance(multiObjectType);
            // 将Entity解析为数据表
            FieldsParameterMapper fieldsParameterMapper = new FieldsParameterMapper();
            // The mapper reads the table and key column names from the blank instance, and
            // relProperty names the column shown as each row's label.
            fieldsParameterMapper.Initializer(multiObjectInstance);
            string connectActionName = "SimpleCommonModel/GetSimpleCommonModels";
            string dbTableName = fieldsParameterMapper.DbTableName;
            string primaryKeyName = fieldsParameterMapper.PrimaryKeyName;
            string primaryDisplyName = relProperty;
            StringBuilder sb = new StringBuilder();
            sb.Append("\n <script type=\"text/javascript\">\n");
            // Holds the rows from the latest search that found any. The helpers index it by the
            // same position that is used in the checkbox ids.
            sb.Append("\n var simpleCommonModelsJson"+idName+" = null;");
            string checkBoxName = "selectBycheckbox"+idName;
            string functionName = "getCheckBox"+idName;
            string checkboxDivName = "checkbox"+idName;
            sb.Append(_GetCheckedCheckBoxValue(checkBoxName, idName));
            sb.Append(_GetJsonCheckBoxValue(functionName, checkboxDivName, idName));
            sb.Append("\n $(function() {");//开始页面加载
            sb.Append("\n     $( 'button, input:submit, a', '."+idName+"' ).button();        ");
            sb.Append("\n     $( 'button, input:submit, a', '.dialog-"+idName+"').button();        ");
            // The get, clear, multiObjects and s elements named here are not part of the dialog
            // markup, so the page has to provide them beside it.
            sb.Append("\n     $( '#get"+idName+"' ).click(function() { $('#dialog-"+idName+"').dialog('open'); });");
            // Clear empties the hidden inputs that hold the chosen ids and resets the visible
            // label to its placeholder.
            sb.Append("\n     $( '#clear"+idName+"' ).click(function() {");
            sb.Append("\n        document.getElementById('multiObjects" + idName + "').innerHTML = '';  ");
            sb.Append("\n        document.getElementById('s" + idName + "').innerHTML = '==请选择 →';  ");
            sb.Append("\n        });");
            sb.Append("\n     $( '#search" + idName + "' ).click(function() { ");
            sb.Append("\n        searchKeyWord=$('#searchKeyWord"+idName+"').val();");
            // The table, key and display names are written into the script as literals at
            // generation time; only the keyword is read from the box on each click.
            sb.Append(functionName+"('"+connectActionName+"','"+dbTableName+"','"+primaryKeyName+"','"+primaryDisplyName+"',searchKeyWord); ");
            sb.Append("\n        });");
            sb.Append("\n     $('#dialog:ui-dialog').dialog('destroy');");
            sb.Append("\n }); ");
            //验证CheckBox是否有值
            sb.Append("\n var tips" + idName + " = $('#validateTips"+idName+"');");
            sb.Append("\n function updateTips" + idName + "(t) { ");
            sb.Append("\n tips"+idName+".text(t); ");
            sb.Append("\n } ");
            sb.Append("\n function checkCheckBox" + idName + "(CheckBoxObject) { ");
            sb.Append("\n 	if (null==CheckBoxObject) { ");
            sb.Append("\n 		updateTips" + idName + "('无符合检索条件的数据，重新检索或取消选择。'); ");
            sb.Append("\n 		return false; ");
            sb.Append("\n 	} else { ");
            sb.Append("\n 		return true; ");
            sb.Append("\n 	} ");
            sb.Append("\n } ");
            // The dialog is also created at parse time and stays hidden until the get element is
            // clicked.
            sb.Append("\n$('#dialog-" + idName + "').dialog({          ");
            sb.Append("\n	autoOpen: false, ");	//创建这个对话框时不会显示出来
            sb.Append("\n	resizable: true,   ");//创建的modal窗口的大小，可以通过拖放来改变大小。
            sb.Append("\n	height: 370,       ");//创建窗口的高度
            sb.Append("\n	width: 330,        ");//创建窗口的宽度
            sb.Append("\n	modal: true,       ");
            sb.Append("\n	buttons: {           ");
            sb.Append("\n		'确定': function () {");
            sb.Append("\n         var validro=true; ");
            // simpleCommonModelsJson is null unless the latest search returned at least one row.
            // Pressing OK then shows the "no matching data" tip and keeps the dialog open.
            sb.Append("\n         validro=checkCheckBox"+idName+"(simpleCommonModelsJson"+idName+"); ");
            sb.Append("\n         if(validro) { ");
            // Rebuilds the hidden id inputs and returns the comma-joined names of the ticked rows;
            // with none ticked, the label falls back to the placeholder.
            sb.Append("\n             var valradio = " + checkBoxName + "();");
            sb.Append("\n             if(valradio=='') ");
            sb.Append("\n                valradio='请选择 →';");
            sb.Append("\n             $('#s"+idName+"').text(valradio);");
            sb.Append("\n    			$(this).dialog('close');");
            sb.Append("\n         }");
            sb.Append("\n             $('#s" + idName + "').text(valradio);");
            sb.Append("\n		},");
            sb.Append("\n		'取消': function () { ");
            sb.Append("\n			$(this).dialog('close');");
            sb.Append("\n		}");
            sb.Append("\n	}");
            sb.Append("\n});    ");
            sb.Append("\n</script>");
            return sb.ToString();
        }

        /// <summary>
        /// Writes two script functions that read the stored search rows: one gathers the ticked
        /// checkboxes, and the other maps an id back to its display name.
        /// </summary>
        private static string _GetCheckedCheckBoxValue(string checkBoxName, string idName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\n function " + checkBoxName + "() {");
            // When several checkboxes share this name, document.all.item returns a collection; when
            // only one does, it returns that checkbox, which is put in an array for the loop below.
            sb.Append("\n           var row = document.all.item('" + checkBoxName + "');");
            sb.Append("\n             if ( null == row )");
            sb.Append("\n                   return;");
            sb.Append("\n             if (row.length == undefined) row = [row];");
            sb.Append("\n             var selectValue = '';");
            sb.Append("\n             var returnValue = '';");
            // The choices replace those of an earlier OK, as the span's text does.
            sb.Append("\n             $('#multiObjects" + idName + "').empty();");
            sb.Append("\n             if (row.length > 0)");
            sb.Append("\n             {");
            sb.Append("\n                 for (var i = 0; i < row.length; i++) {");
            sb.Append("\n                     if(row[i].checked == true)");
            sb.Append("\n                     {");
            // Hidden inputs take the row index as their suffix. For example, with rows {5,'A'},
            // {7,'B'} and {9,'C'} and boxes 0 and 2 ticked, the inputs are idName0 with value 5
            // and idName2 with value 9.
            sb.Append("\n                       pName='" + idName + "'+i;");
            sb.Append("\n                       pValue=simpleCommonModelsJson" + idName + "[i].ObjectID;");
            sb.Append("\n                       pDisplay=simpleCommonModelsJson" + idName + "[i].ObjectName+',';");
            sb.Append("\n\t\t\t\t         $( '#multiObjects" + idName + "').append( ");
            sb.Append("\n                            $(\"<input type='hidden' />\").attr({ name: pName, id: pName, value: pValue }));    ");
            sb.Append("\n                       selectValue += pDisplay;");
            // Drops the trailing comma after every append, so 'A,C,' becomes 'A,C'. With nothing
            // ticked, the result stays ''.
            sb.Append("\n                       returnValue = selectValue.substring(0, selectValue.length - 1);");
            sb.Append("\n                     }");
            sb.Append("\n                 }");
            sb.Append("\n             }");
            sb.Append("\n             return returnValue;");
            sb.Append("\n    }");
            // Scans all stored rows, so if an id appears twice the last match's name wins; an id
            // that is not found gives ''.
            sb.Append("\n function " + checkBoxName + "Content(rID) {");
            sb.Append("\n             var selectValue = '';");
            sb.Append("\n             $.each(simpleCommonModelsJson" + idName + ", function (i)  {");
            sb.Append("\n                 if(simpleCommonModelsJson" + idName + "[i].ObjectID == rID)");
            sb.Append("\n                 {");
            sb.Append("\n                   selectValue = simpleCommonModelsJson" + idName + "[i].ObjectName;");
            sb.Append("\n                 }");
            sb.Append("\n             });");
            sb.Append("\n             return selectValue;");
            sb.Append("\n    }");
            return sb.ToString();
        }
        /// <summary>
        /// Writes the search function. It clears the previous results, posts the table, key,
        /// display column and keyword to the server, and draws one checkbox per returned row.
        /// </summary>
        private static string _GetJsonCheckBoxValue(string functionName, string checkboxDivName, string idName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\n function " + functionName + "(controllerURL,tableName, keyName, displayName, searchKeyWord) {");
            // Clearing first means a failed or empty search leaves no stale rows for OK to read.
            sb.Append("\n\t\t    simpleCommonModelsJson" + idName + "=null; ");
            sb.Append("\n document.getElementById('" + checkboxDivName + "').innerHTML = '';  ");
            sb.Append("\n	$.ajax({");
            sb.Append("\n		cache: false,");
            sb.Append("\n		type: 'POST',");
            // async false makes the request block, so the list and the stored array are complete
            // before the search click handler returns.
            sb.Append("\n		async: false,");
            sb.Append("\n		url: '../SimpleCommonModel/GetSimpleCommonModels'");
            sb.Append("\n	        + '/?tableName=' + tableName");
            sb.Append("\n	        + '&keyName=' + keyName");
            sb.Append("\n	        + '&displayName=' + displayName");
            // Only the keyword is URI-encoded; the other values go into the URL exactly as they
            // were written into the script.
            sb.Append("\n	        + '&searchKeyWord=' + encodeURIComponent(searchKeyWord), ");
            sb.Append("\n		dataType: 'json',");
            sb.Append("\n		success: function (simpleCommonModels) {");
            sb.Append("\n		    var isGetItems=-1; ");
            sb.Append("\n			$.each(simpleCommonModels, function (i) {");
            sb.Append("\n             isGetItems=i;");
            sb.Append("\n             rName='selectBycheckbox" + idName + "';");
            // Every checkbox shares one name, which the gathering function looks up. Its id
            // carries the row index i, which also indexes the stored array.
            sb.Append("\n             rID='selectBycheckbox" + idName + "'+i;");
            sb.Append("\n             rValue=simpleCommonModels[i].ObjectID;");
            sb.Append("\n             rtype='checkbox';");
            sb.Append("\n             rDispaly=simpleCommonModels[i].ObjectName;");
            sb.Append("\n\t\t\t\t$( '#" + checkboxDivName + "').append( ");
            // The label is added as a text node, so each name appears as plain text after its box.
            sb.Append("\n                    $(\"<input type='checkbox' />\").attr({ name: rName, id: rID, value: rValue }), document.createTextNode(rDispaly), '<br />');    ");
            sb.Append("\n			    });");
            // The stored array is set only when the server returns at least one row; an empty result
            // leaves it null, so OK shows the "no matching data" tip.
            sb.Append("\n		    if(isGetItems!=-1) {simpleCommonModelsJson" + idName + "=simpleCommonModels;} ");
            sb.Append("\n		}");
            sb.Append("\n	});");
            sb.Append("\n }");
            return sb.ToString();
        }
    }
}
