/*
 * Builds a titled block for a toggle and stores its id, script and HTML in the fields inherited
 * from jQCBase. The script is empty. Title and Content are inserted into the markup without
 * encoding.
 */
using System.Linq;
using System.Web;
using System.Text;

namespace BrariTix.Common.jQueryComponets
{
    /// <summary>
    /// 切换
    /// </summary>
    public class jQC_Toggle : jQCBase
    {
        /// <summary>
        /// Leaves the jQCBase fields unset.
        /// </summary>
        public jQC_Toggle() { }
        public jQC_Toggle(string toggleID, Toggle toggle)
        {
            this.jQCId = toggleID;
            this.jQCScript = this._GetjQCScript(toggleID);
            this.jQCHtmlContent = this._GetjQCHtmlContent(toggleID, toggle);            
        }

        private string _GetjQCScript(string idName)
        {
            // The toggle needs no script of its own, so an empty string is returned.
            return "";
        }

        private string _GetjQCHtmlContent(string idName, Toggle toggle)
        {
            StringBuilder sbHtml = new StringBuilder();
            // The toggleID becomes the div's id, so the page can find this block by that id.
            sbHtml.Append("<div class='' style='margin-top: 10px; padding: 0.9em;' id='"+idName+"'>");
            sbHtml.Append("<h3>" + toggle.Title + "</h3>");
            sbHtml.Append( toggle.Content );
            sbHtml.Append("</div>");
            return sbHtml.ToString();
        }

        /// <summary>
        /// Holds the heading text and the inner HTML that _GetjQCHtmlContent places inside the
        /// block.
        /// </summary>
        public class Toggle
        {
            public string Title { get; set; }
            public string Content { get; set; } 
        }     
    }
}
