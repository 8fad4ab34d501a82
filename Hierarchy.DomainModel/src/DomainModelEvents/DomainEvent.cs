using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace DomainModelEvents
{
    /// <exclude />
    public sealed class DomainEvent
    {
        //////Event Callback
        // Use a separate variable to store just this domain event's callback
        private Action _messageAction;

        /// <summary>
        /// ThreadStatic on an instance field has no effect, so the list is shared by every thread
        /// using this instance.
        /// </summary>
        [ThreadStatic]
        private List<Action> _actions;

        private readonly object _sync = new object();

        public void SetCallback(Action callback)
        {
            _messageAction = callback;
        }

        /// <summary>
        /// Runs the single callback set by SetCallback on a thread-pool task and waits for it, so its
        /// message reaches the page before it renders; does nothing when no callback is set.
        /// </summary>
        public void RaiseMessage()
        {
            if (_messageAction != null)
            {
                // Preserve the culture/language settings of the calling thread
                CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;

                // The task thread does not inherit the caller's culture, so the captured values
                // are copied in before the callback runs.
                Task.Run(() =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUICulture;

                    // Invoke the callback within the new thread
                    _messageAction();
                }).Wait();
            }
        }

        //////Event handler registration

        private List<Action> actions => _actions ??= new List<Action>();

        /// <summary>
        /// Disposing the returned object removes the callback again; a callback added twice needs
        /// two disposals.
        /// </summary>
        public IDisposable Register(Action callback)
        {
            lock (_sync)
            {
                actions.Add(callback);
            }

            return new DomainEventRegistrationRemover(() => { lock (_sync) { actions.Remove(callback); } });
        }
        /// <summary>
        /// Runs the callbacks registered when the call starts synchronously and in order; callbacks
        /// registered or removed during the loop take effect on the next call.
        /// </summary>
        public void Raise()
        {
            Action[] snapshot;
            lock (_sync)
            {
                snapshot = actions.ToArray();
            }

            foreach (var action in snapshot)
            {
                action.Invoke();
            }
        }

        /// <exclude />
        private sealed class DomainEventRegistrationRemover : IDisposable
        {
            private readonly Action _callOnDispose;

            public DomainEventRegistrationRemover(Action toCall)
            {
                _callOnDispose = toCall;
            }
            public void Dispose()
            {
                _callOnDispose.DynamicInvoke();
            }
        }
    }
}
