/*
 * A process-wide singleton that brings the application up for a target in a fixed order
 * (configuration, then services, then components) and takes it down again.
 */
using System;
using RentaRel.Framework.Log;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.Framework.Composition
{
    /// <summary>
    /// Defines the manager which controls application intialization and termination.
    /// </summary>
    public sealed class ApplicationLifecycleManager
    {
        private static readonly ApplicationLifecycleManager Sm_instance = new ApplicationLifecycleManager();

        private ApplicationLifecycleManager()
        {
        }

        public static ApplicationLifecycleManager Instance => Sm_instance;

        private bool m_isInitialized;
        private volatile bool m_isConfigured;
        /// <summary>
        /// Initialize runs at most once until Teardown. The volatile flag gives a lock-free fast
        /// path once setup has finished. m_isInitialized is set before the steps run, so if any
        /// step throws, later calls return at once until Teardown clears both flags.
        /// </summary>
        public void Initialize(string a_target)
        {
            if (m_isConfigured)
                return;

            lock (Instance)
            {
                if (m_isInitialized)
                    return;

                m_isInitialized = true;
                ApplicationConfigurator.Initialize().Configure(a_target);

                ApplicationServicesManager.Configure(a_target);

                ApplicationComponentManager.InitializeComponents(a_target);
                m_isConfigured = true;
            }
        }

        /// <summary>
        /// Teardown does not take the lock; components are torn down before configuration is
        /// cleaned up, and only then are the flags reset.
        /// </summary>
        public void Teardown()
        {
            ApplicationComponentManager.TearDownComponents();
            ApplicationConfigurator.CleanUp();
            m_isConfigured = false;
            m_isInitialized = false;
        }
    }

    public sealed class TargetEventArgs : EventArgs
    {
        public string Target { get; private set; }

        public TargetEventArgs(string a_target)
        {
            Target = a_target;
        }
    }
}
