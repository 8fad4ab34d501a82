using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using RentaRel.BusinessPlatform.Lists.Strategies;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
    /// <summary>
    /// Keeps one strategy and one config digest per page and web part, in a single item shared
    /// through the application cache.
    /// </summary>
    public class XmlConfigCache
    {
        private XmlConfigCacheItem m_xcciDate;

        /// <summary>
        /// All instances read and write the same cached item under this key, so a change made by
        /// one request is seen by the next.
        /// </summary>
        private const string STRATEGY_CACHE_KEY = "RentaRel.BusinessPlatform.Guts.Web.UI.ModularFilter.XmlConfigCache";

        public XmlConfigCache()
        {
            // The cache can drop the item at any time; a fresh empty item is then created and
            // every strategy is rebuilt on demand.
            m_xcciDate = (XmlConfigCacheItem)HttpContext.Current.Cache[STRATEGY_CACHE_KEY];

            if (m_xcciDate == null)
            {
                // init cache
                m_xcciDate = new XmlConfigCacheItem
                {
                    m_dictStrategies = new Dictionary<string, XmlConfigStrategy>(),
                    m_dictDigests = new Dictionary<string, string>()
                };

                HttpContext.Current.Cache.Insert(STRATEGY_CACHE_KEY, m_xcciDate);
            }
        }

        /// <summary>
        /// This is the way - the WebPart is directed by its configuration to retrieve the strategies belonging to it - a strategy cache
        /// </summary>
        /// <param name="a_strPageClientID">A page reference e.g. <see cref="System.Web.UI.Page.ClientID"/></param>
        /// <param name="a_strControllerClientID">The webpart id <see cref="System.Web.UI.WebControls.WebPart.ClientID"/>.</param>
        /// <param name="a_strXmlConfig">The configuration for this webpart.</param>
        /// <returns></returns>
        public XmlConfigStrategy GetCachedStrategy(string a_strPageClientID, string a_strControllerClientID, string a_strXmlConfig)
        {
            string strComputedDigest = null;
            // The key joins page and web part ids, e.g. "ctl00:wp1", so the same web part on two
            // pages gets two strategies.
            string strKey = string.Format("{0}:{1}", a_strPageClientID, a_strControllerClientID);

            lock (m_xcciDate)
            {
                if (m_xcciDate.m_dictStrategies.ContainsKey(strKey))
                {
                    // found strategy for this webpart
                    // need to test, if it has changed
                    strComputedDigest = m_xcciDate.m_dictDigests[strKey];

                    // TestDigest returns true only when the stored digest matches the digest of the
                    // new config; on a mismatch the strategy is rebuilt.
                    if (TestDigest(a_strXmlConfig, ref strComputedDigest))
                    {
                        // they are the same - return the strategy and go
                        return m_xcciDate.m_dictStrategies[strKey];
                    }
                }
            }

            // this is new strategy or the definition has been changed
            // create new strategy (computed hash already stored - no need to store it again)
            return CreateConfiguration(strKey, a_strXmlConfig);
        }

        /// <summary>
        /// Raised only on a cache miss in the two-argument overload, so the handler can supply the
        /// config XML through the event args.
        /// </summary>
        public event EventHandler<XmlStrategyConfigEventArgs> ReloadConfig;

        /// <summary>
        /// This is the legacy - after the page has ben loaded, the webpart will call attach strategy itself.
        /// This is its strategy - retrieve from the cache or its a new concept
        /// </summary>
        /// <param name="a_strPageClientID">A page reference e.g. <see cref="System.Web.UI.Page.ClientID"/></param>
        /// <param name="a_strControllerClientID">The webpart id <see cref="System.Web.UI.WebControls.WebPart.ClientID"/>.</param>
        /// <returns></returns>
        public XmlConfigStrategy GetCachedStrategy(string a_strPageClientID, string a_strControllerClientID)
        {
            // This overload never compares digests, so a config that changed after caching keeps
            // the old strategy until the key is missing.
            string strKey = string.Format("{0}:{1}", a_strPageClientID, a_strControllerClientID);

            // try get strategy from cache
            lock (m_xcciDate)
            {
                if (m_xcciDate.m_dictStrategies.ContainsKey(strKey))
                {
                    // found strategy for this webpart
                    // need to test, if it has changed
                    // we do not verify the config file
                    return m_xcciDate.m_dictStrategies[strKey];
                }
            }
            // get the definition of the strategy
            if (ReloadConfig != null)
            {
                XmlStrategyConfigEventArgs e = new XmlStrategyConfigEventArgs();

                ReloadConfig(this, e);

                // A handler that leaves XmlConfig null makes the method return null instead of
                // building a strategy.
                if (e.XmlConfig != null)
                {
                    // create the unique strategy object for a webpart
                    return CreateConfiguration(strKey, e.XmlConfig);
                }
            }

            // Also reached when no handler is attached.
            return null;
        }

        private XmlConfigStrategy CreateConfiguration(string strKey, string a_strXmlContent)
        {
            // Null makes TestDigest skip the comparison and only hand back the computed digest
            // through the ref parameter.
            string strComputedDigest = null;

            // compute the hash - null means recompute
            TestDigest(a_strXmlContent, ref strComputedDigest);

            XmlConfigStrategy xcs = XmlConfigStrategy.CreateInstance(a_strXmlContent);

            // The indexer overwrites an existing entry, so a rebuild for the same key replaces
            // both strategy and digest.
            lock (m_xcciDate)
            {
                m_xcciDate.m_dictStrategies[strKey] = xcs;
                m_xcciDate.m_dictDigests[strKey] = strComputedDigest;
            }

            return xcs;
        }

        /// <summary>
        /// Compute the digest (md5) of a text.
        /// </summary>
        /// <param name="a_strText">The source text</param>
        /// <param name="a_strComputedDigest">The expected value of a digest. If set to null, no verification is done, and the computed digest is returned.</param>
        /// <returns>True, if a_strComputedDigest is not null and equals to the computed digest for a_strText. False, if no verification has been done, or they are not equal. </returns>
        private static bool TestDigest(string a_strText, ref string a_strComputedDigest)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            MD5 md5 = MD5.Create();

            // The hash bytes are decoded as UTF-8 text; the result is only compared with itself,
            // never shown, so any stable string works.
            string strText = encoding.GetString(md5.ComputeHash(encoding.GetBytes(a_strText)));

            // With a null expected value the result is always false and the ref argument receives
            // the new digest.
            if (a_strComputedDigest == null || a_strComputedDigest != strText)
            {
                a_strComputedDigest = strText;
                return false;
            }

            return true;
        }

        private class XmlConfigCacheItem
        {
            public Dictionary<string, XmlConfigStrategy> m_dictStrategies;
            public Dictionary<string, string> m_dictDigests;
        }
    }

    public class XmlStrategyConfigEventArgs : EventArgs
    {
        public string XmlConfig { get; set; }
    }
}
