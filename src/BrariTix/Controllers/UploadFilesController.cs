/*
 * Accepts one uploaded file per request for a given owner ObjectID, writes it to disk, records it
 * in Attachments and answers with JSON. The listing and delete actions return the owner's current
 * attachments, newest first, so the dialog can redraw after each change. The disk folder from
 * _Folder and the UploadPath stored in the row both use the attachment's GUID in "N" form, and
 * they must stay in step for the stored address to reach the saved file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DRMIS_CommonBusinessEntities.JobAndResponsibility.Common;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BrariTix.Controllers
{
    /// <summary>
    /// 上传对话框（DRM_DialogForIndividualImage、DRM_DialogForAttachment）的服务：每个文件一条 Attachments 记录，
    /// 以原文件名存放在站点 Uploads 下该附件自己的文件夹，UploadPath + FileName 为从页面 ../ 一级起的地址。
    /// </summary>
    [Authorize]
    public class UploadFilesController : Controller
    {
        public const string UploadFolder = "Uploads";

        [HttpPost]
        public ActionResult FileUpload(Guid ObjectID)
        {
            // Only the first file of a multi-file post is stored, and the rest are ignored. An
            // empty post or a zero-byte file returns success = false without touching disk or
            // database.
            HttpPostedFileBase file = Request.Files.Count > 0 ? Request.Files[0] : null;
            if (file == null || file.ContentLength == 0)
                return Json(new { success = false, error = "没有收到文件。" });
            Guid attachmentID = Guid.NewGuid();
            // 浏览器可能送来带路径的文件名（如 C:\…\a.pdf），只取其最后一段。
            string fileName = file.FileName.Split('\\', '/').Last();
            // Each attachment gets a fresh folder, so two uploads with the same file name never
            // overwrite each other.
            string folder = _Folder(attachmentID);
            Directory.CreateDirectory(folder);
            file.SaveAs(Path.Combine(folder, fileName));
            new CommonPersistenceWithDB().Insert(new Attachment()
            {
                AttachmentID = attachmentID,
                ObjectID = ObjectID,
                UploadPath = "../" + UploadFolder + "/" + attachmentID.ToString("N") + "/",
                FileName = fileName,
                TimeUploaded = DateTime.Now
            });
            return Json(new { success = true });
        }

        public ActionResult GetUploadFiles(Guid ObjectID)
        {
            return Json(_Attachments(ObjectID), JsonRequestBehavior.AllowGet);
        }

        public ActionResult DeleteUploadFiles(Guid UID, Guid ObjectID)
        {
            // Returns null when no Attachments row has this key, and the response is then just the
            // unchanged list.
            Attachment attachment = new SearchIndividualObjectValuesFromDB().ByKeyIDValue<Attachment>(UID);
            if (attachment != null)
            {
                // The row is deleted first and the folder after, recursively with all its
                // contents.
                new CommonPersistenceWithDB().Delete(attachment);
                string folder = _Folder(attachment.AttachmentID);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
            return Json(_Attachments(ObjectID), JsonRequestBehavior.AllowGet);
        }

        private string _Folder(Guid attachmentID)
        {
            return Server.MapPath("~/" + UploadFolder + "/" + attachmentID.ToString("N"));
        }

        /// <summary>
        /// GUIDs are turned into strings so the JSON carries plain text keys, and rows come newest
        /// first by TimeUploaded.
        /// </summary>
        private static List<object> _Attachments(Guid objectID)
        {
            return DataBaseConnection.QueryObjects<Attachment>("select * from Attachments where ObjectID = @p0 order by TimeUploaded desc", objectID)
                .Select(a => (object)new { AttachmentID = a.AttachmentID.ToString(), ObjectID = a.ObjectID.ToString(), a.UploadPath, a.FileName }).ToList();
        }
    }
}
