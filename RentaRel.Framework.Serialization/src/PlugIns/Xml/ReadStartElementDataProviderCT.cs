/*
 * Claims members of the MemberInfoReadStartElement kind and emits nothing for them in either
 * direction. It reports them as not to be serialized and gives no compile-time serialized type.
 */
using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	public class ReadStartElementDataProviderCT : IDataProviderCT
    {
        #region IDataProvider Members

        public bool CanHandle(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
        {
            // Subclasses of MemberInfoReadStartElement match as well; the attribute provider and
            // the activity play no part.
            return a_memberInfoWrapper is MemberInfoReadStartElement;
        }

        public void EmitGetData(IEmitGetDataContext a_ctx)
        {
            
        }

        public void EmitSetData(IEmitSetDataContext a_ctx)
        {
            
        }

        #endregion

        #region IDataProviderCT Members

        public Boolean ShouldSerialize(MemberInfoWrapper a_memberInfoWrapper)
        {
            return false;
        }

        public Type CompileTimeGetSerializedType(MemberInfoWrapper a_serializedMember)
        {
            return null;
        }

        #endregion

        #region IPlugIn Members

        public void Init(IExtensionContainer a_extensionContainer)
        {
        }

        #endregion
    }
}
