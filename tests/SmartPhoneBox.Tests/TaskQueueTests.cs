using SmartPhoneBoxApp.Common;

namespace SmartPhoneBox.Tests
{
    /// <summary>
    /// The app's job queues (the shared CommonTask, which also writes the log, and a device's own
    /// CommonTaskNew): a job that throws must not stop the jobs queued after it.
    /// </summary>
    public class TaskQueueTests
    {
        [Fact]
        public void CommonTask_RunsLaterJobsAfterAFailingOne()
        {
            using var done = new ManualResetEventSlim();
            CommonTask.AddTask(() => throw new InvalidOperationException("job fails"));
            CommonTask.AddTask(() => done.Set());
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void CommonTaskNew_RunsLaterJobsAfterAFailingOne()
        {
            using var done = new ManualResetEventSlim();
            var queue = new CommonTaskNew();
            queue.AddTask(() => throw new InvalidOperationException("job fails"));
            queue.AddTask(() => done.Set());
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
        }
    }
}
