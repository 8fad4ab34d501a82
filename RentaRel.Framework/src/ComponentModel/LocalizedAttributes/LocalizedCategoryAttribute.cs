/*
 * Category attribute that takes its category text from the resources of a given type, using the
 * constructor's key as the resource name. All instances share one ResourceManager per resource
 * type through a static cache.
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
    public sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        #region Private Fields
        private static ConcurrentDictionary<Type, ResourceManager> Sm_resourceManagers = new ConcurrentDictionary<Type, ResourceManager>();

        private ResourceManager m_resourceManager;
        #endregion

        public LocalizedCategoryAttribute(string a_strResourceKey, Type a_resourceType)
            : base(a_strResourceKey)
        {
            // Under a race GetOrAdd may run the factory more than once, but it stores and returns
            // only one manager.
            m_resourceManager = Sm_resourceManagers.GetOrAdd(a_resourceType,
                                                             r => new ResourceManager(r));
        }

        protected override string GetLocalizedString(string a_strResourceKey)
        {
            // CategoryAttribute passes the key here. A null result, which GetString returns for a
            // missing name, leaves the key itself as the category.
            return m_resourceManager.GetString(a_strResourceKey);
        }
    }
}
