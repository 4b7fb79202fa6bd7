/*
 * Declares the form, group box, grid with its Key column and navigation bar of a page that adds no
 * behaviour of its own.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
	public class AvailableTasks : Page
	{
		protected HtmlForm Form1;
		protected GroupBox GroupBox1;
		protected Grid Grid1;
		protected GridColumn Key;
		protected NavigationBar NavigationBar1;
	}
}
