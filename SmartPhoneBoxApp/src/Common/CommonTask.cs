/*
 * Runs queued actions one at a time, in the order they were added, on a single background loop
 * that starts once, the first time the class is used. AddTask enqueues under a shared lock and
 * pulses the loop. Pop takes the next action, waiting on that same lock while the queue is empty.
 * Because the loop never ends, each action runs only after every earlier one has finished.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SmartPhoneBoxApp.Common
{
    public class CommonTask
    {
        /// <summary>
        /// Shared by all callers; read and changed only while AddLock is held.
        /// </summary>
        static Queue<Action> ActionList;
        static Object AddLock = new object();

        /// <summary>
        /// A static constructor runs once, so the whole process gets exactly one worker loop.
        /// </summary>
        static CommonTask()
        {
            if (ActionList == null)
            {
                ActionList = new Queue<Action>();
            }
            StartTask();
        }

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="actionModel"></param>
        public static void AddTask(Action actionModel)
        {
            Monitor.Enter(AddLock);
            ActionList.Enqueue(actionModel);
            // Pulse wakes the worker if it is blocked in Pop's Wait.
            Monitor.Pulse(AddLock);
            Monitor.Exit(AddLock);
        }

        /// <summary>
        /// 启动一个任务线程
        /// </summary>
        private static void StartTask()
        {
            // The loop occupies a pool task for good, blocking inside Pop while idle.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    var Task = Pop();
                    try
                    {
                        Task();
                    }
                    catch (Exception)
                    {
                        // A failing job must not stop the worker; later jobs still run.
                    }
                }
            });
        }

        private static Action Pop()
        {
            Monitor.Enter(AddLock);
            Action res = null;
            try
            {
                if (ActionList.Count > 0)
                {
                    res = ActionList.Dequeue();
                }
                else
                {
                    // Wait gives up the lock until AddTask pulses, then takes it back before
                    // Dequeue.
                    Monitor.Wait(AddLock);
                    res = ActionList.Dequeue();
                }
            }
            finally
            {
                Monitor.Exit(AddLock);
            }
            return res;
        }
    }    
}
