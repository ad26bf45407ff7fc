/*
 * Describes a subtitle request message and converts it to and from XML with XmlSerializer so
 * UdpHelper can send it as text. ToXml serializes the runtime type, while FromXml always reads a
 * Request. Malformed XML makes Deserialize throw InvalidOperationException, which callers catch.
 */
using System.IO;
using System.Xml.Serialization;
namespace Evravel.Subtitle
{
    public class Request
    {
        #region Properties

        public RequestType Type { get; set; }
        public string Title { get; set; }
        public string FileName { get; set;}
        public string FromAddress { get; set; }
        #endregion

        #region Public methods
        public string ToXml()
        {
            XmlSerializer serializer = new XmlSerializer(GetType());
            TextWriter writer = new StringWriter();
            serializer.Serialize(writer, this);
            writer.Flush();
            return writer.ToString();
        }
        
        public static Request FromXml(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Request));
            TextReader reader = new StringReader(xml);
            return (Request)serializer.Deserialize(reader);
        }
        #endregion

    }
}
