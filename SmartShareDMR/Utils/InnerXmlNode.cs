using System.Xml;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// Reads a language-file entry: the text of the &lt;language&gt; element under a key element.
    /// </summary>
    class InnerXmlNode
    {
        public string GetXmlNodes(XmlNode keyNode)
        {
            XmlNode text = keyNode.SelectSingleNode("language");
            return text == null ? "" : text.InnerText;
        }
    }
}
