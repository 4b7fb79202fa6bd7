using Welririx.Core.BatchProcessing;
using Welririx.UI.Web.Controls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Welririx.Core.BatchProcessing
{
    public class TaskCalendarJobInfoviewerBase : InfoViewerPage
    {
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // Comes after InitializeComponent so anything it wires up is in place before the base
            // class's own initialisation runs.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
    }
}
