using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
	public class SubTask : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ebTaskName;
		protected Welririx.UI.Web.Controls.EditBox ebAvailableTasks;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
        protected Welririx.UI.Web.Controls.UserControlContainer uccTimeScheduleDateTime;
		protected Welririx.UI.Web.Controls.UserControlContainer TaskScheduleControl;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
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

		}
		#endregion
	}
}
