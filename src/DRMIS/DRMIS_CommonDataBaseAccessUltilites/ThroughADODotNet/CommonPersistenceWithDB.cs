/*
 * Builds insert, update and delete statements from the entity's mapped table, key and field
 * properties, and runs each through DataBaseConnection. Each call uses its own new connection with
 * no shared transaction, and each returns the affected row count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet
{
    /// <summary>
    /// 实体的读写：新增、修改、删除（按主键），读取经由 GetSingleObjectValues。
    /// </summary>
    public class CommonPersistenceWithDB
    {
        public SearchIndividualObjectValuesFromDB GetSingleObjectValues = new SearchIndividualObjectValuesFromDB();

        public int Insert(object entity)
        {
            FieldsParameterMapper mapper = _Mapper(entity);
            List<PropertyInfo> fields = mapper.FieldProperties;
            // Column names and @p placeholders come from the same ordered list, so fields A, B, C
            // give "insert into T (A,B,C) values (@p0,@p1,@p2)". The key is among the fields, so
            // the caller must set it first.
            string sql = "insert into " + mapper.DbTableName + " (" + string.Join(",", fields.Select(p => p.Name)) +
                         ") values (" + string.Join(",", fields.Select((p, i) => "@p" + i)) + ")";
            return DataBaseConnection.Execute(sql, fields.Select(p => p.GetValue(entity, null)).ToArray());
        }

        public int Update(object entity)
        {
            FieldsParameterMapper mapper = _Mapper(entity);
            // The key is taken out of the SET list and bound last, so fields K, X, Y give "set X =
            // @p0,Y = @p1 where K = @p2".
            List<PropertyInfo> fields = mapper.FieldProperties.Where(p => p != mapper.PrimaryKeyProperty).ToList();
            string sql = "update " + mapper.DbTableName + " set " + string.Join(",", fields.Select((p, i) => p.Name + " = @p" + i)) +
                         " where " + mapper.PrimaryKeyName + " = @p" + fields.Count;
            List<object> values = fields.Select(p => p.GetValue(entity, null)).ToList();
            values.Add(mapper.PrimaryKeyProperty.GetValue(entity, null));
            return DataBaseConnection.Execute(sql, values.ToArray());
        }

        public int Delete(object entity)
        {
            FieldsParameterMapper mapper = _Mapper(entity);
            // Returns 0 when no row has the key, and no other column is compared.
            return DataBaseConnection.Execute("delete from " + mapper.DbTableName + " where " + mapper.PrimaryKeyName + " = @p0",
                mapper.PrimaryKeyProperty.GetValue(entity, null));
        }

        private static FieldsParameterMapper _Mapper(object entity)
        {
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(entity);
            return mapper;
        }
    }
}
