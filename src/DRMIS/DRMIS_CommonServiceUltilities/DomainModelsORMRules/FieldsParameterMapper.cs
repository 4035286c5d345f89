/*
 * Works out, by reflection, how an entity type maps to a table: the table and key names come from
 * its AttributesForEntity when present, otherwise from the type name and "ID". The column
 * properties are the read-write properties of supported types. Initializer must run before the
 * instance properties or SelectByKeySql are read. The static helpers decide what counts as an
 * entity or an entity list, and turn any value into text, writing a related entity as its key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DRMIS_CommonBusinessEntities;

namespace DRMIS_CommonServiceUltilities.DomainModelsORMRules
{
    /// <summary>
    /// 实体的数据表映射：表名、主键名和对应数据列的属性。
    /// 列表（List&lt;T&gt;）按其元素类型 T 映射。
    /// </summary>
    public class FieldsParameterMapper
    {
        public string DbTableName { get; private set; }
        public string PrimaryKeyName { get; private set; }
        public PropertyInfo PrimaryKeyProperty { get; private set; }
        /// <summary>
        /// 对应数据列的属性（含主键），按声明顺序
        /// </summary>
        public List<PropertyInfo> FieldProperties { get; private set; }
        /// <summary>
        /// 按主键读出一行的 SQL，主键值为 @p0
        /// </summary>
        public string SelectByKeySql
        {
            // The names are spliced in as they stand, so this is only meaningful after
            // Initializer; the caller supplies the key value as parameter @p0.
            get { return "select * from " + DbTableName + " where " + PrimaryKeyName + " = @p0"; }
        }

        public void Initializer(object obj)
        {
            // Accepts either a Type or an instance of one; a null argument throws at GetType.
            Type entityType = obj as Type ?? obj.GetType();
            // A list of entities maps as its element type, so an empty List<SystemUser> still
            // yields the SystemUser table.
            if (IsEntityList(entityType))
                entityType = entityType.GetGenericArguments()[0];
            AttributesForEntity entityAttribute = GetEntityAttribute(entityType);
            DbTableName = entityAttribute == null ? entityType.Name : entityAttribute.DbTableName;
            PrimaryKeyName = entityAttribute == null ? "ID" : entityAttribute.DbTablePrimaryKeyName;
            // Indexers, read-only or write-only properties, and types IsColumnType rejects are
            // skipped; sorting by metadata token keeps the declaration order.
            FieldProperties = entityType.GetProperties()
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsColumnType(p.PropertyType))
                .OrderBy(p => p.MetadataToken).ToList();
            PrimaryKeyProperty = FieldProperties.FirstOrDefault(p => p.Name == PrimaryKeyName);
        }

        #region 静态辅助方法
        public static AttributesForEntity GetEntityAttribute(Type type)
        {
            return (AttributesForEntity)Attribute.GetCustomAttribute(type, typeof(AttributesForEntity), false);
        }

        public static bool IsEntityType(Type type)
        {
            return GetEntityAttribute(type) != null;
        }

        public static bool IsEntityList(Type type)
        {
            return type.IsGenericType && typeof(IList).IsAssignableFrom(type) && IsEntityType(type.GetGenericArguments()[0]);
        }

        private static bool IsColumnType(Type type)
        {
            // Nullable<T> is judged by T, so int? and DateTime? are columns; related entities and
            // entity lists also count, and ValueToText writes them out as keys.
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(Guid)
                || t == typeof(DateTime) || IsEntityType(t) || IsEntityList(t);
        }

        /// <summary>
        /// 实体的主键值；没有主键属性时为 null
        /// </summary>
        public static object GetKeyValue(object entity)
        {
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(entity);
            return mapper.PrimaryKeyProperty == null ? null : mapper.PrimaryKeyProperty.GetValue(entity, null);
        }

        /// <summary>
        /// 值的文本形式：关联实体为其主键，实体列表为逗号隔开的主键，时间为 yyyy-MM-dd HH:mm:ss，null 为空串。
        /// </summary>
        public static string ValueToText(object value)
        {
            if (value == null) return "";
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // A related entity is written through its key; one with no key property gives an empty
            // string.
            if (IsEntityType(value.GetType())) return ValueToText(GetKeyValue(value));
            // Each element becomes its key text, joined with commas: two elements give "key1,key2"
            // and an empty list gives "".
            if (IsEntityList(value.GetType()))
                return string.Join(",", ((IEnumerable)value).Cast<object>().Select(o => ValueToText(GetKeyValue(o))));
            // The invariant culture fixes number formats, so 12.5m becomes "12.5" on any machine.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
