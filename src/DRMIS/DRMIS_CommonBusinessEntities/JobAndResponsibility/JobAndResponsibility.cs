/*
 * Entities for system users, employees and work logs. Facade attributes decide which properties
 * show as form and grid fields, so keys, Password, EmployeeID and every WorkLog property stay
 * hidden from FacadeContainner.
 */
using System;
using DRMIS_CommonBusinessEntities.FiledAttributes;

namespace DRMIS_CommonBusinessEntities.JobAndResponsibility
{
    /// <summary>
    /// 系统用户；审核通过（IsApproved）后才能登录。
    /// </summary>
    [AttributesForEntity("SystemUser", "SystemUserID")]
    public class SystemUser
    {
        public Guid SystemUserID { get; set; }

        [AttributesForFacade("用户名", IsGridViewTitle = true)]
        public string UserName { get; set; }

        public string Password { get; set; }

        [AttributesForFacade("Email", IsGridViewTitle = true)]
        public string Email { get; set; }

        [AttributesForFacade("职位", IsGridViewTitle = true)]
        public string Position { get; set; }

        /// <summary>
        /// Holds an Employee key, and nothing in these classes loads the employee from it.
        /// </summary>
        public Guid EmployeeID { get; set; }

        [AttributesForFacade("审核状态", DisplayType = "bool", IsGridViewTitle = true)]
        public bool IsApproved { get; set; }
    }

    /// <summary>
    /// 员工
    /// </summary>
    [AttributesForEntity("Employee", "EmployeeID")]
    public class Employee
    {
        public Guid EmployeeID { get; set; }

        [AttributesForFacade("员工姓名", IsGridViewTitle = true)]
        [AttributesForValidation("请填写员工姓名。", IsRequired = true)]
        public string EmployeeName { get; set; }

        /// <summary>
        /// Because false is the bool default, FacadeContainner treats an unset Sex the same as one
        /// set to false when deciding NewData.
        /// </summary>
        [AttributesForFacade("性别", DisplayType = "boolSex", IsGridViewTitle = true)]
        public bool Sex { get; set; }

        [AttributesForFacade("地址", IsGridViewTitle = true)]
        public string Address { get; set; }

        /// <summary>
        /// Not required, so an empty number passes. "12-345" matches the pattern and "+86 10" does
        /// not.
        /// </summary>
        [AttributesForFacade("电话", IsGridViewTitle = true)]
        [AttributesForValidation("电话只能是数字和“-”。", RegularExpression = @"[0-9\-]+")]
        public string TEL { get; set; }
    }

    /// <summary>
    /// 工作日志
    /// </summary>
    [AttributesForEntity("WorkLog", "WorkLogID")]
    public class WorkLog
    {
        public Guid WorkLogID { get; set; }
        public Guid UserID { get; set; }
        public string WorkContent { get; set; }
        public DateTime LoginTime { get; set; }
        public string Descrition { get; set; }
    }
}
