/*
 * Code-behind for the batch manager page. It derives from the framework's Page class and sets the
 * header title in its constructor. It declares fields that ASP.NET binds to same-ID controls in
 * the markup: a splitter, group boxes, a tree, a user control container, menu commands, buttons
 * and a navigation bar. No event handlers or logic are wired here.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.ConfigurationNew.Derived;
using Welririx.Core.BatchManager;
using Welririx.Core.UI.Fields;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
	public class BatchProcessing : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.Splitter Splitter1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.Tree Tree;
		protected Welririx.UI.Web.Controls.UserControlContainer UserControlContainer;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand2;
		protected Welririx.UI.Web.Controls.Button button3;
		protected Welririx.UI.Web.Controls.Button button4;
		protected Welririx.UI.Web.Controls.MenuCommand mnuRun;
		protected Welririx.UI.Web.Controls.MenuCommand mnuComplete;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand3;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;

		#region Constructor
		public BatchProcessing()
		{
			// Set in the constructor so the title is in place before any page lifecycle event,
			// OnInit included, runs.
			HeaderTitle = "Batch Manager";
		}
		#endregion
		#region "OnInit"		
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so anything it wires is attached before the base
			// class raises Init.
			base.OnInit(e);
		}
		/// <summary>
		/// Empty, so calling it has no effect.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
