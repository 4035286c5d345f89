/*
 * Turns a self-referencing table into a flat, indented option list for a dropdown. It selects the
 * key, parent and name columns of the model's table. Rows whose ID equals their ParentID are the
 * roots. A depth-first walk adds each node followed by all of its descendants. Each level is
 * indented by one more full-width space. The two thread-static lists hold the rows and the output
 * while the recursion runs.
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
    public class DRM_OptionWithHierarchicalRelationship
    {
        #region 添加子节点
        /// <summary>
        /// Add List<OptionItem> items from datatable
        /// </summary>
        /// <param name="obj">model object mapped to the table</param>
        /// <param name="ValueName">column used as option name</param>
        /// <param name="ParentID">column holding the parent key</param>
        public static List<OptionItem> GetOptionItems(Object obj, string ValueName, string ParentID)
        {
            // The table name and primary key come from the model's ORM mapping, while ParentID and
            // ValueName are column names placed into the query as given.
            FieldsParameterMapper FDM = new FieldsParameterMapper();
            FDM.Initializer(obj);
            string qryTreeSQLStr = "select " + FDM.PrimaryKeyName + "," + ParentID + "," + ValueName + " from " + FDM.DbTableName;
            SimpleSqlServerUtilitiesTool T = new SimpleSqlServerUtilitiesTool();
            DataTable dtTo = T.GetObjectsDT(qryTreeSQLStr);
            TreeItems = new List<TreeItem>();
            if (dtTo.Rows.Count > 0)
            {
                foreach (DataRow dr in dtTo.Rows)
                {
                    // Columns are read by position, 0 to 2, in the order the select lists them,
                    // and converted to strings.
                    TreeItem TM = new TreeItem() { ID = dr[0].ToString(), ParentID = dr[1].ToString(), Name = dr[2].ToString() };
                    TreeItems.Add(TM);
                }
            }
            // A row whose parent is missing and is not itself never becomes a root, so it and its
            // subtree are left out of the list.
            var rootNodes = TreeItems.Where(rn => rn.ID == rn.ParentID);
            OptionItems = new List<OptionItem>();
            foreach (TreeItem rootNode in rootNodes)
            {
                OptionItem OT = new OptionItem() { OptionValue = rootNode.ID, OptionName = rootNode.Name };
                OptionItems.Add(OT);                
                // Children of a root start at depth 1, which means one space of indent.
                _SetSubItems(rootNode, 1);
            }
            return OptionItems;
        }

        private static void _SetSubItems(TreeItem rootNode, int spaceNumber)
        {
            // Self-parented rows are excluded so that a root is not listed again as its own child.
            var rootSubNodes = TreeItems.Where(sn => sn.ParentID == rootNode.ID && sn.ID != sn.ParentID);
            if (rootSubNodes.Count() > 0)
            {
                foreach (TreeItem rootSubNode in rootSubNodes)
                {
                    OptionItem OT = new OptionItem() { OptionValue = rootSubNode.ID, OptionName = _SpaceLength(spaceNumber) + rootSubNode.Name };
                    OptionItems.Add(OT);    
                    _SetSubItems(rootSubNode, spaceNumber + 1);
                }
            }
        }
        /// <summary>
        /// Returns i full-width spaces, so depth 2 gives two of them ahead of the name.
        /// </summary>
        private static string _SpaceLength(int i)
        {
            string SpaceLength = "";
            for (int j = 0; j < i; j++)
            {
                SpaceLength = SpaceLength + "　";
            }
            return SpaceLength;
        }

        // Each thread (each request) has its own lists, and each call starts new ones, so a list a
        // caller holds is not cleared by a later call.
        [ThreadStatic]
        private static List<OptionItem> OptionItems;
        /// <summary>
        /// Filled by GetOptionItems and read by _SetSubItems, so the recursion must run after it is
        /// filled on the same thread.
        /// </summary>
        [ThreadStatic]
        private static List<TreeItem> TreeItems;
        #endregion
        #region TreeItem类
        /// <summary>
        /// OptionValue holds the row key and OptionName holds the indented name shown in the
        /// dropdown.
        /// </summary>
        public class OptionItem
        {
            public string OptionValue { get; set; }
            public string OptionName { get; set; }
        }
        
        public class TreeItem
        {
            public string ID { get; set; }
            public string ParentID { get; set; }
            public string Name { get; set; }
        }
        #endregion
    }
}
