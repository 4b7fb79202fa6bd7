/*
 * Search page that adds nothing of its own to the base Page: OnInit runs the empty
 * InitializeComponent before base.OnInit, and OnLoad only forwards to the base.
 */
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web.Controls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Welririx.Core.BatchProcessing
{
    public class TaskCalendarSearchBase : Welririx.UI.Web.Controls.Page
    {
        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }
        #endregion


        /// <summary>
        /// Only forwards to the base load, which does all of the loading work.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
