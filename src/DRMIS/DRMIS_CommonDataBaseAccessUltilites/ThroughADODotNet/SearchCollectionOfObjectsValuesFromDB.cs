/*
 * Runs a query and returns every row as an entity of T. Any exception becomes isSucceed = false
 * plus its message instead of being thrown.
 */
using System;
using System.Collections.Generic;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet
{
    /// <summary>
    /// 读出对象集合。out 的 bool 为查询是否执行成功，string 为失败的原因（成功时为空串）；失败时返回空集合。
    /// </summary>
    public class SearchCollectionOfObjectsValuesFromDB
    {
        public List<T> ByNoConditionStringNoPage<T>(out bool isSucceed, out string failedRemark)
        {
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(typeof(T));
            // Selects every row of the table mapped for T, with no ordering.
            return ByConditionStringNoPage<T>("select * from " + mapper.DbTableName, out isSucceed, out failedRemark);
        }

        public List<T> ByConditionStringNoPage<T>(string sql, out bool isSucceed, out string failedRemark)
        {
            try
            {
                // The SQL runs with no parameters. An empty list with isSucceed true means no rows
                // matched.
                List<T> objects = DataBaseConnection.QueryObjects<T>(sql);
                isSucceed = true;
                failedRemark = "";
                return objects;
            }
            catch (Exception e)
            {
                isSucceed = false;
                failedRemark = e.Message;
                return new List<T>();
            }
        }
    }
}
