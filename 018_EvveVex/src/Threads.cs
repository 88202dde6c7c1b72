using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Common
{
    /// <summary>
    /// A background thread that runs the actions given to Invoke one after another.
    /// </summary>
    public class StepThread
    {
        public readonly string Name;
        protected readonly Thread Thread;
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly AutoResetEvent _wake = new AutoResetEvent(false);
        private volatile bool _exit;
        private volatile bool _running;

        public StepThread(string name = null, ThreadPriority priority = ThreadPriority.Normal)
        {
            Name = name;
            Thread = new Thread(Loop) { Name = name, Priority = priority, IsBackground = true };
        }

        // Runs on the thread before its first action
        protected virtual void LoopStarted()
        {
        }

        // False once the thread exits. The first action starts the thread, so a derived class
        // is made in full before LoopStarted runs.
        public bool Invoke(Action action)
        {
            lock (_queue)
            {
                if (_exit)
                    return false;
                _queue.Enqueue(action);
                if (Thread.ThreadState.HasFlag(ThreadState.Unstarted))
                    Thread.Start();
            }
            _wake.Set();
            return true;
        }

        // An action runs or waits
        public bool IsBusy
        {
            get
            {
                lock (_queue)
                    return _running || _queue.Count > 0;
            }
        }

        // Drops the actions that wait
        public void Clear()
        {
            lock (_queue)
                _queue.Clear();
        }

        public void Exit()
        {
            _exit = true;
            _wake.Set();
        }

        private void Loop()
        {
            LoopStarted();
            while (!_exit)
            {
                Action action;
                lock (_queue)
                {
                    action = _queue.Count > 0 ? _queue.Dequeue() : null;
                    _running = action != null;
                }
                if (action == null)
                    _wake.WaitOne();
                else
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("Thread " + Name + ": " + e.Message);
                    }
                    lock (_queue)
                        _running = false;
                }
            }
        }
    }

    /// <summary>
    /// Runs calls on its thread and hands each result to the thread that made it (the UI) as a
    /// notification. A call that may be dropped replaces a waiting call of the same action, so
    /// only the last one runs.
    /// </summary>
    public class NotifyThread : StepThread
    {
        // A call is waiting, runs or has its notification pending
        public bool Busy;
        public DateTimeOffset LastCall;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly Dictionary<string, Pending> _droppable = new Dictionary<string, Pending>();

        private class Pending
        {
            public string Action;
            public Action Execute;
            public Action Notify;
        }

        public NotifyThread(string name = null, ThreadPriority priority = ThreadPriority.Normal)
            : base(name, priority)
        {
        }

        public void Call(string action, Action execute, Action notify, bool candrop)
        {
            Busy = true;
            LastCall = DateTimeOffset.Now;
            Pending call;
            lock (_droppable)
            {
                if (candrop && _droppable.TryGetValue(action, out call))
                {
                    call.Execute = execute;
                    call.Notify = notify;
                    return;
                }
                call = new Pending { Action = action, Execute = execute, Notify = notify };
                if (candrop)
                    _droppable[action] = call;
            }
            Invoke(() => Run(call));
        }

        private void Run(Pending call)
        {
            lock (_droppable)
            {
                Pending waiting;
                if (_droppable.TryGetValue(call.Action, out waiting) && waiting == call)
                    _droppable.Remove(call.Action);
            }
            Execute(call.Action, call.Execute);
            Post(() =>
            {
                Notify(call.Action, call.Notify);
                Busy = IsBusy;
            });
        }

        // On the thread that made the object, or here where it had no synchronization context
        protected void Post(Action action)
        {
            if (_context == null)
                action();
            else
                _context.Post(state => action(), null);
        }

        protected virtual void Execute(string action, Action execute)
        {
            if (execute != null)
                execute();
        }

        protected virtual void Notify(string action, Action notify)
        {
            if (notify != null)
                notify();
        }
    }

    /// <summary>
    /// A thread for one job: the derived class starts Thread, Execute runs on it, then Notify on the
    /// thread that made the object.
    /// </summary>
    public abstract class OnceNotifyThread
    {
        protected readonly Thread Thread;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        protected OnceNotifyThread(string name)
        {
            Thread = new Thread(Run) { Name = name, IsBackground = true };
        }

        protected abstract void Execute();

        protected abstract void Notify();

        private void Run()
        {
            Execute();
            if (_context == null)
                Notify();
            else
                _context.Post(state => Notify(), null);
        }
    }

    /// <summary>
    /// Waits on a thread for any of some named system events and then calls an action on the
    /// thread that made the object. A new Wait or Reset ends the wait before.
    /// </summary>
    public class WaitEventsThread
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly object _lock = new object();
        private ManualResetEvent _cancel;

        public void Wait(string[] names, Action action)
        {
            Reset();
            var handles = names.Where(n => n != null).Select(n => (WaitHandle)EventWaitHandle.OpenExisting(n)).ToList();
            var cancel = new ManualResetEvent(false);
            lock (_lock)
                _cancel = cancel;
            handles.Add(cancel);
            var thread = new Thread(() =>
            {
                int index = WaitHandle.WaitAny(handles.ToArray());
                handles.Take(handles.Count - 1).ToList().ForEach(h => h.Dispose());
                if (index == handles.Count - 1)
                    return;
                if (_context == null)
                    action();
                else
                    _context.Post(state => action(), null);
            }) { IsBackground = true, Name = "WaitEvents" };
            thread.Start();
        }

        public void Reset()
        {
            lock (_lock)
            {
                if (_cancel != null)
                    _cancel.Set();
                _cancel = null;
            }
        }

        public void Close()
        {
            Reset();
        }
    }
}
