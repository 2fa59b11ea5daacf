/*
 * Defines an abstract unit of work that a controller runs through Execute, after SetParameters has
 * taken its string arguments. Subclasses report intermediate and final results through two events,
 * and changes to the handler lists are serialized by locking the instance.
 */
using System;
using System.Runtime.CompilerServices;


namespace Ralronix.CLR.Controller
{
    public abstract class Action
    {
        public abstract void Execute(ClrController controller);
        public abstract bool SetParameters(String[] substrs);

        private EventHandler<ActionDataEventArgs> fOnActionProgress;
        private EventHandler<ActionDataEventArgs> fOnActionComplete;

        public event EventHandler<ActionDataEventArgs> OnActionProgress
        {
            // Synchronized accessors lock on this instance, so concurrent subscribes and
            // unsubscribes cannot lose a handler while the delegate list is combined.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { fOnActionProgress += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { fOnActionProgress -= value; }
        }

        public event EventHandler<ActionDataEventArgs> OnActionComplete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { fOnActionComplete += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { fOnActionComplete -= value; }
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread in subscription order. With no
        /// subscribers, no event args are created.
        /// </summary>
        protected void FireEventProgress(ActionData result)
        {
            if (fOnActionProgress != null)
            {
                fOnActionProgress(this, new ActionDataEventArgs(result));
            }
        }

        /// <summary>
        /// Raises the completion event in the same way as progress.
        /// </summary>
        protected void FireEventDone(ActionData result)
        {
            if (fOnActionComplete != null)
            {
                fOnActionComplete(this, new ActionDataEventArgs(result));
            }
        }

    }
}
