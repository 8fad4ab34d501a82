/*
 * Tracks registered components by address and drives their heartbeats from a periodically called
 * method. Each entry in _timers holds the time by which that component's next heartbeat is due,
 * and _components holds the matching ComponentInfo under the same key. The two dictionaries are
 * always changed together. SendHeartbeat does work at most once per configured interval. It uses
 * its two callbacks to send heartbeats or to report timed-out components, which it then drops.
 */
using System;
using System.Collections.Generic;

using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class HeartBeatService : IHeartBeatService
    {
        private readonly IComponentConfiguration _configuration;
        /// <summary>
        /// The next time SendHeartbeat does any work. It is advanced from its previous value rather
        /// than from now, so after a long gap several consecutive calls each do a round until it
        /// catches up.
        /// </summary>
        private DateTime _heartbeatAt;

        private readonly IDictionary<string, DateTime> _timers =
            new Dictionary<string, DateTime>();

        private readonly IDictionary<string, ComponentInfo> _components =
            new Dictionary<string, ComponentInfo>();

        public HeartBeatService(IComponentConfiguration a_configuration)
        {
            if (a_configuration == null)
                throw new ArgumentNullException("a_configuration");
            _configuration = a_configuration;
            _heartbeatAt = DateTime.UtcNow.AddSeconds(_configuration.HeartBeatInterval);
        }

        public void SendHeartbeat(Action<ComponentInfo> a_sendHb, Action<ComponentInfo> a_sendHbTimeout)
        {
            DateTime now = DateTime.UtcNow;
            if (now > _heartbeatAt)
            {
                var clientsToRemove = new List<string>();
                foreach (var kp in _timers)
                {
                    // Example: with an interval of 5 s, a liveness of 3 and a deadline at t,
                    // heartbeats are sent on rounds after t. Once now passes t+15s, the component
                    // is reported as timed out and removed.
                    if (kp.Value.AddSeconds(_configuration.HeartBeatInterval * _configuration.HeartBeatLivness) < now)
                    {
                        a_sendHbTimeout.Invoke(_components[kp.Key]);
                        clientsToRemove.Add(kp.Key);
                    }
                    else
                    {
                        if (kp.Value < now)
                        {
                            a_sendHb.Invoke(_components[kp.Key]);
                        }
                    }
                }

                // Removal happens in this separate loop because changing a Dictionary while
                // enumerating it throws.
                foreach (string id in clientsToRemove)
                {
                    _timers.Remove(id);
                    _components.Remove(id);
                }

                _heartbeatAt = _heartbeatAt.AddSeconds(_configuration.HeartBeatInterval);
            }
        }

        public void RegisterComponent(ComponentInfo componentInfo)
        {
            // A repeat registration of the same address only refreshes the deadline. The stored
            // ComponentInfo stays the first one registered.
            if (!_timers.ContainsKey(componentInfo.Address))
            {
                _timers.Add(componentInfo.Address, DateTime.UtcNow.AddSeconds(_configuration.HeartBeatInterval));
                _components.Add(componentInfo.Address, componentInfo);
            }
            else
                UpdateComponentTimer(componentInfo.Address);
        }

        public void UnregisterComponent(ComponentInfo componentInfo)
        {
            if (_timers.ContainsKey(componentInfo.Address))
            {
                _timers.Remove(componentInfo.Address);
                _components.Remove(componentInfo.Address);
            }
        }

        /// <summary>
        /// Returns false for an unknown address, without adding it.
        /// </summary>
        public bool UpdateComponentTimer(string componentAddress)
        {
            if (_timers.ContainsKey(componentAddress))
            {
                _timers[componentAddress] = DateTime.UtcNow.AddSeconds(_configuration.HeartBeatInterval);
                return true;
            }

            return false;
        }
    }
}
