/*
 * Runs SQL into a DataTable of raw values, reads one column's text for a key, and refills an
 * object from its row by key. Only the last of these goes through FillObject's type conversions.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet
{
    /// <summary>
    /// 简单的数据库工具：查询为 DataTable、按主键取某列文本、按主键填充对象。
    /// </summary>
    public class SimpleSqlServerUtilitiesTool
    {
        public const string NoResultText = "没有处理或者缺少配套结果";

        public DataTable GetObjectsDT(string sql)
        {
            DataTable dataTable = new DataTable();
            using (DbConnection connection = DataBaseConnection.Open())
            using (DbCommand command = DataBaseConnection.CreateCommand(connection, sql))
            using (DbDataReader reader = command.ExecuteReader())
            {
                // Columns are all typed object and added before any row is read, so raw provider
                // values, including DBNull, go in unchanged.
                for (int i = 0; i < reader.FieldCount; i++)
                    dataTable.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    dataTable.Rows.Add(values);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// 主键为 keyValue 的行中 columnName 列的文本；没有该行时为“没有处理或者缺少配套结果”。
        /// </summary>
        public string GetObjectNameByID(string keyName, string keyValue, string tableName, string columnName)
        {
            Dictionary<string, object> row = DataBaseConnection.Query(
                "select " + columnName + " from " + tableName + " where " + keyName + " = @p0", keyValue).FirstOrDefault();
            if (row == null)
                return NoResultText;
            // The select has a single column, so the first dictionary value is that column.
            return FieldsParameterMapper.ValueToText(row.Values.First());
        }

        /// <summary>
        /// 按对象上已有的主键值读出其行，填充对象；没有该行时对象不变。
        /// </summary>
        public void SetObjectValues(object obj)
        {
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(obj);
            // The object's type must map a primary key property, and that property's current value
            // picks the row.
            object key = mapper.PrimaryKeyProperty.GetValue(obj, null);
            Dictionary<string, object> row = DataBaseConnection.Query(mapper.SelectByKeySql, key).FirstOrDefault();
            if (row != null)
                DataBaseConnection.FillObject(obj, row, true);
        }
    }
}
