/*
 * Converts objects to and from XML with XmlSerializer, either as strings or as streams.
 * XmlWriteToFile and XmlLoadFromFile wrap the string serializer and the stream deserializer with
 * file streams.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace Xna.Common.Core.Serialization
{
    public static class SerializationHelper
    {
        public static string XmlSerialize<T>(T obj)
        {
            var stringBuilder = new StringBuilder();
            var xmlSerializer = new XmlSerializer(typeof(T));
            var writer = XmlWriter.Create(stringBuilder);
            xmlSerializer.Serialize(writer, obj);
            return stringBuilder.ToString();
        }

        public static T XmlDeserialize<T>(Stream stream) where T : new()
        {
            // Disposing the reader also closes the stream the caller passed in.
            using (TextReader reader = new StreamReader(stream))
            {
                var deserializer = new XmlSerializer(typeof(T));
                // DTD processing is prohibited and no resolver is set, so input containing a
                // DOCTYPE makes deserialization throw instead of loading external content.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var xmlReader = XmlReader.Create(reader, settings))
                {
                    return (T)deserializer.Deserialize(xmlReader);
                }
            }
        }

        public static void XmlWriteToFile<T>(T obj, string fullPath)
        {
            var xml = XmlSerialize(obj);
            // FileMode.Create replaces any existing file at the path.
            using (var fileStream = new FileStream(fullPath, FileMode.Create))
            {
                using (var writer = new StreamWriter(fileStream))
                {
                    writer.Write(xml);
                }
            }
        }

        public static T XmlLoadFromFile<T>(string fullPath) where T : new()
        {
            // FileMode.Open throws if the file does not exist.
            using (var stream = new FileStream(fullPath, FileMode.Open))
            {
                return XmlDeserialize<T>(stream);
            }
        }
    }
}
