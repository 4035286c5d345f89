/*
 * Serves the generic admin pages for any entity T, with subclasses supplying only EntityTitle;
 * routes and form actions come from the controller's class name. Index loads every row, filters it
 * by the search bar, and then pages it in memory. New and Edit check ValidationContainer and
 * redisplay the form with its messages when any item fails. New assigns a fresh Guid key before
 * the insert, while Edit updates using the key posted from a hidden field. Delete answers JSON for
 * the dialog, and the concrete controllers at the end bind T to four entity types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Mvc;
using BelraTec.CommonUnitity.PageComponents.GeneralComponents;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonServiceUltilities.DomainModelsValidationRules;

namespace BrariTix.Controllers
{
    /// <summary>
    /// 后台信息管理页面：列表（搜索、分页）、新建、详细、编辑、删除，均由 BelraTec.CommonUnitity 的组件生成。
    /// </summary>
    [Authorize]
    public abstract class EntityPagesController<T> : HtmlContentController where T : class, new()
    {
        /// <summary>
        /// Used whenever PageSize is missing, zero or negative.
        /// </summary>
        protected const int DefaultPageSize = 10;

        /// <summary>
        /// 页面标题中的信息名称，如“员工信息”
        /// </summary>
        protected abstract string EntityTitle { get; }

        /// <summary>
        /// For example, EmployeeController gives "Employee"; Replace removes every occurrence of
        /// "Controller" in the type name.
        /// </summary>
        protected string ControllerName
        {
            get { return GetType().Name.Replace("Controller", ""); }
        }

        #region 列表
        public ActionResult Index(int? PageNumber, int? CurrentPageNumber, int? PageSize, string SearchFieldOption, string SearchKeyWord)
        {
            bool isSucceed;
            string failedRemark;
            // Paging and search work on this full list in memory, not in SQL.
            List<T> objects = new SearchCollectionOfObjectsValuesFromDB().ByNoConditionStringNoPage<T>(out isSucceed, out failedRemark);
            objects = _Search(objects, SearchFieldOption, SearchKeyWord);

            int pageSize = PageSize.GetValueOrDefault() > 0 ? PageSize.Value : DefaultPageSize;
            // Ceiling division: 25 objects with size 10 gives (25+9)/10 = 3 pages; 0 objects gives
            // 0, which Max raises to 1.
            long totalPages = Math.Max(1, (objects.Count + pageSize - 1) / pageSize);
            // CurrentPageNumber wins over PageNumber and the result is clamped to 1..totalPages,
            // so page 7 of 3 becomes 3 and page 0 becomes 1.
            int currentPage = (int)Math.Min(Math.Max(CurrentPageNumber ?? PageNumber ?? 1, 1), totalPages);
            // Page 3 of size 10 skips 20 objects and takes up to 10, which is objects 21–25 of 25.
            List<T> pageObjects = objects.Skip((currentPage - 1) * pageSize).Take(pageSize).ToList();
            return Page(EntityTitle + "管理", GetGridHtml(pageObjects, currentPage, pageSize, totalPages, objects.Count));
        }

        /// <summary>
        /// Virtual so SystemUserController can supply its own grid and action names.
        /// </summary>
        protected virtual string GetGridHtml(List<T> pageObjects, int currentPage, int pageSize, long totalPages, long totalObjects)
        {
            DRM_GridViewActionForm grid = new DRM_GridViewActionForm()
            {
                ControllerName = ControllerName,
                ViewName = "Index",
                NewObjectActionName = "New",
                DetailObjectActionName = "Detail",
                EditObjectActionName = "Edit",
                DeleteObectActionName = "Delete",
                GridTitle = EntityTitle + "列表",
                PageSize = pageSize,
                TotalPages = totalPages,
                TotalObjects = totalObjects
            };
            return grid.GetPagingGrid(pageObjects, currentPage);
        }

        /// <summary>
        /// 搜索条按显示名称选字段，列出该字段文本包含关键词的对象。
        /// </summary>
        private static List<T> _Search(List<T> objects, string searchFieldOption, string searchKeyWord)
        {
            // An empty field choice or keyword returns the list unfiltered.
            if (String.IsNullOrEmpty(searchFieldOption) || String.IsNullOrEmpty(searchKeyWord))
                return objects;
            // The field is matched by its facade display name, not the property name; an unknown
            // name also leaves the list unfiltered.
            FacadeItem item = new FacadeContainner(new T()).FacadeItems.FirstOrDefault(i => i.DisplayName == searchFieldOption);
            if (item == null)
                return objects;
            PropertyInfo property = typeof(T).GetProperty(item.PropertyName);
            // The keyword is trimmed, and String.Contains compares ordinally, so the match is
            // case-sensitive.
            return objects.Where(o => FieldsParameterMapper.ValueToText(property.GetValue(o, null)).Contains(searchKeyWord.Trim())).ToList();
        }
        #endregion

        #region 新建
        public ActionResult New()
        {
            T obj = new T();
            return Page("新建" + EntityTitle, new DRM_NewActionForm(obj, "新建" + EntityTitle, ControllerName, "New", new FacadeContainner(obj), new ValidationContainer(obj)).HtmlContent);
        }

        [HttpPost]
        public ActionResult New(T obj)
        {
            ValidationContainer validation = new ValidationContainer(obj);
            // A single failing item redisplays the form with the bound values and the same
            // validation messages.
            if (validation.ValidationItems.Any(v => !v.IsOK))
                return Page("新建" + EntityTitle, new DRM_NewActionForm(obj, "新建" + EntityTitle, ControllerName, "New", new FacadeContainner(obj), validation).HtmlContent);
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(obj);
            // Any key that came in with the post is replaced by a new Guid, so the key property
            // must be a Guid.
            mapper.PrimaryKeyProperty.SetValue(obj, Guid.NewGuid(), null);
            new CommonPersistenceWithDB().Insert(obj);
            return RedirectToAction("Index");
        }
        #endregion

        #region 详细
        public ActionResult Detail(Guid ObjectID, string currentPage)
        {
            T obj = new SearchIndividualObjectValuesFromDB().ByKeyIDValue<T>(ObjectID);
            if (obj == null)
                return HttpNotFound();
            // currentPage defaults to "1" and is passed to the detail form together with the Index
            // view name.
            DRM_DetailActionForm detail = new DRM_DetailActionForm() { FormTitle = EntityTitle + "详细", ControllerName = ControllerName, ViewName = "Index", CurrentPage = currentPage ?? "1" };
            return Page(EntityTitle + "详细", detail.GetHtmlContent(obj));
        }
        #endregion

        #region 编辑
        public ActionResult Edit(Guid ObjectID)
        {
            T obj = new SearchIndividualObjectValuesFromDB().ByKeyIDValue<T>(ObjectID);
            if (obj == null)
                return HttpNotFound();
            return Page("编辑" + EntityTitle, _GetEditFormHtml(obj, new ValidationContainer(obj)));
        }

        [HttpPost]
        public ActionResult Edit(T obj)
        {
            ValidationContainer validation = new ValidationContainer(obj);
            // Edit uses the same rule as New, but a valid object is updated rather than inserted.
            if (validation.ValidationItems.Any(v => !v.IsOK))
                return Page("编辑" + EntityTitle, _GetEditFormHtml(obj, validation));
            // The row to update is identified by the key bound from the hidden input in the edit
            // form.
            new CommonPersistenceWithDB().Update(obj);
            return RedirectToAction("Index");
        }

        /// <summary>
        /// 编辑表单：与 DRM_NewActionForm 的布局相同，各字段按已保存的对象输入，带对象的主键。
        /// </summary>
        private string _GetEditFormHtml(T obj, ValidationContainer objVC)
        {
            FacadeContainner objFC = new FacadeContainner(obj);
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            mapper.Initializer(obj);
            string keyValue = FieldsParameterMapper.ValueToText(mapper.PrimaryKeyProperty.GetValue(obj, null));

            StringBuilder sbHtmlContent = new StringBuilder();
            sbHtmlContent.Append("<div class='DRMForm'>");
            sbHtmlContent.Append("<h3>编辑" + EntityTitle + "</h3><hr>");
            sbHtmlContent.Append("<form name='Edit' action='../" + ControllerName + "/Edit' method='post' id='Edit'>");
            // The hidden input is named after the primary-key property so that model binding fills
            // the key on the Edit post.
            sbHtmlContent.Append("<input name='" + mapper.PrimaryKeyName + "' type='hidden' id='" + mapper.PrimaryKeyName + "' value='" + keyValue + "'/>");
            sbHtmlContent.Append("<table>");
            // The same index i selects both the facade item and the validation item, so both
            // containers must list the fields in the same order and count.
            for (int i = 0; i < objFC.FacadeItems.Count; i++)
            {
                PropertyInfo pInfo = typeof(T).GetProperty(objFC.FacadeItems[i].PropertyName);
                // Relevance fields get a fresh instance of the property's type as the value
                // object, and all other fields get null.
                object valueObject = objFC.FacadeItems[i].RelevancePropertyName != null ? Activator.CreateInstance(pInfo.PropertyType) : null;
                sbHtmlContent.Append(DRM_SingleLineInput.GetSingleInput(valueObject, objFC.FacadeItems[i], objVC.ValidationItems[i], objFC.FacadeStatus, true, keyValue));
            }
            sbHtmlContent.Append("</table>");
            sbHtmlContent.Append("<hr>");
            sbHtmlContent.Append("<div class='Submit'>");
            sbHtmlContent.Append(" &nbsp; <input id='btnSave' type='submit' value=' 确认 ' />&nbsp;");
            sbHtmlContent.Append("<input id='btnReset' type='reset' value=' 重置 '/>");
            sbHtmlContent.Append("</div><br>");
            sbHtmlContent.Append("</form></div>");
            sbHtmlContent.Append("<script language='javascript' type='text/javascript'>$(function () { $('input:submit, input:reset', '.Submit').button(); });</script>");
            return sbHtmlContent.ToString();
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除对话框读取 [{OperationStatus, OperationMessage}]：OperationStatus 为 true 时表示出错，显示 OperationMessage。
        /// </summary>
        public ActionResult Delete(Guid? DeleteItemID)
        {
            T obj = DeleteItemID.HasValue ? new SearchIndividualObjectValuesFromDB().ByKeyIDValue<T>(DeleteItemID.Value) : null;
            // A missing id or missing row skips Delete entirely; otherwise success means at least
            // one row was affected.
            bool deleted = obj != null && new CommonPersistenceWithDB().Delete(obj) > 0;
            // OperationStatus is inverted here: true means the delete failed. AllowGet is needed
            // because the dialog calls this with GET.
            return Json(new[] { new { OperationStatus = !deleted, OperationMessage = deleted ? "" : "没有找到要删除的数据。" } }, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }

    /// <summary>
    /// Each subclass only fixes T and the title; its class name sets the route, as in
    /// Employee/Index.
    /// </summary>
    public class EmployeeController : EntityPagesController<DRMIS_CommonBusinessEntities.JobAndResponsibility.Employee>
    {
        protected override string EntityTitle { get { return "员工信息"; } }
    }

    public class ProductController : EntityPagesController<DRMIS_CommonBusinessEntities.CommonEntities.Product>
    {
        protected override string EntityTitle { get { return "产品信息"; } }
    }

    public class ServiceController : EntityPagesController<DRMIS_CommonBusinessEntities.CommonEntities.Service>
    {
        protected override string EntityTitle { get { return "服务信息"; } }
    }

    public class VIPCustomerController : EntityPagesController<DRMIS_CommonBusinessEntities.CommonEntities.VIPCustomer>
    {
        protected override string EntityTitle { get { return "VIP会员信息"; } }
    }
}
