/*
 * User control that declares a grid and its columns for listing batch tasks: ID, name, start time,
 * running time, status, queue position, creator, completion and last invocation status. Nothing in
 * this class fills the grid with rows.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.ConfigurationNew;
using Welririx.Core.BatchManager;
using Welririx.Core.BatchManager.BatchTasks;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
	public class TaskCollectionStatus : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.Grid tasks;
		protected Welririx.UI.Web.Controls.GridColumn taskID;
		protected Welririx.UI.Web.Controls.GridColumn taskName;
		protected Welririx.UI.Web.Controls.GridColumn started;
		protected Welririx.UI.Web.Controls.GridColumn runningTime;
		protected Welririx.UI.Web.Controls.GridColumn status;
		protected Welririx.UI.Web.Controls.GridColumn queuePosition;
		protected Welririx.UI.Web.Controls.GridColumn createdBy;
		protected Welririx.UI.Web.Controls.GridColumn completed;
		protected Welririx.UI.Web.Controls.GridColumn lastInvocationStatus;

		/// <summary>
		/// Empty, so loading the control changes nothing in the grid or its columns.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
		}
	}
}
