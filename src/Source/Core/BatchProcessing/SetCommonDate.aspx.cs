/*
 * Code-behind for the common-date page; it only subscribes an empty Page_Load to the Load event.
 */
using System;

using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.Core.BatchProcessing
{
    ///#Region "Class SetCommonDate"

    public class SetCommonDate : Welririx.UI.Web.Controls.Page
    {        
        #region Page Events

        private void Page_Load(object sender, System.EventArgs e)
        {

        }
        #endregion

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            // Subscribing here, before base.OnInit, attaches Page_Load before any Load event can
            // be raised.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
    ///#End Region
}
