/*
 * Queues actions until SetAsReady is called, then runs each queued action once, and runs actions
 * registered after that at once on the calling thread. A shared lock guards the ready flag and the
 * queue. Once SetException has stored an error, every read of IsReady throws, so SetAsReady and
 * Register throw as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace RentaRel.archITekt.Sdo.Core.Utils
{
    internal class CallWhenReadyHandler
    {
        private readonly object _lock = new object();
        private readonly List<Action> _handlers = new List<Action>();
        private Exception _exception;

        public bool IsReady
        {
            get
            {
                if (_exception != null)
                {
                    throw new Exception("Exception during data load.", _exception);
                }
                return _isReady;
            }
            private set => _isReady = value;
        }

        public void SetAsReady()
        {
            List<Action> actions;
            lock (_lock)
            {
                if (IsReady)
                {
                    return;
                }
                IsReady = true;
                // The queue is copied and cleared under the lock and the actions run outside it,
                // so each queued action runs once and a slow action does not block Register.
                actions = _handlers.ToList();
                _handlers.Clear();
            }

            foreach (var action in actions)
            {
                action();
            }
        }

        public void Register(Action handler)
        {
            lock (_lock)
            {
                if (!IsReady)
                {
                    _handlers.Add(handler);
                    return;
                }
            }

            handler();
        }

        public void SetException(Exception exception)
        {
            _exception = exception;
        }

        private bool _isReady;
    }
}
