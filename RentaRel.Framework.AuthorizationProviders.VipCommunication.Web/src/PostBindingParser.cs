/*
 * Reads back the fields posted by PostBindingBuilder's form. The constructor takes every request
 * parameter whose name starts with PBB_, decodes its Base64 value with the given encoding
 * (Encoding.Default by default), and stores it under the name without the prefix. Data returns
 * that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Collections.Specialized;

namespace RentaRel.Framework.AuthorizationProviders.VipCommunication.Web
{
    public class PostBindingParser
    {
        Dictionary<string, string> m_data;

        public PostBindingParser(HttpContext a_context)
        {
            InitData(a_context.Request.Params, Encoding.Default);
        }
        public PostBindingParser(HttpContext a_context, Encoding a_encoding)
        {
            InitData(a_context.Request.Params, a_encoding);
        }
        void InitData(NameValueCollection a_params, Encoding a_encoding)
        {
            m_data = new Dictionary<string, string>();
            foreach (string l_key in a_params.AllKeys)
            {
                if (l_key != null && l_key.StartsWith("PBB_", StringComparison.CurrentCulture))
                {
                    // A value that is not valid Base64 makes FromBase64String throw, so one bad
                    // PBB_ field fails the whole constructor.
                    m_data.Add(l_key.Substring(4), a_encoding.GetString(Convert.FromBase64String(a_params[l_key])));
                }
            }
        }

        public Dictionary<String, String> Data
        {
            get
            {
                return m_data;
            }
        }
    }
}
