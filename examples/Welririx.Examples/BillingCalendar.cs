// Example of a calling module: a task calendar built on the Batch Manager's three abstract calendar applets
// (in the product, the Billing calendar), and the run viewer its task type names.
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.ConfigurationNew.Derived.BatchProcessing;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    /// <summary>
    /// Search applet of the billing calendar: it gives its base class the two views, the calendar
    /// type, the window title and the child applet that adds jobs.
    /// </summary>
    public class BillingCalendarSearchApplet : TaskCalendarSearchBaseApplet
    {
        /// <summary>
        /// The search parameters view, under the application's virtual path.
        /// </summary>
        protected override string SearchParamsUrl { get { return VContext.AppPath + "/Examples/BillingCalendarSearchParams.ascx"; } }
        /// <summary>
        /// The grid view, under the application's virtual path.
        /// </summary>
        protected override string GridUrl { get { return VContext.AppPath + "/Examples/BillingCalendarGrid.ascx"; } }
        /// <summary>
        /// Billing calendar type; the add-jobs and job viewer applets below return the same value.
        /// </summary>
        protected override BatchProcessingConfig.UseCalendarType UseCalendarType { get { return BatchProcessingConfig.UseCalendarType.Billing; } }

        public override Result InitView()
        {
            // The base class's InitView overload takes the window title.
            return InitView("Billing Calendar");
        }

        public override Result OnAddJobs()
        {
            // Starts the add-jobs applet by its full type name, with JobViewerClosed as the
            // delegate for when it closes and the title as its argument.
            return CallChildApplet("Welririx.Billing.BillingCalendarAddJobsApplet", new EventDelegate(JobViewerClosed), "Add Billing Calendar Jobs");
        }

        /// <summary>
        /// Both swap hooks do nothing and report success, so the swapped views get no further
        /// properties from this applet.
        /// </summary>
        protected override Result SetSwapSearchParamsUccProperties(UserControlContainer container) { return Result.Success; }
        protected override Result SetSwapGridUccProperties(UserControlContainer container) { return Result.Success; }
    }

    public class BillingCalendarAddJobsApplet : TaskCalendarAddJobsBaseApplet
    {
        protected override BatchProcessingConfig.UseCalendarType UseCalendarType { get { return BatchProcessingConfig.UseCalendarType.Billing; } }
    }

    public class BillingCalendarJobInfoviewerApplet : TaskCalendarJobInfoviewerBaseApplet
    {
        protected override BatchProcessingConfig.UseCalendarType UseCalendarType { get { return BatchProcessingConfig.UseCalendarType.Billing; } }
    }

    /// <summary>Shows one run of a job: the task log entry of that run number.</summary>
    public class BillingRunViewerApplet : ChildVisualApplet
    {
        /// <summary>
        /// The flag argument is not read.
        /// </summary>
        public Result InitView(int runNumber, bool flag)
        {
            // InitialLoad reads the run number back from state under the same "run" key.
            SaveStateValue("run", runNumber);
            // A 500 by 300 modal window with a title such as "Run 7" for run number 7.
            return OpenModalWindow(VContext.AppPath + "/Examples/BillingRunViewer.aspx", 500, 300, "Run " + runNumber);
        }

        protected override Result InitialLoad()
        {
            // The run number is used directly as the task log key.
            TaskLog log = new TaskLog { TaskLogKey = GetStateValue<int>("run") };
            // Only the no-data result is handled separately; for any other result the label shows
            // the log's status and message.
            Result result = log.LoadByKey();
            ((Label)FindControl("lblRun")).Text = result.IsNoDataFound ? "No such run." : log.Status + ": " + log.Message;
            // Success is returned whatever the load returned.
            return Result.Success;
        }
    }
}
