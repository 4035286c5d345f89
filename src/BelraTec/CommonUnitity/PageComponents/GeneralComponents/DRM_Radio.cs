/*
 * Turns the rows of one database table into name/value pairs for radio or checkbox choices.
 * FieldsParameterMapper resolves the table name and the primary-key column from the object passed
 * in. The code then selects the key plus one column named by the caller, and each row becomes a
 * RadioItem with the key as value and that column as display name.
 */
using System.Collections.Generic;
using System.Linq;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using System.Data;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    public class DRM_Radio
    {
        public class RadioItem
        {
            private string _ItemName;

            public string ItemName
            {
                get { return _ItemName; }
                set { _ItemName = value; }
            }
            private string _ItemValue;

            public string ItemValue
            {
                get { return _ItemValue; }
                set { _ItemValue = value; }
            }
        }
        #region 通过通用对象来获得CheckBox所用的checkbox值集['key','value']
        public List<RadioItem> GetCheckBoxItems(object obj,string ValueName)
        {
            List<RadioItem> radioItems = new List<RadioItem>();
            FieldsParameterMapper fpm = new FieldsParameterMapper();
            fpm.Initializer(obj);
            // ValueName goes into the SQL as a column name with no change, so it must name an
            // existing column of the mapped table.
            string SQL = @"select " + fpm.PrimaryKeyName + ","+ValueName+" from " + fpm.DbTableName;
            SimpleSqlServerUtilitiesTool sl = new SimpleSqlServerUtilitiesTool();
            DataTable dt = sl.GetObjectsDT(SQL);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    RadioItem rItem = new RadioItem()
                    {
                        ItemValue = dr[0].ToString(),
                        ItemName = dr[1].ToString(),
                    };
                    radioItems.Add(rItem);
                }
            }
            return radioItems;
        }
        #endregion
    }
}
