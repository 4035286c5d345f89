/*
 * Renders a read-only table row for one field of a detail page, or one row per related column. It
 * splits the comma-separated RelevancePropertyName and DisplayName into parallel arrays. With no
 * related names, one row shows DisplayValue, formatted according to DisplayType. With related
 * names, each row shows a value that _GetRelevancePropertyName looks up from the database. That
 * lookup takes the key column and table from a mapper built on obj and uses DisplayValue as the
 * ID. Items that are not displayed yield an empty string. The method writes back into displayItem,
 * changing IsDisplay and DisplayValue.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonServiceUltilities.DomainModelsValidationRules;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    /// <summary>
    /// 单行显示
    /// </summary>
    public class DRM_SingleLineDisplay 
    {
        /// <summary>
        /// 显示
        /// </summary>
        public static string GetSingleDisplay(object obj, FacadeItem displayItem, ValidationItem validationItem, string fStaus)
        {
            #region 变量定义及初始化
            // The ten-slot arrays are replaced by the Split results whenever the source strings
            // are set; if DisplayName is null, PropertyDisplayNames stays ten nulls.
            string[] RelevancePropertyNames = new string[10]; 
            string[] PropertyDisplayNames = new string[10];
            StringBuilder sbHtml = new StringBuilder();
            #endregion

            #region step1: string to string[]

            // This changes the caller's FacadeItem, so a "Specially" item is always shown, here
            // and afterward.
            if (displayItem.OperateType == "Specially") { displayItem.IsDisplay = true; }
            //RelevancePropertyName如果是"Customer.CustomerName,Customer.CustomerSex" => RelevancePropertyNames[]
            if (displayItem.RelevancePropertyName != null)
            {
                RelevancePropertyNames = displayItem.RelevancePropertyName.Split(',');
            }
            else
            {
                RelevancePropertyNames = null;
            }
            //DisplayName如果是"客户姓名,客户性别"则对应RelevancePropertyName分为
            if (displayItem.DisplayName != null)
            {
                PropertyDisplayNames = displayItem.DisplayName.Split(',');
            }
            #endregion

            if (displayItem.IsDisplay)
            {
                #region step2.1 设定 DisplayName 如果为空，则暂定一个字符串，如果RelevancePropertyName 为null

                // A null here means RelevancePropertyName was null, so the field shows its own
                // value in a single row; a null first display name prints as empty text before the
                // colon.
                if (RelevancePropertyNames == null)
                {
                    sbHtml.Append("<tr><td align='right'>" + PropertyDisplayNames[0] + "：</td>");
                    sbHtml.Append("<td align='left'>");

                    switch (displayItem.DisplayType)
                    {
                        //多个对象
                        case "multiObjects":
                            // The grid HTML replaces DisplayValue on the item and is appended
                            // without encoding.
                            DRM_GridViewActionForm gridForm = new DRM_GridViewActionForm();
                            displayItem.DisplayValue = gridForm.SimpleGridForDetailPage(obj, displayItem);
                            sbHtml.Append(displayItem.DisplayValue);
                            break;
                        //单个对象
                        case "individualObject":
                            // In this branch RelevancePropertyName is null, and it is passed as
                            // is, with DisplayValue as the ID.
                            string objectName = _GetRelevancePropertyName(obj, displayItem.RelevancePropertyName, displayItem.DisplayValue);
                            sbHtml.Append(HttpUtility.HtmlEncode(objectName));
                            break;
                        //toption类型
                        case "toption":
                            string optionName = _GetRelevancePropertyName(obj, displayItem.RelevancePropertyName, displayItem.DisplayValue);
                            sbHtml.Append(HttpUtility.HtmlEncode(optionName));
                            break;
                        //布尔型 
                        case "bool": 
                            // An empty value counts as false; bool.Parse accepts "true" or "false"
                            // in any case and throws FormatException for any other text.
                            if (displayItem.DisplayValue == "") { displayItem.DisplayValue = "false"; }
                            if (bool.Parse(displayItem.DisplayValue)) { sbHtml.Append("是 "); }
                            else { sbHtml.Append("否"); }
                            break;
                        //性别标志位
                        case "boolSex":
                            // Same parsing as "bool": true shows 男, false or empty shows 女.
                            if (displayItem.DisplayValue == "") { displayItem.DisplayValue = "false"; }
                            if (bool.Parse(displayItem.DisplayValue)) { sbHtml.Append("男 "); }
                            else { sbHtml.Append("女"); }
                            break;
                        //时间类型
                        case "datetime":
                            // DateTime.MinValue formats as 00010101000000 and means no date was
                            // set, so it shows as 暂无, as does an empty value (no date stored);
                            // other text that cannot be parsed throws here.
                            if (displayItem.DisplayValue == "" || System.DateTime.Parse(displayItem.DisplayValue).ToString("yyyyMMddHHmmss") == "00010101000000")
                            {
                                sbHtml.Append("暂无"); 
                            }
                            else
                            {
                                sbHtml.Append(HttpUtility.HtmlEncode(displayItem.DisplayValue));
                            }
                            break;
                        //images
                        case "images":
                            // 没有图片（值为空）时单元格留空。
                            if (displayItem.DisplayValue != "")
                                sbHtml.Append("<img alt='images' border='0' src='" + HttpUtility.HtmlAttributeEncode(displayItem.DisplayValue) + "' width='400px' />");
                            break;
                        default:
                            // Any other DisplayType shows the raw value, HTML-encoded.
                            sbHtml.Append(HttpUtility.HtmlEncode(displayItem.DisplayValue));
                            break;
                    }
                }
                #endregion

                #region step2.2 设定Relevance
                else
                {
                    // Each related name gets its own row, and every row looks up the same
                    // DisplayValue ID. For example, "Customer.CustomerName,Customer.CustomerSex"
                    // gives two rows that read two columns of the one record.
                    for (int i = 0; i <= RelevancePropertyNames.Count() - 1; i++)
                    {
                        // When DisplayName is set, it needs at least as many comma parts as
                        // RelevancePropertyName; otherwise this index throws
                        // IndexOutOfRangeException.
                        if (PropertyDisplayNames[i] == null)
                        {
                            PropertyDisplayNames[i] = "暂未命名";
                        }
                        // The previous row is closed before the next opens; the last is closed after the loop.
                        if (i > 0) { sbHtml.Append("</td><td></td></tr>"); }
                        sbHtml.Append("<tr><td align='right'>" + PropertyDisplayNames[i] + "：</td>");
                        sbHtml.Append("<td align='left'>");
                        // Only three display types are handled for related rows; any other type
                        // leaves the value cell empty.
                        switch (displayItem.DisplayType)
                        {
                            //多个对象
                            case "multiObjects":
                                // This runs once per related name, so the grid is built and
                                // appended in each row.
                                DRM_GridViewActionForm gridForm = new DRM_GridViewActionForm();
                                displayItem.DisplayValue = gridForm.SimpleGridForDetailPage(obj, displayItem);
                                sbHtml.Append(displayItem.DisplayValue);
                                break;
                            //单个对象
                            case "individualObject":
                                string objectName = _GetRelevancePropertyName(obj, RelevancePropertyNames[i], displayItem.DisplayValue);
                                sbHtml.Append(HttpUtility.HtmlEncode(objectName));
                                break;
                            //toption类型
                            case "toption":
                                string toptionName = _GetRelevancePropertyName(obj, RelevancePropertyNames[i], displayItem.DisplayValue);
                                sbHtml.Append(HttpUtility.HtmlEncode(toptionName));
                                break;
                        }//end-switch
                    }
                }
                #endregion

                // Closes the value cell of the last (or only) row and adds an empty third cell,
                // matching the separator used inside the loop.
                sbHtml.Append("</td>");
                sbHtml.Append("<td>");                
                sbHtml.Append("</td></tr>");
            }

            // Returns an empty string when IsDisplay is false.
            return sbHtml.ToString();
        }

        /// <summary>
        /// 根据PropertyName 和propertyValue 从指定的表中选择所需要的某个属性的字段                    
        /// </summary>
        /// <param name="propertyName"> 需要显示相关联的某个字段</param>
        /// <param name="IDValue"> ID的值，即ID1 = * 的属性，相当于传递过来的参数，类似于PropertyValue</param>
        private static string _GetRelevancePropertyName(object relObject, string propertyName, string IDValue)
        {
            #region 变量定义及初始化

            // Takes the primary key name and table name from the mapper built on relObject. It
            // passes them, with the ID value and the wanted property name, to GetObjectNameByID
            // and returns that result unchanged.
            DRMIS_CommonServiceUltilities.DomainModelsORMRules.RelevanceParameterMapper rpMapper =
                new DRMIS_CommonServiceUltilities.DomainModelsORMRules.RelevanceParameterMapper();
            
            #endregion

            // Initializer must run first; PrimaryKeyName and DbTableName are read from the mapper
            // only after this call.
            rpMapper.Initializer(relObject);

            string idPropertyName = rpMapper.PrimaryKeyName;
            string dbTableName = rpMapper.DbTableName;           
             
            SimpleSqlServerUtilitiesTool ssu = new SimpleSqlServerUtilitiesTool();
                
            return ssu.GetObjectNameByID(idPropertyName, IDValue, dbTableName, propertyName) ;
        }
    }
}
