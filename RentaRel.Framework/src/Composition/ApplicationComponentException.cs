/*
 * An exception type for failures while initializing or tearing down application components. It
 * adds no state of its own: every constructor passes its arguments straight to
 * ApplicationCompositionException.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Runtime.Serialization;
using RentaRel.Framework.Exceptions.Formatter;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.Framework.Composition
{
    [Serializable]
    public sealed class ApplicationComponentException : ApplicationCompositionException
    {
        public ApplicationComponentException()
            : base()
        { }

        public ApplicationComponentException(string a_message)
            : base(a_message)
        { }

        public ApplicationComponentException(string a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        { }

        /// <summary>
        /// Passing the composition catalog lets the base class collect that catalog's loader
        /// exceptions into the message.
        /// </summary>
        public ApplicationComponentException(string a_message, Exception a_innerException, ComposablePartCatalog a_catalog)
            : base(a_message, a_innerException, a_catalog)
        { }

        /// <summary>
        /// Used by runtime serialization to rebuild the exception.
        /// </summary>
        private ApplicationComponentException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        { }
    }
}
