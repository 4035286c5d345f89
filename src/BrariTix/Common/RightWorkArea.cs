/*
 * Builds the HTML fragments shown in the right-hand work area. Each public static method takes
 * entities that are either passed in or looked up through SearchIndividualObjectValuesFromDB or
 * SearchCollectionOfObjectsValuesFromDB, appends markup to a StringBuilder and returns the string.
 * Every entity value written into markup goes through Html, and values placed inside inline
 * onclick handlers go through JsArg. The sale pages share one cart layout (tbody byCartProduct,
 * span totalPrices) and call client functions such as inputByCart, settleAccounts and ClearProduct
 * by name, so those ids and names must match the page script. The instance path works differently:
 * HtmlContent fills JComponet through InitializeJC and then reads its script and its first
 * accordion and tab set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.Mvc;
using System.Data.SqlClient;
using System.Data.Common;
using BrariTix.Common.jQueryComponets;
using BrariTix.Models;

using DRMIS_CommonBusinessEntities.JobAndResponsibility;
using DRMIS_CommonBusinessEntities.JobAndResponsibility.Common;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;
using DRMIS_CommonBusinessEntities.CommonEntities;


namespace  BrariTix.Common
{
    /// <summary>
    /// 写入右侧工作区内容的所有方法。
    /// </summary>
    public class RightWorkArea
    {
        /// <summary>
        /// Holds the accordion and tab components and their generated script. It is an instance
        /// field, so each RightWorkArea keeps its own lists, and every InitializeJC call on the
        /// same instance appends to them.
        /// </summary>
        public jQComponent JComponet = new jQComponent();

        /// <summary>
        /// Builds one accordion from two fixed sections and one tab set from two fixed cards,
        /// registers both on JComponet, and then calls SettJScript. SettJScript runs only after
        /// both components are added, and HtmlContent reads JScript only after this method returns.
        /// </summary>
        public void InitializeJC()
        { 
            List<jQC_Accordion.AccordionUnit> tempJC_Accordion = new List<jQC_Accordion.AccordionUnit>();
            jQC_Accordion.AccordionUnit AUnit_Jobs = new jQC_Accordion.AccordionUnit() 
            { 
                Title = "当前的基本数据", 
                Content = "joisuannhsaihdhasd,沙嗲三嗲四队阿苏丢uasdiasoduaosdu 撒谎大家撒谎多久啊红色经典客户的。" 
            };
            tempJC_Accordion.Add( AUnit_Jobs );
            jQC_Accordion.AccordionUnit AUnit_Jobs1 = new jQC_Accordion.AccordionUnit()
            {
                Title = "测试2",
                Content = "joisuannhsaihdhasd,沙嗲三嗲四队阿苏丢uasdiasoduaosdu 撒谎大家撒谎多久啊红色经典客户的。"
            };
            tempJC_Accordion.Add(AUnit_Jobs1); 
            // The accordion is built with the arguments "accordion" and "h4" and the two units in
            // the order they were added.
            jQC_Accordion cJC_Accordion = new jQC_Accordion("accordion", "h4", tempJC_Accordion);
            // HtmlContent reads jAccordions[0], so the first accordion added to this instance is
            // the one displayed.
            JComponet.jAccordions.Add(cJC_Accordion);


            List<jQC_Tabs.TabsUnit> tempJC_Tabs = new List<jQC_Tabs.TabsUnit>(); 
            jQC_Tabs.TabsUnit tabsU1 = new jQC_Tabs.TabsUnit() 
            {
                Title = "卡片一",
                Content = "计算机aa世界的产物。"
            };
            tempJC_Tabs.Add(tabsU1); 
            jQC_Tabs.TabsUnit tabsU2 = new jQC_Tabs.TabsUnit()
            {
                Title = "卡片二",
                Content = "计算机bb世界的产物。"
            };
            tempJC_Tabs.Add(tabsU2); 
            // The tab set gets the id "tabs", and HtmlContent places its HTML in the DRMRight
            // column.
            jQC_Tabs cjC_Tabs = new jQC_Tabs("tabs", tempJC_Tabs);
            JComponet.jTabs.Add(cjC_Tabs);

            JComponet.SettJScript();
        }

        public void InitializeJC2()
        {
            StringBuilder temp = new StringBuilder();
            temp.Append("<table class='layout-grid' cellspacing='0' cellpadding='0'>                                          ");
            temp.Append("    <tr>                                                                                                                        ");
            temp.Append("        <td class='left-nav'>                                                                                            ");
            temp.Append("            <dl class='demos-nav'>                                                                                   ");
            temp.Append("	            <dt>Interactions</dt>                                                                                ");
            temp.Append("		            <dd><a href='draggable/index.html'>Draggable</a></dd>                  ");
            temp.Append("		            <dd><a href='droppable/index.html'>Droppable</a></dd>                  ");
            temp.Append("		            <dd><a href='resizable/index.html'>Resizable</a></dd>                      ");
            temp.Append("		            <dd><a href='selectable/index.html'>Selectable</a></dd>                  ");
            temp.Append("		            <dd><a href='sortable/index.html'>Sortable</a></dd>                        ");
            temp.Append("	            <dt>Widgets</dt>                                                                                      ");
            temp.Append("		            <dd><a href='accordion/index.html'>Accordion</a></dd>                  ");
            temp.Append("		            <dd><a href='autocomplete/index.html'>Autocomplete</a></dd>      ");
            temp.Append("		            <dd><a href='button/index.html'>Button</a></dd>                            ");
            temp.Append("            </dl>                                                                                                               ");
            temp.Append("        </td>                                                                                                                  ");
            temp.Append("    </tr>                                                                                                                       ");
            temp.Append("</table>                                                                                                                      ");
        }

        /// <summary>
        /// 返回对应主工作区的jQuery样式的HTML代码。
        /// </summary>
        /// <returns>返回初始化的工作区jQCompoent.cs类所有信息生成的主工作区的HTML代码。</returns>
        public string HtmlContent()
        {
            // InitializeJC runs on every call, so a second call on the same instance adds a second
            // accordion and tab set. Indexing [0] still picks the first ones, which hold the same
            // fixed content. The script comes first, then a DRMainWorkPlace div with head, left
            // (accordion), right (tabs) and bottom status areas.
            InitializeJC();
            string HtmlRA =  JComponet.JScript +
                                   "<div class='DRMainWorkPlace'><div class='DRMHead'></div>"+
                                   "<div class='DRMLeft'>" + JComponet.jAccordions[0].jQCHtmlContent + "</div>" +
                                   "<div class='DRMRight'>" + JComponet.jTabs[0].jQCHtmlContent + "</div>" +
                                   "<div class='DRMButtom'>系统状态数据显示区</div></div>";
            return HtmlRA;
        }
        /// <summary>
        /// 用户详细
        /// </summary>
        /// <param name="userid">用户ID</param>
        /// <returns>返回个人用户信息</returns>
        public static string User(string userid)
        {
            StringBuilder text = new StringBuilder();
            // A null userid returns an empty string and skips the lookup. A non-null value that is
            // not a GUID makes Guid.Parse throw FormatException.
            if (userid != null)
            {
                SearchIndividualObjectValuesFromDB searchu = new SearchIndividualObjectValuesFromDB();
                // The user record is read first because its EmployeeID is the key for the employee
                // lookup. Name and email come from the user, and sex, address and phone come from
                // the employee.
                SystemUser userc = searchu.ByKeyIDValue<SystemUser>(Guid.Parse(userid));
                Employee employee = searchu.ByKeyIDValue<Employee>(userc.EmployeeID);
                text.Append("<div class='DRMForm'>");
                text.Append("<h3>个人信息</h3>");
                text.Append("<form >");
                text.Append("<table style='width:20%;'>");
                text.Append("<tr style='width: 20%;  height:10px'>");
                text.Append("<td align='right'><h4>用户名：</h4>");
                text.Append("</td>");
                text.Append("<td align='left'>");
                text.Append("<h4>" + Html(userc.UserName) + "</h4>");
                text.Append("</td>");
                text.Append("</tr>");
                text.Append("<tr style='width: 20%;  height:10px'>");
                text.Append("<td align='right'><h4>性别：</h4>");
                text.Append("</td>");
                text.Append("<td align='left'>");
                Boolean sex = employee.Sex;
                // A true Sex value renders 男 (male), and false renders 女 (female), as the
                // employee grid and form store it.
                if (sex)
                {
                    text.Append("<h4>男</h4>");
                }
                else
                {
                    text.Append("<h4>女</h4>");
                }
                text.Append("</td>");
                text.Append("</tr>");               
                text.Append("<tr style='width: 20%;  height:10px'>");
                text.Append("<td align='right'><h4>地址：<h4>");
                text.Append("</td>");
                text.Append("<td align='left'>");
                text.Append("<h4>" + Html(employee.Address) +"</h4>");
                text.Append("</td>");
                text.Append("</tr>");
                text.Append("<tr style='width: 20%;height:10px'>");
                text.Append("<td align='right'><h4>Eamil：</h4>");
                text.Append("</td>");
                text.Append("<td align='left'>");
                text.Append("<h4>" + Html(userc.Email)+ "</h4>");
                text.Append("</td>");
                text.Append("</tr>");
                text.Append("<tr style='width: 20%; height:10px'>");
                text.Append("<td align='right'><h4>电话：</h4>");
                text.Append("</td>");
                text.Append("<td align='left'>");
                text.Append("<h4>" + Html(employee.TEL) + "</h4>");
                text.Append("</td>");
                text.Append("</tr>");

                text.Append("</table>");
                text.Append("<hr>");
                text.Append("<div class='Submit'>");
                text.Append("</div><br>");

                text.Append("</form></div>");
            }
            return text.ToString();
        }
        /// <summary>
        /// 工作日志
        /// </summary>
        /// <param name="logid">工作日志ID</param>
        /// <returns>返回工作日志详细信息</returns>
        public static string ShowLog(string logid)
        {
            StringBuilder text = new StringBuilder();
            // Same null rule as User: a null logid returns an empty string, and a malformed one
            // makes Guid.Parse throw.
            if (logid != null)
            {
                SearchIndividualObjectValuesFromDB searchu = new SearchIndividualObjectValuesFromDB();
                // Three lookups run in a chain, each keyed by the result of the one before: the
                // log gives UserID, and the user gives EmployeeID. The name comes from the
                // employee, the position from the user, and the content, login time and
                // description from the log.
                WorkLog log = searchu.ByKeyIDValue<WorkLog>(Guid.Parse(logid));
                SystemUser user = searchu.ByKeyIDValue<SystemUser>(log.UserID);
                Employee employee = searchu.ByKeyIDValue<Employee>(user.EmployeeID);
                text.Append("<div class='DRMForm'>");
                text.Append("<h3>工作日志详细内容</h3><hr>");
                text.Append("<form >");
                text.Append("<table style='width:20%;'>");
                text.Append("<tr style='width: 20%;  height:10px'>");
                text.Append("<td align='right'>姓名：");
                text.Append("</td>");
                text.Append("<td align='left'>");
                text.Append(Html(employee.EmployeeName));
                text.Append("</td>");
                text.Append("</tr>");
                text.Append("<tr style='width: 20%;  height:10px'>");
                text.Append("<td align='right'>职位：");
                text.Append("</td>");
                text.Append("<td align='left'>");
                text.Append(Html(user.Position));
                text.Append("</td>");
                text.Append("</tr>");
                text.Append("<tr style='width: 20%;  height:10px'>");
                text.Append("<td align='right'>工作内容：");
                text.Append("</td>");
                text.Append("<td align='left'>");
                text.Append(Html(log.WorkContent));
                text.Append("</td>");
                text.Append("</tr>");
                text.Append("<tr style='width: 20%;height:10px'>");
                text.Append("<td align='right'>登录时间：");
                text.Append("</td>");
                text.Append("<td align='left'>");
                // LoginTime passes through Html, so a date value is written in Convert.ToString's
                // current-culture format before encoding.
                text.Append(Html(log.LoginTime));
                text.Append("</td>");
                text.Append("</tr>");
                text.Append("<tr style='width: 20%; height:10px'>");
                text.Append("<td align='right'>描述：");
                text.Append("</td>");
                text.Append("<td align='left'>");
                text.Append(Html(log.Descrition));
                text.Append("</td>");
                text.Append("</tr>");
                text.Append("</table>");
                text.Append("<hr>");
                text.Append("<div class='Submit'>");               

                text.Append("</div><br>");
                text.Append("</form></div>");
            }
            return text.ToString();
        }

        /// <summary>
        /// 商品报表
        /// </summary>
        /// <param name="stime">输入时间</param>
        /// <param name="list">商品销售记录列表</param>
         public static string ProductReport(string stime,List<ProductOrder> list)
        {
            StringBuilder text = new StringBuilder();
            text.Append("<div class='DRMForm'>");
            text.Append("<h3>报表</h3>");

            text.Append("<form >");
            text.Append("选择查询时间段");
            text.Append("<select class='text ui-widget-content ui-corner-all' name='stime' style=' width:200px;' id='stime'>");
            text.Append("<option value='0'>请选择起始时间</option>");
            // The dropdown offers the placeholder '0' plus a rolling window of exactly 13 months.
            // It runs from the current month of last year through December, then from January
            // through the current month of this year, so the current month appears once for each
            // year. Example in month 3 of year Y: (Y-1)03 to (Y-1)12 give 10 options, then Y01,
            // Y02 and Y03 give 3.
            int month = DateTime.Now.Month;
            int year = DateTime.Now.Year;
            for (int i = month; i <= 12; i++)
            {
                // Months below 10 get a leading "0", so each value is the year followed by a
                // two-digit month. Month 3 ends in "03" and month 11 ends in "11", and the visible
                // label uses a dash, as in Y-03.
                if (i >= 10)
                {
                    text.Append("<option value='" + (year - 1) + i + "'>" + (year - 1) + "-" + i + "</option>");
                }
                else
                {
                    text.Append("<option value='" + (year - 1) + "0" + i + "'>" + (year - 1) + "-0" + i + "</option>");
                }

            }
            for (int i = 1; i <= month; i++)
            {
                if (i >= 10)
                {
                    text.Append("<option value='" + year + i + "'>" + year + "-" + i + "</option>");
                }
                else
                {
                    text.Append("<option value='" + year + "0" + i + "'>" + year + "-0" + i + "</option>");
                }
            }
            text.Append("</select>");
            text.Append(" &nbsp; <input id='Subbtn' type='submit' value=' 查询 ' />&nbsp;");
            text.Append("<hr>");
            text.Append("</form></div>");

            text.Append("<script  language='javascript' type='text/javascript'> ");
            // The handler posts the selected value as stime to ProductOrder/ReportSheet, resolved
            // relative to the current page. The placeholder '0' is posted as is when no month is
            // chosen, and the handler passes no callback for the response.
            text.Append("$('#Subbtn').click(function(){ var stime = $('#stime').val(); $.post('../ProductOrder/ReportSheet', { stime: stime });});");

            text.Append("</script>");
            text.Append("</br>");
            text.Append(" <div class='DRMForm'>");
            text.Append(" <table cellpadding='3' cellspacing='0'> ");
            text.Append(" <thead>");
            text.Append(" <th>产品名称</th><th>购买时间</th><th>购买数量</th><th>购买人</th><th>总价</th>");
            text.Append(" </thead>");
            text.Append(" <tbody>");
           decimal   tprice = 0;
            foreach (ProductOrder k in list)
            {
                // Each order becomes one table row. Every cell value, including numbers and dates,
                // is formatted by Convert.ToString and then HTML-encoded.
                text.Append("<tr><td>" + Html(k.ProductName) + "</td><td>" + Html(k.BuyTime) + "</td><td>" + Html(k.Qua) + "</td><td>" + Html(k.VipName) + "</td><td>" + Html(k.TotalPrice) + "</td></tr>");
                // The turnover is the exact sum of the totals shown. A null price converts to 0,
                // and a value that does not parse throws FormatException. An empty list gives a
                // total of 0.
                tprice += Convert.ToDecimal(k.TotalPrice);

            }
            text.Append("</tbody>");
            text.Append(" </table>");
            text.Append(" </div>");
            text.Append(" <br>");
            text.Append(" </br>");
            // This line writes the running total after the table.
            text.Append("<div>"+"营业额:"+tprice+ "</span></div>");
            text.Append("<div>");
            text.Append("</div>");

            return text.ToString();
        }

       /// <summary>
         /// 服务报表
       /// </summary>
         public static string ServiceReport(string stime, List<ServiceOrder> list)
         {
             StringBuilder text = new StringBuilder();
             text.Append("<div class='DRMForm'>");
             text.Append("<h3>报表</h3>");

             text.Append("<form >");
             text.Append("选择查询时间段");
             text.Append("<select class='text ui-widget-content ui-corner-all' name='stime' style=' width:200px;' id='stime'>");
             text.Append("<option value='0'>请选择起始时间</option>");
             // This builds the same 13-month window and yyyyMM option values as ProductReport. The
             // differences are that it posts to ServiceOrder/ReportSheet and reads the
             // Service-prefixed fields.
             int month = DateTime.Now.Month;
             int year = DateTime.Now.Year;
             for (int i = month; i <= 12; i++)
             {
                 if (i >= 10)
                 {
                     text.Append("<option value='" + (year - 1) + i + "'>" + (year - 1) + "-" + i + "</option>");
                 }
                 else
                 {
                     text.Append("<option value='" + (year - 1) + "0" + i + "'>" + (year - 1) + "-0" + i + "</option>");
                 }

             }
             for (int i = 1; i <= month; i++)
             {
                 if (i >= 10)
                 {
                     text.Append("<option value='" + year + i + "'>" + year + "-" + i + "</option>");
                 }
                 else
                 {
                     text.Append("<option value='" + year + "0" + i + "'>" + year + "-0" + i + "</option>");
                 }
             }
             text.Append("</select>");
             text.Append(" &nbsp; <input id='Subbtn' type='submit' value=' 查询 ' />&nbsp;");
             text.Append("<hr>");
             text.Append("</form></div>");
             text.Append("<script  language='javascript' type='text/javascript'> ");
             text.Append("$('#Subbtn').click(function(){ var stime = $('#stime').val(); $.post('../ServiceOrder/ReportSheet', { stime: stime });});");
             
             text.Append("</script>");
             text.Append("</br>");
             text.Append(" <div class='DRMForm'>");
             text.Append(" <table cellpadding='3' cellspacing='0'> ");
             text.Append(" <thead>");
             text.Append(" <th>服务名称</th><th>购买时间</th><th>购买数量</th><th>购买人</th><th>总价</th>");
             text.Append(" </thead>");
             text.Append(" <tbody>");
             decimal tprice = 0;
             foreach (ServiceOrder k in list)
             {
                 // The row layout matches ProductReport: name, buy time, quantity, buyer, total,
                 // each passed through Html.
                 text.Append("<tr><td>" + Html(k.ServiceName) + "</td><td>" + Html(k.ServiceBuyTime) + "</td><td>" + Html(k.ServiceQua) + "</td><td>" + Html(k.ServiceVipName) + "</td><td>" + Html(k.ServiceTotalPrice) + "</td></tr>");
                 // This uses the same accumulation as the product report: the exact sum of the
                 // prices shown in the table.
                 tprice += Convert.ToDecimal(k.ServiceTotalPrice);

             }
             text.Append("</tbody>");
             text.Append(" </table>");
             text.Append(" </div>");
             text.Append(" <br>");
             text.Append(" </br>");
             // The total is a decimal written with its default culture formatting. It is not
             // encoded, because it can hold only numeric text.
             text.Append("<div>" + "营业额:" + tprice + "</span></div>");
             return text.ToString();
         }

        /// <summary>
        /// 商品销售
        /// </summary>
        /// <param name="list">商品列表</param>
        public static string ProductSale(List<Product> list)
        {
            StringBuilder text = new StringBuilder();
            text.Append(" <div>");
            // Both member spans are written together. Only Loginon shows at first, since Loginout
            // has display:none, and the login button calls the client function loginon.
            text.Append(" <span id='Loginon' style=' float:right; margin:10px;'>会员卡号：<input type='text' id='vipusername' value=''/><input type='button' onclick='loginon()' value='登陆' /></span>");
            text.Append(" <span id='Loginout' style=' float:right; display:none; margin:10px;'>欢迎您:<span id='usersName'></span><input type='button' onclick='loginout()' value='退出' /></span>");
            text.Append(" </div>");
            text.Append(" <br>");
            text.Append(" </br>");
            text.Append(" 产品列表");
            text.Append(" <div class='DRMForm'>");
            text.Append(" <table cellpadding='3' cellspacing='0'> ");
            text.Append(" <thead>");
            text.Append(" <th>产品名称</th><th>产品描述</th><th>产品价格</th>");
            text.Append(" </thead>");
            text.Append(" <tbody>");
            foreach (Product k in list)
            {
                string id = JsArg(k.ProductId);
                string name = JsArg(k.ProductName);
                string com = JsArg(k.ProductComposition);
                string price = JsArg(k.Price);
                // The handler copies the four literals into a, b, c and d and passes them to
                // inputByCart in the order id, name, description, price. The other sale pages use
                // the same argument order.
                text.Append("<tr><td>" + Html(k.ProductName) + "</td><td>" + Html(k.ProductComposition) + "</td><td>" + Html(k.Price) + "</td><td><input type='button' onclick='var a="+id+";var b="+name+";var c="+com+";var d="+price+";inputByCart(a,b,c,d);' value='加入购物车' /></td></tr>");
            }
            text.Append("</tbody>");
            text.Append(" </table>");
            text.Append(" </div>");
            text.Append(" <br>");
            text.Append(" </br>");
            text.Append(" <div align='right'>");
                text.Append(" 购物车");
                text.Append(" <table cellpadding='3' cellspacing='0'> ");
                    text.Append(" <thead>");
                        text.Append(" <th>产品名称</th><th>产品描述</th><th>产品价格</th><th>数量</th>");
                    text.Append(" </thead>");
                    // The cart body starts empty under the id byCartProduct, and totalPrices
                    // starts at 0. Rows and the total are left to the client cart functions.
                    text.Append(" <tbody id='byCartProduct'>");
                    text.Append("</tbody>");
                text.Append("</table>");
            text.Append(" </div>");
            // Checkout calls settleAccounts here and in OnlineProductSale, while both service
            // pages call settleAccountss. The clear button calls ClearProduct on all four sale
            // pages.
            text.Append("<div align='right'>总价:<span id='totalPrices'>0</span><input type='button' value='结账' onclick='settleAccounts()' /><input style='margin-left:10px' type='button' value='清空' onclick='ClearProduct()' /></div>");
            return text.ToString();
        }

        /// <summary>
        /// 商品预订
        /// </summary>
        /// <param name="list">商品预订</param>
        public static string OnlineProductSale(List<Product> list)
        {
            StringBuilder text = new StringBuilder();
            // The salerigth div wraps one card per product. An empty list leaves it empty, but the
            // cart below is still written.
            text.Append(" <div class=salerigth>");

            foreach (Product k in list)
            {
                // Each product runs its own Attachments query, keyed by ObjectID equal to the
                // product id. ByConditionString returns a single Attachment, and a null result
                // leaves path empty, so the img gets an empty src.
                string sql = "select*from Attachments where ObjectID='" + k.ProductId + "'";
                SearchIndividualObjectValuesFromDB pon = new SearchIndividualObjectValuesFromDB();
                Attachment ph = pon.ByConditionString<Attachment>(sql);
                string path = "";
                if (ph != null)
                {
                    // UploadPath and FileName are joined with no separator, so UploadPath must
                    // already end with one for the image URL to resolve.
                    path = ph.UploadPath + ph.FileName;

                }
                string id = JsArg(k.ProductId);
                string name = JsArg(k.ProductName);
                string com = JsArg(k.ProductComposition);
                string price = JsArg(k.Price);
                // Each product gets its own div and table, each closed at the end of its turn.
                text.Append("<div>");
                text.Append("<table style ='width='123px' height='100px'border-collapse :collapse>");
                // The image cell spans the card's four rows: name, price, the booking button and
                // the description.
                text.Append("<tr><td rowspan='4' ><img alt='' src='"+Html(path)+"' style ='width :160px;height:140px'/></td><td><font style='color:'> 产品名称:</font></td><td><font>" + Html(k.ProductName)+" </font></td> </tr>");
                text.Append("<tr><td ><font >价&nbsp;格:</font></td><td><font style='color:'>" + Html(k.Price) + " </font></td></tr>");
                text.Append("<tr><td ><font >预&nbsp;订:</font></td><td><font style='color:'><input type='button' onclick='var a="+id+";var b="+name+";var c="+com+";var d="+price+";inputByCart(a,b,c,d);' value='加入购物车' /> </font></td></tr>");
                text.Append("<tr><td ><font >简&nbsp;介:</font></td><td style='margin-right:50px ; padding-right:10px;'><font style='color:'>" + Html(k.ProductComposition) + "</font></td> </tr>");
                text.Append("</table>");
                text.Append("<br>");
                text.Append("</div>");
            }
            text.Append("</div>");
            // The same cart as ProductSale, so that a member can settle what was added.
            text.Append(" <div align='right'>");
            text.Append(" 购物车");
            text.Append(" <table cellpadding='3' cellspacing='0'> ");
            text.Append(" <thead>");
            text.Append(" <th>产品名称</th><th>产品描述</th><th>产品价格</th><th>数量</th>");
            text.Append(" </thead>");
            text.Append(" <tbody id='byCartProduct'>");
            text.Append("</tbody>");
            text.Append("</table>");
            text.Append(" </div>");
            text.Append("<div align='right'>总价:<span id='totalPrices'>0</span><input type='button' value='结账' onclick='settleAccounts()' /><input style='margin-left:10px' type='button' value='清空' onclick='ClearProduct()' /></div>");
            return text.ToString();
        }

        /// <summary>
        /// The same service list and cart as ServiceSale, but without the member login spans: the
        /// top div is empty. Checkout calls settleAccountss.
        /// </summary>
        public static string OnlineServiceSale(List<DRMIS_CommonBusinessEntities.CommonEntities.Service> list)
        {
            StringBuilder text = new StringBuilder();
            text.Append(" <div>");
            text.Append(" </div>");
            text.Append(" <br>");
            text.Append(" </br>");
            text.Append(" 服务列表");
            text.Append(" <div class='DRMForm'>");
            text.Append(" <table cellpadding='3' cellspacing='0'> ");
            text.Append(" <thead>");
            text.Append(" <th>服务名称</th><th>服务描述</th><th>服务价格</th>");
            text.Append(" </thead>");
            text.Append(" <tbody>");
            foreach (DRMIS_CommonBusinessEntities.CommonEntities.Service k in list)
            {
                string id = JsArg(k.ServiceID);
                string name = JsArg(k.ServiceName);
                string des = JsArg(k.Description);
                string sp = JsArg(k.ServicePrice);
                // Rows carry class DRMForm, and the button passes id, name, description and price
                // to inputByCart, matching the product pages.
                text.Append("<tr class='DRMForm'><td>" + Html(k.ServiceName) + "</td><td>" + Html(k.Description) + "</td><td>" + Html(k.ServicePrice) + "</td><td><input type='button' onclick='var a=" + id + ";var b=" + name + ";var c=" + des + ";var d=" + sp + ";inputByCart(a,b,c,d);' value='加入购物车' /></td></tr>");
            }
            text.Append("</tbody>");
            text.Append(" </table>");
            text.Append(" </div>");
            text.Append(" <br>");
            text.Append(" </br>");
            text.Append(" <div align='right'>");
            text.Append(" 购物车");
            text.Append(" <table cellpadding='3' cellspacing='0'> ");
            text.Append(" <thead>");
            text.Append(" <th>服务名称</th><th>服务描述</th><th>服务价格</th><th>数量</th>");
            text.Append(" </thead>");
            text.Append(" <tbody id='byCartProduct'>");
            text.Append("</tbody>");
            text.Append("</table>");
            text.Append(" </div>");
            text.Append("<div align='right'>总价:<span id='totalPrices'>0</span><input type='button' value='结账' onclick='settleAccountss()' /><input style='margin-left:10px' type='button' value='清空' onclick='ClearProduct()' /></div>");
            return text.ToString();
        }


        /// <summary>
        /// The same layout as ProductSale with service fields. The login button calls loginons
        /// instead of loginon, and checkout calls settleAccountss.
        /// </summary>
        public static string ServiceSale(List<DRMIS_CommonBusinessEntities.CommonEntities.Service> list)
        {
            StringBuilder text = new StringBuilder();
            text.Append(" <div>");
            text.Append(" <span id='Loginon' style=' float:right; margin:10px;'>会员卡号：<input type='text' id='vipusername' value=''/><input type='button' onclick='loginons()' value='登陆' /></span>");
            text.Append(" <span id='Loginout' style=' float:right; display:none; margin:10px;'>欢迎您:<span id='usersName'></span><input type='button' onclick='loginout()' value='退出' /></span>");
            text.Append(" </div>");
            text.Append(" <br>");
            text.Append(" </br>");
            text.Append(" 服务列表");
            text.Append(" <div class='DRMForm'>");
            text.Append(" <table cellpadding='3' cellspacing='0'> ");
            text.Append(" <thead>");
            text.Append(" <th>服务名称</th><th>服务描述</th><th>服务价格</th>");
            text.Append(" </thead>");
            text.Append(" <tbody>");
            foreach (DRMIS_CommonBusinessEntities.CommonEntities.Service k in list)
            {
                string id = JsArg(k.ServiceID);
                string name = JsArg(k.ServiceName);
                string des = JsArg(k.Description);
                string sp = JsArg(k.ServicePrice);
                text.Append("<tr class='DRMForm'><td>" + Html(k.ServiceName) + "</td><td>" + Html(k.Description) + "</td><td>" + Html(k.ServicePrice) + "</td><td><input type='button' onclick='var a=" + id + ";var b=" + name + ";var c=" + des + ";var d=" + sp + ";inputByCart(a,b,c,d);' value='加入购物车' /></td></tr>");
            }
            text.Append("</tbody>");
            text.Append(" </table>");
            text.Append(" </div>");
            text.Append(" <br>");
            text.Append(" </br>");
            text.Append(" <div align='right'>");
            text.Append(" 购物车");
            text.Append(" <table cellpadding='3' cellspacing='0'> ");
            text.Append(" <thead>");
            text.Append(" <th>服务名称</th><th>服务描述</th><th>服务价格</th><th>数量</th>");
            text.Append(" </thead>");
            text.Append(" <tbody id='byCartProduct'>");
            text.Append("</tbody>");
            text.Append("</table>");
            text.Append(" </div>");
            text.Append("<div align='right'>总价:<span id='totalPrices'>0</span><input type='button' value='结账' onclick='settleAccountss()' /><input style='margin-left:10px' type='button' value='清空' onclick='ClearProduct()' /></div>");
            return text.ToString();
        }

        /// <summary>
        /// 用户审核
        /// </summary>
        /// <param name="userid">用户ID</param>
        public static string Examin(string userid)
        {
            StringBuilder text = new StringBuilder();
            SearchIndividualObjectValuesFromDB searchu = new SearchIndividualObjectValuesFromDB();
            // userid is parsed with no null check, so a null or non-GUID value throws before any
            // markup is built.
            SystemUser userc = searchu.ByKeyIDValue<SystemUser>(Guid.Parse(userid));
            text.Append("<div class='DRMForm'>");
            text.Append("<h3>系统用户审核</h3>");
            text.Append("<form >");
            text.Append("<table>");
            text.Append("<tr>");
            text.Append("<td>用户名称：");
            text.Append("</td>");
            text.Append("<td>");
            text.Append(" <input name='name'  id='name' style=' width:200px;' value='" + Html(userc.UserName) + "' type='text' disabled='disabled' />");
            text.Append("</td>");
            text.Append("</tr>");

            text.Append("<tr>");
            text.Append("<td>职位：");
            text.Append("</td>");
            text.Append("<td>");
            text.Append(" <input postion='postion'  id='postion' style=' width:200px;' value='" + Html(userc.Position) + "' type='text' disabled='disabled' />");
            text.Append("</td>");
            text.Append("</tr>");
            text.Append("<tr>");
            text.Append("<td>审核状态：");
            text.Append("</td>");
            text.Append("<td>");
            // Only an unapproved user gets the 未审核 box. For an approved user, the status cell is
            // left empty.
            if (userc.IsApproved == false)
            {
                text.Append("<input postion='ex'  id='ex' style=' width:200px;' value='未审核' type='text' disabled='disabled' />");
            }
            text.Append("</td>");
            text.Append("</tr>");
            text.Append("<tr>");
            text.Append("<td>选择员工姓名：");
            text.Append("</td>");
            text.Append("<td>");
            text.Append("<select class='text ui-widget-content ui-corner-all' style=' width:200px;' name='ename' id='ename'>");
            text.Append("<option value='0'>请选择员工</option>");
            SearchCollectionOfObjectsValuesFromDB searc = new SearchCollectionOfObjectsValuesFromDB();
            Boolean check;
            string values;
            // The dropdown lists every employee, fetched with no condition and no paging. Option
            // values are the encoded employee ids, and '0' is the placeholder the script rejects.
            List<Employee> employees = searc.ByNoConditionStringNoPage<Employee>(out check, out values);
            foreach (var employee in employees)
            {
                text.Append("<option value='" + Html(employee.EmployeeID) + "'>" + Html(employee.EmployeeName) + "</option>");
            }
            text.Append("</select>");
            text.Append("</td>");
            text.Append("</tr>");

            text.Append("</table>");
            text.Append("<hr>");
            text.Append("<div class='Submit'>");
            text.Append(" &nbsp; <input id='Cobbtn' type='button' value=' 审核 ' />&nbsp;");
            text.Append("</div><br>");
            text.Append("</form></div>");
            text.Append("<script  language='javascript' type='text/javascript'> ");
            // A '0' selection stops with an alert before any request. Otherwise the chosen
            // employee id is sent in the query string to SystemUser/ExaminSuccess, and the success
            // callback shows 审核成功 and navigates to SystemUser/Index. The '../' and '../../' paths
            // resolve against the current page URL.
            text.Append("$('#Cobbtn').click(function(){ var ename = $('#ename').val(); if(ename=='0'){alert('请选择员工'); return;}$.post('../SystemUser/ExaminSuccess?ename=' + ename , function (data, status) {alert('审核成功');location.href='../../SystemUser/Index';}); });");
            text.Append("</script>");
            return text.ToString();
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string and formats numbers and dates with the
        /// current culture. HtmlEncode then escapes &lt;, &gt;, &amp; and quotes, so the result
        /// fits element text and single- or double-quoted attributes. Example: a&lt;b becomes
        /// a&amp;lt;b.
        /// </summary>
        private static string Html(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }

        private static string JsArg(object value)
        {
            // Two layers of encoding, and the order matters. JavaScriptStringEncode(..., true)
            // first makes the value a complete double-quoted JS string literal, with quotes,
            // backslashes and line breaks escaped. HtmlEncode then turns its surrounding quotes
            // into &quot; so the literal can sit inside a single-quoted onclick attribute. The
            // browser decodes the HTML entities before it runs the handler, so the script receives
            // a plain JS string. Null becomes an empty string literal.
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(value), true));
        }
    }
}
