using System;

using Welririx.Core;
using Welririx.UI.Web;

using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
    ///#Region "Class JobResult"

    public class JobResult : Welririx.UI.Web.Controls.Page
    {
         /// <summary>
         /// Designer fields bind by name to controls of the same ID in JobResult.aspx, so renaming
         /// a field here needs the same change in the markup.
         /// </summary>
         protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected Welririx.UI.Web.Controls.NavigationBar navigationbar;
        /// <summary>
        /// JobResultApplet returns "specificErrors" as its ErrorGridId, so this field's name and
        /// the grid's ID must stay in step with that string.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid specificErrors;
        protected Welririx.UI.Web.Controls.GridColumn GridColumn1;
        protected Welririx.UI.Web.Controls.GridColumn GridColumn3;

        ///#Region "Page Events"
        /// <summary>
        /// Handles the Page.Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
     
        }
        ///#End Region
    }
    ///#End Region
}
