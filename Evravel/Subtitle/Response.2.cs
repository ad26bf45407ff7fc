/*
 * Converts a response holding a request status and a file string to and from XML text with
 * XmlSerializer; FromXml reverses ToXml.
 */
using System.IO;
using System.Xml.Serialization;

namespace Evravel.Subtitle{
    public class Response{
        public ResponseStatus RequestResult { get; set; }
        public string File { get; set; }

        public string ToXml()
        {
            var xmlSerializer = new XmlSerializer(GetType());
            TextWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, this);
            writer.Flush();
            return writer.ToString();
        }

        public static Response FromXml(string xml)
        {
            var xmlSerializer = new XmlSerializer(typeof(Response));
            TextReader reader = new StringReader(xml);
            // Throws InvalidOperationException when the text is not XML for a Response root
            // element.
            return (Response)xmlSerializer.Deserialize(reader);
        }
    }
}
