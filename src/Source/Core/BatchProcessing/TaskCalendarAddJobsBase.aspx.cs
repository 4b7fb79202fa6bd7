/*
 * Base page for the calendar add-jobs view. OnInit only runs an empty InitializeComponent before
 * the InfoViewerPage initialization, so all of its behavior comes from the base class.
 */
using System;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web.Controls;
using Welririx.Core;

namespace Welririx.Core.BatchProcessing
{
    #region Class TaskCalendarAddJobs
    /// <summary>
    /// Calendar based Task UI
    /// </summary>
    public class TaskCalendarAddJobsBase : InfoViewerPage
    {    
        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
        #endregion
    }
    #endregion
}
