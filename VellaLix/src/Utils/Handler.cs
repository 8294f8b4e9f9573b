/*
 * Runs posted actions on one background thread, in order of due time. enqueue inserts each action
 * into a list sorted by due time and pulses the lock; run waits on that same lock until the head
 * item is due, removes it and runs it outside the lock. shutdown sets mQuit and clears the queue,
 * after which the thread returns and new posts are dropped with a warning.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;

namespace VellaLix.Utils
{
    /// <summary>
    /// A named worker thread that runs posted actions one after another, in the order of their due time.
    /// </summary>
    public class Handler
    {
        private static ILog log = LogManager.GetLogger(typeof(Handler).Name);

        private readonly object mLock = new object();
        /// <summary>
        /// Sorted by due time, earliest first; items with equal due times keep the order they were
        /// posted in.
        /// </summary>
        private readonly List<KeyValuePair<DateTime, Action>> mQueue = new List<KeyValuePair<DateTime, Action>>();
        private readonly Thread mThread;
        /// <summary>
        /// Read and written only under mLock; once set to true it is never reset.
        /// </summary>
        private bool mQuit = false;

        public Handler(string name)
        {
            mThread = new Thread(run);
            mThread.Name = name;
            // A background thread does not keep the process alive.
            mThread.IsBackground = true;
            mThread.Start();
        }

        public void postAction(Action action)
        {
            enqueue(action, 0);
        }

        public void postActionDelay(Action action, long delayMs)
        {
            enqueue(action, delayMs);
        }

        /// <summary>
        /// Runs the action on this thread and waits until it has run.
        /// </summary>
        public void sendAction(Action action)
        {
            // On the worker itself the action runs at once, because queuing it and waiting would
            // block the very thread that has to run it.
            if (Thread.CurrentThread == mThread)
            {
                action();
                return;
            }
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // The finally sets the event even if the action throws; run then logs the
                // exception and the caller is not told. After shutdown, enqueue returns false and
                // this call returns without running the action.
                if (enqueue(() => { try { action(); } finally { done.Set(); } }, 0))
                {
                    done.WaitOne();
                }
            }
        }

        public void shutdown()
        {
            lock (mLock)
            {
                mQuit = true;
                // Pending actions, delayed ones included, are discarded without running.
                mQueue.Clear();
                // Wakes the worker so it sees mQuit and returns; an action already running
                // finishes first.
                Monitor.Pulse(mLock);
            }
        }

        private bool enqueue(Action action, long delayMs)
        {
            // A negative delay counts as zero.
            DateTime due = DateTime.UtcNow.AddMilliseconds(Math.Max(0, delayMs));
            lock (mLock)
            {
                if (mQuit)
                {
                    log.Warn(mThread.Name + " is shut down, action dropped");
                    return false;
                }
                // Inserts after the last item due at or before this one. Example: with due times
                // 10, 20, 20, 30 and a new item due at 20, FindLastIndex gives 2 and index is 3,
                // so the new item goes after both 20s.
                int index = mQueue.FindLastIndex(item => item.Key <= due) + 1;
                mQueue.Insert(index, new KeyValuePair<DateTime, Action>(due, action));
                // Wakes the worker so it recomputes its wait, since a new earlier head can cut a
                // timed wait short.
                Monitor.Pulse(mLock);
            }
            return true;
        }

        private void run()
        {
            while (true)
            {
                Action action = null;
                lock (mLock)
                {
                    while (action == null)
                    {
                        if (mQuit)
                        {
                            return;
                        }
                        if (mQueue.Count == 0)
                        {
                            // Empty queue: sleeps until enqueue or shutdown pulses the lock.
                            Monitor.Wait(mLock);
                            continue;
                        }
                        TimeSpan wait = mQueue[0].Key - DateTime.UtcNow;
                        if (wait > TimeSpan.Zero)
                        {
                            // Timed wait until the head is due; after waking, the loop checks
                            // again because a pulse may have brought an earlier item or a quit.
                            Monitor.Wait(mLock, wait);
                            continue;
                        }
                        action = mQueue[0].Value;
                        mQueue.RemoveAt(0);
                    }
                }
                // Runs outside the lock so posting is not blocked while an action runs; an
                // exception is logged and the loop carries on.
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    log.Error(mThread.Name + " action failed", e);
                }
            }
        }
    }
}
