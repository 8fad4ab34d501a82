/*
 * Raises typed events to handlers resolved through ObjectBuilder, first those for IEventHandler<T>
 * and then untyped IEventHandler ones, and finally to callbacks registered on the current thread.
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework;

namespace DomainModelEvents
{
    /// <exclude />
    public static class DomainEvent2
    {
        /// <summary>
        /// ThreadStatic gives each thread its own list, which the Actions getter creates on first
        /// use there; callbacks registered on one thread are not called by Raise on another.
        /// </summary>
        [ThreadStatic]
        private static List<Delegate> Sm_actions;

        private static List<Delegate> Actions
        {
            get { return Sm_actions ?? (Sm_actions = new List<Delegate>()); }
        }

        public static IDisposable Register<T>(Action<T> callback)
        {
            Actions.Add(callback);

            return new DomainEventRegistrationRemover(() => Actions.Remove(callback));
        }


        public static void Raise<T>(T a_eventArgs)
        {
            foreach (var ale in ObjectBuilder.GetAllInstances<IEventHandler<T>>())
                ale.Handle(a_eventArgs);

            foreach (var ale in ObjectBuilder.GetAllInstances<IEventHandler>())
                ale.Handle(a_eventArgs);

            // Count is read on every pass, so callbacks registered during the loop also run.
            for (int i = 0; i < Actions.Count; i++)
            {
                Action<T> action = Actions[i] as Action<T>;
                if (action != null)
                    action(a_eventArgs);
            }
        }

        /// <summary>
        /// When a_thow is true the exception is thrown and no handler sees it.
        /// </summary>
        public static void RaiseOrThrow<T>(bool a_thow, T a_eventArgs) where T : Exception
        {
            if (a_thow)
                throw a_eventArgs;

            Raise(a_eventArgs);
        }

        /// <exclude />
        private sealed class DomainEventRegistrationRemover : IDisposable
        {
            private readonly Action m_callOnDispose;

            public DomainEventRegistrationRemover(Action a_toCall)
            {
                m_callOnDispose = a_toCall;
            }
            public void Dispose()
            {
                m_callOnDispose();
            }
        }
    }
}
