using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Attribute.ServiceLayer.Utils
{
    /// <summary>
    /// Converts objects to and from UTF-8 XML strings with XmlSerializer.
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Metoda serializuje przekazany obiekt.
        /// </summary>
        /// <typeparam name="T">Typ obiektu do serializacji.</typeparam>
        /// <param name="source">Obiekt typu T.</param>
        /// <returns>Zserializowana instancja.</returns>
        public static string Serialize<T>(T source)
        {
            var memoryStream = new MemoryStream();
            var xml = new XmlSerializer(typeof(T));
            // The writer emits UTF-8 bytes, matching the decoding below, so the declaration and
            // the bytes agree.
            var writer = new System.Xml.XmlTextWriter(memoryStream, Encoding.UTF8);

            xml.Serialize(writer, source);

            // The string is decoded without stripping a byte order mark, should the writer have
            // emitted one.
            return UTF8ByteArrayToString(((MemoryStream)writer.BaseStream).ToArray());
        }

        /// <summary>
        /// Metoda deserializuje przekazany XML do obiektu.
        /// </summary>
        /// <typeparam name="T">Typ obiektu wynikowego.</typeparam>
        /// <param name="xml">Serializowany obiekt.</param>
        /// <returns>Obiekt typu T.</returns>
        public static T Deserialize<T>(string xml)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            // The string is encoded as UTF-8 to match Serialize, so a round trip yields the same
            // text.
            var memoryStream = new MemoryStream(StringToUTF8ByteArray(xml));

            return (T)xmlSerializer.Deserialize(memoryStream);
        }

        /// <summary>
        /// Metoda wykonuje próbę serializacji obiektu.
        /// </summary>
        /// <typeparam name="T">Typ obiektu do serializacji.</typeparam>
        /// <param name="source">Obiekt typu T.</param>
        /// <param name="result">Zserializowana instancja.</param>
        /// <returns>
        /// True w przypadku powodzenia serializacji. W przeciwnym wypadku false.
        /// </returns>
        public static bool TrySerialize<T>(T source, out string result)
        {
            var returnValue = true;
            try
            {
                result = Serialize(source);
            }
            catch
            {
                returnValue = false;
                result = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Metoda wykonuje próbę deserializacji obiektu.
        /// </summary>
        /// <typeparam name="T">Typ obiektu wynikowego.</typeparam>
        /// <param name="xml">Serializowany obiekt.</param>
        /// <param name="result">Obiekt typu T.</param>
        /// <returns>
        /// True w przypadku powodzenia deserializacji. W przeciwnym wypadku false.
        /// </returns>
        public static bool TryDeserialize<T>(string xml, out T result)
        {
            var returnValue = true;
            try
            {
                result = Deserialize<T>(xml);
            }
            catch
            {
                returnValue = false;
                result = default(T);
            }

            return returnValue;
        }

        private static string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return constructedString;
        }

        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
    }
}
