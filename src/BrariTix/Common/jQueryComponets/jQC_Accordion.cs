/*
 * Builds the markup and init script for a jQuery UI accordion from a list of title/content pairs.
 * The constructor computes both strings once, so later changes to the units do not reach the
 * stored output.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace BrariTix.Common.jQueryComponets
{
    /// <summary>
    /// 参考
    ///        $(function () {
    ///         $("#accordion").accordion({ header: "h3" });
    ///         });
    /// </summary>
    public class jQC_Accordion : jQCBase
    {
        public class AccordionUnit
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
        public jQC_Accordion(string idName, string header, List<AccordionUnit> aues)
        {
            jQCId = idName;
            jQCScript = _GetjQCScript(idName, header);
            jQCHtmlContent = _GetjQCHtmlContent(idName, header, aues);
        }

        private string _GetjQCScript(string idName,string header)
        {
            StringBuilder jS = new StringBuilder();
            // header is a tag name such as h3. The same value is the selector passed to
            // accordion() and the tag wrapped around each title below, so the two always agree.
            jS.Append("$('#" + idName + "').accordion({ header: '"+header+"' });");
            return jS.ToString();
        }

        private string _GetjQCHtmlContent(string idName,string header, List<AccordionUnit> aues)
        {
            string jS = "<div id='" + idName + "'>";
            foreach (AccordionUnit a in aues)
            {
               
                // Title and Content are inserted raw, so they may carry HTML. With header 'h3' and
                // title 'A' a unit renders as <div><h3><a
                // href='#'>A</a></h3><div>content</div></div>. A null list throws in the foreach.
                jS += "<div><"+header+"><a href='#'>" + a.Title + "</a></"+header+"><div>" + a.Content + "</div></div>";
 
            }
            jS += "</div>";

            return jS;
        }
    }
}
