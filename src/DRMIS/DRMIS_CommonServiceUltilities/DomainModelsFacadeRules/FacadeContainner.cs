/*
 * Reads an object's facade-marked properties in declaration order into FacadeItems, copying each
 * attribute's settings and the current value as text. It also sets FacadeStatus to say whether the
 * object still looks newly created. Every marked property's getter runs, so computed ones such as
 * Product.ProductImage run their queries here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRMIS_CommonBusinessEntities.FiledAttributes;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace DRMIS_CommonServiceUltilities.DomainModelsFacadeRules
{
    /// <summary>
    /// 一个字段的显示规则和当前值。
    /// </summary>
    public class FacadeItem
    {
        public string PropertyName { get; set; }
        public string DisplayName { get; set; }
        public string DisplayType { get; set; }
        /// <summary>
        /// 当前值的文本
        /// </summary>
        public string DisplayValue { get; set; }
        public bool IsDisplay { get; set; }
        public bool IsGridViewTitle { get; set; }
        public string OperateType { get; set; }
        public string RelevancePropertyName { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// 对象的全部显示字段：带 AttributesForFacade 的属性，按声明顺序，带对象当前的值。
    /// </summary>
    public class FacadeContainner
    {
        public List<FacadeItem> FacadeItems { get; private set; }
        /// <summary>
        /// "NewData"：对象的主键和各字段都还是初始值（新建的空对象）；否则 "EditData"。
        /// </summary>
        public string FacadeStatus { get; private set; }

        public FacadeContainner(object obj)
        {
            FacadeItems = new List<FacadeItem>();
            // Starts as new when the type is not a mapped entity or its key is still initial. A
            // set key makes the status EditData no matter what the fields hold.
            bool isNewData = !FieldsParameterMapper.IsEntityType(obj.GetType()) || _IsInitialValue(FieldsParameterMapper.GetKeyValue(obj));
            foreach (PropertyInfo p in GetFacadeProperties(obj.GetType()))
            {
                AttributesForFacade attribute = (AttributesForFacade)Attribute.GetCustomAttribute(p, typeof(AttributesForFacade));
                object value = p.GetValue(obj, null);
                // Any field with a real value also makes the status EditData, so an unsaved object
                // with one field filled is treated as existing.
                if (!_IsInitialValue(value))
                    isNewData = false;
                FacadeItems.Add(new FacadeItem()
                {
                    PropertyName = p.Name,
                    DisplayName = attribute.DisplayName,
                    DisplayType = attribute.DisplayType,
                    DisplayValue = FieldsParameterMapper.ValueToText(value),
                    IsDisplay = attribute.IsDisplay,
                    IsGridViewTitle = attribute.IsGridViewTitle,
                    OperateType = attribute.OperateType,
                    RelevancePropertyName = attribute.RelevancePropertyName,
                    Width = attribute.Width,
                    Height = attribute.Height
                });
            }
            // Take a new Employee with a Guid.Empty key, null texts and Sex false. Every check
            // finds an initial value, so the status is NewData.
            FacadeStatus = isNewData ? "NewData" : "EditData";
        }

        public static List<PropertyInfo> GetFacadeProperties(Type type)
        {
            return type.GetProperties()
                .Where(p => Attribute.IsDefined(p, typeof(AttributesForFacade)))
                .OrderBy(p => p.MetadataToken).ToList();
        }

        /// <summary>
        /// Initial means null, "", an empty collection, a value type's default such as 0, false or
        /// Guid.Empty, or an entity whose key is initial. Any other reference value is not initial.
        /// </summary>
        private static bool _IsInitialValue(object value)
        {
            if (value == null) return true;
            if (value is string) return (string)value == "";
            if (value is System.Collections.ICollection) return ((System.Collections.ICollection)value).Count == 0;
            Type t = value.GetType();
            if (t.IsValueType) return value.Equals(Activator.CreateInstance(t));
            return FieldsParameterMapper.IsEntityType(t) && _IsInitialValue(FieldsParameterMapper.GetKeyValue(value));
        }
    }
}
