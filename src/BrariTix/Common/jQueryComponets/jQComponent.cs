/*
 * Collects accordions, tab sets and an optional toggle, and merges their init scripts into one
 * script block run on document ready. SettJScript reads the lists when it is called, so it must
 * run after all widgets are added. SetHtmlContent gathers markup from accordions only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using DRMIS_CommonServiceUltilities.DomainModelsORMRules;

namespace BrariTix.Common.jQueryComponets
{
    public class jQComponent
    {
        private string _JScript;

        public string JScript
        {
            get { return _JScript; }
            set { _JScript = value; }
        }

        private string _HtmlContent;

        public string HtmlContent
        {
            get { return _HtmlContent; }
            set { _HtmlContent = value; }
        }


        private jQC_Toggle  _jToggle;

        public jQC_Toggle jToggle
        {
            get { return _jToggle; }
            set { _jToggle = value; }
        }

        /// <summary>
        /// Both lists are public fields that start empty, so callers can Add to them without a null
        /// check.
        /// </summary>
        public List<jQC_Accordion> jAccordions = new List<jQC_Accordion>();//手风琴组

        public List<jQC_Tabs> jTabs = new List<jQC_Tabs>();//选项卡组


        /// <summary>
        /// 生成Script
        /// </summary>
        public void SettJScript()
        {
            StringBuilder SB = new StringBuilder();
            // The scripts are concatenated as accordions, then tabs, then the toggle, all inside
            // one $(function(){...}) so they run once the DOM is ready.
            SB.Append("<script type='text/javascript'>$(function(){");

            foreach (jQC_Accordion o in jAccordions)
            {
                if (o.jQCScript != "" || o.jQCScript != null)
                    SB.Append(o.jQCScript);
            }
            foreach (jQC_Tabs o in jTabs)
            {
                if (o.jQCScript != "" || o.jQCScript != null)
                    SB.Append(o.jQCScript);
            }
            

            // The toggle is optional; when it is null, no toggle script is added.
            if (jToggle != null)
            {
                SB.Append(jToggle.jQCScript);
            }
            SB.Append("}); </script>");
            JScript =SB.ToString();
        }

        /// <summary>
        /// 生成HtmlContent,已经放入html文件中，暂时没用
        /// </summary>
        public void SetHtmlContent()
        {
            string jS = "";
            foreach (jQC_Accordion o in jAccordions)
            {
                if (o.jQCHtmlContent != "" || o.jQCHtmlContent != null)
                    jS += o.jQCHtmlContent;
            }
            // This replaces any previous HtmlContent, and tab markup is not included.
            HtmlContent = jS;
        }


    }
}
