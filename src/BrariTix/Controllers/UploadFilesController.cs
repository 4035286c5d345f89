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
    /// 上传对话框（DRM_DialogForIndividualImage、DRM_DialogForAttachment）的服务：文件存放在站点的 Uploads 文件夹，
    /// 每个文件一条 Attachments 记录，UploadPath + FileName 为从页面 ../ 一级起的地址。
    /// </summary>
    [Authorize]
    public class UploadFilesController : Controller
    {
        public const string UploadFolder = "Uploads";

        [HttpPost]
        public ActionResult FileUpload(Guid ObjectID)
        {
            HttpPostedFileBase file = Request.Files.Count > 0 ? Request.Files[0] : null;
            if (file == null || file.ContentLength == 0)
                return Json(new { success = false, error = "没有收到文件。" });
            string folder = Server.MapPath("~/" + UploadFolder);
            Directory.CreateDirectory(folder);
            string fileName = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName).ToLowerInvariant();
            file.SaveAs(Path.Combine(folder, fileName));
            new CommonPersistenceWithDB().Insert(new Attachment()
            {
                AttachmentID = Guid.NewGuid(),
                ObjectID = ObjectID,
                UploadPath = "../" + UploadFolder + "/",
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
            Attachment attachment = new SearchIndividualObjectValuesFromDB().ByKeyIDValue<Attachment>(UID);
            if (attachment != null)
            {
                new CommonPersistenceWithDB().Delete(attachment);
                string path = Path.Combine(Server.MapPath("~/" + UploadFolder), Path.GetFileName(attachment.FileName));
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);
            }
            return Json(_Attachments(ObjectID), JsonRequestBehavior.AllowGet);
        }

        private static List<object> _Attachments(Guid objectID)
        {
            return DataBaseConnection.QueryObjects<Attachment>("select * from Attachments where ObjectID = @p0 order by TimeUploaded desc", objectID)
                .Select(a => (object)new { AttachmentID = a.AttachmentID.ToString(), ObjectID = a.ObjectID.ToString(), a.UploadPath, a.FileName }).ToList();
        }
    }
}
