/*
 * Serializable event arguments for query-based navigation: a command name and a key that both
 * start as empty strings, plus a string-to-string parameter dictionary.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Web.Core.Navigation
{
    [Serializable]
    public class QueryArgNavigation : EventArgs
    {
        #region Member variables
        private string m_strCommandName = string.Empty;
        private string m_strKey = string.Empty;
        private Dictionary<string, string> m_dicParams = new Dictionary<string, string>();
        #endregion

        #region Properties

        /// <summary>
        /// There is no setter: the dictionary is created with the object, and callers add
        /// parameters to it in place.
        /// </summary>
        public Dictionary<string, string> Params {
            get { return m_dicParams; }
        }

        public string CommandName {
            get { return m_strCommandName; }
            set { m_strCommandName = value; }
        }

        public string Key {
            get { return m_strKey; }
            set { m_strKey = value; }
        }

        #endregion
    }
}
