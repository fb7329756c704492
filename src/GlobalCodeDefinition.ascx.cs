/*
 * An abstract user control that, during initialization, hooks its Load event to a handler that
 * does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;

namespace Welririx.Search
{
    public abstract class GlobalCodeDefinition : System.Web.UI.UserControl
    {
        GenericSearchPageBuilder builder = new GenericSearchPageBuilder();

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Subscribing here is the only way the private Page_Load handler gets attached to Load, so
        /// it runs when the control loads.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
