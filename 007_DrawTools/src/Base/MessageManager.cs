/*
 * Runs a periodic background thread that raises Elapsed every interval, and holds a stack of
 * posted messages guarded by a spin flag. Start clears the stop flag, then creates and starts a
 * new thread. Stop sets the flag and waits two intervals for the loop to leave before aborting the
 * thread. PostMessage pushes onto the stack and GetNextMessage pops from it, so the most recently
 * posted message comes out first. SendMessage does not touch the stack; it raises SendEventElapsed
 * at once on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Base
{
    [ComVisible(false)]
    public class MessageManager
    {
        /// <summary>
        /// A stack, not a queue, so messages leave in reverse order of posting. 16 is only the
        /// starting capacity.
        /// </summary>
        private Stack<MessageBase> messages = new Stack<MessageBase>(16);

        public event TimerEventHandler Started;
        public event TimerEventHandler Elapsed;
        public event SendEventHandler SendEventElapsed;

        private System.TimeSpan time;
        /// <summary>
        /// 0 when free and 1 when held. Interlocked.Exchange takes the flag and reports in one step
        /// whether it was free.
        /// </summary>
        private int lockControl = 0;

        public bool IsActive
        {
            // False before Start and after the worker thread has ended.
            get { return (this.timerThread != null && this.timerThread.IsAlive); }
        }

        protected Thread timerThread = null;
        protected bool timerThreadAbort = false;

        public MessageManager(long milliseconds)
            : this(System.TimeSpan.FromMilliseconds(milliseconds))
        {

        }

        public MessageManager(System.TimeSpan time)
        {
            this.time = time;
        }
        #region methods
        public virtual void Stop()
        {
            if (this.timerThread != null)
            {
                // A foreground thread keeps the process running until it ends, so the thread is
                // switched to foreground while it is being stopped.
                if (this.timerThread.IsAlive && this.timerThread.IsBackground)
                    this.timerThread.IsBackground = false;
                try
                {
                    timerThreadAbort = true;
                    // The loop checks the flag once per interval, so two sleeps of one interval
                    // each give it time to see the flag and end on its own.
                    Thread.Sleep(this.time);
                    Thread.Sleep(this.time);
                    // Abort is called only when no abort has already been requested or completed.
                    if (this.timerThread.ThreadState != ThreadState.AbortRequested && this.timerThread.ThreadState != ThreadState.Aborted) 
                        this.timerThread.Abort();
                }
                catch (ThreadAbortException)
                {
                    // stop the timer
                }
            }
        }

        public virtual void CreateThread()
        {
            this.timerThread = new Thread(() =>
            {
                // Started and Elapsed are raised on this worker thread, not on the thread that
                // called Start.
                OnStarted(new EventArgs());
                while (true)
                {
                    try
                    {
                        if (!timerThreadAbort)
                        {
                            OnElapsed(new EventArgs());
                            Thread.Sleep(this.time);
                        }
                        else
                            break;
                    }
                    catch (ThreadAbortException)
                    {
                        // stop the timer
                        break;
                    }
                    catch 
                    {
                        // Any exception from an Elapsed handler also ends the loop, so one failing
                        // handler stops the timer for good.
                        break;
                    }
                }
            }
            );
            this.timerThread.IsBackground = true;
        }

        /// <summary>
        /// Start creates a new thread each time and clears timerThreadAbort, so a timer restarted
        /// after Stop runs again.
        /// </summary>
        public virtual void Start()
        {
            timerThreadAbort = false;
            this.CreateThread();
            // Runs at the lowest priority so the periodic work yields to other threads.
            this.timerThread.Priority = ThreadPriority.Lowest;
            timerThread.Start();
        }

        public virtual void SendMessage(int msgid, string args, int parentid)
        {
            if (SendEventElapsed != null)
                SendEventElapsed(this, new SendEventArgs(msgid, args, parentid));
        }

        public virtual void SendMessage(int msgid, int parentid)
        {
            if (SendEventElapsed != null)
                SendEventElapsed(this, new SendEventArgs(msgid, parentid));
        }

        public virtual void PostMessage(MessageBase message)
        {
            AddMessage(message);
        }

        public virtual MessageBase GetNextMessage(ref int cnt)
        {
            cnt = 0;
            MessageBase retValue = null;
            for (int i = 0; i < 10; i++)
            {
                // Makes up to 10 attempts 5 ms apart, about 50 ms in all. If the flag stays held,
                // it returns null with cnt 0, the same as for an empty stack.
                if (Interlocked.Exchange(ref lockControl, 1) == 0)
                {
                    if (messages.Count > 0)
                    {
                        // cnt is the count before the pop, so it includes the message returned:
                        // with 3 waiting, cnt is 3 and 2 remain.
                        cnt = messages.Count;
                        retValue = messages.Pop();
                    }
                    Interlocked.Exchange(ref lockControl, 0);
                    return retValue;
                }
                Thread.Sleep(5);
            }
            return retValue;
        }

        public virtual void ClearMessages()
        {
            // Like GetNextMessage, this gives up after 10 tries and leaves the messages in place.
            for (int i = 0; i < 10; i++)
            {
                if (Interlocked.Exchange(ref lockControl, 1) == 0)
                {
                    messages.Clear();
                    Interlocked.Exchange(ref lockControl, 0);
                    return;
                }
                Thread.Sleep(5);
            }
        }

        protected void OnStarted(EventArgs eventArgs)
        {
            if (Started != null)
                Started(this, eventArgs);
        }

        protected void OnElapsed(EventArgs eventArgs)
        {
            if (Elapsed != null)
                Elapsed(this, eventArgs);
        }

        protected void AddMessage(MessageBase message)
        {
            // Makes up to 20 tries 10 ms apart. When the flag stays held through all of them,
            // about 200 ms, the message is not added.
            for (int i = 0; i < 20; i++)
            {
                if (Interlocked.Exchange(ref lockControl, 1) == 0)
                {
                    messages.Push(message);
                    Interlocked.Exchange(ref lockControl, 0);
                    return;
                }
                Thread.Sleep(10);
            }
        }

        #endregion
    }

    [ComVisible(false)]
    public class SendEventArgs : System.EventArgs
    {
        /// <summary>
        /// Data stays null when the args are built without text.
        /// </summary>
        public readonly int Parent;
        public readonly int Number;
        public readonly string Data;

        public SendEventArgs(int num, int parent)
            : base()
        {
            Number = num;
            Parent = parent;
        }

        public SendEventArgs(int num, string args, int parent)
            : base()
        {
            Number = num;
            Data = args;
            Parent = parent;
        }
    }
}
