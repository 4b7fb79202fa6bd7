using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchManager;
using Welririx.Core.ConfigurationNew.Derived;
using Welririx.Core.UI.Fields;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
	public class TaskMain : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ebAvailableTasks;
		protected Welririx.UI.Web.Controls.EditBox ebTaskName;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.GroupBox gbRecurrence;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
		protected Welririx.UI.Web.Controls.UserControlContainer TaskScheduleControl;
		protected Welririx.UI.Web.Controls.UserControlContainer uccTimeSchedule;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region "OnInit"
		protected override void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
