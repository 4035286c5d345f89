/*
 * Checks an object's displayed properties against their AttributesForValidation rules and keeps
 * one result per property, in the order FacadeContainner lists them, so result i belongs to facade
 * item i.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using DRMIS_CommonBusinessEntities.FiledAttributes;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace DRMIS_CommonServiceUltilities.DomainModelsValidationRules
{
    /// <summary>
    /// 一个字段的校验结果。
    /// </summary>
    public class ValidationItem
    {
        public bool IsOK { get; set; }
        public string ErrorMessage { get; set; }
        public string BusinessRegulation { get; set; }
    }

    /// <summary>
    /// 对象各显示字段的校验结果，与 FacadeContainner.FacadeItems 的顺序相同。
    /// </summary>
    public class ValidationContainer
    {
        public List<ValidationItem> ValidationItems { get; private set; }

        public ValidationContainer(object obj)
        {
            ValidationItems = new List<ValidationItem>();
            foreach (PropertyInfo p in FacadeContainner.GetFacadeProperties(obj.GetType()))
            {
                AttributesForValidation rule = (AttributesForValidation)Attribute.GetCustomAttribute(p, typeof(AttributesForValidation));
                // Properties without a rule still get a passing item, which keeps the indexes
                // aligned.
                ValidationItem item = new ValidationItem() { IsOK = true, ErrorMessage = "" };
                if (rule != null)
                {
                    item.BusinessRegulation = rule.BusinessRegulation;
                    // Values are compared in the text form ValueToText gives and are trimmed, so a
                    // related entity is checked by its key and whitespace-only text counts as
                    // empty.
                    string text = FieldsParameterMapper.ValueToText(p.GetValue(obj, null)).Trim();
                    // Empty text fails only when required and never reaches the pattern. Non-empty
                    // text passes when no pattern is set; otherwise the anchored group must match
                    // the whole text, e.g. pattern a|b accepts "a" but not "ab".
                    if (text == "")
                        item.IsOK = !rule.IsRequired;
                    else if (!string.IsNullOrEmpty(rule.RegularExpression))
                        item.IsOK = Regex.IsMatch(text, "^(?:" + rule.RegularExpression + ")$");
                    if (!item.IsOK)
                        item.ErrorMessage = rule.ErrorMessage;
                }
                ValidationItems.Add(item);
            }
        }
    }
}
