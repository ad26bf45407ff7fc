/*
 * Carries a request's status and a file value, and converts to and from XML text in the same way
 * as Request. UdpHelper.ReceiveResponse builds a Response with RequestResult set to Failed when
 * receiving or parsing fails.
 */
using System.IO;
using System.Xml.Serialization;

namespace Evravel.Subtitle
{

    public class Response
    {
        #region Properties
        public ResponseStatus RequestResult { get; set; }
        public string File { get; set; }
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

        public static Response FromXml(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Response));
            TextReader reader = new StringReader(xml);
            return (Response)serializer.Deserialize(reader);
        }
        #endregion

    }

}
