using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RentaRel.Framework.ComponentModel.DynamicAttributes
{
    /// <summary>
    /// Special type descriptor implementation that processes dynamic attributes and calculates the selected set
    /// of surfaced attributes at design time.
    /// </summary>
    public class DynamicTypeDescriptor : ICustomTypeDescriptor
    {
        private ICustomTypeDescriptor _originalDescriptor;
        private object _instance;

        /// <summary>
        /// Constructor
        /// </summary>
        public DynamicTypeDescriptor()
        {
        }

        /// <summary>
        /// Instances are created through new() by the provider, so this stands in for a constructor
        /// and must be called before any other member.
        /// </summary>
        internal ICustomTypeDescriptor Initialize(ICustomTypeDescriptor originalDescriptor, object instance)
        {
            _originalDescriptor = originalDescriptor;
            _instance = instance;
            return this;
        }

        /// <summary>
        /// Gets a collection of type AttributeCollection of the original type descriptor.
        /// </summary>
        public virtual AttributeCollection GetAttributes()
        {
            return _originalDescriptor.GetAttributes();
        }

        /// <summary>
        /// Returns the class name of the type wrapped by the original descriptor.
        /// </summary>
        /// <returns>The class name of the type wrapped by the original descriptor.</returns>
        public virtual string GetClassName()
        {
            return _originalDescriptor.GetClassName();
        }

        /// <summary>
        /// Returns the component name of the type wrapped by the original descriptor.
        /// </summary>
        /// <returns>The component name of the type wrapped by the original descriptor.</returns>
        public virtual string GetComponentName()
        {
            return _originalDescriptor.GetComponentName();
        }

        /// <summary>
        /// Returns the converter of the type wrapped by the original descriptor.
        /// </summary>
        /// <returns>The converter of the type wrapped by the original descriptor.</returns>
        public virtual TypeConverter GetConverter()
        {
            return _originalDescriptor.GetConverter();
        }

        /// <summary>
        /// Gets the default event of the object the original descriptor describes.
        /// </summary>
        /// <returns>The default event of the object the original descriptor describes.</returns>
        public virtual EventDescriptor GetDefaultEvent()
        {
            return _originalDescriptor.GetDefaultEvent();
        }

        /// <summary>
        /// Gets the default property of the object the original descriptor describes.
        /// </summary>
        /// <returns>The default property of the object the original descriptor describes.</returns>
        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return _originalDescriptor.GetDefaultProperty();
        }

        /// <summary>
        /// Gets an editor of the given type of the object the original descriptor describes.
        /// </summary>
        /// <param name="editorBaseType">Type of the editor to retrieve.</param>
        /// <returns>An instance of the requested editor type, or a null reference if no editor of the requested type is available.</returns>
        public virtual object GetEditor(System.Type editorBaseType)
        {
            return _originalDescriptor.GetEditor(editorBaseType);
        }

        /// <summary>
        /// Gets the events of the object the original descriptor describes.
        /// </summary>
        /// <returns>The events of the object the original descriptor describes.</returns>
        public virtual EventDescriptorCollection GetEvents()
        {
            return _originalDescriptor.GetEvents();
        }

        /// <summary>
        /// Gets events array of the original type descriptor.
        /// </summary>
        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return _originalDescriptor.GetEvents(attributes);
        }

        /// <summary>
        /// Gets the properties of the object the original descriptor describes.
        /// </summary>
        /// <returns>The properties of the object the original descriptor describes.</returns>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            if (_instance == null)
            {
                // No instance to operate on, the original properties are returned.
                return _originalDescriptor.GetProperties();
            }

            // Dynamic attributes are evaluated against the instance each time the properties are
            // read.
            return GetPropertiesImpl(null);
        }

        /// <summary>
        /// Returns the properties of the type wrapped by this instance which pass the attribute filter.
        /// </summary>
        /// <param name="attributes">Array filter.</param>
        /// <returns>The properties of the object the original descriptor describes.</returns>
        public virtual PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            if (_instance == null)
            {
                // No instance to operate on, the original unfiltered properties are returned.
                return _originalDescriptor.GetProperties();
            }

            return GetPropertiesImpl(attributes);
        }

        /// <summary>
        /// Returns the property owner of the type wrapped by the current instance.
        /// </summary>
        /// <param name="pd">PropertyDescriptor to match.</param>
        public virtual System.Object GetPropertyOwner(PropertyDescriptor pd)
        {
            return _originalDescriptor.GetPropertyOwner(pd);
        }

        #region Private Methods

        private PropertyDescriptorCollection GetPropertiesImpl(Attribute[] attributes)
        {
            // The filter is not passed down. It is applied after dynamic attributes are evaluated,
            // so a hidden-by-default property can still be shown.
            var properties = _originalDescriptor.GetProperties();

            var filteredCollection = new List<PropertyDescriptor>(properties.Count);

            // Filter the descriptors of the standard description provider.
            foreach (PropertyDescriptor descriptor in properties)
            {
                //Container in the case of PropertyGrid will be the current object selected within the PropertyGrid
                var processed = new Dictionary<object, Attribute>();

                ProcessAttributes(_instance, descriptor, processed);

                var effective = new Dictionary<object, Attribute>();
                foreach (Attribute staticAttribute in descriptor.Attributes)
                    effective[staticAttribute.TypeId] = staticAttribute;
                foreach (var pair in processed)
                    effective[pair.Key] = pair.Value;

                if (ShouldHideMember(effective, attributes))
                    continue;

                // A property with no dynamic results is reused as is. Otherwise a copy is made
                // where the evaluated attributes replace those of the same TypeId.
                filteredCollection.Add(processed.Count == 0 ? descriptor : TypeDescriptor.CreateProperty(descriptor.ComponentType, descriptor, processed.Values.ToArray()));
            }

            return new PropertyDescriptorCollection(filteredCollection.ToArray());
        }

        /// <summary>
        /// Keyed by TypeId, so for the same attribute type a later result overrides an earlier one.
        /// </summary>
        protected virtual void ProcessAttributes(object instance, PropertyDescriptor descriptor, IDictionary<object, Attribute> attributes)
        {
            foreach (var attr in descriptor.Attributes)
            {
                var provider = attr as IDynamicAttributeProvider;

                if (provider == null)
                    continue;

                foreach (var result in provider.Evaluate(instance))
                    attributes[result.TypeId] = result;
            }
        }

        /// <summary>
        /// A null filter never hides anything. Any single filter that fails hides the member.
        /// </summary>
        private static bool ShouldHideMember(IDictionary<object, Attribute> attributes, Attribute[] filterAttributes)
        {
            if (filterAttributes == null)
                return false;

            var shouldRemove = false;

            foreach (var attribute in filterAttributes)
            {
                if (!ShouldHideMember(attributes, attribute))
                    continue;

                shouldRemove = true;
                break;
            }

            return shouldRemove;
        }

        private static bool ShouldHideMember(IDictionary<object, Attribute> attributes, Attribute filterAttribute)
        {
            Attribute attribute;

            // When no dynamic or static attribute exists for this attribute type, the member passes only if the
            // filter is the default, e.g. Browsable(true).
            if (!attributes.TryGetValue(filterAttribute.TypeId, out attribute))
                return !filterAttribute.IsDefaultAttribute();

            // Otherwise the evaluated attribute must equal the filter, e.g. a Browsable.No result
            // fails a Browsable.Yes filter.
            return !filterAttribute.Equals(attribute);
        }

        #endregion
    }
}
