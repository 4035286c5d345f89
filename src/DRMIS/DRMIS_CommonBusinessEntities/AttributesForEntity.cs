/*
 * Marks an entity class with the table it is stored in and its primary key column, which the
 * mapping code reads to build its SQL. Only one such mark may be put on a class.
 */
using System;

namespace DRMIS_CommonBusinessEntities
{
    /// <summary>
    /// 实体与数据表的映射：表名与主键名。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class AttributesForEntity : Attribute
    {
        public AttributesForEntity(string dbTableName, string dbTablePrimaryKeyName)
        {
            DbTableName = dbTableName;
            DbTablePrimaryKeyName = dbTablePrimaryKeyName;
        }

        /// <summary>
        /// 数据表名
        /// </summary>
        public string DbTableName { get; set; }

        /// <summary>
        /// 数据表主键名，同时是实体的主键属性名
        /// </summary>
        public string DbTablePrimaryKeyName { get; set; }
    }
}
