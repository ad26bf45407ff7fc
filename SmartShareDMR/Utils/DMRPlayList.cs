using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// Reads the play list a controller hands over in the user's DMRPlayList.xml, as the options
    /// and the media browser write it: &lt;root&gt;&lt;path title size src&gt;subtitle&lt;/path&gt;,
    /// with duration, type (Video, Photo, Music), resolution, data, artist and author attributes
    /// where the writer has them ("" where not). No file gives an empty list.
    /// </summary>
    class DMRPlayList
    {
        private string folder;

        /// <param name="folder">The user's folder; null for systemIO.DmrplaylistApplicationDirectory.</param>
        public DMRPlayList(string folder = null)
        {
            this.folder = folder;
        }

        public List<DMRList> DMRPlayList_To()
        {
            List<DMRList> list = new List<DMRList>();
            string file = (folder ?? new systemIO().DmrplaylistApplicationDirectory) + "\\DMRPlayList.xml";
            if (!File.Exists(file))
                return list;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            foreach (XmlElement path in doc.SelectNodes("//root/path"))
            {
                DMRList item = new DMRList();
                item.title = path.GetAttribute("title");
                item.size = path.GetAttribute("size");
                item.src = path.GetAttribute("src");
                item.sub_smi = path.InnerText;
                item.duration = path.GetAttribute("duration");
                item.type = path.GetAttribute("type");
                item.resolution = path.GetAttribute("resolution");
                item.data = path.GetAttribute("data");
                item.artist = path.GetAttribute("artist");
                item.author = path.GetAttribute("author");
                list.Add(item);
            }
            return list;
        }

        // The list to append (702) and the list to replace the queue with (703).
        public List<DMRList> DMRPlayList_To_Add()
        {
            return DMRPlayList_To();
        }

        public List<DMRList> DMRPlayList_To_Mod()
        {
            return DMRPlayList_To();
        }
    }
}
