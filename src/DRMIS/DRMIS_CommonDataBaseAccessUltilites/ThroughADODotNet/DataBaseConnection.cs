/*
 * Opens connections from the configured provider, binds @p0, @p1 … parameters, and either runs
 * statements or reads every result row into a column-name dictionary. QueryObjects turns those
 * dictionaries into entities through FillObject and ToPropertyValue. These convert database values
 * to property types and resolve related entities by key, loading one level deep through
 * _RelevanceObject. ToDbValue handles the opposite direction, so keys written as Guid text match
 * when read back. Every call opens and disposes its own connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet
{
    /// <summary>
    /// 数据库连接：提供者和连接串来自应用配置中名为 DRMISConnection 的连接串
    /// （providerName 为 Mono.Data.Sqlite 或 System.Data.SqlClient）。
    /// 以及数据行与实体属性之间的转换（按列名对应属性名）。
    /// </summary>
    public static class DataBaseConnection
    {
        public const string ConnectionStringName = "DRMISConnection";

        private static ConnectionStringSettings _Settings;

        /// <summary>
        /// 当前使用的连接串；未设置时读取配置文件。
        /// </summary>
        public static ConnectionStringSettings Settings
        {
            // Assigning null goes back to the configuration entry.
            get { return _Settings ?? ConfigurationManager.ConnectionStrings[ConnectionStringName]; }
            set { _Settings = value; }
        }

        public static DbConnection Open()
        {
            ConnectionStringSettings settings = Settings;
            if (settings == null)
                throw new ConfigurationErrorsException("缺少连接串 " + ConnectionStringName);
            // GetFactory throws when the provider name is not registered. The caller owns the
            // returned open connection and must dispose it.
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// SQL 中的 @p0、@p1 … 依次取 values 的值。
        /// </summary>
        public static DbCommand CreateCommand(DbConnection connection, string sql, params object[] values)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                // Names depend only on position, so the SQL must use @p0 for the first value, @p1
                // for the second, and so on.
                parameter.ParameterName = "@p" + i;
                parameter.Value = ToDbValue(values[i]);
                command.Parameters.Add(parameter);
            }
            return command;
        }

        public static int Execute(string sql, params object[] values)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = CreateCommand(connection, sql, values))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// 查询结果的全部行，每行为列名到值的字典（DBNull 为 null）。
        /// </summary>
        public static List<Dictionary<string, object>> Query(string sql, params object[] values)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            using (DbConnection connection = Open())
            using (DbCommand command = CreateCommand(connection, sql, values))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Column lookup ignores case, so a column "username" fills property UserName.
                    // If a select returns two columns with the same name, the later one wins.
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// 查询结果的每一行建立一个 T 对象（按列名赋值，关联实体读出一层）。
        /// </summary>
        public static List<T> QueryObjects<T>(string sql, params object[] values)
        {
            List<T> objects = new List<T>();
            foreach (Dictionary<string, object> row in Query(sql, values))
            {
                // T needs a public parameterless constructor. With relations loaded, each related
                // property costs one more query per row.
                T obj = Activator.CreateInstance<T>();
                FillObject(obj, row, true);
                objects.Add(obj);
            }
            return objects;
        }

        /// <summary>
        /// 参数值：Guid 以 Guid.ToString() 的文本保存（原有 SQL 按文本比较主键），关联实体存其主键，实体列表存逗号隔开的主键。
        /// </summary>
        public static object ToDbValue(object value)
        {
            if (value == null) return DBNull.Value;
            // Guid.ToString() gives the 36-character hyphenated form, so keys are compared as that
            // text.
            if (value is Guid) return value.ToString();
            Type type = value.GetType();
            if (FieldsParameterMapper.IsEntityType(type) || FieldsParameterMapper.IsEntityList(type))
                return FieldsParameterMapper.ValueToText(value);
            return value;
        }

        /// <summary>
        /// 按列名给实体属性赋值。关联实体按主键读出（只读一层），实体列表按逗号隔开的主键建立。
        /// </summary>
        public static void FillObject(object obj, Dictionary<string, object> row, bool loadRelevance)
        {
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(obj);
            foreach (PropertyInfo p in mapper.FieldProperties)
            {
                object value;
                // Properties with no matching column keep whatever value the new object already
                // had.
                if (row.TryGetValue(p.Name, out value))
                    p.SetValue(obj, ToPropertyValue(value, p.PropertyType, loadRelevance), null);
            }
        }

        private static object ToPropertyValue(object value, Type type, bool loadRelevance)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            // Null counts as no value, and so does an empty string for any non-string type. In
            // that case an int gets 0, a decimal? gets null, an entity list gets an empty list,
            // and a string keeps "".
            if (value == null || (value is string && (string)value == "" && t != typeof(string)))
            {
                if (FieldsParameterMapper.IsEntityList(t)) return Activator.CreateInstance(t);
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (FieldsParameterMapper.IsEntityList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                // "a, b,,c" yields keys a, b and c, each trimmed, with the empty entry skipped.
                foreach (string key in Convert.ToString(value).Split(',').Where(k => k.Trim() != ""))
                    list.Add(_RelevanceObject(t.GetGenericArguments()[0], key.Trim(), loadRelevance));
                return list;
            }
            if (FieldsParameterMapper.IsEntityType(t))
                return _RelevanceObject(t, Convert.ToString(value), loadRelevance);
            if (t == typeof(Guid)) return value is Guid ? value : new Guid(Convert.ToString(value));
            // Covers providers that return booleans as numbers, where 1 becomes true and 0 becomes
            // false.
            if (t == typeof(bool) && !(value is bool)) return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            if (t == typeof(DateTime) && value is string) return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            if (t == typeof(string) && value is DateTime) return FieldsParameterMapper.ValueToText(value);
            // Enum.ToObject needs an integral value, such as a stored int.
            if (t.IsEnum) return Enum.ToObject(t, value);
            // Everything else is converted with the invariant culture, for example a long 5 to an
            // int property or a double to a decimal.
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        private static object _RelevanceObject(Type entityType, string key, bool load)
        {
            object related = Activator.CreateInstance(entityType);
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(related);
            // A type with no mapped key cannot be looked up, so it comes back as a blank instance.
            if (mapper.PrimaryKeyProperty == null)
                return related;
            mapper.PrimaryKeyProperty.SetValue(related, ToPropertyValue(key, mapper.PrimaryKeyProperty.PropertyType, false), null);
            if (load)
            {
                // The nested FillObject gets false, so relations of the related object get only
                // their key set. This stops at one level and cannot loop, and if no row matches,
                // the object keeps just its key.
                Dictionary<string, object> row = Query(mapper.SelectByKeySql, key).FirstOrDefault();
                if (row != null)
                    FillObject(related, row, false);
            }
            return related;
        }
    }
}
