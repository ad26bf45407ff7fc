using System;
using System.IO;
using System.Xml;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// The renderer's config.xml in the user's folder: &lt;config&gt; with &lt;DeviceName&gt; (the
    /// friendly name a controller sees) and &lt;DeviceGuid&gt; (its UDN), created when missing.
    /// The friendly name comes from the user's Info.xml (DeviceName, where the options write it).
    /// </summary>
    class config_func
    {
        private string folder;

        /// <param name="folder">The user's folder; null for systemIO.DmrplaylistApplicationDirectory.</param>
        public config_func(string folder = null)
        {
            this.folder = folder;
        }

        private string Folder
        {
            get { return folder ?? new systemIO().DmrplaylistApplicationDirectory; }
        }

        private static string Read(string file, string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            XmlNode node = doc.SelectSingleNode("//" + key);
            return node == null ? "" : node.InnerText;
        }

        private void Write(string name, string guid)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("config");
            doc.AppendChild(root);
            root.AppendChild(doc.CreateElement("DeviceName")).InnerText = name;
            root.AppendChild(doc.CreateElement("DeviceGuid")).InnerText = guid;
            doc.Save(Folder + "\\config.xml");
        }

        /// <summary>
        /// Creates config.xml with the friendly name from Info.xml (the machine name while the
        /// options have written none) and a new GUID.
        /// </summary>
        public void config_file_null()
        {
            string name = info_xml("DeviceName");
            Write(name == "" ? Environment.MachineName : name, Guid.NewGuid().ToString());
        }

        public string DeviceName(string key)
        {
            return Read(Folder + "\\config.xml", key);
        }

        public string DeviceGuid(string key)
        {
            return Read(Folder + "\\config.xml", key);
        }

        /// <summary>
        /// A value of the user's Info.xml; "" when the file or the value is missing.
        /// </summary>
        public string info_xml(string key)
        {
            return File.Exists(Folder + "\\Info.xml") ? Read(Folder + "\\Info.xml", key) : "";
        }

        /// <summary>
        /// Stores a changed friendly name; the GUID stays.
        /// </summary>
        public void option_pc_setup(string name)
        {
            Write(name, DeviceGuid("DeviceGuid"));
        }
    }
}
