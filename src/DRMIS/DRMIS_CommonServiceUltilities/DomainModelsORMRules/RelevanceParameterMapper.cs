namespace DRMIS_CommonServiceUltilities.DomainModelsORMRules
{
    /// <summary>
    /// 关联实体的数据表映射，与 FieldsParameterMapper 相同。
    /// </summary>
    public class RelevanceParameterMapper : FieldsParameterMapper
    {
    }
}
