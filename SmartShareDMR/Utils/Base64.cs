using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SmartShareDMR.Control;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// Reads the DIDL-Lite metadata of a Play request.
    /// </summary>
    class Base64
    {
        /// <summary>
        /// One entry per item: the dc/upnp fields, and size, duration, resolution, bitrate and URL
        /// of its first res ("" where missing). For a video (type 3) dcSubtitle is the URL of a res
        /// with a text/smi, text/srt or text/sub protocolInfo, and stays null when there is none.
        /// </summary>
        public List<DNLA_MEATDATA> stringTitle_parsing(string didl, int type)
        {
            List<DNLA_MEATDATA> list = new List<DNLA_MEATDATA>();
            foreach (XElement item in XDocument.Parse(didl).Root.Elements().Where(e => e.Name.LocalName == "item"))
            {
                XElement res = Child(item, "res");
                DNLA_MEATDATA data = new DNLA_MEATDATA();
                data.dcTitle = Text(item, "title");
                data.dcGenre = Text(item, "genre");
                data.dcDate = Text(item, "date");
                data.dcActor = Text(item, "actor");
                data.dcCreator = Text(item, "creator");
                data.dcArtist = Text(item, "artist");
                data.dcAlbum = Text(item, "album");
                data.dcTracknum = Text(item, "originalTrackNumber");
                data.dcResolution = Attribute(res, "resolution");
                data.dcBitrate = Attribute(res, "bitrate");
                data.dcDuration = Attribute(res, "duration");
                data.dcFilesize = Attribute(res, "size");
                data.dcUrl = res == null ? "" : res.Value.Trim();
                if (type == 3)
                {
                    foreach (XElement sub in item.Elements().Where(e => e.Name.LocalName == "res"))
                    {
                        string protocolInfo = Attribute(sub, "protocolInfo");
                        if (protocolInfo.Contains(":text/smi") || protocolInfo.Contains(":text/srt") || protocolInfo.Contains(":text/sub"))
                            data.dcSubtitle = sub.Value.Trim();
                    }
                }
                list.Add(data);
            }
            return list;
        }

        private static XElement Child(XElement item, string name)
        {
            return item.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        private static string Text(XElement item, string name)
        {
            XElement child = Child(item, name);
            return child == null ? "" : child.Value;
        }

        private static string Attribute(XElement element, string name)
        {
            XAttribute attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? "" : attribute.Value;
        }
    }
}
