/*
 * Serves the search for the object-picking dialogs: it selects the key and display columns of the
 * named table where the display column contains the keyword. It returns both as text pairs in
 * JSON.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace BrariTix.Controllers
{
    /// <summary>
    /// 选择对象的对话框（DRM_DialogForGetIndividualObject、DRM_DialogForGetColletionOfObject）的检索：
    /// 表 tableName 中 displayName 含 searchKeyWord 的行，答 [{ObjectID, ObjectName}]。
    /// </summary>
    [Authorize]
    public class SimpleCommonModelController : Controller
    {
        private static readonly Regex Identifier = new Regex(@"^\w+$");

        public ActionResult GetSimpleCommonModels(string tableName, string keyName, string displayName, string searchKeyWord)
        {
            // The three names go straight into the SQL text, so each must be a run of \w
            // characters; anything else returns an empty array.
            if (!new[] { tableName, keyName, displayName }.All(n => n != null && Identifier.IsMatch(n)))
                return Json(new object[0], JsonRequestBehavior.AllowGet);
            List<Dictionary<string, object>> rows = DataBaseConnection.Query(
                "select " + keyName + " as ObjectID, " + displayName + " as ObjectName from " + tableName + " where " + displayName + " like @p0",
                "%" + (searchKeyWord ?? "").Trim() + "%");
            return Json(rows.Select(r => new { ObjectID = FieldsParameterMapper.ValueToText(r["ObjectID"]), ObjectName = FieldsParameterMapper.ValueToText(r["ObjectName"]) }).ToList(),
                JsonRequestBehavior.AllowGet);
        }
    }
}
