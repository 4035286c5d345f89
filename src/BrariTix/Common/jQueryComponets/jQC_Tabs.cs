/*
 * Produces a jQuery UI tabs widget from title/content pairs: a list of links followed by one panel
 * per unit, plus a one-line init script. Both strings are computed once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace BrariTix.Common.jQueryComponets
{
    /// <summary>
    /// 参考
    ///         $(function(){
    ///            $('#tt1').tabs();
    ///         });
    /// </summary>
    public class jQC_Tabs:jQCBase
    {


        public class TabsUnit
        {
            private string _Title;

            public string Title
            {
                get { return _Title; }
                set { _Title = value; }
            }
            private string _Content;

            public string Content
            {
                get { return _Content; }
                set { _Content = value; }
            }
        }
        public jQC_Tabs(string idName, List<TabsUnit> tues)
        {
            jQCId = idName;
            jQCScript = _GetjQCScript(idName);
            jQCHtmlContent=_GetjQCHtmlContent(idName,tues);
        }

        private  string _GetjQCScript(string idName)
        {
            return "$( '#" + idName + "' ).tabs();";
        }

        private string _GetjQCHtmlContent(string idName, List<TabsUnit> tues)
        {
            StringBuilder SB = new StringBuilder();

            Int32 LayerNum = 0;

            SB.Append("<div id='" + idName + "'>");//所有的tabsite的容器

            SB.Append("<ul>");
            foreach (TabsUnit o in tues)
            {
                LayerNum++;
                // Numbering starts at 1 and each link points at idName-N, so id 'tt1' and the
                // second unit give href '#tt1-2'.
                SB.Append("<li><a href='#" + idName + "-" + LayerNum + "'>" + o.Title + "</a></li>");
            }
            SB.Append("</ul>");


            // The counter is reset so the panels get the same numbers, in the same order, as the
            // links; the tabs plugin pairs each link with its panel through these ids.
            LayerNum = 0;
            foreach (TabsUnit o in tues)
            {
                LayerNum++;
                // Content is inserted without encoding, so it can hold markup. An empty list
                // yields an empty ul and no panels.
                SB.Append("<div id='" + idName + "-" + LayerNum + "'>" + o.Content + "</div>");
            }


            SB.Append("</div>");
            return SB.ToString();
        }


    }
}
