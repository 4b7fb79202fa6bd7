// Stand-in for the batch manager service (Welririx.Core.BatchManager), the Windows service that runs tasks:
// in process, a queue per server (name, port, path): enqueue, halt, the entry of a schedule, the entries.
// It runs no task code itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welririx.Core.BatchManager.BatchTasks
{
    /// <summary>What the batch manager's clients see of one of its entries.</summary>
    public interface IBatchTaskProxy
    {
        int TaskID { get; }
        string CreatedBy { get; }
    }

    /// <summary>What the batch manager runs: the class of a task type.</summary>
    public interface IBatchTask
    {
        Result Execute(string condition);
    }

    public class BatchTaskProxy : IBatchTaskProxy
    {
        public int TaskID { get; set; }
        public string TaskName { get; set; }
        public int ScheduleKey { get; set; }
        public string Status { get; set; }
        public int QueuePosition { get; set; }
        public DateTime? Started { get; set; }
        public string RunningTime { get; set; }
        public DateTime? Completed { get; set; }
        public string LastInvocationStatus { get; set; }
        public string CreatedBy { get; set; }
    }
}

namespace Welririx.Core.BatchManager
{
    using Welririx.Core.BatchManager.BatchTasks;

    public static class BatchManagerService
    {
        private static readonly Dictionary<string, List<BatchTaskProxy>> queues = new Dictionary<string, List<BatchTaskProxy>>();

        private static List<BatchTaskProxy> Queue(string server)
        {
            List<BatchTaskProxy> queue;
            if (!queues.TryGetValue(server, out queue))
                queues[server] = queue = new List<BatchTaskProxy>();
            return queue;
        }

        public static void Enqueue(string server, BatchTaskProxy entry)
        {
            lock (queues)
            {
                List<BatchTaskProxy> queue = Queue(server);
                queue.Add(entry);
                entry.QueuePosition = queue.Count;
            }
        }

        /// <summary>Takes the schedule's entry out of the server's queue.</summary>
        public static bool Halt(string server, int scheduleKey)
        {
            lock (queues)
            {
                List<BatchTaskProxy> queue = Queue(server);
                bool halted = queue.RemoveAll(e => e.ScheduleKey == scheduleKey) > 0;
                for (int i = 0; i < queue.Count; i++) queue[i].QueuePosition = i + 1;
                return halted;
            }
        }

        public static BatchTaskProxy Find(string server, int scheduleKey)
        {
            lock (queues)
                return Queue(server).FirstOrDefault(e => e.ScheduleKey == scheduleKey);
        }

        public static IList<IBatchTaskProxy> Entries(string server)
        {
            lock (queues)
                return Queue(server).Cast<IBatchTaskProxy>().ToList();
        }
    }
}
