/*
 * Holds fixed HTML for the left navigation column of several role-specific pages. Each static
 * method returns a one-row layout table. The first cell has a definition list of section headings
 * and links, and an empty "normal" cell follows it. Nothing is taken as input or shared between
 * calls, so the same method always returns the same markup. Links are relative
 * ("../Controller/Action"), so they resolve one level above the current page's path.
 */
using System;
using System.Linq;
using System.Web;
using System.Text; 

namespace BrariTix.Common
{
    public class LeftNavigationMenu
    {

        /// <summary>
        /// Back-office menu: links to the employee, product, service, VIP member and system user
        /// management pages, then a personal section with the admin detail page and the work log.
        /// </summary>
        public static string Left01()
        {
            StringBuilder sbHtml = new StringBuilder();
            // The tab and space runs inside these strings only indent the generated source; the
            // browser collapses them when it renders.
            sbHtml.Append("<table class='layout-grid' cellspacing='0' cellpadding='0'>");
            sbHtml.Append("    <tr> ");
            sbHtml.Append("        <td class='left-nav'>");
            sbHtml.Append("            <dl class='demos-nav'>   "); 
            sbHtml.Append("\t            <dt>后台管理</dt>");
            // Each &nbsp; pair indents a link two spaces under its heading; plain spaces would
            // collapse.
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../Employee/Index'>员工信息管理</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../Product/Index'>产品信息管理</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../Service/Index'>服务信息管理</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../VIPCustomer/Index'>VIP会员信息管理</a></dd>");
            sbHtml.Append("\t      <dd>&nbsp;&nbsp;<a href='../SystemUser/Index'>系统用户信息管理</a></dd>");

            sbHtml.Append("\t            <dt>个人信息</dt>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../SystemUser/AdminDetail'>个人信息</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../Log/WriteLogDesc'>个人工作日志</a></dd>");

            sbHtml.Append("            </dl>");
            sbHtml.Append("        </td><td class='normal'></td>");
            sbHtml.Append("    </tr>");
            sbHtml.Append("</table>");

            return sbHtml.ToString();
        }

        /// <summary>
        /// Sales menu: links to the product and service cashier pages, then a personal section with
        /// the sales detail page and the work log.
        /// </summary>
        public static string Left03()
        {
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<table class='layout-grid' cellspacing='0' cellpadding='0'>");
            sbHtml.Append("    <tr> ");
            sbHtml.Append("        <td class='left-nav'>");
            sbHtml.Append("            <dl class='demos-nav'>   ");
            sbHtml.Append("\t            <dt>售票管理</dt>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../ProductOrder/ProductSale'>产品收银</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../ServiceOrder/ServiceSale'>服务收银</a></dd>");

            sbHtml.Append("\t            <dt>个人信息</dt>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../SystemUser/SaleDetail'>个人信息</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../Log/WriteLogDesc'>个人工作日志</a></dd>");
            
            sbHtml.Append("            </dl>");
            sbHtml.Append("        </td><td class='normal'></td>");
            sbHtml.Append("    </tr>");
            sbHtml.Append("</table>");

            return sbHtml.ToString();
        }

        /// <summary>
        /// Statistics menu: product and service report pages, then a personal section with the
        /// finance detail page and the work log.
        /// </summary>
        public static string Left04()
        {
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<table class='layout-grid' cellspacing='0' cellpadding='0'>");
            sbHtml.Append("    <tr> ");
            sbHtml.Append("        <td class='left-nav'>");
            sbHtml.Append("            <dl class='demos-nav'>   ");
            sbHtml.Append("\t            <dt>业务统计管理</dt>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../ProductOrder/ReportSheet'>产品报表查询</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../ServiceOrder/ReportSheet'>服务报表查询</a></dd>");

            sbHtml.Append("\t            <dt>个人信息</dt>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../SystemUser/FinaceDetail'>个人信息</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../Log/WriteLogDesc'>个人工作日志</a></dd>");
            
            sbHtml.Append("            </dl>");
            sbHtml.Append("        </td><td class='normal'></td>");
            sbHtml.Append("    </tr>");
            sbHtml.Append("</table>");

            return sbHtml.ToString();
        }

        /// <summary>
        /// Preview menu: it reuses the two sale pages from Left03 under preview labels, and its
        /// personal section links SaleDetail as 购物车 and the work log page as 个人信息.
        /// </summary>
        public static string Left05()
        {
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<table class='layout-grid' cellspacing='0' cellpadding='0'>");
            sbHtml.Append("    <tr> ");
            sbHtml.Append("        <td class='left-nav'>");
            sbHtml.Append("            <dl class='demos-nav'>   ");
            sbHtml.Append("\t            <dt>产品服务一览</dt>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../ProductOrder/ProductSale'>产品预览</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../ServiceOrder/ServiceSale'>服务预览</a></dd>");

            sbHtml.Append("\t            <dt>个人信息</dt>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../SystemUser/SaleDetail'>购物车</a></dd>");
            sbHtml.Append("\t\t            <dd>&nbsp;&nbsp;<a href='../Log/WriteLogDesc'>个人信息</a></dd>");
            
            sbHtml.Append("            </dl>");
            sbHtml.Append("        </td><td class='normal'></td>");
            sbHtml.Append("    </tr>");
            sbHtml.Append("</table>");

            return sbHtml.ToString();
        }
    }
}
