/*
 * Code-behind for a page built on the framework's Page base class. It declares the form, the
 * navigation bar and two user control containers, and its load handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
	public class BatchManagerStatus : Welririx.UI.Web.Controls.Page
	{
		protected HtmlForm form1;
		protected NavigationBar navBar;
		protected UserControlContainer uccDetails;
		protected UserControlContainer ucc;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			
		}
	}
}
