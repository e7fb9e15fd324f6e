/*
 * Does the same job as CommonTask, but per instance: each object owns its own queue, lock and
 * background loop. Actions added to one instance therefore run one at a time in order, unaffected
 * by other instances. The constructor creates the queue and then starts the loop. The loop keeps
 * taking actions through Pop and running them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SmartPhoneBoxApp.Common
{
    public class CommonTaskNew
    {
        /// <summary>
        /// 任务队列
        /// </summary>
        Queue<Action> ActionList;

        /// <summary>
        /// 锁
        /// </summary>
        Object AddLock = new object();

        public CommonTaskNew()
        {
            if (ActionList == null)
            {
                ActionList = new Queue<Action>();
            }
            // The queue must exist before the loop starts, because Pop reads it straight away.
            StartTask();
        }

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="actionModel"></param>
        public void AddTask(Action actionModel)
        {
            Monitor.Enter(AddLock);
            ActionList.Enqueue(actionModel);
            // Without this pulse, a worker already waiting in Pop would not see the new action.
            Monitor.Pulse(AddLock);
            Monitor.Exit(AddLock);
        }

        /// <summary>
        /// 启动一个任务线程
        /// </summary>
        private void StartTask()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    var Task = Pop();
                    try
                    {
                        // Any exception is caught and dropped, so one failing action does not end
                        // this instance's loop.
                        Task();
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <returns></returns>
        private Action Pop()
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
                    // While waiting, the lock is released so AddTask can enqueue; it is held again
                    // when Wait returns.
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
