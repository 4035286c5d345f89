/*
 * Reads one entity, either by key through the mapper's select-by-key SQL or by a caller's SQL
 * string run without parameters. When several rows match, the first returned is used.
 */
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
            // The Guid is bound as text by ToDbValue.
            return DataBaseConnection.QueryObjects<T>(mapper.SelectByKeySql, keyIDValue).FirstOrDefault();
        }

        public T ByConditionString<T>(string sql) where T : class
        {
            return DataBaseConnection.QueryObjects<T>(sql).FirstOrDefault();
        }
    }
}
