using System;

namespace DRMIS_CommonBusinessEntities.FiledAttributes
{
    /// <summary>
    /// 字段的显示规则：FacadeContainner 按属性的声明顺序读取。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class AttributesForFacade : Attribute
    {
        public AttributesForFacade(string displayName)
        {
            DisplayName = displayName;
            DisplayType = "text";
            OperateType = "input";
            IsDisplay = true;
            Width = 200;
            Height = 4;
        }

        /// <summary>
        /// 显示名称；RelevancePropertyName 为逗号列表时，这里也是对应的逗号列表
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// bool, boolSex, textarea, datetime, option, toption, list, checkbox, radio, password,
        /// individualObject, multiObjects, images, files，其余为文本框
        /// </summary>
        public string DisplayType { get; set; }
        /// <summary>
        /// input, relevance, Specially
        /// </summary>
        public string OperateType { get; set; }
        public bool IsDisplay { get; set; }
        public bool IsGridViewTitle { get; set; }
        public string RelevancePropertyName { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// 字段的校验规则：ValidationContainer 按同样的顺序检查。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class AttributesForValidation : Attribute
    {
        public AttributesForValidation(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// 不可为空
        /// </summary>
        public bool IsRequired { get; set; }
        /// <summary>
        /// 值的文本须整体符合的正则表达式；空值只由 IsRequired 检查
        /// </summary>
        public string RegularExpression { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 业务规则，如“两次校验”（表单再加一个重复输入栏）
        /// </summary>
        public string BusinessRegulation { get; set; }
    }
}
