/*
 * Adds servers, tasks, schedules and sub-task links to the shared test database through each
 * component's Add, asserting success. It also builds the comma-separated tree node path that names
 * a task under a server.
 */
using System;
using Welririx.Core.BatchProcessing;
using Xunit;

namespace Welririx.Tests
{
    /// <summary>Puts servers, tasks and schedules into the test database through the module's components.</summary>
    public static class TestData
    {
        public static Server AddServer(string name)
        {
            // Six hex characters of a new GUID keep server names distinct across tests that share
            // one database.
            Server server = new Server { Name = name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6), Port = "9000", Path = "/batch" };
            Assert.True(server.Add().IsSuccess);
            return server;
        }

        public static Task AddTask(Server server, string name, BatchScheduleStatus status)
        {
            // Every task gets the same moniker and type "1" and an empty condition, so tests
            // differ only by name and schedule status.
            Task task = new Task { TaskName = name, Moniker = "Welririx.Examples.CleanupTask", TaskType = "1", Condition = "" };
            Assert.True(task.Add().IsSuccess);
            Schedule schedule = new Schedule { Task = task, ScheduleStatus = status };
            // The task is added first so that its key exists, and the schedule is tied to the
            // server only by key.
            schedule.Server.ServerKey = server.ServerKey;
            Assert.True(schedule.Add().IsSuccess);
            return task;
        }

        public static SubBatchTask AddSubTask(Task parent, Task child)
        {
            SubBatchTask link = new SubBatchTask { ParentKey = parent.TaskKey };
            link.ChildKey.TaskKey = child.TaskKey;
            Assert.True(link.Add().IsSuccess);
            return link;
        }

        public static string Node(Server server, params Task[] path)
        {
            // For example, server key 5 and tasks 7 then 9 give "Root,Servers,5,7,9".
            string node = "Root,Servers," + server.ServerKey;
            foreach (Task task in path)
                node += "," + task.TaskKey;
            return node;
        }
    }
}
