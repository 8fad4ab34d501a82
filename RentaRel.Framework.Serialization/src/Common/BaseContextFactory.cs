/*
 * Sets up context factories in two stages. During code generation, a nested builder collects the
 * unique ids of the runtime serialization providers that the generated code will need. A concrete
 * builder's CreateFactory then turns them into a factory. The factory keeps those ids as a
 * read-only collection, along with the runtime plug-in repository, the extension container and the
 * method-level objects. Subclasses implement CreateContext to build a TContext from a stream
 * object and a class descriptor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.Repository;

namespace RentaRel.Framework.Serialization.Common
{
    public abstract class BaseContextFactory<TContext> where TContext : BaseContext
    {
        internal BaseContextFactory(
            IRunTimePlugInRepository a_runTimePlugInRepository,
            ReadOnlyCollection<int>  a_serializationProviderIds,
            IExtensionContainer     a_extensionContainer,
            IDictionary<String, Object> a_methodLevelObjects
        )
        {
            SerializationProviderIds    = a_serializationProviderIds;
            RunTimePlugInRepository     = a_runTimePlugInRepository;
            ExtensionContainer          = a_extensionContainer;
            MethodLevelObjects          = a_methodLevelObjects;
        }

        public abstract TContext CreateContext(Object a_stream, ClassDescriptor a_classDescriptor);

        protected ReadOnlyCollection<int> SerializationProviderIds { get; private set; }
        protected IRunTimePlugInRepository RunTimePlugInRepository { get; private set; }
        protected IExtensionContainer ExtensionContainer { get; private set; }
        protected IDictionary<String, Object> MethodLevelObjects { get; private set; }

        public abstract class BaseBuilder<TContextFactory> where TContextFactory : BaseContextFactory<TContext>
        {
            internal BaseBuilder(IRunTimePlugInRepository a_runTimePlugInRepository, IExtensionContainer a_extensionContainer, IDictionary<String, Object> a_methodLevelObjects)
            {
                // Starts empty. Each id's position in this list is the index that generated code
                // later loads to fetch the provider, so entries are only appended and never
                // reordered.
                SerializationProviderIds = new List<int>();
                RunTimePlugInRepository = a_runTimePlugInRepository;
                ExtensionContainer = a_extensionContainer;
                MethodLevelObjects = a_methodLevelObjects;
            }

            public abstract TContextFactory CreateFactory();

            protected IList<int> SerializationProviderIds { get; private set; }
            protected IRunTimePlugInRepository RunTimePlugInRepository { get; private set; }
            protected IExtensionContainer ExtensionContainer { get; private set; }
            protected IDictionary<String, Object> MethodLevelObjects { get; private set; }

            /// <summary>
            /// Returns the slot of a provider id and adds the id only the first time, so members
            /// that need the same provider share one slot. Example: with ids [5, 9], registering 9
            /// returns 1 and leaves the list unchanged, while registering 7 appends it and returns
            /// 2.
            /// </summary>
            public int RegisterRequiresSerializationProvider(int a_uniqueId)
            {
                // The lookup and append need a List<int>. The constructor creates one, and any
                // other IList<int> leads to the InvalidCastException below.
                List<int> l_serializationProviderIds = SerializationProviderIds as List<int>;

                if (l_serializationProviderIds != null)
                {
                    int l_idsIndex = l_serializationProviderIds.FindIndex(a_id => a_id == a_uniqueId);

                    if (l_idsIndex < 0)
                    {
                        int l_lastIndex = l_serializationProviderIds.Count;
                        l_serializationProviderIds.Add(a_uniqueId);
                        return l_lastIndex;
                    }

                    else
                    {
                        return l_idsIndex;
                    }
                }

                else
                {
                    throw new InvalidCastException("SerializationProviderIds nie jest typu List<int>.");
                }
            }
        }
    }
}
