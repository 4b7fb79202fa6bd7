/*
 * Drives the billing calendar applet through a Browser from the shared web host fixture, posting
 * event strings with name/value pairs and checking the rendered HTML, the grid's row keys and the
 * stored Job records. Each test builds its own jobs with AddJob and gives their names a random
 * six-character prefix, so a pattern such as prefix + "%" narrows the grid to that test's rows
 * even though other tests share the same store. Load re-reads a job by key to show what the server
 * actually persisted. Tests in the "web" collection share one fixture, and xUnit runs them one
 * after another.
 */
using System;
using System.Linq;
using Welririx.Core.BatchProcessing;
using Welririx.Examples;
using Xunit;

namespace Welririx.Tests
{
    /// <summary>The example Billing calendar, built on the three calendar applets.</summary>
    [Collection("web")]
    public class CalendarTests
    {
        /// <summary>
        /// Prefix of the search form's field names; Params + "JobName" and similar concatenations
        /// give the names posted to the search rule.
        /// </summary>
        private const string Params = "Swap_SearchParams_uc_";
        /// <summary>
        /// Field name of the jobs grid; the value posted with it is a row index, so "1" picks the
        /// second row shown.
        /// </summary>
        private const string Grid = "Swap_Grid_uc_grdJobs";
        /// <summary>
        /// Grid of scheduled dates on the add form; its "$new$" fields fill the next row to add,
        /// and "$rN$" fields edit row N.
        /// </summary>
        private const string Dates = "Swap_ScheduleDates_uc_ScheduleDates";
        private readonly WebHostFixture web;

        public CalendarTests(WebHostFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Stores a Cleanup job whose single condition holds daysToKeep, and fails the test at once
        /// if Add does not succeed; status defaults to NotRun and run number to null.
        /// </summary>
        private static Job AddJob(string name, DateTime date, int daysToKeep, BatchTaskLastInvocationStatus status = BatchTaskLastInvocationStatus.NotRun, string runNumber = null)
        {
            Job job = new Job { JobName = name, Moniker = "Welririx.Examples.CleanupTask", ScheduledDate = date, Status = status, RunNumber = runNumber };
            job.Conditions.SetCondition(new CleanupCondition { DaysToKeep = daysToKeep });
            Assert.True(job.Add().IsSuccess);
            return job;
        }

        private static Job Load(Job job)
        {
            Job loaded = new Job { JobKey = job.JobKey };
            // Gives null when no row with the key remains, so a deletion can be checked with
            // Assert.Null.
            return loaded.LoadByKey().IsNoDataFound ? null : loaded;
        }

        private static string Shown(Browser browser)
        {
            // Joins the grid's row keys in display order so the result can be compared with Keys;
            // an empty grid gives "".
            return string.Join(",", browser.GridKeys());
        }

        private static string Keys(params Job[] jobs)
        {
            return string.Join(",", jobs.Select(j => j.JobKey.ToString()));
        }

        /// <summary>A default server whose common date is the calendar's today.</summary>
        private static void DefaultServer(DateTime commonDate)
        {
            Server server = TestData.AddServer("calendar");
            server.IsDefault = true;
            server.CommonDate = commonDate;
            // The calendar checks scheduled dates against this common date, so it must be saved
            // before the applet is opened.
            Assert.True(server.Update().IsSuccess);
        }

        /// <summary>
        /// Opens a fresh applet page and runs one search; values alternate field name and value.
        /// </summary>
        private Browser Search(params string[] values)
        {
            Browser browser = web.NewBrowser();
            browser.Open("/?applet=Welririx.Billing.BillingCalendarSearchApplet");
            browser.Post("DefaultSearchRule|btnSearch|", values);
            return browser;
        }

        [Fact]
        public void JobsAreFoundDeletedAndResetButOneThatRanIsNotDeleted()
        {
            // The random fragment keeps names unique across runs, so the "%" pattern matches only
            // these two jobs.
            string prefix = "del" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Job open = AddJob(prefix + "-open", new DateTime(2030, 1, 5), 10);
            Job ran = AddJob(prefix + "-ran", new DateTime(2030, 1, 6), 10, BatchTaskLastInvocationStatus.Completed, "7");
            Browser browser = Search(Params + "JobName", prefix + "%");
            Assert.Equal(Keys(open, ran), Shown(browser));
            // The status column renders the Completed value as a plain table cell.
            Assert.Contains("<td>Completed</td>", browser.Html);

            // Row 1 is the job that ran; the delete prompt warns about it, and answering Continue
            // still leaves it stored.
            browser.Post("OnDeleteJobs|btnAction|", Grid, "1");
            Assert.Contains("has already run.</p>", browser.Html);
            browser.Answer("Continue");
            Assert.NotNull(Load(ran));

            // Reset is confirmed with the "Delete" answer and clears the run: status goes back to
            // NotRun and the run number becomes an empty string rather than null.
            browser.Post("OnResetJobs|btnAction|", Grid, "1");
            browser.Answer("Delete");
            Assert.Equal(BatchTaskLastInvocationStatus.NotRun, Load(ran).Status);
            Assert.Equal("", Load(ran).RunNumber);

            // Row 0 is the open job: "No" cancels the delete, and the repeated post answered with
            // "Delete" removes it and refreshes the grid to the remaining job.
            browser.Post("OnDeleteJobs|btnAction|", Grid, "0");
            browser.Answer("No");
            Assert.NotNull(Load(open));
            browser.Post("OnDeleteJobs|btnAction|", Grid, "0");
            browser.Answer("Delete");
            Assert.Null(Load(open));
            Assert.Equal(Keys(ran), Shown(browser));
        }

        [Fact]
        public void EachSearchControlFiltersTheJobsAndAConditionColumnSorts()
        {
            string prefix = "flt" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Job first = AddJob(prefix + "-a", new DateTime(2030, 2, 1), 30);
            Job second = AddJob(prefix + "-b", new DateTime(2030, 2, 8), 9, BatchTaskLastInvocationStatus.Failed);
            Browser browser = Search(Params + "JobName", prefix + "%");
            Assert.Equal(Keys(first, second), Shown(browser));

            // Posts only the given fields; fields left out keep their earlier values, so each
            // search below blanks with "" any criterion it no longer wants.
            Func<string[], string> search = values => { browser.Post("DefaultSearchRule|btnSearch|", values); return Shown(browser); };
            Assert.Equal(Keys(first), search(new[] { Params + "JobName", prefix + "-a" }));
            // "-?" matches one character, so it would match both "-a" and "-b"; the Failed status
            // alone narrows the result to the second job.
            Assert.Equal(Keys(second), search(new[] { Params + "JobName", prefix + "-?", Params + "Status", "Failed" }));
            // JobName still holds "-?" here; the moniker filter matches the task's display name
            // "Cleanup" for both jobs.
            Assert.Equal(Keys(first, second), search(new[] { Params + "Status", "", Params + "Moniker", "Cleanup" }));
            Assert.Equal("", search(new[] { Params + "Moniker", "Cleanup Archive" }));
            Assert.Equal(Keys(first, second), search(new[] { Params + "Moniker", "Clean%" }));
            // The full moniker in lower case still matches, so moniker matching ignores case.
            Assert.Equal(Keys(first, second), search(new[] { Params + "Moniker", "welririx.examples.cleanuptask" }));
            Assert.Equal("", search(new[] { Params + "Moniker", "Licensed Export" }));
            // Both bounds are inclusive: a job on 2030-02-08 is found with ScheduledTo 2030-02-08,
            // while 2030-02-01 falls before ScheduledFrom.
            Assert.Equal(Keys(second), search(new[] { Params + "Moniker", "", Params + "ScheduledFrom", "2030-02-05", Params + "ScheduledTo", "2030-02-08" }));
            Assert.Equal(Keys(first), search(new[] { Params + "ScheduledFrom", "", Params + "ScheduledTo", "", Params + "DaysToKeep", "30" }));
            Assert.Equal(Keys(first, second), search(new[] { Params + "DaysToKeep", "" }));

            // Sorting on the condition column: the first click keeps first (30) ahead of second
            // (9), and the second click reverses the order.
            browser.Post("__sort|" + Grid + "|DaysToKeep");
            Assert.Equal(Keys(first, second), Shown(browser));
            browser.Post("__sort|" + Grid + "|DaysToKeep");
            Assert.Equal(Keys(second, first), Shown(browser));
        }

        [Fact]
        public void JobsAreAddedOnePerDateAndAFailureIsListedInJobResult()
        {
            string name = "add" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Common date 2026-12-01 lies before the 2030 dates added below, so those pass the
            // date check; the 2000-01-01 date added later does not.
            DefaultServer(new DateTime(2026, 12, 1));
            // The "-0" job is matched by name + "%" and must stay listed next to the new jobs once
            // the add form closes.
            Job old = AddJob(name + "-0", new DateTime(2030, 2, 27), 5);
            Browser browser = Search(Params + "JobName", name + "%");
            browser.Post("OnAddJobs|btnAddJobs|");
            // Choosing the Cleanup task type is what adds the DaysToKeep editor to the form.
            browser.Post("OnChangeTaskType|ebTaskType|", "ebTaskType", "Cleanup");
            Assert.Contains("ebDaysToKeep", browser.Html);
            browser.Post("OnAddScheduledDate|" + Dates + "|", Dates + "$new$SCHEDULED", "2030-03-01", Dates + "$new$DaysToKeep", "7");
            browser.Post("OnAddScheduledDate|" + Dates + "|", Dates + "$new$SCHEDULED", "2030-03-08", Dates + "$new$DaysToKeep", "8");
            browser.Post("OnAddScheduledDate|" + Dates + "|", Dates + "$new$SCHEDULED", "2030-03-15", Dates + "$new$DaysToKeep", "9");
            // GridKeys now reads the dates grid; index 2 is the 2030-03-15 row, so only 03-01 and
            // 03-08 remain.
            browser.Post("OnDeleteScheduledDate|" + Dates + "|" + browser.GridKeys()[2]);
            // Row r1 is 2030-03-08, whose DaysToKeep changes from 8 to 11.
            browser.Post("OnEditScheduledDate|" + Dates + "|", Dates + "$r1$DaysToKeep", "11");

            // Saving with no job name keeps the add page open and shows "Required".
            browser.Post("OnClickSaveAndClose|btnSaveAndClose|", "Swap_Condition_uc_ebDaysToKeep", "5");
            Assert.Contains("<h1>Add Billing Calendar Jobs</h1>", browser.Html);
            Assert.Contains("Required", browser.Html);

            // DaysToKeep 0 is rejected and nothing is saved; the repost with 5 keeps name,
            // description and order from this post.
            browser.Post("DefaultSaveRule|btnSave|", "ebJobName", name, "ebDescription", "weekly", "ebOrder", "3", "Swap_Condition_uc_ebDaysToKeep", "0");
            Assert.Contains("Keep at least one day of entries.", browser.Html);
            JobCollection jobs = new JobCollection();
            jobs.Load();
            Assert.DoesNotContain(jobs.Cast<Job>(), j => j.JobName == name);
            browser.Post("DefaultSaveRule|btnSave|", "Swap_Condition_uc_ebDaysToKeep", "5");

            jobs.Load();
            Job[] added = jobs.Cast<Job>().Where(j => j.JobName == name).OrderBy(j => j.ScheduledDate).ToArray();
            // One job is added per remaining date row, all with the same name.
            Assert.Equal(new[] { new DateTime(2030, 3, 1), new DateTime(2030, 3, 8) }, added.Select(j => j.ScheduledDate).ToArray());
            // Each job's condition comes from its date row (7 and 11), not from the form-level
            // value 5.
            Assert.Equal(new[] { "7", "11" }, added.Select(j => j.Conditions.Cast<IJobCondition>().Single().Value).ToArray());
            Assert.Equal(3, added[0].RunOrder);

            // A date before the common date makes the whole save fail: an Errors page appears and
            // no "-late" job is stored, even for the valid dates.
            browser.Post("OnAddScheduledDate|" + Dates + "|", Dates + "$new$SCHEDULED", "2000-01-01", Dates + "$new$DaysToKeep", "1");
            browser.Post("DefaultSaveRule|btnSave|", "ebJobName", name + "-late");
            Assert.Contains("<h1>Errors</h1>", browser.Html);
            Assert.Contains("is scheduled before the common date", browser.Html);
            jobs.Load();
            Assert.DoesNotContain(jobs.Cast<Job>(), j => j.JobName == name + "-late");
            // The first close leaves the Errors page and the second leaves the add form, returning
            // to the calendar, which now lists the old job and the two new ones.
            browser.Post("DefaultCloseRule|btnClose|");
            browser.Post("DefaultCloseRule|btnClose|");
            Assert.Equal(Keys(new[] { old }.Concat(added).ToArray()), Shown(browser));

            // A search that matches nothing, then an add: closing must not raise a message box and
            // must return to the calendar.
            browser.Post("DefaultSearchRule|btnSearch|", Params + "JobName", "nothing" + name + "%");
            browser.Post("OnAddJobs|btnAddJobs|");
            browser.Post("OnChangeTaskType|ebTaskType|", "ebTaskType", "Cleanup");
            browser.Post("OnAddScheduledDate|" + Dates + "|", Dates + "$new$SCHEDULED", "2030-04-01", Dates + "$new$DaysToKeep", "7");
            browser.Post("DefaultSaveRule|btnSave|", "ebJobName", name + "-empty", "Swap_Condition_uc_ebDaysToKeep", "5");
            browser.Post("DefaultCloseRule|btnClose|");
            Assert.DoesNotContain("__msgbox||", browser.Html);
            Assert.Contains("<h1>Billing Calendar</h1>", browser.Html);
            jobs.Load();
            Assert.Contains(jobs.Cast<Job>(), j => j.JobName == name + "-empty");
        }

        [Fact]
        public void TheJobViewerShowsAJobMovesOnAndUpdatesItsConditions()
        {
            string prefix = "view" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Job job = AddJob(prefix, new DateTime(2030, 4, 1), 9, BatchTaskLastInvocationStatus.Failed, "5");
            Job next = AddJob(prefix + "-next", new DateTime(2030, 4, 2), 4);
            Browser browser = Search(Params + "JobName", prefix + "%");

            // Zoom opens the viewer on the job whose key is posted; the condition field there is
            // shown read-only.
            browser.Post("OnZoomScheduled|" + Grid + "|" + job.JobKey);
            Assert.Equal("Cleanup", browser.Value("ebTaskType"));
            Assert.Equal("5", browser.Value("ebRunNumber"));
            Assert.Matches("ebDaysToKeep\" value=\"9\" readonly", browser.Html);

            browser.Post("InfoEditButtonClicked|btnEdit|");
            // DaysToKeep 0 is rejected on update as well, and the stored value stays 9 until 12 is
            // posted.
            browser.Post("DefaultUpdateRule|btnUpdate|", "Swap_Condition_uc_ebDaysToKeep", "0");
            Assert.Contains("Keep at least one day of entries.", browser.Html);
            Assert.Equal("9", Load(job).Conditions.Cast<IJobCondition>().Single().Value);
            browser.Post("DefaultUpdateRule|btnUpdate|", "Swap_Condition_uc_ebDaysToKeep", "12");
            Assert.Contains("The record was updated.", browser.Html);
            Assert.Equal("12", Load(job).Conditions.Cast<IJobCondition>().Single().Value);

            // Next moves to the job scheduled after it (4 days, no run number); Previous comes
            // back and shows the saved 12.
            browser.Post("InfoNextButtonClicked|btnNext|");
            Assert.Equal("4", browser.Value("ebDaysToKeep"));
            Assert.Equal("", browser.Value("ebRunNumber"));
            browser.Post("InfoPreviousButtonClicked|btnPrevious|");
            Assert.Equal("12", browser.Value("ebDaysToKeep"));

            browser.Post("DefaultCloseRule|btnClose|");
            Assert.Contains("<h1>Billing Calendar</h1>", browser.Html);
            // Back on the calendar, the job's row (everything up to its closing </tr>) must
            // contain a cell with the updated 12.
            Assert.Matches("(?s)data-key=\"" + job.JobKey + "\">(?:(?!</tr>).)*<td>12</td>", browser.Html);
        }

        [Fact]
        public void ASearchControlBoundOutsideTheJobIsNoJobColumn()
        {
            // An edit box bound to DaysToKeep gets an empty bind, so the search does not treat it
            // as a Job column.
            SearchCtrlInfo info = new SearchCtrlInfo();
            info.SetControlProperties(new Welririx.UI.Web.Controls.EditBox { ID = "DaysToKeep", Bind = "DaysToKeep" });
            Assert.Equal("", info.bind);
        }

        [Fact]
        public void TheCommonDateSetFromTheCalendarIsShownThere()
        {
            DefaultServer(new DateTime(2026, 12, 1));
            Browser browser = web.NewBrowser();
            browser.Open("/?applet=Welririx.Billing.BillingCalendarSearchApplet");
            // The common date is set from the calendar's action button; after saving, the calendar
            // shows the new date.
            browser.Post("OnSetCommonDate|btnAction|");
            browser.Post("DefaultSaveRule|btnSave|", "CommonDate", "2026-12-06");
            Assert.Contains("<h1>Billing Calendar</h1>", browser.Html);
            Assert.Equal("2026-12-06", browser.Value("CommonDate"));
        }
    }
}
