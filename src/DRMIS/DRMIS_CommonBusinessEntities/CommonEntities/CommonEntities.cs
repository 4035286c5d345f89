/*
 * Entity classes for members, products, services and their sales records. AttributesForEntity ties
 * each class to its table and key, AttributesForFacade marks the properties FacadeContainner turns
 * into form and grid fields, and AttributesForValidation adds checks to them. Key properties carry
 * no facade attribute, so they never appear as fields.
 */
using System;
using System.Linq;
using DRMIS_CommonBusinessEntities.FiledAttributes;
using DRMIS_CommonBusinessEntities.JobAndResponsibility.Common;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace DRMIS_CommonBusinessEntities.CommonEntities
{
    /// <summary>
    /// VIP会员
    /// </summary>
    [AttributesForEntity("VIPCustomer", "VIPCustomerID")]
    public class VIPCustomer
    {
        public Guid VIPCustomerID { get; set; }

        [AttributesForFacade("会员卡号", IsGridViewTitle = true)]
        [AttributesForValidation("请填写会员卡号。", IsRequired = true)]
        public string UserName { get; set; }

        /// <summary>
        /// The pattern has to match the whole text, so "abcde" fails and "abcdef" passes.
        /// </summary>
        [AttributesForFacade("密码", DisplayType = "password")]
        [AttributesForValidation("密码至少6位。", IsRequired = true, RegularExpression = ".{6,}")]
        public string Password { get; set; }

        [AttributesForFacade("会员姓名", IsGridViewTitle = true)]
        [AttributesForValidation("请填写会员姓名。", IsRequired = true)]
        public string VIPName { get; set; }
    }

    /// <summary>
    /// 产品
    /// </summary>
    [AttributesForEntity("Product", "ProductId")]
    public class Product
    {
        public Guid ProductId { get; set; }

        [AttributesForFacade("产品名称", IsGridViewTitle = true)]
        [AttributesForValidation("请填写产品名称。", IsRequired = true)]
        public string ProductName { get; set; }

        [AttributesForFacade("产品描述", DisplayType = "textarea", Width = 40, IsGridViewTitle = true)]
        public string ProductComposition { get; set; }

        /// <summary>
        /// The pattern accepts "12" and "12.50" but not "12." or "-3". Because the property is
        /// nullable, an empty column value maps to null, and empty input is left to IsRequired.
        /// </summary>
        [AttributesForFacade("产品价格", IsGridViewTitle = true)]
        [AttributesForValidation("价格须为数字。", IsRequired = true, RegularExpression = @"\d+(\.\d+)?")]
        public decimal? Price { get; set; }

        /// <summary>
        /// 产品图片的地址：图片由上传对话框存为 Attachments（ObjectID 为产品主键），此处取会员商城显示的那一张，
        /// 没有图片时为空串。只读，不是数据列。
        /// </summary>
        [AttributesForFacade("产品图片", DisplayType = "images")]
        public string ProductImage
        {
            get
            {
                // Runs one query on every read, so listing N products reads Attachments N times,
                // and FacadeContainner triggers it as well when it reads property values. With
                // several rows and no ORDER BY, the database decides which row comes first.
                Attachment picture = DataBaseConnection.QueryObjects<Attachment>("select * from Attachments where ObjectID = @p0", ProductId).FirstOrDefault();
                // UploadPath written by the upload controller ends in "/", so the two parts join
                // into one address.
                return picture == null ? "" : picture.UploadPath + picture.FileName;
            }
        }
    }

    /// <summary>
    /// 服务
    /// </summary>
    [AttributesForEntity("Service", "ServiceID")]
    public class Service
    {
        public Guid ServiceID { get; set; }

        [AttributesForFacade("服务名称", IsGridViewTitle = true)]
        [AttributesForValidation("请填写服务名称。", IsRequired = true)]
        public string ServiceName { get; set; }

        [AttributesForFacade("服务描述", DisplayType = "textarea", Width = 40, IsGridViewTitle = true)]
        public string Description { get; set; }

        [AttributesForFacade("服务价格", IsGridViewTitle = true)]
        [AttributesForValidation("价格须为数字。", IsRequired = true, RegularExpression = @"\d+(\.\d+)?")]
        public decimal? ServicePrice { get; set; }
    }

    /// <summary>
    /// 产品销售记录
    /// </summary>
    [AttributesForEntity("ProductOrder", "ProductOrderID")]
    public class ProductOrder
    {
        /// <summary>
        /// Sales records carry no facade attributes, so FacadeContainner yields no fields for them.
        /// Product and member are kept as name text rather than keys, so the record does not follow
        /// later renames.
        /// </summary>
        public Guid ProductOrderID { get; set; }
        public string ProductName { get; set; }
        public DateTime BuyTime { get; set; }
        public int Qua { get; set; }
        public string VipName { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from Qua and a price.
        /// </summary>
        public decimal TotalPrice { get; set; }
    }

    /// <summary>
    /// 服务销售记录
    /// </summary>
    [AttributesForEntity("ServiceOrder", "ServiceOrderID")]
    public class ServiceOrder
    {
        public Guid ServiceOrderID { get; set; }
        public string ServiceName { get; set; }
        public DateTime ServiceBuyTime { get; set; }
        public int ServiceQua { get; set; }
        public string ServiceVipName { get; set; }
        public decimal ServiceTotalPrice { get; set; }
    }
}
