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
            return ByConditionStringNoPage<T>("select * from " + mapper.DbTableName, out isSucceed, out failedRemark);
        }

        public List<T> ByConditionStringNoPage<T>(string sql, out bool isSucceed, out string failedRemark)
        {
            List<T> objects = new List<T>();
            try
            {
                foreach (Dictionary<string, object> row in DataBaseConnection.Query(sql))
                {
                    T obj = Activator.CreateInstance<T>();
                    DataBaseConnection.FillObject(obj, row, true);
                    objects.Add(obj);
                }
                isSucceed = true;
                failedRemark = "";
            }
            catch (Exception e)
            {
                objects.Clear();
                isSucceed = false;
                failedRemark = e.Message;
            }
            return objects;
        }
    }
}
