/*
 * Renders an image attachment panel for one object id. It reads the object's rows from the
 * Attachments table, newest upload first, and lists each as a 400px linked image with a delete
 * link. It adds an upload button, an upload dialog and a script. createUploader attaches a
 * qq.FileUploader that posts image files to ../UploadFiles/FileUpload with the ObjectID. The
 * dialog's finish button calls getUploadFiles. getUploadFiles and DeleteUploadItem both post
 * synchronously and rebuild the table body from the JSON list the server returns. Rows built on
 * the server and rows rebuilt in the browser use the same markup, so their delete links behave
 * alike. The element ids are fixed, so the panel can appear only once per page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;


using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonBusinessEntities.JobAndResponsibility.Common;
using System.Text;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// Has one static method, which returns the whole panel as a single string.
    /// </summary>
    public class DRM_DialogForIndividualImage
    {
        /// <summary>
        /// The query lists the attachments of OID. OID is also placed in the script, where the
        /// upload and refresh calls use it.
        /// </summary>
        public static string IndividualAttachment(string OID)
        {
            StringBuilder sbDialogObject = new StringBuilder();
            // A null OID becomes an empty string, and each single quote is doubled so the value
            // stays inside the SQL literal. For example, O'B becomes 'O''B'.
            string qrySql = "select * from Attachments where ObjectID = '"+(OID ?? "").Replace("'", "''")+"' order by TimeUploaded desc";
            SearchCollectionOfObjectsValuesFromDB ScT = new SearchCollectionOfObjectsValuesFromDB();
            bool Searchrst;
            string FailedRemark;
            // The success flag and failure remark are returned through out parameters. A null list
            // renders an empty table body.
            List<Attachment> attachments= ScT.ByConditionStringNoPage<Attachment>(qrySql, out Searchrst, out FailedRemark);
            // The Uploadbt link, styled as a button by the script, creates the uploader and opens
            // the upload dialog.
            sbDialogObject.Append("<div class='UploadDialog' id='UploadDialog'><a href='#' id='Uploadbt'>上传图片</a></div>");
            sbDialogObject.Append("<div id='uploadFiles-contain' class='ui-widget'>                                               ");
            // The script finds this table by its id 'users' when it rebuilds the rows.
            sbDialogObject.Append("	<table id='users' class='ui-widget ui-widget-content' cellpadding='3px' cellspacing='2px'> ");
            sbDialogObject.Append("		<tbody>                                                                               ");
            if (attachments != null)
            {
                foreach (Attachment attachment in attachments)
                {
                    sbDialogObject.Append("<tr>");
                    // The URL is path plus file name. It is attribute-encoded because it goes
                    // inside both the single-quoted href and src.
                    string imageUrl = HttpUtility.HtmlAttributeEncode(attachment.UploadPath + attachment.FileName);
                    sbDialogObject.Append("<td><a target='_blank' href='" + imageUrl + "'><img alt='images' border='0' src='" + imageUrl + "' width='400px' /></a></td>");
                    // Each id is first escaped for a JavaScript string literal and then
                    // attribute-encoded. The browser decodes the href attribute before it runs the
                    // javascript: code, so the encodings are undone in reverse order.
                    sbDialogObject.Append("<td><a href=\"javascript:DeleteUploadItem('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(attachment.AttachmentID))) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(attachment.ObjectID))) + "')\"><span style='color:red'>删除</span></td>");
                    sbDialogObject.Append("</tr>");
                }
            }
            sbDialogObject.Append("		</tbody>                                                                               ");
            sbDialogObject.Append("	</table>                                                                                   ");
            sbDialogObject.Append("</div>                                                                                         ");
            // The fileUpload div is where createUploader builds the upload control.
            sbDialogObject.Append("<div id='GetUploadDialoag' title='请选择图片上传'><div id='fileUpload' class='qq-uploader'></div></div>");
            sbDialogObject.Append("<script type='text/javascript'>                             ");
            sbDialogObject.Append("    $(function () {                                                                                                                                                                           ");
            sbDialogObject.Append("        $('button, input:submit, a', '.UploadDialog' ).button();            ");
            sbDialogObject.Append("        $('#Uploadbt').click(function () {                                  ");
            // Every click builds a new uploader in #fileUpload for this OID, and then the dialog
            // opens.
            sbDialogObject.Append("            createUploader('"+HttpUtility.JavaScriptStringEncode(OID)+"');         ");
            sbDialogObject.Append("            $('#GetUploadDialoag').dialog('open');                          ");
            sbDialogObject.Append("        });                                                                 ");
            sbDialogObject.Append("        $('#dialog:ui-dialog').dialog('destroy');                           ");
            // The dialog starts closed. Its only button refreshes the list for this OID and then
            // closes it.
            sbDialogObject.Append("        $('#GetUploadDialoag').dialog({                                     ");
            sbDialogObject.Append("            autoOpen: false,                                                ");
            sbDialogObject.Append("            resizable: false,                                               ");
            sbDialogObject.Append("            height: 240,                                                    ");
            sbDialogObject.Append("            modal: true,                                                    ");
            sbDialogObject.Append("            buttons: {                                                      ");
            sbDialogObject.Append("	            '上传完毕': function () {                                    ");
            sbDialogObject.Append("		            getUploadFiles('" + HttpUtility.JavaScriptStringEncode(OID) + "');  ");
            sbDialogObject.Append("		            $(this).dialog('close');                                ");
            sbDialogObject.Append("	            }                                                           ");
            sbDialogObject.Append("            }                                                               ");
            sbDialogObject.Append("        });                                                                 ");
            sbDialogObject.Append("    });                                                                     ");
            // Posts synchronously and replaces every row in the table body with the returned
            // attachment list.
            sbDialogObject.Append("    function getUploadFiles(oid){                                           ");
            sbDialogObject.Append("        $.ajax({                                                            ");
            sbDialogObject.Append("            cache: false,                                                   ");
            sbDialogObject.Append("            type: 'POST',                                                   ");
            sbDialogObject.Append("            async: false,                                                   ");
            sbDialogObject.Append("            url: '../UploadFiles/GetUploadFiles/?ObjectID=' + oid,          ");
            sbDialogObject.Append("            dataType: 'json',                                               ");
            sbDialogObject.Append("            success: function (attachmentModels) {                          ");
            sbDialogObject.Append("	            $('#users tbody').empty();                                  ");
            sbDialogObject.Append("	            $.each(attachmentModels, function (i) {                     ");
            sbDialogObject.Append("		            $('#users tbody').append('<tr>' +                       ");
            // The path is concatenated into double-quoted attributes, so htmlEncode escapes quotes
            // and angle brackets before insertion.
            sbDialogObject.Append("			            '<td><a target=\"_blank\" href=\"' + htmlEncode(attachmentModels[i].UploadPath + attachmentModels[i].FileName) + '\"><img alt=\"images\" src=\"' + htmlEncode(attachmentModels[i].UploadPath + attachmentModels[i].FileName) + '\" width=\"400\" /></a></td>' + ");
            // jsEncode keeps the ids inside the \'...\' JavaScript literals that sit within the
            // double-quoted href.
            sbDialogObject.Append("			            '<td><a href=' + '\"javascript:DeleteUploadItem(\\'' + jsEncode(attachmentModels[i].AttachmentID) + '\\',\\'' + jsEncode(attachmentModels[i].ObjectID) + '\\')\"><span style=\"color:red\">删除</span></td>'+ ");
            sbDialogObject.Append("		            '</tr>');                                                ");
            sbDialogObject.Append("	            })                                                           ");
            sbDialogObject.Append("            }                                                                ");
            sbDialogObject.Append("        });                                                                  ");
            sbDialogObject.Append("    }                                                                        ");
            // Deletes one attachment by its id, then redraws the table from the list the server
            // returns, which is expected to hold the object's remaining attachments.
            sbDialogObject.Append("    function DeleteUploadItem(uploadFileID,oid){                                                                                                                                              ");
            sbDialogObject.Append("        $.ajax({                                                                                                                                                                              ");
            sbDialogObject.Append("            cache: false,                                                                                                                                                                     ");
            sbDialogObject.Append("            type: 'POST',                                                                                                                                                                     ");
            sbDialogObject.Append("            async: false,                                                                                                                                                                     ");
            sbDialogObject.Append("            url: '../UploadFiles/DeleteUploadFiles'                                                                                                                            ");
            sbDialogObject.Append("	            + '/?UID=' + uploadFileID                                                                                                                                                     ");
            sbDialogObject.Append("                + '&ObjectID='+oid,                                                                                                                                                           ");
            sbDialogObject.Append("            dataType: 'json',                                                                                                                                                                 ");
            sbDialogObject.Append("            success: function (attachmentModels) {                                                                                                                                            ");
            sbDialogObject.Append("                $('#users tbody').empty();                                                                                                                                                    ");
            sbDialogObject.Append("                $.each(attachmentModels, function (i) {                                                                                                                                       ");
            sbDialogObject.Append("                    $('#users tbody').append('<tr>' +                                                                                                                                         ");
            sbDialogObject.Append("			            '<td><a target=\"_blank\" href=\"' + htmlEncode(attachmentModels[i].UploadPath + attachmentModels[i].FileName) + '\"><img alt=\"images\" src=\"' + htmlEncode(attachmentModels[i].UploadPath + attachmentModels[i].FileName) + '\" width=\"400\" /></a></td>' + ");
            sbDialogObject.Append("			            '<td><a href=' + '\"javascript:DeleteUploadItem(\\'' + jsEncode(attachmentModels[i].AttachmentID) + '\\',\\'' + jsEncode(attachmentModels[i].ObjectID) + '\\')\"><span style=\"color:red\">删除</span></td>'+ ");
            sbDialogObject.Append("		            '</tr>');                                                                                                                                                                 ");
            sbDialogObject.Append("                })                                                                                                                                                                            ");
            sbDialogObject.Append("            }                                                                                                                                                                                 ");
            sbDialogObject.Append("        });                                                                                                                                                                                   ");
            sbDialogObject.Append("    }                                                                                                                                                                                         ");
            sbDialogObject.Append("    function htmlEncode(s) {                                     ");
            // & is replaced first, so the entities added by the later replacements are not escaped
            // a second time. For example, a<b becomes a&lt;b.
            sbDialogObject.Append("        return String(s).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/\"/g, '&quot;').replace(/'/g, '&#39;');");
            sbDialogObject.Append("    }                                                            ");
            sbDialogObject.Append("    function jsEncode(s) {                                       ");
            // Each backslash, quote, %, <, >, & or line break becomes a two-digit \x escape. A
            // newline, code 10, gives 'a', padded to '0a' by the slice, so it becomes \x0a.
            sbDialogObject.Append("        return String(s).replace(/[\\\\'\"%<>&\\r\\n]/g, function (c) { return '\\\\x' + ('0' + c.charCodeAt(0).toString(16)).slice(-2); });");
            sbDialogObject.Append("    }                                                            ");
            sbDialogObject.Append("    function createUploader(oid) {                               ");
            // The uploader accepts one image file at a time with the listed extensions, and sends
            // ObjectID as a request parameter.
            sbDialogObject.Append("        var uploader = new qq.FileUploader({                     ");
            sbDialogObject.Append("            element: document.getElementById('fileUpload'),      ");
            sbDialogObject.Append("            allowedExtensions: ['jpg', 'jpeg', 'png', 'gif'],    ");
            sbDialogObject.Append("            action: '../UploadFiles/FileUpload',                 ");
            sbDialogObject.Append("            params: {                                            ");
            sbDialogObject.Append("	            ObjectID: oid                                    ");
            sbDialogObject.Append("            },                                                   ");
            sbDialogObject.Append("            multiple: false,                                    ");
            sbDialogObject.Append("            debug: false                                         ");
            sbDialogObject.Append("        });                                                                                                                     ");
            sbDialogObject.Append("    }");
            sbDialogObject.Append("</script>");
            return sbDialogObject.ToString();
        }
    }
}
