/*
 * Builds check box items from a database table. A mapper initialised with the given object
 * supplies the table name and primary key name. GetCheckBoxItems selects the key column and the
 * requested column, then turns each row into a CheckBoxItem. QuoteColumnName brackets the
 * requested column before it goes into the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    public class DRM_CheckBox
    {
        public class CheckBoxItem
        {
            private string m_ItemName;
            public string ItemName
            {
                get { return m_ItemName; }
                set { m_ItemName = value; }
            }
            private string m_ItemValue;
            public string ItemValue
            {
                get { return m_ItemValue; }
                set { m_ItemValue = value; }
            }
        }

        public static List<CheckBoxItem> GetCheckBoxItems(object obj, string ValueName)
        {
            List<CheckBoxItem> m_CheckBoxItems = new List<CheckBoxItem>();
            FieldsParameterMapper m_obj_helper = new FieldsParameterMapper();
            m_obj_helper.Initializer(obj);

            // The key must come first and the display column second, because the loop reads them
            // by position.
            string m_sql = "select "+m_obj_helper.PrimaryKeyName+","+QuoteColumnName(ValueName)+" from " + m_obj_helper.DbTableName;
            SimpleSqlServerUtilitiesTool m_db_Helper = new SimpleSqlServerUtilitiesTool();
            DataTable dt = m_db_Helper.GetObjectsDT(m_sql);
            // With no rows, the method returns an empty list, not null.
            if (dt.Rows.Count > 0)
            {
                CheckBoxItem m_Item;
                foreach (DataRow dr in dt.Rows)
                {
                    // For example, the row (7, "Red") gives ItemValue "7" and ItemName "Red".
                    m_Item = new CheckBoxItem() { ItemValue = dr[0].ToString(), ItemName = dr[1].ToString() };
                    m_CheckBoxItems.Add(m_Item);
                }
            }
            return m_CheckBoxItems;
        }

        private static string QuoteColumnName(string columnName)
        {
            // A null or empty name is returned as it is, without brackets.
            if (string.IsNullOrEmpty(columnName))
            {
                return columnName;
            }
            string m_name = columnName.Trim();
            // For example, " [Na]me] " trims to "[Na]me]", loses its outer brackets, then becomes
            // "[Na]]me]".
            if (m_name.Length >= 2 && m_name.StartsWith("[") && m_name.EndsWith("]"))
            {
                m_name = m_name.Substring(1, m_name.Length - 2);
            }
            return "[" + m_name.Replace("]", "]]") + "]";
        }
    }
}
