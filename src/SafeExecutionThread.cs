/*
 * Runs an action on a background thread and keeps its exceptions from escaping the thread. Run
 * logs each failure. It writes an exception dump only the first time a given prefix and message
 * pair is seen, using a static set shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QuaraRix.Shared
{
    public class SafeExecutionThread
    {
        private static HashSet<int> dumped = new HashSet<int>();
        private Thread t;
        private Action actionToRun;
        private String msgId;

        public SafeExecutionThread(Action action, String exceptionMessageID = null)
        {
            actionToRun = action;
            msgId = exceptionMessageID;
            // The thread calls Run with the stored ID, so that ID serves as the thread name and as
            // the log and dump prefix.
            t = new Thread(() => { this.Run(this.actionToRun, this.msgId); });
            if (exceptionMessageID != null)
            {
                t.Name = exceptionMessageID;
            }
            // A background thread does not keep the process alive after the foreground threads
            // have ended.
            t.IsBackground = true;
        }

        public Thread InnerThread
        {
            get { return t; }
        }

        public ThreadPriority Priority
        {
            get { return t.Priority; }
            set { t.Priority = value; }
        }

        public void Start()
        {
            t.Start();
        }

        public void Stop()
        {
            // Interrupt takes effect only when the action blocks in a wait, sleep or join, and Run
            // then catches ThreadInterruptedException.
            t.Interrupt();
        }

        public void Run(Action action, string messagePrefix = null)
        {
            try
            {
                action.Invoke();
            }
            catch (ThreadInterruptedException)
            {
                Console.Write("ThreadInterruptedException has been called forcibly.");
            }
            catch (Exception e)
            {
                if (!(e is ThreadAbortException))
                {
                    try
                    {
                        SCLogger.Log(LogLevel.Error, messagePrefix, "ERROR - exception: " + e.Message);
                        // The same prefix and message give the same hash, so repeated failures are
                        // logged every time but dumped once.
                        int hash = (messagePrefix + e.Message).GetHashCode();
                        bool firstDump;
                        lock (dumped)
                            firstDump = dumped.Add(hash);
                        if (firstDump)
                        {
                            SharedUtil.LoadAndSave.DumpException(e, messagePrefix);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
