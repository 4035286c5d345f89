/*
 * Checks a VIP login by looking up a VIPCustomer row whose user name and password both match, and
 * exposes the result as a message and a flag. All the work happens in the constructor. A match
 * stores the customer and sets IsLegality true; no match sets it false with an error message.
 */
using System;
using System.Linq;
using DRMIS_CommonBusinessEntities.CommonEntities;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace BrariTix.Models.JobAndResponsibility
{
    public class VIPModel
    {
        private string _LoginState;

        public string LoginState
        {
            get { return _LoginState; }
            set { _LoginState = value; }
        }
        private bool _IsLegality;

        public bool IsLegality
        {
            get { return _IsLegality; }
            set { _IsLegality = value; }
        }
        private string _OperationMenu;

        public string OperationMenu
        {
            get { return _OperationMenu; }
            set { _OperationMenu = value; }
        }


        CommonPersistenceWithDB PersistenceAccessor = new CommonPersistenceWithDB();
        /// <summary>
        /// The field initializer runs before the constructor body, which then overwrites it with
        /// the lookup result, possibly null.
        /// </summary>
        VIPCustomer UserInformation = new VIPCustomer();
        public VIPModel(string uName, string password)
        {
            UserInformation = GetVIPCustomerInstance(uName, password);
            // Any non-null result counts as a successful login.
            if (UserInformation != null)
            {
                LoginState = "成功登录";
                IsLegality = true;
            }
            else
            {
                LoginState = "用户名或者密码错误。";
                IsLegality = false;
            }

        }
        #region 从VIPCustomer表中实例VIP客户表
        /// <summary>
        /// 从VIPCustomer表中实例VIP客户表
        /// </summary>
        /// <returns></returns>
        private VIPCustomer GetVIPCustomerInstance(string uName, string password)
        {
            // Both values are compared against the stored columns inside single-quoted literals,
            // with their quotes doubled by EscapeSqlValue.
            string SQL = "select * from VIPCustomer where UserName='" + EscapeSqlValue(uName) + "' and Password='" + EscapeSqlValue(password) + "'";
            return PersistenceAccessor.GetSingleObjectValues.ByConditionString<VIPCustomer>(SQL);
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL literal: O'Neil becomes
        /// O''Neil. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
