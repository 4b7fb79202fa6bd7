using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
	public class AddServers : System.Web.UI.UserControl
	{
		protected GroupBox GroupBox1;
		protected NavigationBar NavigationBar1;
		protected EditBox ebServerName;
		protected EditBox ebPort;
		protected EditBox ebPath;
		protected GroupBox Groupbox2;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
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
	}
}
