/*
 * One row per uploaded file. ObjectID can hold the key of any owning entity, such as a product's
 * ProductId, since no owner type is recorded.
 */
using System;

namespace DRMIS_CommonBusinessEntities.JobAndResponsibility.Common
{
    /// <summary>
    /// 附件：UploadPath + FileName 为其地址，ObjectID 为所属对象的主键。
    /// </summary>
    [AttributesForEntity("Attachments", "AttachmentID")]
    public class Attachment
    {
        public Guid AttachmentID { get; set; }
        public Guid ObjectID { get; set; }
        public string UploadPath { get; set; }
        public string FileName { get; set; }
        public DateTime TimeUploaded { get; set; }
    }
}
