/*
 * Checks TaskHelper's lookups against the shipped batch-processing configuration. Name lookups
 * that take a user skip "Licensed Export", while GetTaskByName still finds it. Moniker lookup
 * ignores case, and wildcard lookup with "%" returns the matching monikers in order. The "web"
 * collection supplies the WebHostFixture, which sets AppRoot for this process.
 */
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;
using Welririx.Core.ConfigurationNew.Derived.BatchProcessing;
using Xunit;

namespace Welririx.Tests
{
    /// <summary>TaskHelper's lookups in the shipped BATCHPROCESSING configuration.</summary>
    [Collection("web")]
    public class TaskHelperTests
    {
        [Fact]
        public void LookupsByNameHonourTheLicenceWhileLookupsByMonikerAndPatternDoNot()
        {
            TaskConfigElement task;
            // The lower-case name still finds "Cleanup Archive", so the match ignores case.
            Assert.True(TaskHelper.GetTaskWithName("cleanup archive", out task, AccessUser.Current));
            Assert.Equal(2, task.TaskType);
            Assert.False(TaskHelper.GetTaskWithName("Licensed Export", out task, AccessUser.Current));
            Assert.NotNull(TaskHelper.GetTaskByName("Licensed Export"));
            Assert.Equal("Cleanup", TaskHelper.GetTaskByMoniker("welririx.examples.cleanuptask").Name);
            Assert.Equal(new[] { "Welririx.Examples.CleanupTask", "Welririx.Examples.CleanupArchiveTask" }, TaskHelper.GetTaskByWildCard("Cleanup%").ToArray());
            // The result is the moniker, a dot, then the task type:
            // "Welririx.Examples.CleanupArchiveTask" and "2".
            Assert.Equal("Welririx.Examples.CleanupArchiveTask.2", TaskHelper.GetTaskMonikerWithTaskType("Cleanup Archive", null, AccessUser.Current));
            // For a name the user may not use, this overload throws instead of returning a value.
            Assert.Throws<System.ArgumentException>(() => TaskHelper.GetTaskMonikerWithTaskType("Licensed Export", null, AccessUser.Current));
        }

        [Fact]
        public void TheConditionAppletMonikerIsRelativeToTheTaskNamespaceUnlessItIsFull()
        {
            Assert.Equal("Welririx.Examples.CleanupConditionApplet", TaskHelper.GetUccMoniker("Welririx.Examples.CleanupTask", "1", "Welririx.Examples"));
            Assert.Equal("Welririx.Examples.CleanupConditionApplet", TaskHelper.GetUccMoniker("Welririx.Examples.CleanupArchiveTask", "2", "Other"));
            // Task type "4" has no condition applet here, so no moniker comes back.
            Assert.Null(TaskHelper.GetUccMoniker("Welririx.Examples.CleanupTask", "4", "Welririx.Examples"));
            // Looks up the task by name and user rather than by moniker and type.
            Assert.Equal("Welririx.Examples.CleanupConditionApplet", TaskHelper.GetUccMoniker("Cleanup", null, AccessUser.Current));
        }
    }
}
