/*
 * Holds the three outputs of a generated jQuery widget: the element id, the script that
 * initialises it, and its HTML markup. Subclasses fill these in their constructors, and
 * jQComponent collects them.
 */
using System.Web;

namespace BrariTix.Common.jQueryComponets
{
    //jQuery组件的基类
    public class jQCBase
    {

        #region property
        private string _jQCId;
        //div的标示
        public string jQCId
        {
            get { return _jQCId; }
            set { _jQCId = value; }
        }

       
        private string _jQCScript;
        //Script语句
        public string jQCScript
        {
            get { return _jQCScript; }
            set { _jQCScript = value; }
        }

        private string _jQCHtmlContent;
        //html语句
        public string jQCHtmlContent
        {
            get { return _jQCHtmlContent; }
            set { _jQCHtmlContent = value; }
        }
        #endregion

    }
}
