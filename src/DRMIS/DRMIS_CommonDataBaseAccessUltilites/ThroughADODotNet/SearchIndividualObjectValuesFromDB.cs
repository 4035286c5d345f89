using System;
using System.Collections.Generic;
using System.Linq;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet
{
    /// <summary>
    /// 读出单个对象；没有符合的行时为 null。
    /// </summary>
    public class SearchIndividualObjectValuesFromDB
    {
        public T ByKeyIDValue<T>(Guid keyIDValue) where T : class
        {
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(typeof(T));
            return _FirstObject<T>(DataBaseConnection.Query(
                "select * from " + mapper.DbTableName + " where " + mapper.PrimaryKeyName + " = @p0", keyIDValue));
        }

        public T ByConditionString<T>(string sql) where T : class
        {
            return _FirstObject<T>(DataBaseConnection.Query(sql));
        }

        private static T _FirstObject<T>(List<Dictionary<string, object>> rows) where T : class
        {
            if (rows.Count == 0)
                return null;
            T obj = Activator.CreateInstance<T>();
            DataBaseConnection.FillObject(obj, rows[0], true);
            return obj;
        }
    }
}
