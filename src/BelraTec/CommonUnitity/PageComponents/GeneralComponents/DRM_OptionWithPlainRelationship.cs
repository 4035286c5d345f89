/*
 * Reads every row of the model's table as a key and name pair, in the order the query returns
 * them. It returns them as a flat option list with no ordering or hierarchy. An empty table gives
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// Add List<OptionItem> items from datatable
    /// </summary>
    public class DRM_OptionWithPlainRelationship
    {
        /// <summary>
        /// Add List<OptionItem> items from datatable
        /// </summary>
        /// <param name="obj">model object mapped to the table</param>
        /// <param name="ValueName">column used as option name</param>
        public static List<OptionItem> GetOptionItems(Object obj,string ValueName)        
        {
            List<OptionItem> OptionItems =new List<OptionItem>();
            FieldsParameterMapper FDM = new FieldsParameterMapper();
            FDM.Initializer(obj);
            // The table and key come from the model's ORM mapping. ValueName is placed into the
            // query as given.
            string qryTreeSQLStr = "select "+FDM.PrimaryKeyName+","+ValueName+" from "+FDM.DbTableName;
            SimpleSqlServerUtilitiesTool T = new SimpleSqlServerUtilitiesTool();
            DataTable dtTo = T.GetObjectsDT(qryTreeSQLStr);
            if (dtTo.Rows.Count > 0)
            {
                foreach (DataRow dr in dtTo.Rows)
                {
                    OptionItem OT= new OptionItem();
                    // Column 0 is the primary key and column 1 is ValueName, both converted to
                    // strings.
                    OT.OptionValue= dr[0].ToString();
                    OT.OptionName = dr[1].ToString();
                    
                    OptionItems.Add(OT);
                }
            }
            return OptionItems;
        }

        /// <summary>
        /// Unlike the hierarchical variant's type, this one exposes public fields rather than
        /// properties.
        /// </summary>
        public class OptionItem
        {
           public String OptionName;
           public String OptionValue;
        }
    }
}
