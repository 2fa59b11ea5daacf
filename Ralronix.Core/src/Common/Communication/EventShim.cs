using System;
using System.Collections.Generic;
using System.Threading;

namespace Ralronix.Common.Communication
{
    /// <summary>
    /// Lets a remote object raise events into this process. The delegate handed to the remote
    /// event points at a shim, a MarshalByRefObject of this shared assembly, so the server only
    /// needs this assembly (not the subscriber's) to call back.
    /// </summary>
    public class EventShim : MarshalByRefObject
    {
        private EventHandler _target;
        private bool _catchErrors;

        private EventShim(EventHandler target, bool catchErrors)
        {
            _target = target;
            _catchErrors = catchErrors;
        }

        public static EventHandler Create(EventHandler target)
        {
            return Create(target, false);
        }

        /// <param name="catchErrors">When true an exception of the target stays here, so the remote
        /// raiser, which drops subscribers that throw, keeps this one.</param>
        public static EventHandler Create(EventHandler target, bool catchErrors)
        {
            return new EventHandler(new EventShim(target, catchErrors).Invoke);
        }

        public void Invoke(object sender, EventArgs e)
        {
            try
            {
                _target(sender, e);
            }
            catch
            {
                if (!_catchErrors)
                    throw;
            }
        }

        /// <summary>
        /// The shim lives as long as the subscription; its lease never runs out.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public static void RaiseEvent(ref EventHandler list, object sender, EventArgs e)
        {
            RaiseEvent(ref list, sender, e, false);
        }

        /// <summary>
        /// Calls each subscriber on its own and removes the ones that throw, which are taken to
        /// be dead remote subscribers.
        /// </summary>
        /// <param name="asynchronous">When true all subscribers are called at once, so a dead one
        /// does not hold up the others; the call still returns only when all are done.</param>
        public static void RaiseEvent(ref EventHandler list, object sender, EventArgs e, bool asynchronous)
        {
            EventHandler current = list;
            if (current == null)
                return;
            foreach (EventHandler failed in InvokeEach<EventHandler>(current, h => h(sender, e), asynchronous))
                list -= failed;
        }

        internal static List<D> InvokeEach<D>(Delegate list, Action<D> call, bool asynchronous) where D : class
        {
            List<D> failed = new List<D>();
            Delegate[] handlers = list.GetInvocationList();
            if (!asynchronous)
            {
                foreach (Delegate handler in handlers)
                {
                    try
                    {
                        call(handler as D);
                    }
                    catch
                    {
                        failed.Add(handler as D);
                    }
                }
                return failed;
            }

            using (CountdownEvent done = new CountdownEvent(handlers.Length))
            {
                foreach (Delegate handler in handlers)
                {
                    D each = handler as D;
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        try
                        {
                            call(each);
                        }
                        catch
                        {
                            lock (failed)
                                failed.Add(each);
                        }
                        finally
                        {
                            done.Signal();
                        }
                    });
                }
                done.Wait();
            }
            return failed;
        }
    }

    /// <summary>
    /// The same as <see cref="EventShim"/> for events with typed arguments.
    /// </summary>
    public class EventShim<T> : MarshalByRefObject where T : EventArgs
    {
        private EventHandler<T> _target;
        private bool _catchErrors;

        private EventShim(EventHandler<T> target, bool catchErrors)
        {
            _target = target;
            _catchErrors = catchErrors;
        }

        public static EventHandler<T> Create(EventHandler<T> target, bool catchErrors)
        {
            return new EventHandler<T>(new EventShim<T>(target, catchErrors).Invoke);
        }

        public void Invoke(object sender, T e)
        {
            try
            {
                _target(sender, e);
            }
            catch
            {
                if (!_catchErrors)
                    throw;
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public static void RaiseEvent(ref EventHandler<T> list, object sender, T e, bool asynchronous)
        {
            EventHandler<T> current = list;
            if (current == null)
                return;
            foreach (EventHandler<T> failed in EventShim.InvokeEach<EventHandler<T>>(current, h => h(sender, e), asynchronous))
                list -= failed;
        }
    }
}
