using System;
using System.ComponentModel;

namespace RentaRel.Framework.ComponentModel.DynamicAttributes
{
    ///<summary>
    ///Default implementation for a dynamic type description provider
    ///</summary>
    ///<typeparam name="TDynamicTypeDescriptor">Descriptor type</typeparam>
    public class DynamicTypeDescriptionProvider<TDynamicTypeDescriptor> : TypeDescriptionProvider where TDynamicTypeDescriptor : DynamicTypeDescriptor, new()
    {
        /// <summary>
        /// This is captured once, when the generic type is first used, and is the provider for
        /// object. It serves as the parent and the fallback.
        /// </summary>
        private static readonly TypeDescriptionProvider _defaultTypeProvider = TypeDescriptor.GetProvider(typeof(object));

        ///<summary>
        ///Constructor
        ///</summary>
        public DynamicTypeDescriptionProvider()
            : base(_defaultTypeProvider)
        {
            
        }

        ///<summary>
        ///When overridden in a derived class, returns a custom type descriptor for the specified type and object.
        ///</summary>
        ///
        ///<returns>
        ///An <see cref="T:System.ComponentModel.ICustomTypeDescriptor"/> that can provide property information for the object, or null if this provider cannot create a custom type descriptor for the object.
        ///</returns>
        ///
        ///<param name="objectType">The type of object for which to retrieve the type descriptor. </param><param name="instance">The instance of the type. Can be null if no instance was passed to the <see cref="T:System.ComponentModel.TypeDescriptor"/>. </param>
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // Without an instance, dynamic attributes cannot be evaluated, so the plain descriptor
            // is returned.
            if (instance == null)
            {
                // Called to retrieve a PropertyDescriptionCollection, no dynamic descriptor processing is required.
                return _defaultTypeProvider.GetTypeDescriptor(objectType);
            }

            // An instance that describes itself is wrapped directly; otherwise the parent provider
            // supplies the descriptor.
            var originalDescriptor = (instance as ICustomTypeDescriptor) ?? base.GetTypeDescriptor(objectType, instance);

            // A new descriptor is created on each call, so per-instance state is never shared.
            return new TDynamicTypeDescriptor().Initialize(originalDescriptor, instance);
        }
    }

    ///<summary>
    ///Convenience class
    ///</summary>
    public sealed class DynamicTypeDescriptionProvider : DynamicTypeDescriptionProvider<DynamicTypeDescriptor>
    {
    }
}
