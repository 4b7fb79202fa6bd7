// Stand-in for the batch manager service (Welririx.Core.BatchManager), the Windows service that runs tasks:
// what its clients see of an entry of its queue.
using System;

namespace Welririx.Core.BatchManager.BatchTasks
{
    public interface IBatchTaskProxy
    {
        int TaskID { get; }
        string CreatedBy { get; }
    }
}
