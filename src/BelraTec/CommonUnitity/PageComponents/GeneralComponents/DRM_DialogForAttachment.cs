/*
 * Builds an HTML-and-script fragment that lists the attachments stored for one object and lets the
 * user upload or delete them. The server side queries the Attachments table by ObjectID, newest
 * first, and renders one table row per file with a download link and a delete link. The embedded
 * script turns the upload link into a jQuery UI button and sets up a modal dialog that hosts a
 * qq.FileUploader posting to ../UploadFiles/FileUpload. Deleting an item, or closing the dialog
 * with its button, calls a server endpoint that returns the attachment list as JSON, and the
 * script rebuilds the table body from it. The fragment needs jQuery, jQuery UI and the qq uploader
 * script to be loaded on the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using System.Web.Mvc;
using DRMIS_CommonBusinessEntities.JobAndResponsibility.Common;


namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// Holds no state; its public method returns markup for a view. The element ids are fixed, so
    /// two copies on one page would share ids such as 'users' and 'GetUploadDialoag'.
    /// </summary>
    public class DRM_DialogForAttachment
    {
        /// <summary>
        /// 显示常见附件，用于附件上传
        /// </summary>
        /// <param name="OID">主键ID</param>
        /// <returns>用于页面显示</returns>
        public static string IndividualAttachment(string OID)
        {
            StringBuilder SB = new StringBuilder();

            #region 搜索该ID下所有的资料
            // OID is placed inside a single-quoted SQL literal after EscapeSqlValue doubles its
            // quotes, so O'Neil becomes 'O''Neil'. A null OID gives the literal '' because string
            // concatenation treats null as empty. Rows come newest first.
            string SQL = @"select * from Attachments where ObjectID = '" + EscapeSqlValue(OID) + "' order by TimeUploaded desc";
            SearchCollectionOfObjectsValuesFromDB SCO = new SearchCollectionOfObjectsValuesFromDB();
            bool resultBool;
            string resultMessage;
            List<Attachment> attachments = SCO.ByConditionStringNoPage<Attachment>(SQL, out resultBool, out resultMessage);
            
            // The script below styles this link as a jQuery UI button, and its id Uploadbt is what
            // the click handler binds to.
            SB.Append("<div class='UploadDialog' id='UploadDialog'><a href='#' id='Uploadbt'>上传文件</a></div>");
            SB.Append("<div id='uploadFiles-contain' class='ui-widget'>                                               ");
            // The id 'users' is the hook both AJAX success handlers use to empty and refill the
            // rows, so the server-rendered rows and the client-built rows keep the same two-column
            // shape.
            SB.Append("	<table id='users' class='ui-widget ui-widget-content' cellpadding='3px' cellspacing='2px'> ");
            SB.Append("		<tbody>                                                                               ");
            // If the lookup yields null, the table is rendered with an empty body and no error is
            // shown.
            if (attachments != null)
            {
                foreach (Attachment s in attachments)
                {
                    SB.Append("<tr>");
                    // The href joins UploadPath and FileName with no separator, so UploadPath must
                    // end with its own slash: '/Uploads/' plus 'a.pdf' gives '/Uploads/a.pdf'.
                    // Both stored values are HTML-encoded before they go into the markup.
                    SB.Append("<td><a target='_blank' href='" + HttpUtility.HtmlAttributeEncode(s.UploadPath + s.FileName) + "'>" + HttpUtility.HtmlEncode(s.FileName) + "</td>");
                    // Each id is first JavaScript-string encoded so it stays inside its
                    // single-quoted argument. It is then attribute-encoded because the whole
                    // DeleteUploadItem call sits inside a double-quoted href.
                    SB.Append("<td><a href=\"javascript:DeleteUploadItem('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(s.AttachmentID))) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(s.ObjectID))) + "')\"><span style='color:red'>删除</span></td>");
                    SB.Append("</tr>");
                }
            }
            SB.Append("		</tbody>                                                                               ");
            SB.Append("	</table>                                                                                   ");
            SB.Append("</div>                                                                                         ");
           
            #endregion

            

            // This is the container for the modal dialog; the uploader widget is only built into
            // #fileUpload when the upload button is clicked.
            SB.Append( "<div id='GetUploadDialoag' title='请选择文件上传'><div id='fileUpload' class='qq-uploader'></div></div>");


            SB.Append("<script type='text/javascript'>                             ");
            SB.Append("    $(function () {                                                                                                                                                                           ");
            SB.Append("        $('button, input:submit, a', '.UploadDialog' ).button();            ");
            SB.Append("        $('#Uploadbt').click(function () {                                  ");

            // createUploader runs on every click, so a new qq.FileUploader is constructed into the
            // same element each time the dialog opens. OID is JavaScript-string encoded because it
            // lands in a single-quoted literal.
            SB.Append("            createUploader('" + HttpUtility.JavaScriptStringEncode(OID) + "');         ");

            SB.Append("            $('#GetUploadDialoag').dialog('open');                          ");
            SB.Append("        });                                                                 ");
            SB.Append("        $('#dialog:ui-dialog').dialog('destroy');                           ");
            // With autoOpen false the dialog stays hidden until the click handler opens it, and
            // modal blocks the page behind it.
            SB.Append("        $('#GetUploadDialoag').dialog({                                     ");
            SB.Append("            autoOpen: false,                                                ");
            SB.Append("            resizable: false,                                               ");
            SB.Append("            height: 240,                                                    ");
            SB.Append("            modal: true,                                                    ");
            SB.Append("            buttons: {                                                      ");
            SB.Append("	            '上传完毕': function () {                                    ");
            // The dialog's only button reloads the list for this OID before closing, which is how
            // newly uploaded files appear in the table.
            SB.Append("		            getUploadFiles('" + HttpUtility.JavaScriptStringEncode(OID) + "');  ");
            SB.Append("		            $(this).dialog('close');                                ");
            SB.Append("	            }                                                           ");
            SB.Append("            }                                                               ");
            SB.Append("        });                                                                 ");
            SB.Append("    });                                                                     ");
            SB.Append("    function getUploadFiles(oid){                                           ");
            SB.Append("        $.ajax({                                                            ");
            SB.Append("            cache: false,                                                   ");
            SB.Append("            type: 'POST',                                                   ");
            // async false blocks the browser until the JSON returns, so the table is already
            // rebuilt when the caller's dialog('close') runs.
            SB.Append("            async: false,                                                   ");
            SB.Append("            url: '../UploadFiles/GetUploadFiles/?ObjectID=' + oid,          ");
            SB.Append("            dataType: 'json',                                               ");
            SB.Append("            success: function (attachmentModels) {                          ");
            // The body is emptied and rebuilt from the returned array, so an empty array leaves an
            // empty table. Each item must carry UploadPath, FileName, AttachmentID and ObjectID.
            SB.Append("	            $('#users tbody').empty();                                  ");
            SB.Append("	            $.each(attachmentModels, function (i) {                     ");
            SB.Append("		            $('#users tbody').append('<tr>' +                       ");
            SB.Append("			            '<td><a target=\"_blank\" href=\"' + htmlEncode(attachmentModels[i].UploadPath + attachmentModels[i].FileName) + '\">' + htmlEncode(attachmentModels[i].FileName) + '</td>' +     ");
            // The client-built delete link passes each id through jsEncode, which keeps the
            // single-quoted arguments intact inside the double-quoted href.
            SB.Append("			            '<td><a href=' + '\"javascript:DeleteUploadItem(\\'' + jsEncode(attachmentModels[i].AttachmentID) + '\\',\\'' + jsEncode(attachmentModels[i].ObjectID) + '\\')\">删除</td>'+ ");
            SB.Append("		            '</tr>');                                                ");
            SB.Append("	            })                                                           ");
            SB.Append("            }                                                                ");
            SB.Append("        });                                                                  ");
            SB.Append("    }                                                                        ");
            // Sends the attachment id and the owner id in the query string. Like getUploadFiles,
            // it expects the remaining attachment list back as JSON and redraws the table from it.
            // No confirmation is asked before deleting.
            SB.Append("    function DeleteUploadItem(uploadFileID,oid){                                                                                                                                              ");
            SB.Append("        $.ajax({                                                                                                                                                                              ");
            SB.Append("            cache: false,                                                                                                                                                                     ");
            SB.Append("            type: 'POST',                                                                                                                                                                     ");
            SB.Append("            async: false,                                                                                                                                                                     ");
            SB.Append("            url: '../UploadFiles/DeleteUploadFiles'                                                                                                                            ");
            SB.Append("	            + '/?UID=' + uploadFileID                                                                                                                                                     ");
            SB.Append("                + '&ObjectID='+oid,                                                                                                                                                           ");
            SB.Append("            dataType: 'json',                                                                                                                                                                 ");
            SB.Append("            success: function (attachmentModels) {                                                                                                                                            ");
            SB.Append("                $('#users tbody').empty();                                                                                                                                                    ");
            SB.Append("                $.each(attachmentModels, function (i) {                                                                                                                                       ");
            SB.Append("                    $('#users tbody').append('<tr>' +                                                                                                                                         ");
            SB.Append("			            '<td><a target=\"_blank\" href=\"' + htmlEncode(attachmentModels[i].UploadPath + attachmentModels[i].FileName) + '\">' + htmlEncode(attachmentModels[i].FileName) + '</td>' +     ");
            SB.Append("			            '<td><a href=' + '\"javascript:DeleteUploadItem(\\'' + jsEncode(attachmentModels[i].AttachmentID) + '\\',\\'' + jsEncode(attachmentModels[i].ObjectID) + '\\')\">删除</td>'+ ");
            SB.Append("		            '</tr>');                                                                                                                                                                 ");
            SB.Append("                })                                                                                                                                                                            ");
            SB.Append("            }                                                                                                                                                                                 ");
            SB.Append("        });                                                                                                                                                                                   ");
            SB.Append("                                                                                                                                                                                              ");
            SB.Append("    }                                                                                                                                                                                         ");






            SB.Append("    function htmlEncode(s) {                                     ");
            // & is replaced first so the entities added by the later replacements are not encoded
            // again: '<a&b>' becomes '&lt;a&amp;b&gt;'. String(s) accepts numbers, and null
            // becomes 'null'.
            SB.Append("        return String(s).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/\"/g, '&quot;').replace(/'/g, '&#39;');");
            SB.Append("    }                                                            ");
            SB.Append("    function jsEncode(s) {                                       ");
            // The doubled backslashes in this C# literal reach the browser as /[\\'"%<>&\r\n]/g.
            // Each matched character becomes a \xHH escape, so ' (code 39, hex 27) becomes \x27.
            // The '0' prefix with slice(-2) pads one-digit hex, so a newline (hex a) becomes \x0a.
            SB.Append("        return String(s).replace(/[\\\\'\"%<>&\\r\\n]/g, function (c) { return '\\\\x' + ('0' + c.charCodeAt(0).toString(16)).slice(-2); });");
            SB.Append("    }                                                            ");
            SB.Append("    function createUploader(oid) {                               ");
            // Each chosen file is posted to ../UploadFiles/FileUpload with ObjectID as an extra
            // parameter, and that parameter is what ties the upload to this object.
            SB.Append("        var uploader = new qq.FileUploader({                     ");
            SB.Append("            element: document.getElementById('fileUpload'),      ");
            SB.Append("            action: '../UploadFiles/FileUpload',                 ");
            SB.Append("            params: {                                            ");
            SB.Append("	            ObjectID: oid                                    ");
            SB.Append("            },                                                   ");
            SB.Append("            debug: false                                         ");
            SB.Append("        });                                                                                                                     ");
            SB.Append("    }");

            SB.Append("</script>");

            return SB.ToString();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal,
        /// turning a'b into a''b. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
