/*
 * Tests the data-access and mapping layer directly against an unseeded test database: storing,
 * finding, changing and deleting entities, single and collection searches, the SQL tool, and the
 * facade, validation and mapper classes. Test parallelization is turned off for the whole
 * assembly, so no two tests use their databases at the same time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DRMIS_CommonBusinessEntities.CommonEntities;
using DRMIS_CommonBusinessEntities.JobAndResponsibility;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsFacadeRules;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;
using DRMIS_CommonServiceUltilities.DomainModelsValidationRules;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrariTix.Tests
{
    public class DataFrameworkTests : IDisposable
    {
        /// <summary>
        /// Without a seed the tables start empty, and the exact row counts below rely on that.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        public void Dispose() { db.Dispose(); }

        private static Employee NewEmployee(string name)
        {
            // Meets the Employee rules: it has a name and a phone made of digits.
            return new Employee() { EmployeeID = Guid.NewGuid(), EmployeeName = name, Sex = true, Address = "北京", TEL = "123" };
        }

        [Fact]
        public void EntityIsStoredFoundChangedAndDeleted()
        {
            CommonPersistenceWithDB persistence = new CommonPersistenceWithDB();
            Employee employee = NewEmployee("张三");
            persistence.Insert(employee);

            SearchIndividualObjectValuesFromDB search = new SearchIndividualObjectValuesFromDB();
            Employee byKey = search.ByKeyIDValue<Employee>(employee.EmployeeID);
            Assert.Equal("张三", byKey.EmployeeName);
            Assert.True(byKey.Sex);
            // ByConditionString takes a whole select statement and maps a matching row to the
            // entity.
            Employee byCondition = search.ByConditionString<Employee>("select * from Employee where EmployeeID='" + employee.EmployeeID + "'");
            Assert.Equal(employee.EmployeeID, byCondition.EmployeeID);

            employee.EmployeeName = "李四";
            persistence.Update(employee);
            Assert.Equal("李四", search.ByKeyIDValue<Employee>(employee.EmployeeID).EmployeeName);

            persistence.Delete(employee);
            // After Delete, a key lookup answers null instead of throwing.
            Assert.Null(search.ByKeyIDValue<Employee>(employee.EmployeeID));
        }

        [Fact]
        public void MissingRowGivesNullAndTheNoResultText()
        {
            SearchIndividualObjectValuesFromDB search = new SearchIndividualObjectValuesFromDB();
            Assert.Null(search.ByKeyIDValue<Employee>(Guid.NewGuid()));
            Assert.Null(search.ByConditionString<Employee>("select * from Employee where EmployeeName='无'"));
            // GetObjectNameByID takes the key column, the key as text, the table and the name
            // column; when no row matches, it answers this fixed text instead of null.
            Assert.Equal("没有处理或者缺少配套结果",
                new SimpleSqlServerUtilitiesTool().GetObjectNameByID("EmployeeID", Guid.NewGuid().ToString(), "Employee", "EmployeeName"));
        }

        [Fact]
        public void ToolReadsTablesNamesAndFillsObjects()
        {
            Employee employee = NewEmployee("王五");
            new CommonPersistenceWithDB().Insert(employee);
            SimpleSqlServerUtilitiesTool tool = new SimpleSqlServerUtilitiesTool();

            // Columns come back in the order of the select, so index 0 is the key and index 1 the
            // name; the Guid is compared as text.
            DataTable table = tool.GetObjectsDT("select EmployeeID, EmployeeName from Employee");
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal(employee.EmployeeID.ToString(), table.Rows[0][0].ToString());
            Assert.Equal("王五", table.Rows[0][1].ToString());

            Assert.Equal("王五", tool.GetObjectNameByID("EmployeeID", employee.EmployeeID.ToString(), "Employee", "EmployeeName"));

            Employee filled = new Employee() { EmployeeID = employee.EmployeeID };
            // SetObjectValues fills the other properties from the row whose key is already set on
            // the object.
            tool.SetObjectValues(filled);
            Assert.Equal("北京", filled.Address);
        }

        [Fact]
        public void CollectionSearchesListRowsAndReportAFailedQuery()
        {
            new CommonPersistenceWithDB().Insert(NewEmployee("甲"));
            new CommonPersistenceWithDB().Insert(NewEmployee("乙"));
            SearchCollectionOfObjectsValuesFromDB search = new SearchCollectionOfObjectsValuesFromDB();
            bool ok;
            string message;

            // ok comes back true, and the list holds both stored rows.
            Assert.Equal(2, search.ByNoConditionStringNoPage<Employee>(out ok, out message).Count);
            Assert.True(ok);
            List<Employee> one = search.ByConditionStringNoPage<Employee>("select * from Employee where EmployeeName='乙'", out ok, out message);
            Assert.Equal("乙", one.Single().EmployeeName);

            // A failing query reports through the out values: the list is empty rather than null,
            // ok is false and the message is non-empty.
            List<Employee> none = search.ByConditionStringNoPage<Employee>("select * from NoSuchTable", out ok, out message);
            Assert.Empty(none);
            Assert.False(ok);
            Assert.NotEqual("", message);
        }

        [Fact]
        public void FacadeItemsFollowTheDeclarationOrderAndCarryTheValues()
        {
            // A new Product gives NewData, and its items follow the declaration order of its
            // displayed properties.
            FacadeContainner empty = new FacadeContainner(new Product());
            Assert.Equal("NewData", empty.FacadeStatus);
            Assert.Equal(new[] { "ProductName", "ProductComposition", "Price", "ProductImage" }, empty.FacadeItems.Select(i => i.PropertyName));

            FacadeContainner filled = new FacadeContainner(new Product() { ProductName = "咖啡", Price = 12.5m });
            Assert.Equal("EditData", filled.FacadeStatus);
            Assert.Equal("咖啡", filled.FacadeItems[0].DisplayValue);
            Assert.Equal("12.5", filled.FacadeItems[2].DisplayValue);
            Assert.Equal("textarea", filled.FacadeItems[1].DisplayType);
            Assert.Equal("产品名称", filled.FacadeItems[0].DisplayName);
        }

        [Fact]
        public void ValidationRulesFailAndPassInFacadeOrder()
        {
            // Traced through ValidationContainer: the empty name fails its required rule, and
            // ProductComposition has no value but passes because it has no required rule. The null
            // price gives empty text, which fails only because its rule is required.
            ValidationContainer bad = new ValidationContainer(new Product() { ProductName = "", Price = null });
            Assert.False(bad.ValidationItems[0].IsOK);
            Assert.Equal("请填写产品名称。", bad.ValidationItems[0].ErrorMessage);
            Assert.True(bad.ValidationItems[1].IsOK);
            Assert.False(bad.ValidationItems[2].IsOK);

            ValidationContainer wrongPattern = new ValidationContainer(new Employee() { EmployeeName = "甲", TEL = "abc" });
            // The fourth item belongs to TEL; "abc" is not empty, so its pattern is applied, and
            // it fails.
            Assert.False(wrongPattern.ValidationItems[3].IsOK);

            ValidationContainer good = new ValidationContainer(new Product() { ProductName = "茶", Price = 8 });
            Assert.True(good.ValidationItems.All(v => v.IsOK));
        }

        [Fact]
        public void MappersGiveTableAndKeyNames()
        {
            FieldsParameterMapper mapper = new FieldsParameterMapper();
            // The Attachment entity's attribute names its table and key, so neither comes from the
            // type name.
            mapper.Initializer(new DRMIS_CommonBusinessEntities.JobAndResponsibility.Common.Attachment());
            Assert.Equal("Attachments", mapper.DbTableName);
            Assert.Equal("AttachmentID", mapper.PrimaryKeyName);

            RelevanceParameterMapper relevance = new RelevanceParameterMapper();
            // An empty List<SystemUser> is enough, because the list is recognised by its type and
            // mapped through its element type.
            relevance.Initializer(new List<SystemUser>());
            Assert.Equal("SystemUser", relevance.DbTableName);
            Assert.Equal("SystemUserID", relevance.PrimaryKeyName);
        }
    }
}
