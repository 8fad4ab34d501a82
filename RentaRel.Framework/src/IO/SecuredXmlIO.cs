/*
 * Hooks into XmlSerializer so that objects wrapped in Wrapper<T> are written as plain XML,
 * skipped, signed with a hash attribute, or gzip-compressed and encrypted into a base64 text node.
 * The caller's GetKey callback is invoked once per wrapped element with a SerializationContext; it
 * chooses the action and supplies the EncryptDecrypt transform. The outer XmlReader or XmlWriter
 * must come from CreateReader or CreateWriter, because Wrapper's IXmlSerializable methods cast to
 * Reader and Writer to reach this object. The transform used for reading must undo the one used
 * for writing, for the key, the IV and the signature alike.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using RentaRel.Framework.ComponentModel;

namespace RentaRel.Framework.IO
{
    public class SecuredXmlIO
    {
        /// <summary>
        /// The callback fills WhatToDo on the context it receives, and for any action other than
        /// OpenText and Skip it must also set EncryptDecrypt.
        /// </summary>
        public delegate void GetKeyDelegate(SerializationContext a_context);

        /// <summary>
        /// Depth and LastName tell the callback which element is being handled; only one of
        /// CurrentReader and CurrentWriter is set, depending on direction.
        /// </summary>
        public class SerializationContext
        {
            /// <summary>
            /// Defaults to OpenText (0), so a callback that sets nothing leaves the contents as
            /// plain XML.
            /// </summary>
            public SecuredXmlIO.ActionEnum WhatToDo;
            /// <summary>
            /// When writing, this is applied to the random key and IV before they are stored, and
            /// to the hash when signing. When reading, it is applied to the stored values, and its
            /// output must equal the originals.
            /// </summary>
            public Func<byte[], byte[]> EncryptDecrypt;
            public readonly SecuredXmlIO.Reader CurrentReader;
            public readonly SecuredXmlIO.Writer CurrentWriter;
            private SerializationContext(int a_depth, XmlQualifiedName a_lastName)
            {
                this.Depth = a_depth;
                this.LastName = a_lastName;
            }
            internal SerializationContext(int a_aDepth, XmlQualifiedName a_aLastName, SecuredXmlIO.Reader a_reader)
                : this(a_aDepth, a_aLastName)
            {
                this.CurrentReader = a_reader;
            }
            internal SerializationContext(int a_aDepth, XmlQualifiedName a_aLastName, SecuredXmlIO.Writer a_writer)
                : this(a_aDepth, a_aLastName)
            {
                this.CurrentWriter = a_writer;
            }
            public int Depth { get; private set; }
            public XmlQualifiedName LastName { get; private set; }
        }

        public class Reader : XmlReaderWrapper<SecuredXmlIO>
        {
            internal Reader(XmlReader a_inner, SecuredXmlIO a_context) : base(a_inner, a_context) { }
        }

        public class Writer : XmlWriterWrapper<SecuredXmlIO>
        {
            internal Writer(XmlWriter a_inner, SecuredXmlIO a_context) : base(a_inner, a_context) { }
        }

        /// <summary>
        /// Values are compared with == throughout, so each is handled as one distinct mode rather
        /// than as combinable bits.
        /// </summary>
        [Flags]
        public enum ActionEnum
        {
            OpenText = 0,
            Skip = 1,
            CryptContents = 2,
            Sign = 3
        }

        /// <summary>
        /// Leaves the context untouched, so everything is written and read as open text.
        /// </summary>
        public static readonly GetKeyDelegate DummyGetKey = a_context => { };

        private static readonly Regex Sm_rgxWhitespace = new Regex(@"\s");

        /// <summary>
        /// Shared by all instances, hence the lock in GetSerializer.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> Sm_serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// The key joins the assembly-qualified names of the main and extra types with '|', so the
        /// same types in the same order reuse one serializer; with no extra types, the key ends in
        /// a single '|'.
        /// </summary>
        private static XmlSerializer GetSerializer(Type a_type, Type[] a_extraTypes)
        {
            string key = a_type.AssemblyQualifiedName + "|" +
                string.Join("|", a_extraTypes.Select(t => t.AssemblyQualifiedName).ToArray());
            lock (Sm_serializers)
            {
                XmlSerializer serializer;
                if (!Sm_serializers.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(a_type, a_extraTypes);
                    Sm_serializers[key] = serializer;
                }
                return serializer;
            }
        }

        public GetKeyDelegate GetKey;
        public readonly IServiceContainer Services = new DictionaryServiceContainer();

        public SecuredXmlIO()
        {
            // Default callback, so GetKey is not null after construction.
            this.GetKey = DummyGetKey;
        }
        /// <summary>
        /// Wrapper.ReadXml expects to receive a Reader like this one; a plain reader makes its cast
        /// fail.
        /// </summary>
        public XmlReader CreateReader(XmlReader a_innerReader)
        {
            return new Reader(a_innerReader, this);
        }
        public XmlWriter CreateWriter(XmlWriter a_innerWriter)
        {
            return new Writer(a_innerWriter, this);
        }

        /// <summary>
        /// When this is null, a fresh XmlSerializer is built on each call; serializers are cached
        /// by type only when it is set.
        /// </summary>
        public Type[] ExtraSerializationTypes { get; set; }

        private void Serialize<TContent>(Writer a_writer, TContent a_content)
        {
            // Depth and last name come from the writer's element stack at the moment the wrapper
            // element is open.
            SerializationContext serializationCtx = new SerializationContext(a_writer.ElementsStack.Count, a_writer.ElementsStack.Last(), a_writer);
            // The callback decides before anything is serialized, so Skip leaves the wrapper
            // element empty.
            this.GetKey(serializationCtx);
            if (serializationCtx.WhatToDo == ActionEnum.Skip)
                return;
            XmlSerializer xmlSerializer = (this.ExtraSerializationTypes == null) ?
                new XmlSerializer(typeof(TContent)) : GetSerializer(typeof(TContent), this.ExtraSerializationTypes);
            //
            // Serializujemy do napisu. Generalnie ma tak być już zawsze
            //
            StringBuilder strContents = new StringBuilder();
            // A clone keeps the outer writer's settings unchanged. The declaration is omitted
            // because the result is embedded inside an element, and CloseOutput closes the
            // StringWriter together with the nested writer.
            XmlWriterSettings nestedWriterSettings = a_writer.Settings.Clone();
            nestedWriterSettings.OmitXmlDeclaration = true;
            nestedWriterSettings.CloseOutput = true;
            if (nestedWriterSettings.Indent)
            {
                // Appends one IndentChars per open element to the line break so nested lines line
                // up with the outer document: at depth 2, with "\n" and two-space indents, each
                // line break becomes "\n" plus four spaces.
                for (int i = 0; i < a_writer.ElementsStack.Count; ++i)
                    nestedWriterSettings.NewLineChars += nestedWriterSettings.IndentChars;
            }
            var extraXmlns = new XmlSerializerNamespaces();
            extraXmlns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            extraXmlns.Add("xs", "http://www.w3.org/2001/XMLSchema");
            // The nested writer is itself a Writer bound to this object, so Wrapper<T> members
            // inside the content are handled recursively, each with its own GetKey call.
            using (XmlWriter nestedXml = new Writer(
                XmlWriter.Create(new StringWriter(strContents), nestedWriterSettings),
                this))
            {
                xmlSerializer.Serialize(nestedXml, a_content, extraXmlns);
            }
            // Drops whatever the nested writer emitted before the first tag, so only element
            // markup is embedded.
            int cutoff = strContents.ToString().IndexOf("<");
            strContents.Remove(0, cutoff);
            // The key check comes after serialization but before any crypto step.
            if (serializationCtx.WhatToDo != ActionEnum.OpenText &&
                serializationCtx.WhatToDo != ActionEnum.Skip &&
                serializationCtx.EncryptDecrypt == null)
                throw new InvalidOperationException("Do szyfrowania / podpisywania jest potrzebny klucz.");
            if (serializationCtx.WhatToDo == ActionEnum.CryptContents)
            {
                byte[] contentBytes = Encoding.UTF8.GetBytes(strContents.ToString());
                // A new provider generates a fresh random key and IV for each wrapped element.
                RijndaelManaged provider = new RijndaelManaged();
                provider.Padding = PaddingMode.ISO10126;
                MemoryStream memoryStream = new MemoryStream();
                // Data flows through the compressor, then the encryptor, then into memory.
                // Disposing in this nested order flushes the gzip trailer before the final cipher
                // block, and ToArray still works on the closed MemoryStream.
                using (var encryptor = new CryptoStream(memoryStream, provider.CreateEncryptor(), CryptoStreamMode.Write))
                    using (var compressor = new GZipStream(encryptor, CompressionMode.Compress))
                        compressor.Write(contentBytes, 0, contentBytes.Length);
                contentBytes = memoryStream.ToArray();
                //
                // opakowanie treści:
                // INT klucza | klucz | INT wektora | wektor | tresciebinarne
                //
                byte[] key = serializationCtx.EncryptDecrypt(provider.Key);
                byte[] iv = serializationCtx.EncryptDecrypt(provider.IV);
                List<byte> data = new List<byte>();
                // Example: a 128-byte transformed key and a 16-byte transformed IV give 4 + 128 +
                // 4 + 16 header bytes before the ciphertext; ReadVarArray reads them back in this
                // order.
                data.AddRange(Int2Bits(key.Length));
                data.AddRange(key);
                data.AddRange(Int2Bits(iv.Length));
                data.AddRange(iv);
                data.AddRange(contentBytes);
                // The base64 text becomes the element's only content, and returning here skips the
                // layout whitespace written for the other modes.
                a_writer.WriteValue(Convert.ToBase64String(data.ToArray()));
                return;
            }
            else if (serializationCtx.WhatToDo == ActionEnum.Sign)
            {
                // The hash covers the fragment with all whitespace removed, so the indentation
                // added below does not change it.
                byte[] data = NormalizeXml(strContents.ToString());
                byte[] hash = SHA1.Create().ComputeHash(data);
                string strYinYang = Convert.ToBase64String(serializationCtx.EncryptDecrypt(hash));
                // The attribute has to be written before any content of the element, which is why
                // it comes before the raw XML.
                a_writer.WriteAttributeString("signature", strYinYang);
            }
            // Puts the fragment on its own line, indented two steps, then starts the closing tag's
            // line one step in; these strings are written even when Indent is off.
            a_writer.WriteString(a_writer.Settings.NewLineChars);
            a_writer.WriteString(a_writer.Settings.IndentChars);
            a_writer.WriteString(a_writer.Settings.IndentChars);
            a_writer.WriteRaw(strContents.ToString());
            a_writer.WriteString(a_writer.Settings.NewLineChars);
            a_writer.WriteString(a_writer.Settings.IndentChars);
        }

        private TContent Deserialize<TContent>(Reader a_reader)
        {
            // GetAttribute works only while the reader sits on the wrapper's start tag, before any
            // Read below moves it.
            string signed = a_reader.GetAttribute("signature"); // Nie przenosić! Rejestrujemy właściwie zaraz.
            int startDepth = a_reader.Depth;
            // The namespace is resolved from the element's prefix, giving the qualified name the
            // callback sees as LastName.
            XmlQualifiedName lastName = new XmlQualifiedName(a_reader.LocalName, a_reader.LookupNamespace(a_reader.Prefix));
            SerializationContext serializationCtx = new SerializationContext(a_reader.Depth, lastName, a_reader);
            this.GetKey(serializationCtx);
            // Unlike in writing, the key is checked before anything is read, so a missing
            // transform fails with the reader still on the start tag.
            if (serializationCtx.WhatToDo != ActionEnum.OpenText &&
                serializationCtx.WhatToDo != ActionEnum.Skip &&
                serializationCtx.EncryptDecrypt == null)
                throw new InvalidOperationException("Do szyfrowania / podpisywania jest potrzebny klucz.");
            if (serializationCtx.WhatToDo == ActionEnum.Skip)
            {
                // Skip moves past the whole element and its children, leaving the reader on the
                // next node.
                a_reader.Skip();
                return default(TContent);
            }
            XmlSerializer xmlSerializer = (ExtraSerializationTypes == null) ?
                new XmlSerializer(typeof(TContent)) : GetSerializer(typeof(TContent), ExtraSerializationTypes);
            if (serializationCtx.WhatToDo == ActionEnum.OpenText)
            {
                // An empty wrapper, as written when Content was null, is consumed and read as
                // default.
                if (a_reader.IsEmptyElement)
                {
                    a_reader.Read();
                    return default(TContent);
                }
                a_reader.Read();
                // Whitespace and other non-element nodes are passed over. Reaching the wrapper's
                // own end tag at startDepth means there was no child, so that end tag is consumed
                // and default is returned.
                while (a_reader.NodeType != XmlNodeType.Element)
                {
                    if (a_reader.Depth <= startDepth)
                    {
                        if (a_reader.NodeType == XmlNodeType.EndElement && a_reader.Depth == startDepth)
                            a_reader.Read();
                        return default(TContent);
                    }
                    a_reader.Read();
                }
                // Only the first child element is deserialized; ReadEndElement then expects the
                // wrapper's end tag, so a second child element makes it throw.
                object result = xmlSerializer.Deserialize(a_reader);
                a_reader.ReadEndElement();
                return (TContent)result;
            }
            else if (serializationCtx.WhatToDo == ActionEnum.Sign)
            {
                //
                // Weryfikacja podpisu. Wszystki wewnętrzne ignorujemy, poza pierwszym poziomem
                //
                string innerXml = a_reader.ReadInnerXml();
                // ReadInnerXml has already moved past the wrapper's end tag. The hash is compared
                // with the transformed signature attribute, and a missing attribute is treated as
                // an empty signature.
                var hash = SHA1.Create().ComputeHash(NormalizeXml(innerXml));
                byte[] signature = Convert.FromBase64String(signed ?? "");
                if (!serializationCtx.EncryptDecrypt(signature).SequenceEqual(hash))
                    throw new InvalidOperationException("Niezgodne podpisy XML w " + lastName);
                //
                // Czytamy treść
                //
                XmlReader inner = XmlReader.Create(new StringReader(innerXml));
                // The content is parsed from the verified string through a Reader bound to this
                // object, so nested wrappers are handled as well.
                return (TContent)xmlSerializer.Deserialize(new Reader(inner, this));
            }
            else if (serializationCtx.WhatToDo == ActionEnum.CryptContents)
            {
                //
                // Odczyt zawartości zaszyfrowanej, pakowanej GZIP-em
                //
                a_reader.Read();
                // The previous Read moved onto the text node; ReadContentAsString reads it up to
                // the wrapper's end tag.
                byte[] data = Convert.FromBase64String(a_reader.ReadContentAsString()); // Nieprzenośne do klienta!
                int offset = 0;
                // Key and IV are read in the order they were written, leaving offset at the start
                // of the ciphertext.
                byte[] encryptedKey = ReadVarArray(data, ref offset);
                byte[] encryptedIV = ReadVarArray(data, ref offset);
                //
                // dekrypcja parametrów, odczyt dekryptor, deserializacja
                //
                RijndaelManaged provider = new RijndaelManaged();
                provider.Padding = PaddingMode.ISO10126;
                // The transform must turn the stored values back into a key and IV of sizes the
                // provider accepts, otherwise these setters throw.
                provider.Key = serializationCtx.EncryptDecrypt(encryptedKey);
                provider.IV = serializationCtx.EncryptDecrypt(encryptedIV);
                string decryptedXml;
                // The ciphertext is the rest of the array after offset; decryption, then
                // decompression, then UTF-8 decoding reverse the order used when writing.
                using (var decryptor = new CryptoStream(new MemoryStream(data, offset, data.Length - offset, false),
                    provider.CreateDecryptor(), CryptoStreamMode.Read))
                    using (var uncompressor = new GZipStream(decryptor, CompressionMode.Decompress))
                        using (var reader = new StreamReader(uncompressor, Encoding.UTF8))
                            decryptedXml = reader.ReadToEnd();
                // Deserialized through a Reader bound to the same context, so nested wrappers
                // inside the decrypted XML are processed too.
                object result = xmlSerializer.Deserialize(new Reader(
                    XmlReader.Create(new StringReader(decryptedXml)), a_reader.Context));
                // Consumes the wrapper's end tag.
                a_reader.Read();
                return (TContent)result;
            }
            else
            {
                // Any other ActionEnum value is rejected.
                throw new NotImplementedException(serializationCtx.WhatToDo.ToString());
            }
        }

        private static byte[] NormalizeXml(string a_strXml)
        {
            // Example: "<a> x </a>" becomes "<a>x</a>"; the result is encoded as ASCII before
            // hashing.
            var normalized = Sm_rgxWhitespace.Replace(a_strXml, "");
            return Encoding.ASCII.GetBytes(normalized);
        }

        /// <summary>
        /// Each of the four bytes of a_int is XORed with a fixed constant, and bytes 1 to 3 are
        /// also XORed with encoded byte 0. Bits2Int undoes this by XORing the same values, so the
        /// pair round-trips any int.
        /// </summary>
        public static byte[] Int2Bits(int a_int)
        {
            byte[] result = new byte[4];
            result[0] = (byte)((a_int & 0x000000ff) ^ 172);
            result[1] = (byte)(result[0] ^ ((a_int & 0x0000ff00) >> 8) ^ 189);
            result[2] = (byte)(result[0] ^ ((a_int & 0x00ff0000) >> 16) ^ 55);
            result[3] = (byte)(result[0] ^ ((a_int & 0xff000000) >> 24) ^ 226);
            return result;
        }

        public static int Bits2Int(byte[] a_bits, int a_offset)
        {
            // A decoded top byte of 128 or more makes the result negative, and ReadVarArray
            // rejects negative lengths.
            return (a_bits[a_offset] ^ 172) +
                ((a_bits[a_offset + 1] ^ a_bits[a_offset] ^ 189) << 8) +
                ((a_bits[a_offset + 2] ^ a_bits[a_offset] ^ 55) << 16) +
                ((a_bits[a_offset + 3] ^ a_bits[a_offset] ^ 226) << 24);
        }

        private static byte[] ReadVarArray(byte[] a_arrInput, ref int a_arOffset)
        {
            // At least four bytes must remain for the length prefix.
            if (a_arOffset < 0 || a_arrInput.Length - a_arOffset < 4)
                throw new InvalidDataException("Nieprawidłowa długość danych.");
            int length = Bits2Int(new byte[]{
                    a_arrInput[a_arOffset],
                    a_arrInput[a_arOffset + 1],
                    a_arrInput[a_arOffset + 2],
                    a_arrInput[a_arOffset + 3]}, 0);
            // The decoded length must fit in what follows the prefix. Example: offset 0 and length
            // 16 copy bytes 4 to 19 and move the offset to 20.
            if (length < 0 || length > a_arrInput.Length - a_arOffset - 4)
                throw new InvalidDataException("Nieprawidłowa długość danych.");
            byte[] outputArray = new byte[length];
            Buffer.BlockCopy(a_arrInput, a_arOffset + 4, outputArray, 0, outputArray.Length);
            a_arOffset += 4 + outputArray.Length;
            return outputArray;
        }

        /// <summary>
        /// Opakowanie dla dowolnej klasy, aby ją zserializować XmlSecuredIO (bo niestety XmlSerializer trudno implementować).
        /// Jeżeli obiekt nie jest null, parametr nie może być null (sprawdzić przed wywołaniem)
        /// </summary>
        /// <typeparam name="TContent">wyjściowa klasa (wejściowa nie)</typeparam>
        public class Wrapper<TContent> : IXmlSerializable where TContent : class
        {
            public Wrapper(TContent a_content)
            {
                Content = a_content;
            }
            /// <summary>
            /// XmlSerializer needs a public parameterless constructor to create the wrapper when
            /// reading.
            /// </summary>
            public Wrapper() { }
            public TContent Content { get; private set; }
            #region IXmlSerializable Members

            public XmlSchema GetSchema()
            {
                return null;
            }

            public void ReadXml(XmlReader a_reader)
            {
                // Throws InvalidCastException unless the reader came from CreateReader or is a
                // nested Reader created during deserialization.
                Reader reader = (Reader)a_reader;
                this.Content = reader.Context.Deserialize<TContent>(reader);
            }

            public void WriteXml(XmlWriter a_writer)
            {
                // A null Content writes nothing, leaving an empty element that reading in OpenText
                // mode returns as default.
                if (this.Content == null)
                    return;
                // Casts the same way ReadXml does, so the writer must come from CreateWriter.
                Writer writer = (Writer)a_writer;
                writer.Context.Serialize(writer, this.Content);
            }
            #endregion
        }
    }
}
