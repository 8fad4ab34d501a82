/*
 * Class attribute listing script paths, each optionally tagged with the assembly that holds it, as
 * ordered ResourcePathItem entries.
 */
using System;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class JSFileAttribute : Attribute
    {
        private Collection<ResourcePathItem> m_colPath = new Collection<ResourcePathItem>();

        public JSFileAttribute(params string[] a_lstValues)
        {
            int m_nPosition = 0;

            string[] m_arrSeparators = new string[] { "?dll=", "&dll=" };
            // Each value splits at "?dll=" or "&dll=", so "js/a.js?dll=Lib" gives path js/a.js
            // with Assembly Lib. Position counts up from 0 in argument order.
            foreach (string m_strValue in a_lstValues)
            {
                string[] m_arrValues = m_strValue.Split(m_arrSeparators, StringSplitOptions.None);
                ResourcePathItem m_arrItem = new ResourcePathItem(m_arrValues[0]) { Position = m_nPosition++ };
                if (m_arrValues.Length > 1)
                    m_arrItem.Assembly = m_arrValues[1];
                m_colPath.Add(m_arrItem);
            }
        }

        public Collection<ResourcePathItem> Path
        {
            get { return m_colPath; }
        }
    }
}
