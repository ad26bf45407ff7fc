/*
 * Keeps a per-user XML list of renderer entries, each identified by MAC address plus UID. Each
 * entry stores a nickname, device name, sharing status, two icon names and a model name. The
 * single instance is created when the type is initialized, and its constructor makes sure the list
 * file exists. Adding a Renderer builds a RendererItem and passes it to
 * AddRendererItem(RendererItem), which either refreshes the names of a matching entry or appends a
 * new element with an icon picked by the GetDefaultIcon then GetEctIcon chain. Each reader reloads
 * the file on every call. The icon catalogue merges the embedded IconList.xml, image files in the
 * user's icon folder and icons registered at runtime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Resources;
using System.Xml;
using System.Xml.Linq;
using DMCStack.MediaRenderer;
using DMCStack.Common;
using DMCStack.Utils;
using Evravel.Models;

namespace MiniController.Utils
{
    public class RendererListManager
    {
        /// <summary>
        /// Invoked with the item as its first argument after UpdataRendererItem and
        /// UpdataRendererIpAddress have written the file.
        /// </summary>
        public event DMREventHandler DmrItemPropertiesChanged;

        public string IconFolder
        {
            get
            {
                // The folder is created on first read, so callers receive a path that exists
                // unless creation itself throws.
                if (!Directory.Exists(iconFolder))
                {
                    Directory.CreateDirectory(iconFolder);
                }
                return iconFolder;
            }
        }

        /// <summary>
        /// The paths are joined to UserApplicationDirectory with no separator added, so that
        /// directory string must end with a backslash. Instance field initializers run before the
        /// constructor body, so these paths are set when CreateRendererListXmlFile runs.
        /// </summary>
        private string iconFolder = DMCStack.Utils.UserSettings.Instance.UserApplicationDirectory + string.Format("User\\{0}\\Icon\\", DMCStack.Utils.UserInfo.UserName);
        /// <summary>
        /// This string is also the object AddRendererItem locks on, so assigning a new path also
        /// changes the lock object.
        /// </summary>
        public string DMRListXmlFileName = DMCStack.Utils.UserSettings.Instance.UserApplicationDirectory + string.Format("User\\{0}\\DmrItemList.xml", UserInfo.UserName); 
        public string DeviceListXmlFileName = DMCStack.Utils.UserSettings.Instance.UserApplicationDirectory + string.Format("User\\{0}\\DeviceList.xml", UserInfo.UserName); 

        private RendererListManager() 
        {
            // The file check runs once, when the single instance is built during type
            // initialization.
            CreateRendererListXmlFile();        
        }
        
        //인스턴스
        private static RendererListManager instance = new RendererListManager();
        /// <summary>
        /// Every caller shares this one object, so the file paths, the event and the runtime icon
        /// list are process-wide.
        /// </summary>
        public static RendererListManager Instance
        {
            get { return instance; }
        }

        //DMR 이름 결정
        public string DmrNickName(string modelName, string name)
        {
            // ToLower makes the match case-insensitive. For Windows Media Player devices the name
            // is cut before its last " (", so "Den PC (user)" becomes "Den PC". A name without
            // " (" is kept whole. A null modelName or name throws.
            Match m0 = Regex.Match(modelName.ToLower(), "windows media player");
            // The cut point is searched in the original-case name, and it is computed even when it
            // isn't used.
            Match cut = Regex.Match(name, " \\(", RegexOptions.RightToLeft);

            // The model name is checked first and the device name only as a fallback. For example,
            // model "X" with name "Windows Media Player (a)" still becomes "Windows Media Player",
            // while model "Samsung TV" with name "Living Room (1)" is returned whole.
            if (m0.Success == true)
            {
                return cut.Success ? name.Substring(0, cut.Index) : name;
            }
            else
            {
                m0 = Regex.Match(name.ToLower(), "windows media player");

                if (m0.Success == true)
                {
                    return cut.Success ? name.Substring(0, cut.Index) : name;
                }
                else
                {
                    return name;
                }
            }
        }

        //DMR 목록에 추가
        public bool AddRendererItem(Renderer renderer)
        {
            try
            {
                // The MAC is resolved from the renderer's IP, and the nickname defaults to the
                // shortened name. The empty icon names are replaced when the item is added. Any
                // exception, such as a null IPAddress, is logged and reported as false.
                RendererItem item = new RendererItem(DmrNickName(renderer.ModelName, renderer.Name), renderer.Name, renderer.UniqueDeviceName, true, "", "", Helper.GetMacAddress(renderer.IPAddress.ToString()), renderer.ModelName, renderer.IPAddress.ToString());

                return AddRendererItem(item);
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.Error, "AddRendererItem : " + ex);

                return false;
            }
        }

        public RendererItem GetTempRendererItem(Renderer renderer)
        {
            // The item is built without reading or writing the list file, and its MAC is left
            // empty.
            RendererItem item = new RendererItem(Instance.DmrNickName(renderer.ModelName, renderer.Name), renderer.Name, renderer.UniqueDeviceName, true, "", "", "", renderer.ModelName, renderer.IPAddress.ToString());

            // Each later test runs only while the result is still the "icon11" fallback. Example:
            // model "Sonos ZP90", name "Kitchen": both GetDefaultIcon calls give "icon11", then
            // GetEctIcon on the model finds "sonos" and gives "icon6".
            string iconName = Instance.GetDefaultIcon(item.ModelName); //고정
            if (iconName == "icon11")
            {
                iconName = Instance.GetDefaultIcon(item.DeviceName); // 비고정
                if (iconName == "icon11")
                {
                    iconName = Instance.GetEctIcon(item.ModelName); //고정
                    if (iconName == "icon11")
                    {
                        iconName = Instance.GetEctIcon(item.DeviceName); // 비고정
                    }
                }
            }

            // The active and default icon start out equal. Only the active one is rewritten later
            // by UpdataRendererItem.
            item.ActiveIconName = iconName;
            item.DefaultIconName = iconName;


            return item;
        }

        //DMR 추가
        public bool AddRendererItem(RendererItem item)
        {
            try
            {
                // Concurrent calls to this method are serialized, and the existence check and the
                // append happen inside the same lock.
                lock (DMRListXmlFileName)
                {
                    //존재여부 확인
                    IEnumerable<XElement> xelements = from el in XElement.Load(DMRListXmlFileName).Elements("DMR") select el;
                    FileLogger.Instance.Log(LogLevel.Error, "AddRendererItem 1");

                    foreach (XElement el in xelements)
                    {
                        // An entry matches only when both MAC and UID are equal. If a stored
                        // element lacks one of the attributes, the resulting exception reaches the
                        // outer catch and the method returns false.
                        if (el.Attribute("MacAddress").Value == item.MacAddress && el.Attribute("UID").Value == item.UID)
                        {
                            //DeviceName 이 변경됬을 시 처리 :: ip 가 변경된 경우는 포함
                            if (el.Attribute("DeviceName").Value != item.DeviceName)
                            {
                                //닉네임을 따로 지정하지 않았을 시 처리
                                if (el.Attribute("DeviceName").Value == el.Attribute("NickName").Value)
                                {
                                    // When the stored DeviceName still equals the NickName, the
                                    // user never renamed the device, so both fields take the
                                    // shortened new name. Otherwise only DeviceName changes and
                                    // the custom nickname is kept. Example: stored "Den PC"/"Den
                                    // PC" and new WMP name "Office PC (u)" both become "Office
                                    // PC".
                                    string nickName = DmrNickName(item.ModelName, item.DeviceName);
                                    // GetRendererItem and UpdataRendererItem each reload the file
                                    // themselves. The loop's in-memory copy is left stale, which
                                    // is harmless because the method returns right after.
                                    RendererItem temp = GetRendererItem(el.Attribute("MacAddress").Value, el.Attribute("UID").Value);
                                    temp.DeviceName = nickName;
                                    temp.NickName = nickName;
                                    UpdataRendererItem(temp);
                                }
                                else
                                {
                                    string nickName = DmrNickName(item.ModelName, item.DeviceName);
                                    RendererItem temp = GetRendererItem(el.Attribute("MacAddress").Value, el.Attribute("UID").Value);
                                    temp.DeviceName = nickName;
                                    UpdataRendererItem(temp);
                                }
                            }

                            // False here means the entry already existed, whether or not its names
                            // were refreshed. It does not signal an error.
                            return false;
                        }
                    }

                    //mac 정보가 없는건 DMR이 아니기때문에 리턴
                    if (item.MacAddress == null || item.MacAddress.Trim() == "")
                        return false;

                    XmlDocument doc = new XmlDocument();
                    // With no resolver, DTDs and external references in the file are not fetched.
                    doc.XmlResolver = null;
                    doc.Load(DMRListXmlFileName);
                    XmlElement root = doc.DocumentElement; //루트


                    //새로운 DMR 추가
                    XmlElement dmr = doc.CreateElement("DMR");

                    // This is the same fallback chain as in GetTempRendererItem, so a temporary
                    // item and a stored item get the same icon.
                    string iconName = GetDefaultIcon(item.ModelName); //고정
                    if (iconName == "icon11")
                    {
                        iconName = GetDefaultIcon(item.DeviceName); // 비고정
                        if (iconName == "icon11")
                        {
                            iconName = GetEctIcon(item.ModelName); //고정
                            if (iconName == "icon11")
                            {
                                iconName = GetEctIcon(item.DeviceName); // 비고정
                            }
                        }
                    }

                    item.ActiveIconName = iconName;
                    item.DefaultIconName = iconName;

                    SharingService sharingService = new SharingService();

                    // Null fields are replaced with "" on the caller's item itself, so the caller
                    // sees the blanks too, and SetAttribute never receives null.
                    if (item.NickName == null) item.NickName = "";
                    dmr.SetAttribute("NickName", item.NickName);

                    if (item.DeviceName == null) item.DeviceName = "";
                    dmr.SetAttribute("DeviceName", item.DeviceName);

                    if (item.MacAddress == null) item.MacAddress = "";
                    dmr.SetAttribute("MacAddress", item.MacAddress);

                    // A new entry starts with an empty status. Readers treat it as false, and
                    // ConnectStatus counts it as neither "True" nor "False".
                    dmr.SetAttribute("SharingStatus", "");

                    if (item.UID == null) item.UID = "";
                    dmr.SetAttribute("UID", item.UID);

                    if (item.ActiveIconName == null) item.ActiveIconName = "";
                    dmr.SetAttribute("ActiveIconName", item.ActiveIconName);

                    if (item.DefaultIconName == null) item.DefaultIconName = "";
                    dmr.SetAttribute("DefaultIconName", item.DefaultIconName);

                    if (item.ModelName == null) item.ModelName = "";
                    dmr.SetAttribute("ModelName", item.ModelName);


                    // New entries go after all existing ones, and the whole document is rewritten.
                    root.AppendChild(dmr);

                    doc.Save(DMRListXmlFileName);

                    return true;                    
                }                    
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.Error, "AddRendererItem : " + ex);

                return false;
            }
        }

       

        //DMR 상태 정보 갱신
        public void UpdataRendererIpAddress(RendererItem item)
        {
            try
            {
                // The list is loaded and written back as is, and the event is then raised for the
                // item. Any exception, including one thrown by a handler, is discarded.
                XElement root = XElement.Load(DMRListXmlFileName);

                root.Save(DMRListXmlFileName);

                DmrItemPropertiesChanged(item, new EventArgs());
            }
            catch
            {
            }
        }

        //DMR 상태 정보 갱신
        public void UpdataRendererItem(RendererItem item)
        {
            try
            {
                // Entries are matched on MAC and UID together, and only the first match is changed
                // because of the break below. ModelName, DefaultIconName, MacAddress and UID are
                // never rewritten here.
                XElement root = XElement.Load(DMRListXmlFileName);

                //UID 비교
                var xelements = from el in root.Elements("DMR")
                                where (string)el.Attribute("MacAddress") == item.MacAddress
                                   && (string)el.Attribute("UID") == item.UID
                                select el;

                foreach (XElement el in xelements)
                {
                    System.Diagnostics.Debug.WriteLine("UpdataRendererStautus");

                    // Assigning null to an attribute value throws. The catch below then discards
                    // the change, and the file is not saved.
                    el.Attribute("NickName").Value = item.NickName;
                    el.Attribute("DeviceName").Value = item.DeviceName;
                    // The status is stored as its ToString text, and readers treat only the exact
                    // text "True" as shared.
                    el.Attribute("SharingStatus").Value = item.SharingStatus.ToString();
                    el.Attribute("ActiveIconName").Value = item.ActiveIconName;
                    break;
                }
                // The file is saved and the event raised even when no entry matched.
                root.Save(DMRListXmlFileName);

                DmrItemPropertiesChanged(item, new EventArgs());
            }
            catch
            {

            }
        }

        //DMR 정보 가져오기
        public List<RendererItem> GetRendererItems()
        {
            // Pending dispatcher work at Background priority or higher is processed before the
            // file is read.
            WpfApplication.DoEvents();

            // No error handling surrounds the load, so a missing or malformed file throws to the
            // caller.
            XElement root = XElement.Load(DMRListXmlFileName);

            IEnumerable<XElement> xelements = from el in root.Elements("DMR") select el;

            List<RendererItem> items = new List<RendererItem>();

            foreach (XElement el in xelements)
            {
                try
                {
                    // The stored list keeps no IP address, so each item gets "". An element
                    // missing any of these attributes makes the call throw to the caller.
                    items.Add(new RendererItem(el.Attribute("NickName").Value,
                                               el.Attribute("DeviceName").Value,
                                               el.Attribute("UID").Value,
                                               el.Attribute("SharingStatus").Value == "True" ? true : false,
                                               el.Attribute("ActiveIconName").Value,
                                               el.Attribute("DefaultIconName").Value,
                                               el.Attribute("MacAddress").Value,
                                               el.Attribute("ModelName").Value, ""));
                }
                catch
                {
                    items.Add(new RendererItem(el.Attribute("NickName").Value,
                                               el.Attribute("DeviceName").Value,
                                               el.Attribute("UID").Value,
                                               el.Attribute("SharingStatus").Value == "True" ? true : false,
                                               el.Attribute("ActiveIconName").Value,
                                               el.Attribute("DefaultIconName").Value,
                                               el.Attribute("MacAddress").Value,
                                               el.Attribute("ModelName").Value,""));

                }
            }

            return items;
        }

        public List<RendererItem> GetDeviceItems()
        {
            // Reads a separate device list whose elements have the same DMR layout as the main
            // list.
            WpfApplication.DoEvents();

            List<RendererItem> items = new List<RendererItem>();

            // Unlike the main list, a missing device file yields an empty list instead of an
            // exception.
            if (!File.Exists(DeviceListXmlFileName))
                return items;

            XElement root = XElement.Load(DeviceListXmlFileName);

            IEnumerable<XElement> xelements = from el in root.Elements("DMR") select el;

            foreach (XElement el in xelements)
            {
                try
                {
                    items.Add(new RendererItem(el.Attribute("NickName").Value,
                                               el.Attribute("DeviceName").Value,
                                               el.Attribute("UID").Value,
                                               el.Attribute("SharingStatus").Value == "True" ? true : false,
                                               el.Attribute("ActiveIconName").Value,
                                               el.Attribute("DefaultIconName").Value,
                                               el.Attribute("MacAddress").Value,
                                               el.Attribute("ModelName").Value, ""));
                }
                catch
                {
                    items.Add(new RendererItem(el.Attribute("NickName").Value,
                                               el.Attribute("DeviceName").Value,
                                               el.Attribute("UID").Value,
                                               el.Attribute("SharingStatus").Value == "True" ? true : false,
                                               el.Attribute("ActiveIconName").Value,
                                               el.Attribute("DefaultIconName").Value,
                                               el.Attribute("MacAddress").Value,
                                               el.Attribute("ModelName").Value, ""));

                }
            }

            return items;
        }
 

        /// <summary>
        /// Returns true only when some device present in both lists, by equal UID and MAC, has a
        /// different SharingStatus. Added or removed devices don't count. Example: old {A, shared},
        /// new {A, not shared, B} gives true, while old {A} and new {B} gives false.
        /// </summary>
        public bool ChangedDeviceList(List<RendererItem> oItems, List<RendererItem> nItems)
        {
            foreach(RendererItem o in oItems)
            {
                foreach (RendererItem n in nItems)
                {
                    if (o.UID == n.UID && o.MacAddress == n.MacAddress)
                    {
                        if (o.SharingStatus != n.SharingStatus)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //mac, uid 로 DMR 을 찾아서 리턴함
        public RendererItem GetRendererItem(string mac, string uid)
        {
            // The first entry matching both MAC and UID is returned, and an entry's IP comes back
            // as "".
            XElement root = XElement.Load(DMRListXmlFileName);

            IEnumerable<XElement> xelements = from el in root.Elements("DMR")
                                              where (string)el.Attribute("MacAddress") == mac
                                                 && (string)el.Attribute("UID") == uid
                                              select el;

            foreach (XElement el in xelements)
            {
                try
                {
                    return new RendererItem(el.Attribute("NickName").Value,
                                               el.Attribute("DeviceName").Value,
                                               el.Attribute("UID").Value,
                                               el.Attribute("SharingStatus").Value == "True" ? true : false,
                                               el.Attribute("ActiveIconName").Value,
                                               el.Attribute("DefaultIconName").Value,
                                               el.Attribute("MacAddress").Value,
                                               el.Attribute("ModelName").Value, "");
                }
                catch
                {
                    return new RendererItem(el.Attribute("NickName").Value,
                                               el.Attribute("DeviceName").Value,
                                               el.Attribute("UID").Value,
                                               el.Attribute("SharingStatus").Value == "True" ? true : false,
                                               el.Attribute("ActiveIconName").Value,
                                               el.Attribute("DefaultIconName").Value,
                                               el.Attribute("MacAddress").Value,
                                               el.Attribute("ModelName").Value, "");

                }
            }


            // When nothing matches, a default-constructed RendererItem is returned, never null, so
            // callers must check its fields.
            return new RendererItem();
        }

        //uid 로 DMR 을 찾아서 리턴함
        public RendererItem GetRendererItem(string uid)
        {
            XElement root = XElement.Load(DMRListXmlFileName);

            // Only the UID is compared here, so when several MACs share a UID the first one in
            // file order wins.
            IEnumerable<XElement> xelements = from el in root.Elements("DMR")
                                              where (string)el.Attribute("UID") == uid
                                              select el;

            foreach (XElement el in xelements)
            {
                try
                {
                    return new RendererItem(el.Attribute("NickName").Value,
                                               el.Attribute("DeviceName").Value,
                                               el.Attribute("UID").Value,
                                               el.Attribute("SharingStatus").Value == "True" ? true : false,
                                               el.Attribute("ActiveIconName").Value,
                                               el.Attribute("DefaultIconName").Value,
                                               el.Attribute("MacAddress").Value,
                                               el.Attribute("ModelName").Value, "");
                }
                catch
                {
                    return new RendererItem(el.Attribute("NickName").Value,
                                               el.Attribute("DeviceName").Value,
                                               el.Attribute("UID").Value,
                                               el.Attribute("SharingStatus").Value == "True" ? true : false,
                                               el.Attribute("ActiveIconName").Value,
                                               el.Attribute("DefaultIconName").Value,
                                               el.Attribute("MacAddress").Value,
                                               el.Attribute("ModelName").Value, "");
                }
            }


            return new RendererItem();
        }

        /// <summary>
        /// The IconList getter overwrites this field with a freshly built list on every read.
        /// </summary>
        public List<IconData> iconList;
        /// <summary>
        /// These icons are kept in memory only, so they are gone after the process ends. They are
        /// appended after the resource icons and folder icons.
        /// </summary>
        private List<IconData> addedIconList = new List<IconData>();

        public string GetEctIcon(string dName)
        {

            // Matching is a case-insensitive substring test on the lowered name. A null name
            // throws.
            Match m0 = Regex.Match(dName.ToLower(), "sonos");

            if (m0.Success == true)
            {
                return "icon6";
            }

            m0 = Regex.Match(dName.ToLower(), "dsm-210");

            if (m0.Success == true)
            {
                return "icon10";
            }

            // "icon11" is the shared no-match value that the fallback chains test for.
            return "icon11";
        }

        /// <summary>
        /// The tests run in a fixed order and the first hit wins. For example, "Smart TV Phone"
        /// gives "icon7" because "tv" is tested before "phone".
        /// </summary>
        public string GetDefaultIcon(string dName)
        {
            //WMP
            Match m0 = Regex.Match(dName.ToLower(), "windows media player");

            if (m0.Success == true)
            {
                return "icon1";
            }

            //LG
            if (dName.Length > 4 && dName.Substring(0, 4).ToLower() == "lgpc")
            {
                return "icon1";
            }

            //TV
            m0 = Regex.Match(dName.ToLower(), "tv");

            if (m0.Success == true)
            {
                return "icon7";
            }

            //PHONE
            m0 = Regex.Match(dName.ToLower(), "phone");

            if (m0.Success == true)
            {
                return "icon8";
            }

            return "icon11";
        }

        //상태 체크 메소드
        public bool ConnectStatus(bool state)
        {
            // When state is true, the method reports whether any entry has the exact status
            // "False". When state is false, it reports whether any has "True". Entries with an
            // empty status count in neither case.
            if (state)
            {
                //연결상태 확인
                XElement root = XElement.Load(DMRListXmlFileName);

                IEnumerable<XElement> xelements = from el in root.Elements("DMR")
                                                  where (string)el.Attribute("SharingStatus") == "False"
                                                  select el;
                int count = 0;
                foreach (XElement el in xelements)
                {
                    count++;
                }

                // The counting loop only tests whether any element matched, so the result is true
                // for one or more.
                if (count == 0)
                    return false;
                else
                    return true;
            }
            else
            {
                //연결중인 상태 확인
                XElement root = XElement.Load(DMRListXmlFileName);

                IEnumerable<XElement> xelements = from el in root.Elements("DMR")
                                                  where (string)el.Attribute("SharingStatus") == "True"
                                                  select el;
                int count = 0;
                foreach (XElement el in xelements)
                {
                    count++;
                }

                if (count == 0)
                    return false;
                else
                    return true;
            }
        }

        public void CreateRendererListXmlFile()
        {
            try
            {
                // Opening only probes the file. A missing file alone leads to writing a new empty
                // DMRList root. The user's folder must already exist, or the writer throws as well.
                FileStream fileStream = new FileStream(DMRListXmlFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                // Only FileNotFoundException is handled. Any other failure when opening, such as a
                // missing folder, leaves the method and surfaces as a type-initialization error
                // for the single instance.
                fileStream.Flush();

                fileStream.Close();
            }
            catch (FileNotFoundException)
            {
                XmlTextWriter textWriter = null;
                //creates the file because it does not exist

                textWriter = new XmlTextWriter(DMRListXmlFileName, Encoding.UTF8);

                textWriter.Formatting = Formatting.Indented;

                // No XML declaration is written, only an empty DMRList element, which the readers
                // see as zero entries.
                textWriter.WriteStartElement("DMRList");

                textWriter.WriteEndElement();

                textWriter.Flush();

                textWriter.Close();                           

            }
        }

        /// <summary>
        /// 관리하는 아이콘 이름 리스트
        /// </summary>
        public List<IconData> IconList
        {
            get
            {
                // Rebuilt on every read, reloading the embedded resource and rescanning the
                // folder, then adding the icons added through AddIconData. The field is replaced
                // each time, so other changes made to a list returned earlier are not carried over.
                iconList = LoadIconData();

                // Reading IconFolder creates the folder if it is missing, so GetFiles has a
                // directory to scan.
                DirectoryInfo dirInfo = new DirectoryInfo(IconFolder);

                foreach (FileInfo fileInfo in dirInfo.GetFiles())
                {
                    if (fileInfo.Extension.ToLower() == ".jpg" ||
                        fileInfo.Extension.ToLower() == ".gif" ||
                        fileInfo.Extension.ToLower() == ".png" ||
                        fileInfo.Extension.ToLower() == ".bmp" ||
                        fileInfo.Extension.ToLower() == ".ico")
                    {
                        // The file name including its extension becomes IconName, and the same
                        // full path serves as both the normal and the hover image.
                        iconList.Add(new IconData { IconFullPath = fileInfo.FullName, OverIconFullPath = fileInfo.FullName, IconName = fileInfo.Name });
                    }
                }

                iconList.AddRange(addedIconList);
                return iconList;
            }
        }

        public IconData GetIconToName(string name)
        {
            // Each call rebuilds IconList by rereading the resource and rescanning the folder, and
            // the first icon with that name is returned.
            foreach (IconData icon in IconList)
            {
                if (icon.IconName == name)
                    return icon;
            }

            // A miss returns an IconData whose properties are all null.
            return new IconData();
        }

        public IconData GetIconToPath(string path)
        {
            // Paths are compared as exact strings, so differences in case or separators mean no
            // match.
            foreach (IconData icon in IconList)
            {
                if (icon.IconFullPath == path)
                    return icon;
            }

            return new IconData();
        }

        public IconData GetIconToName(string name, string type)
        {
            foreach (IconData icon in IconList)
            {
                if (icon.IconName == name)
                {
                    // Only icons defined in the embedded resource get the per-type prefix.
                    // Example: IconOver "a.png" with a movie folder "m/" gives "m/a.png".
                    if (DefaultIconList(icon.IconName))
                    {
                        // The prefix is joined with no separator. The object is newly built on
                        // each IconList read, so the prefix is never applied twice to one stored
                        // value.
                        icon.OverIconFullPath = DefaultIconOverPath(type) + icon.OverIconFullPath;

                        return icon;
                    }
                    else
                    {
                        return icon;
                    }
                }
            }

            return new IconData();
        }

        public void AddIconData(string name, string path)
        {
            // A name already present from any source is not added again, so the first registration
            // wins.
            foreach (IconData icon in IconList)
            {
                if (icon.IconName == name)
                    return;
            }

            addedIconList.Add(new IconData {IconName=name, IconFullPath = path, OverIconFullPath = path });
        }

        public bool DefaultIconList(string name)
        {
            // Only the embedded resource is consulted, so folder icons and runtime icons are never
            // treated as built-in.
            List<IconData> iconDefaultList = LoadIconData();

            foreach (IconData icon in iconDefaultList)
            {
                if (icon.IconName == name)
                {
                    return true;
                }
            }

            return false;
        }

        private string DefaultIconOverPath(string type)
        {
            // Any type other than "Movie" or "Photo", null included, falls back to the music
            // folder.
            if ("Movie".Equals(type))
            {
                return LoadIconPath("Movie");
            }
            else if ("Photo".Equals(type))
            {
                return LoadIconPath("Photo");
            }
            else
            {
                return LoadIconPath("Music");
            }
        }


        /// <summary>
        /// 기본적으로 사용하는 아이콘들
        /// </summary>
        /// <returns></returns>
        private List<IconData> LoadIconData()
        {
            System.Xml.XmlReader rs = null;

            List<IconData> lst = new List<IconData>();
           
            //read resource
            try
            {

                // The resource is read anew on every call. Any exception ends reading and returns
                // the items collected so far, possibly none.
                StreamResourceInfo sr = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/IconList.xml"));

                rs = new XmlTextReader(sr.Stream);


                while (rs.Read())
                {
                    if (rs.NodeType == XmlNodeType.Element)
                    {
                        switch (rs.Name)
                        {
                            case "Item":
                                // An attribute missing from an Item leaves the matching property
                                // null.
                                lst.Add(new IconData {IconName = rs.GetAttribute("Name"), IconFullPath = rs.GetAttribute("Icon"), OverIconFullPath = rs.GetAttribute("IconOver") });
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (rs != null)
                {
                    // The reader is closed on every path, whether the read succeeded or failed.
                    rs.Close();
                }
            }

            return lst;
        }

        private string LoadIconPath(string type)
        {
            System.Xml.XmlReader rs = null;
            //read resource
            try
            {
                // The first element named exactly "iconList" decides the result. A missing
                // attribute on it yields null, and a missing element or a read error yields "".
                StreamResourceInfo sr = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/IconList.xml"));

                rs = new XmlTextReader(sr.Stream);

                while (rs.Read())
                {
                    if (rs.NodeType == XmlNodeType.Element)
                    {
                        switch (rs.Name)
                        {
                            case "iconList":

                                if ("Movie".Equals(type))
                                {
                                    return rs.GetAttribute("movie");
                                }
                                else if ("Photo".Equals(type))
                                {
                                    return rs.GetAttribute("photo");
                                }
                                else
                                {
                                    return rs.GetAttribute("music");
                                }
                        }
                    }
                }
            }
            catch
            {

            }
            finally
            {
                if (rs != null)
                {
                    rs.Close();
                }
            }

            return "";
        }

        /// <summary>
        /// Plain holder for icon data. A default instance with all-null properties is what the
        /// lookups return when nothing is found.
        /// </summary>
        public class IconData 
        {
            public string IconName { get; set; }
            public string IconFullPath { get; set; }
            public string OverIconFullPath { get; set; }
            public IconData() { }
        }
    }

}
