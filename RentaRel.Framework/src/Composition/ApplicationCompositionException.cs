/*
 * An exception whose message can list the loader exceptions of the composition catalog that
 * failed. Only the catalog constructor fills LoaderExceptions; the other constructors leave it
 * null, and the Message getter treats null like empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Runtime.Serialization;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Exceptions.Formatter;

namespace RentaRel.Framework.Composition
{
    /// <summary>
    /// Application composition exception class.
    /// </summary>
    [Serializable]
    public class ApplicationCompositionException : System.ApplicationException
    {
        public IEnumerable<Exception> LoaderExceptions { get; private set; }

        /// <summary>
        /// With message "X" and loader messages "a" and "b", this returns X, a line of 48 dashes,
        /// the header line, then "   a" and "   b" each on its own line.
        /// </summary>
        public override string Message
        {
            get
            {
                if (!(LoaderExceptions?.Any() ?? false))
                    return base.Message;

                return String.Format("{0}\r\n{1}\r\n" +
                    "Exception may be caused by the following loader exceptions:\r\n" +
                    "   {2}\r\n",
                    base.Message,
                    new String('-', 48),
                    String.Join("\r\n   ", LoaderExceptions.Select(e => e.Message)));
            }
        }


        public ApplicationCompositionException()
            : base()
        { }

        public ApplicationCompositionException(string a_message)
            : base(a_message)
        { }

        public ApplicationCompositionException(string a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        { }

        public ApplicationCompositionException(string a_message, Exception a_innerException, ComposablePartCatalog a_catalog)
            : base(a_message, a_innerException)
        {
            // Any catalog other than SafeDirectoryCatalog, including null, yields an empty
            // sequence, so Message falls back to the base text. ToArray takes a snapshot at
            // construction.
            LoaderExceptions = ((a_catalog as SafeDirectoryCatalog)?.LoaderExceptions.ToArray()) ?? Enumerable.Empty<Exception>();
        }

        /// <summary>
        /// Only the base state is restored, so LoaderExceptions stays null after deserialization.
        /// </summary>
        protected ApplicationCompositionException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        { }

        /// <summary>
        /// The formatter is disposed as soon as the text is produced.
        /// </summary>
        public override string ToString()
        {
            using (var formatter = new TextExceptionFormatter(this))
                return formatter.ToString();
        }
    }
}
