/*
 * Compile-time data provider, chosen by CanHandle per member, attributes and activity kind, that
 * emits IL getting or setting the member's data.
 */
using System.Reflection;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IDataProviderCT: IDataProvider
    {
        bool CanHandle(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity);
        void EmitGetData(IEmitGetDataContext a_ctx);
        void EmitSetData(IEmitSetDataContext a_ctx);
    }
}
