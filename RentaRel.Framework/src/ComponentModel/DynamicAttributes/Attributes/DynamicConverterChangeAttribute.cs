using System;
using System.ComponentModel;

namespace RentaRel.Framework.ComponentModel.DynamicAttributes.Attributes
{
    /// <summary>
    /// Dynamic converter switcher
    /// <remarks>Currently supports strings</remarks>
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DynamicConverterChangeAttribute : BaseDynamicAttribute
    {
        #region Private Data Members

        private Type m_newConverterType;
        private Type m_oldConverterType;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_property">Property to dynamically evaluate</param>
        /// <param name="a_tpNewConverterType">Converter to use when value is set</param>
        /// <param name="a_tpOldConverterType">Converter to use when value is NOT set</param>
        /// <remarks>
        /// Appropriate only for string based properties. Must specify string.Empty as default value.
        /// </remarks>
        public DynamicConverterChangeAttribute(string a_property, Type a_tpNewConverterType, Type a_tpOldConverterType)
            : base(a_property)
        {
            m_newConverterType = a_tpNewConverterType;
            m_oldConverterType = a_tpOldConverterType;
        }

        /// <summary>
        /// Only a non-empty string selects the new converter; null, empty and non-string values
        /// select the old one.
        /// </summary>
        protected override Attribute OnEvaluateComplete(object value)
        {
            Attribute newEditorAttribute = null;

            try
            {
                string _value = value as string;
                if (_value != null)
                {
                    if (!string.IsNullOrEmpty(_value))
                    {
                        // When property has a set value, assign new converter
                        newEditorAttribute = new TypeConverterAttribute(m_newConverterType);
                    }
                    else
                    {
                        // No value means the old (default) converter
                        newEditorAttribute = new TypeConverterAttribute(m_oldConverterType);
                    }
                }
                else
                {
                    // Non-string values use the old converter
                    newEditorAttribute = new TypeConverterAttribute(m_oldConverterType);
                }
            }
            catch
            {
                // Whatever happens, a converter attribute is always returned so the descriptor
                // never gets null.
                if (newEditorAttribute == null)
                    newEditorAttribute = new TypeConverterAttribute(m_oldConverterType);
            }
            return newEditorAttribute;
        }
    }
}
