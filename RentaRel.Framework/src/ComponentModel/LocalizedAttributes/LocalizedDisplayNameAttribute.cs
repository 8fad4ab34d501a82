/*
 * Display-name attribute whose text is read from the resources of a given type, keyed by the
 * constructor's string. Instances share one ResourceManager per resource type through this class's
 * own static cache.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Resources;

namespace RentaRel.Framework.ComponentModel.LocalizedAttributes
{
    /// <summary>
    /// Attribute to use localization resource files
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        #region Private Data Members
        private static ConcurrentDictionary<Type, ResourceManager> Sm_resourceManagers = new ConcurrentDictionary<Type, ResourceManager>();

        private ResourceManager m_resourceManager;
        #endregion

        public override string DisplayName
        {
            get
            {
                // Looked up on every read in the current UI culture. A missing name gives null
                // rather than the key.
                return m_resourceManager.GetString(base.DisplayName);
            }
        }

        public LocalizedDisplayNameAttribute(string a_strResourceKey, Type a_resourceType)
            : base(a_strResourceKey)
        {
            m_resourceManager = Sm_resourceManagers.GetOrAdd(a_resourceType,
                                                             r => new ResourceManager(r));
        }
    }
}
