using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;

namespace RentaRel.Framework.Environment.Configuration
{
    /// <summary>
    /// Simple logger class to support logging during IoC bootstrapping.
    /// </summary>
    /// <remarks>
    /// If the registrations of the ILogger are ready, the BootstrappingLogger
    /// trace messages to all its listeners and notify callers that the ILogger
    /// is ready via standard Logger's OnReady event.  It is the job of the IBootstrapper
    /// to wire-up the ILogger listener.
    /// </remarks>
    public class BootstrappingLogger
    {
        private readonly List<LogEventArgs> m_initialMessages = new List<LogEventArgs>();
        /// <summary>
        /// Guards the handler list; m_lock2 separately guards the buffered messages.
        /// </summary>
        private readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim();
        private readonly ReaderWriterLockSlim m_lock2 = new ReaderWriterLockSlim();
        private readonly List<EventHandler<LogEventArgs>> m_eventHandler = new List<EventHandler<LogEventArgs>>();
        private readonly string m_traceLogPrefix;

        /// <summary>
        /// Constructor for a named logger.
        /// </summary>
        public BootstrappingLogger( string a_traceLogPrefix )
        {
            m_traceLogPrefix = a_traceLogPrefix;
        } // ctor

        /// <summary>
        /// Event notification of a bootstrapping log event.
        /// </summary>
        public event EventHandler<LogEventArgs> OnLog
        {
            add
            {
                // The handler is added before the buffer is copied, so messages logged after this
                // point go to it directly instead of being buffered.
                m_lock.EnterWriteLock();
                try
                {
                    m_eventHandler.Add(value);
                }
                finally
                {
                    m_lock.ExitWriteLock();
                }

                m_lock2.EnterReadLock();
                List<LogEventArgs> initialMessages;
                try
                {
                    initialMessages = m_initialMessages.ToList();
                }
                finally
                {
                    m_lock2.ExitReadLock();
                }

                // The buffered messages are replayed outside the lock, so a handler that logs
                // again cannot deadlock on m_lock2.
                foreach (var logEventArgs in initialMessages)
                {
                    value.Invoke(this, logEventArgs);
                }
            }
            // Removal matches on target and method and does not take m_lock, unlike add.
            remove => m_eventHandler.RemoveAll(h => h.Target == value.Target && h.Method == value.Method);
        } // OnLog
        
        /// <summary>
        /// Log actions to any registered listeners.
        /// </summary>
        /// <param name="a_severity">The severity of the log event.</param>
        /// <param name="a_message">The message to log.</param>
        /// <param name="a_params">(Optional) List of bind parameters for message.</param>
        public void Log( LogEventArgs.SeverityEn a_severity, string a_message, params object[] a_params )
        {
            // Formatting happens only when parameters are given, so a message that contains braces
            // and has no parameters is passed through unchanged.
            var logEvent = new LogEventArgs(
                a_severity,
                a_params == null || a_params.Length == 0
                    ? a_message
                    : string.Format(a_message, a_params));

            // Count is read without m_lock, so a handler being added at that moment can cause this
            // message to be both buffered and sent.
            if ( m_eventHandler.Count == 0 )
            {
                Trace.WriteLine(m_traceLogPrefix + " " + logEvent.Severity.ToString() + ": " + logEvent.Message);

                // need to remember during the time nothing is listening to this object we are logging
                m_lock2.EnterWriteLock();
                try
                {
                    // The buffer is never cleared, so every later subscriber receives all of the
                    // messages that were logged before any handler existed.
                    m_initialMessages.Add(logEvent);
                }
                finally
                {
                    m_lock2.ExitWriteLock();
                }
            }
            else
            {
                m_lock.EnterReadLock();
                List<EventHandler<LogEventArgs>> handlers;
                try
                {
                    // Handlers are invoked from a copy, outside the lock, so a handler can
                    // subscribe or unsubscribe during Log.
                    handlers = m_eventHandler.ToList();
                }
                finally
                {
                    m_lock.ExitReadLock();
                }

                foreach (EventHandler<LogEventArgs> h in handlers)
                {
                    h.Invoke(this, logEvent);
                }
            }
        } // Log
    } // BootstrappingLogger
}
