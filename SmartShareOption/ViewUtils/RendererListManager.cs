/*
 * Keeps the per-user renderer list in DeviceList.xml and serves icon choices for those devices.
 * The file has a DMRList root holding one DMR element per device, matched by MacAddress and UID.
 * The singleton creates the file when it is constructed. RendererListCombine then merges entries
 * read from DmsACList.xml: it updates the name, URL and IP of known devices and adds unknown ones
 * through AddRendererItem. Every read and update loads the whole file into an XmlDocument, and
 * every update saves it back, so no device list is held in memory between calls. Icon lists are
 * rebuilt on each IconList access from an embedded IconList.xml plus image files in the user's
 * Icon folder.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

using System.Windows.Resources;
using System.Windows;


namespace SmartShareOption.ViewUtils
{
    public class RendererListManager
    {
        /// <summary>
        /// Created during type initialization. Instance field initializers, including the three
        /// paths below, run before the constructor body, so CreateRendererListXmlFile already sees
        /// DMRListXmlFileName.
        /// </summary>
        private static RendererListManager instance = new RendererListManager();

        /// <summary>
        /// These paths are fixed once, when the singleton is built, from the user directory and
        /// user name current at that moment; later changes are not picked up.
        /// </summary>
        private string iconFolder =
            SmartShareInfo.UserApplicationDirectory + string.Format("User\\{0}\\Icon\\", SmartShareInfo.UserName);

        public string DMRListXmlFileName = SmartShareInfo.UserApplicationDirectory + string.Format(@"User\{0}\DeviceList.xml", SmartShareInfo.UserName);

        /// <summary>
        /// Source of the entries merged by RendererListCombine. This class only reads it and never
        /// creates or writes it.
        /// </summary>
        public string RefDMRListXmlFileName = SmartShareInfo.UserApplicationDirectory + string.Format(@"User\{0}\DmsACList.xml", SmartShareInfo.UserName);

        /// <summary>
        /// Replaced with a new list on every IconList read, so it holds only the most recently
        /// rebuilt list.
        /// </summary>
        public List<IconData> iconList;


        public string IconFolder
        {
            get
            {
                // Creates the folder on demand so the GetFiles call in IconList never meets a
                // missing directory.
                if (!Directory.Exists(iconFolder))
                {
                    Directory.CreateDirectory(iconFolder);
                }

                return iconFolder;
            }
        }

        private RendererListManager()
        {
            CreateRendererListXmlFile();
        }

        public static RendererListManager Instance
        {
            get { return instance; }
        }

        #region XML 생성 및 처리
        
        /// <summary>
        /// DMR 목록 XML 파일을 최초로 생성한다.
        /// </summary>
        public void CreateRendererListXmlFile()
        {
            // Opening only tests that the file exists. A missing file alone falls into the catch,
            // which writes an empty DMRList.
            try
            {
                FileStream fStream = new FileStream(DMRListXmlFileName, FileMode.Open,
                                                    FileAccess.Read, FileShare.ReadWrite);
                fStream.Flush();
                fStream.Close();
            }
            catch (FileNotFoundException)
            {
                XmlTextWriter itw = null;
                itw = new XmlTextWriter(DMRListXmlFileName, Encoding.UTF8);
                itw.Formatting = Formatting.Indented;
                itw.WriteStartElement("DMRList");
                
                itw.WriteEndElement();
                itw.Flush();
                itw.Close();
            }
            // Runs whether the file already existed or was just written. Only
            // FileNotFoundException is handled above; other failures while opening the file
            // propagate out of this method and so out of the constructor.
            DMCStack.MediaServerAggregation.DMSSQLControl.UserAccount(DMRListXmlFileName);
        }

        /// <summary>
        /// Sets SharingStatus on every DMR whose MacAddress matches, without checking UID as the
        /// other Updata methods do. The value comes from bool.ToString(), so it is "True" or
        /// "False", which GetRendererItems parses back. Any failure, such as an unreadable file or
        /// a missing DMRList root, is swallowed and nothing is saved.
        /// </summary>
        public void UpdataDeviceStatus(DeviceItem item)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(DMRListXmlFileName);
                // Only DMR children directly under the DMRList root are selected, so the Name test
                // in the loop always holds.
                XmlNodeList nodeList = xd.SelectNodes("DMRList")[0].SelectNodes("DMR");

                foreach (XmlElement xe in nodeList)
                    if ((xe.Name == "DMR"))
                        #region Content 비교l
                        if (xe.GetAttribute("MacAddress") == item.MacAddress)
                        {
                            xe.SetAttribute("SharingStatus", item.SharingStatus.ToString());
                        }
                #endregion
                xd.Save(DMRListXmlFileName);
            }
            catch { }
        }
        
        /// <summary>
        /// Rewrites DeviceName on each DMR matching both MacAddress and UID. The document is saved
        /// even when nothing changed, and errors are swallowed.
        /// </summary>
        public void UpdataDeviceName(DeviceItem item)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(DMRListXmlFileName);
                XmlNodeList nodeList = xd.SelectNodes("DMRList")[0].SelectNodes("DMR");

                foreach (XmlElement xe in nodeList)
                    if ((xe.Name == "DMR"))
                        #region Content 비교l
                        if (xe.GetAttribute("MacAddress") == item.MacAddress && xe.GetAttribute("UID") == item.UID)
                        {

                            if (xe.GetAttribute("DeviceName") != item.DeviceName)
                            {
                                xe.SetAttribute("DeviceName", item.DeviceName);
                            }
                        }
                #endregion
                xd.Save(DMRListXmlFileName);
            }
            catch { }
        }
        
        /// <summary>
        /// Same matching rule as UpdataDeviceName, applied to the URL attribute.
        /// </summary>
        public void UpdataDeviceURL(DeviceItem item)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(DMRListXmlFileName);
                XmlNodeList nodeList = xd.SelectNodes("DMRList")[0].SelectNodes("DMR");

                foreach (XmlElement xe in nodeList)
                    if ((xe.Name == "DMR"))
                        #region Content 비교l
                        if (xe.GetAttribute("MacAddress") == item.MacAddress && xe.GetAttribute("UID") == item.UID)
                        {
                            if (xe.GetAttribute("URL") != item.URL)
                            {
                                xe.SetAttribute("URL", item.URL);
                            }
                        }
                #endregion
                xd.Save(DMRListXmlFileName);
            }
            catch { }
        }

        /// <summary>
        /// Same matching rule, applied to IPAddress. RendererListCombine calls these three methods
        /// separately, so one device with three changed fields costs three full load-and-save
        /// cycles.
        /// </summary>
        public void UpdataDeviceIpAddress(DeviceItem item)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(DMRListXmlFileName);
                XmlNodeList nodeList = xd.SelectNodes("DMRList")[0].SelectNodes("DMR");

                foreach (XmlElement xe in nodeList)
                    if ((xe.Name == "DMR"))
                        #region Content 비교l
                        if (xe.GetAttribute("MacAddress") == item.MacAddress && xe.GetAttribute("UID") == item.UID)
                        {
                            if (xe.GetAttribute("IPAddress") != item.IPAddress)
                            {
                                xe.SetAttribute("IPAddress", item.IPAddress);
                            }
                        }
                #endregion
                xd.Save(DMRListXmlFileName);
            }
            catch { }
        }

        public List<DeviceItem> GetRendererItems()
        {
            return GetRendererItems(DMRListXmlFileName);
        }
        public List<DeviceItem> RefGetRendererItems()
        {
            return GetRendererItems(RefDMRListXmlFileName);
        }
        /// <summary>
        /// A missing file gives an empty list, but load or parse errors are not caught and reach
        /// the caller. Attributes absent from an element come back as empty strings. SharingStatus
        /// is true only for the exact text "True"; "true" or an empty value gives false.
        /// </summary>
        private List<DeviceItem> GetRendererItems(string path)
        {
            if (!File.Exists(path))
                return new List<DeviceItem>();
            List<DeviceItem> l_aryResult = new List<DeviceItem>();

            XmlDocument xd = new XmlDocument();
            xd.Load(path);
            XmlNodeList nodeList = xd.SelectNodes("DMRList")[0].SelectNodes("DMR");

            foreach (XmlElement xe in nodeList)
                #region Content 비교l
                l_aryResult.Add(new DeviceItem(xe.GetAttribute("DeviceName"), xe.GetAttribute("UID"), (xe.GetAttribute("SharingStatus") == "True") ? true : false
                    , xe.GetAttribute("MacAddress"), xe.GetAttribute("ModelName"), xe.GetAttribute("DefaultIconName"), xe.GetAttribute("IPAddress")
                    , xe.GetAttribute("URL")));
            #endregion

            return l_aryResult;
        }
        #endregion

        #region Default 아이콘 설정

        /// <summary>
        /// Second-tier matcher. It runs substring tests on the lower-cased name in order, "sonos"
        /// before "dsm-210". A name matching neither returns "icon11", which callers treat as no
        /// match and use to fall through. A null name throws.
        /// </summary>
        public string GetEctIcon(string dName)
        {
            Match match = Regex.Match(dName.ToLower(), "sonos");
            if (match.Success)
                return "icon6";

            match = Regex.Match(dName.ToLower(), "dsm-210");
            if (match.Success)
                return "icon10";

            return "icon11";
        }

        /// <summary>
        /// First-tier matcher, tried before GetEctIcon. Checks run in order and the first hit wins,
        /// so a name containing both "tv" and "phone" gives "icon7". The "tv" test matches anywhere
        /// in the name: "Living Room TV" gives "icon7".
        /// </summary>
        public string GetDefaultIcon(string dName)
        {
            Match match = Regex.Match(dName.ToLower(), "windows media player");
            if (match.Success)
                return "icon1";

            // Requires more than four characters, so a name of exactly "LGPC" skips this branch,
            // while "LGPC-Den" gives "icon1".
            if ((dName.Length > 4) && (dName.Substring(0, 4).ToLower() == "lgpc"))
                return "icon1";

            match = Regex.Match(dName.ToLower(), "tv");
            if (match.Success)
                return "icon7";

            match = Regex.Match(dName.ToLower(), "phone");
            if (match.Success)
                return "icon8";


            return "icon11";


        }

        #endregion

        /// <summary>
        /// Each read rebuilds the list: the embedded entries from LoadIconData come first, then
        /// every image in IconFolder. Files found in the folder use their full path for both the
        /// normal and the hover icon, and their file name, extension included, as IconName. The
        /// extension test is case-insensitive, so "A.PNG" is accepted.
        /// </summary>
        public List<IconData> IconList
        {
            get
            {
                iconList = LoadIconData();

                DirectoryInfo di = new DirectoryInfo(IconFolder);

                foreach (FileInfo fileInfo in di.GetFiles())
                {
                    if ((fileInfo.Extension.ToLower() == ".jpg") || (fileInfo.Extension.ToLower() == ".gif") ||
                        (fileInfo.Extension.ToLower() == ".png") || (fileInfo.Extension.ToLower() == ".bmp")
                        || (fileInfo.Extension.ToLower() == ".ico"))
                    {
                        iconList.Add(new IconData()
                        {
                            IconFullPath = fileInfo.FullName,
                            OverIconFullPath = fileInfo.FullName,
                            IconName = fileInfo.Name
                        });

                    }
                }

                return iconList;
            }
        }

        /// <summary>
        /// Reads every Item element of the embedded IconList.xml at any depth, taking its Name,
        /// Icon and IconOver attributes; a missing attribute yields null. Any error is swallowed
        /// and the items read so far are returned, so a missing resource gives an empty list. The
        /// reader is closed in finally on every path.
        /// </summary>
        private List<IconData> LoadIconData()
        {
            XmlReader reader = null;
            List<IconData> list = new List<IconData>();
            try
            {
                StreamResourceInfo sri =
                    Application.GetResourceStream(
                        new Uri("pack://application:,,,/Resources/IconList.xml"));

                reader = new XmlTextReader(sri.Stream);

                while (reader.Read())
                    if (reader.NodeType == XmlNodeType.Element)
                        switch (reader.Name)
                        {
                            case ("Item"):
                                {
                                    list.Add(new IconData()
                                        {
                                            IconName = reader.GetAttribute("Name"),
                                            IconFullPath = reader.GetAttribute("Icon"),
                                            OverIconFullPath = reader.GetAttribute("IconOver")
                                        });
                                    break;
                                }
                        }
            }
            catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return list;
        }



        /// <summary>
        /// Merges DmsACList.xml into DeviceList.xml. For each reference item matched on MacAddress
        /// and UID, name, URL and IP are rewritten only where they differ; SharingStatus, ModelName
        /// and the icon are left alone. Unmatched items get an icon and are appended. Devices
        /// present only in DeviceList.xml are kept, and nothing is removed.
        /// </summary>
        public void RendererListCombine()
        {
            List<DeviceItem> refList = RefGetRendererItems();
            List<DeviceItem> myList = GetRendererItems();

            foreach (DeviceItem item in refList)
            {
                bool found = false;
                foreach (DeviceItem myItem in myList)
                {
                    if (item.MacAddress == myItem.MacAddress && item.UID == myItem.UID)
                    {
                        if (item.DeviceName != myItem.DeviceName)
                        {
                            UpdataDeviceName(item);
                        }

                        if (item.URL != myItem.URL)
                        {
                            UpdataDeviceURL(item);
                        }
                        if (item.IPAddress != myItem.IPAddress)
                        {
                            UpdataDeviceIpAddress(item);
                        }
                        found = true;
                    }
                }
                if (!found)
                {

                    // Icon fallback: model name, then device name, through GetDefaultIcon, then
                    // both through GetEctIcon, stopping at the first result other than "icon11".
                    // Example: ModelName "Sonos ZP" and DeviceName "Kitchen" fail both
                    // GetDefaultIcon checks, then GetEctIcon on the model gives "icon6".
                    // AddRendererItem repeats this chain itself.
                    string icon = RendererListManager.Instance.GetDefaultIcon(item.ModelName);
                    if (icon == "icon11")
                    {
                        icon = RendererListManager.Instance.GetDefaultIcon(item.DeviceName);
                        if (icon == "icon11")
                        {
                            icon = RendererListManager.Instance.GetEctIcon(item.ModelName);
                            if (icon == "icon11")
                            {
                                icon = RendererListManager.Instance.GetEctIcon(item.DeviceName);
                            }
                        }
                    }
                    item.DefaultIconName = icon;

                    // AddRendererItem returns false for a blank MacAddress or an existing match,
                    // and that result is not checked here, so such items are simply not added.
                    AddRendererItem(item);
                }
            }
        }

        /// <summary>
        /// For matching names, cuts the text from the last " (" on. With a matching model name,
        /// "Library (PC1)" gives "Library". If " (" is absent, the name is kept whole.
        /// </summary>
        public string DmrNickName(string modelName, string name)
        {
            // The cut applies when either the model name or the name contains "windows media
            // player", case-insensitively; any other name comes back unchanged.
            Match match = Regex.Match(modelName.ToLower(), "windows media player");
            Match cut = Regex.Match(name, " \\(", RegexOptions.RightToLeft);
            if (match.Success)
                return cut.Success ? name.Substring(0, cut.Index) : name;
            match = Regex.Match(name.ToLower(), "windows media player");
            if (match.Success)
                return cut.Success ? name.Substring(0, cut.Index) : name;

            return name;
        }

        /// <summary>
        /// Appends one DMR element, saves, and returns true. It returns false without writing when
        /// an element with the same MacAddress and UID already exists, when MacAddress is blank
        /// after trimming, or on any exception, such as a null MacAddress or an unreadable file.
        /// The item's DefaultIconName is overwritten with the computed icon.
        /// </summary>
        public bool AddRendererItem(DeviceItem item)
        {
            try
            {
                // Locks on the string object held in this field. Only this method takes the lock;
                // the Updata methods load and save without it. The duplicate check and the append
                // happen inside the same lock.
                lock (DMRListXmlFileName)
                {
                    List<DeviceItem> dmrList = GetRendererItems();

                    foreach (DeviceItem dmr in dmrList)
                    {
                        if (dmr.MacAddress == item.MacAddress && dmr.UID == item.UID)
                        {
                            return false;
                        }
                    }

                    if (item.MacAddress.Trim() == "") return false;

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(DMRListXmlFileName);

                    // New elements go under the document root, which CreateRendererListXmlFile
                    // creates as DMRList.
                    XmlElement elem = xmlDoc.DocumentElement;

                    XmlElement elem1 = xmlDoc.CreateElement("DMR");            //Item Node 생성

                    string icon = GetDefaultIcon(item.ModelName);
                    if (icon == "icon11")
                    {
                        icon = GetDefaultIcon(item.DeviceName);
                        if (icon == "icon11")
                        {
                            icon = GetEctIcon(item.ModelName);
                            if (icon == "icon11")
                            {
                                icon = GetEctIcon(item.DeviceName);
                            }
                        }
                    }
                    item.DefaultIconName = icon;

                    elem1.SetAttribute("DeviceName", item.DeviceName);
                    elem1.SetAttribute("MacAddress", item.MacAddress);
                    elem1.SetAttribute("SharingStatus", item.SharingStatus.ToString());
                    elem1.SetAttribute("UID", item.UID);
                    elem1.SetAttribute("DefaultIconName", item.DefaultIconName);
                    elem1.SetAttribute("ModelName", item.ModelName);
                    elem1.SetAttribute("IPAddress", item.IPAddress);
                    elem1.SetAttribute("URL", item.URL);

                    elem.AppendChild(elem1);
                    xmlDoc.Save(DMRListXmlFileName);

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Returns the first icon whose IconName equals the name exactly (case-sensitive), or null.
        /// Each call rebuilds IconList, rereading both the resource and the folder.
        /// </summary>
        public IconData GetIconToName(string name)
        {
            foreach (IconData item in IconList)
            {
                if (item.IconName == name)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Matches on IconFullPath. When nothing matches, it returns a new IconData whose
        /// properties are all null, where GetIconToName returns null.
        /// </summary>
        public IconData GetIconToPath(string path)
        {
            foreach (IconData item in IconList)
            {
                if (item.IconFullPath == path)
                    return item;
            }
            return new IconData();
        }

        /// <summary>
        /// True only for names in the embedded list; images in the user's Icon folder are not
        /// consulted.
        /// </summary>
        public bool DefaultIconList(string name)
        {
            List<IconData> list = LoadIconData();
            foreach (var item in list)
            {
                if (item.IconName == name)
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// For embedded entries the two paths are the resource's attribute text; for folder files
        /// they are full file paths.
        /// </summary>
        public class IconData
        {
            public string IconName { get; set; }
            public string IconFullPath { get; set; }
            public string OverIconFullPath { get; set; }
        }
    }
}
