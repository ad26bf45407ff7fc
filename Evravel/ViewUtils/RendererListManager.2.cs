/*
 * Keeps a per-user XML file of known media renderers (DMR elements keyed by MacAddress plus UID)
 * and the icons for them, through one shared instance. Construction makes sure the file exists.
 * After that, the file methods each load it afresh, edit it in memory and save it back, so no
 * parsed copy lives between calls. AddRendererItem appends new renderers or renames known ones,
 * UpdataRendererItem rewrites editable attributes and raises DmrItemPropertiesChanged, and the Get
 * methods map elements back to RendererItem objects. Icon names come from substring rules on model
 * and device names, and icon data merges an application resource, the user icon folder and
 * run-time additions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml;
using System.Windows;
using System.Text.RegularExpressions;
using System.IO;
using DMCStack.Common;
using DMCStack.Utils;
using Evravel.Models;

namespace Evravel.ViewUtils
{
    public class RendererListManager
    {
        #region Event

        /// <summary>
        /// Backing delegate for DmrItemPropertiesChanged; both Update methods invoke it directly
        /// after saving the file.
        /// </summary>
        private DMREventHandler mDmrItemPropertiesChanged;

        public event DMREventHandler DmrItemPropertiesChanged
        {
            // Lock-free subscribe: combines the handler with a snapshot of the field and swaps it
            // in with CompareExchange. It retries when another thread changed the field between
            // the read and the swap, so no concurrent add or remove is lost.
            add
            {
                DMREventHandler mDmrItemPropertiesChanged2;
                DMREventHandler mDmrItemPropertiesChanged3 = this.mDmrItemPropertiesChanged;
                do
                {
                    mDmrItemPropertiesChanged2 = mDmrItemPropertiesChanged3;
                    DMREventHandler mDmrItemPropertiesChanged4 = (DMREventHandler)Delegate.Combine(mDmrItemPropertiesChanged2, value);
                    mDmrItemPropertiesChanged3 = System.Threading.Interlocked.CompareExchange<DMREventHandler>(ref this.mDmrItemPropertiesChanged, mDmrItemPropertiesChanged4, mDmrItemPropertiesChanged2);
                }
                while (mDmrItemPropertiesChanged3 != mDmrItemPropertiesChanged2);
            }
            // Same compare-and-swap retry loop as add, using Delegate.Remove; removing a handler
            // that was never added leaves the delegate unchanged.
            remove
            {
                DMREventHandler mDmrItemPropertiesChanged2;
                DMREventHandler mDmrItemPropertiesChanged3 = this.mDmrItemPropertiesChanged;
                do
                {
                    mDmrItemPropertiesChanged2 = mDmrItemPropertiesChanged3;
                    DMREventHandler mDmrItemPropertiesChanged4 = (DMREventHandler)Delegate.Remove(mDmrItemPropertiesChanged2, value);
                    mDmrItemPropertiesChanged3 = System.Threading.Interlocked.CompareExchange<DMREventHandler>(ref this.mDmrItemPropertiesChanged, mDmrItemPropertiesChanged4, mDmrItemPropertiesChanged2);
                }
                while (mDmrItemPropertiesChanged3 != mDmrItemPropertiesChanged2);
            }
        }
        #endregion Event

        #region Variable

        /// <summary>
        /// Creates the user icon folder on demand at each read, so callers such as IconList can
        /// enumerate it without checking that it exists.
        /// </summary>
        public string IconFolder
        {
            get
            {
                if (!Directory.Exists(iconFolder))
                {
                    Directory.CreateDirectory(iconFolder);
                }

                return iconFolder;
            }
        }

        /// <summary>
        /// All three paths are the application directory plus User\&lt;user name&gt;\ and are
        /// evaluated once, when the instance is created.
        /// </summary>
        private string iconFolder = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\Icon\", UserInfo.UserName);
        /// <summary>
        /// Renderer list file; its string value also serves as the lock object in AddRendererItem.
        /// </summary>
        public string DMRListXmlFileName = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DmrItemList.xml", UserInfo.UserName);
        /// <summary>
        /// Read only by GetDeviceItems; nothing in this class creates this file.
        /// </summary>
        public string DeviceListXmlFileName = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DeviceList.xml", UserInfo.UserName);
        /// <summary>
        /// Overwritten by each IconList read, so it holds the list from the latest read.
        /// </summary>
        public List<IconData> iconList;
        /// <summary>
        /// Icons added through AddIconData; the only icon state kept across IconList reads.
        /// </summary>
        private List<IconData> addedIconList = new List<IconData>();

        /// <summary>
        /// Created during type initialization, so the constructor's file check runs once, before
        /// the first Instance access returns.
        /// </summary>
        private static RendererListManager instance = new RendererListManager();
        #endregion Variable

        #region Constructor
        /// <summary>
        /// Field initializers run before this body, so DMRListXmlFileName is already set when the
        /// file is checked. An exception here surfaces as a TypeInitializationException on first
        /// use of the class.
        /// </summary>
        private RendererListManager()
        {
            CreateRendererListXmlFile(); 
        }

        public static RendererListManager Instance
        {
            get { return instance; }
        }
        #endregion Constructor

        #region Xml
        /// <summary>
        /// Opening with FileMode.Open is only a probe for whether the file exists. Only a missing
        /// file makes the catch write an empty DMRList root.
        /// </summary>
        public void CreateRendererListXmlFile()
        {
            try
            {
                // FileShare.ReadWrite lets the probe succeed even when another handle has the file
                // open for writing. Other I/O errors, such as a missing user directory, are not
                // caught and propagate.
                FileStream fs = new FileStream(DMRListXmlFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                fs.Flush();
                fs.Close();
            }
            catch (FileNotFoundException)
            {
                XmlTextWriter xw = null;
                xw = new XmlTextWriter(DMRListXmlFileName, System.Text.Encoding.UTF8);
                xw.Formatting = Formatting.Indented;
                xw.WriteStartElement("DMRList");
                xw.WriteEndElement();
                xw.Flush();
                xw.Close();                
            }

            // Runs whether the file already existed or was just written.
            SmartShare.ViewUtils.Utils.UserAccount(DMRListXmlFileName);

        }
        #endregion Xml

        #region Public Method
        /// <summary>
        /// Windows Media Player renderers report a name with a trailing " (...)" suffix, which is
        /// cut at the last " (". For example, "Living Room (WMP)" becomes "Living Room". If the
        /// name matches but has no " (", it is kept whole.
        /// </summary>
        public string DmrNickName(string modelName, string name)
        {
            // Both names are lower-cased before matching, so the check ignores case; the model
            // name is tried first, then the device name.
            Match result = Regex.Match(modelName.ToLower(), "windows media player");
            Match cut = Regex.Match(name, " \\(", RegexOptions.RightToLeft);
            if (result.Success)
            {
                return cut.Success ? name.Substring(0, cut.Index) : name;
            }
            else
            {
                // Example: model "Renderer" with name "Windows Media Player (PC1)" fails the model
                // check but matches here, and the method returns "Windows Media Player".
                result = Regex.Match(name.ToLower(), "windows media player");
                if (result.Success)
                {

                    return cut.Success ? name.Substring(0, cut.Index) : name;
                }
            }

            // Names of other renderers are returned unchanged, brackets included.
            return name;
        }
        /// <summary>
        /// Builds a persistable item from a discovered renderer: SharingStatus true, empty icon
        /// names (the item overload assigns them) and a MAC address looked up from the renderer's
        /// IP address. Any exception is logged and reported as false.
        /// </summary>
        public bool AddRendererItem(DMCStack.MediaRenderer.Renderer renderer)
        {
            try
            {
                RendererItem rendererItem = new RendererItem(
                    DmrNickName(renderer.ModelName, renderer.Name),
                    renderer.Name,
                    renderer.UniqueDeviceName,
                    true,
                    "",
                    "",
                    Helper.GetMacAddress(renderer.IPAddress.ToString()),
                    renderer.ModelName,
                    renderer.IPAddress.ToString()
                    );

                return AddRendererItem(rendererItem);
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.Debug, "AddRendererItem : " + e);
                return false;
            }
        }
        /// <summary>
        /// Builds the same item as AddRendererItem, but with an empty MAC address and no file
        /// write; icons are resolved here instead.
        /// </summary>
        public RendererItem GetTempRendererItem(DMCStack.MediaRenderer.Renderer renderer)
        {
            RendererItem rendererItem = new RendererItem(
                    RendererListManager.Instance.DmrNickName(renderer.ModelName, renderer.Name),
                    renderer.Name,
                    renderer.UniqueDeviceName,
                    true,
                    "",
                    "",
                    "",
                    renderer.ModelName,
                    renderer.IPAddress.ToString()
                    );

            // "icon11" is the no-match result of both GetDefaultIcon and GetEctIcon, so each step
            // runs only if the previous one found nothing. Example: for model "Sonos ONE" and
            // device "Kitchen", both GetDefaultIcon calls return icon11, then GetEctIcon on the
            // model finds "sonos" and gives icon6.
            string iconName = RendererListManager.Instance.GetDefaultIcon(rendererItem.ModelName);
            if (iconName == "icon11")
            {
                iconName = RendererListManager.Instance.GetDefaultIcon(rendererItem.DeviceName);

                if (iconName == "icon11")
                {
                    iconName = RendererListManager.Instance.GetEctIcon(rendererItem.ModelName);
                    if (iconName == "icon11")
                        iconName = RendererListManager.Instance.GetEctIcon(rendererItem.DeviceName);
                }
            }

            // Active and default icons start equal; only ActiveIconName is later rewritten by
            // UpdataRendererItem.
            rendererItem.ActiveIconName = iconName;
            rendererItem.DefaultIconName = iconName;

            return rendererItem;

        }
        /// <summary>
        /// Adds a renderer element when no element has the same MacAddress and UID, and returns
        /// true only when an element was appended and saved. A known renderer is not added again:
        /// the method returns false, after renaming the stored entry if the device name changed.
        /// </summary>
        public bool AddRendererItem(RendererItem item)
        {
            try
            {
                // Serializes concurrent AddRendererItem calls on the file-name string, so two
                // callers cannot both pass the duplicate check and append the same renderer.
                lock (DMRListXmlFileName)
                {
                    var r = from el in XElement.Load(DMRListXmlFileName).Elements("DMR")
                            select el;
                    FileLogger.Instance.Log(LogLevel.Debug, "AddRendererItem 1");

                    foreach (XElement el in r)
                    {
                        // A stored element without MacAddress or UID throws here, and the outer
                        // catch turns that into false.
                        if (el.Attribute("MacAddress").Value == item.MacAddress && el.Attribute("UID").Value == item.UID)
                        {
                            // The raw device name is compared, but its DmrNickName form is what
                            // gets stored, so a Windows Media Player name with a " (...)" suffix
                            // is stored trimmed.
                            if (el.Attribute("DeviceName").Value != item.DeviceName)
                            {
                                // When the stored NickName equals the stored DeviceName, both are
                                // replaced by the new name; a differing NickName is kept and only
                                // DeviceName changes.
                                if (el.Attribute("DeviceName").Value == el.Attribute("NickName").Value)
                                {
                                    string nickName = DmrNickName(item.ModelName, item.DeviceName);

                                    // GetRendererItem and UpdataRendererItem each load and save
                                    // the file again; the loop returns right after, so the
                                    // elements being iterated are not used after that save.
                                    RendererItem rendererItem = GetRendererItem(el.Attribute("MacAddress").Value, el.Attribute("UID").Value);
                                    rendererItem.DeviceName = nickName;
                                    rendererItem.NickName = nickName;
                                    UpdataRendererItem(rendererItem);
                                }
                                else
                                {
                                    string nickName = DmrNickName(item.ModelName, item.DeviceName);
                                    RendererItem rendererItem = GetRendererItem(el.Attribute("MacAddress").Value, el.Attribute("UID").Value);
                                    rendererItem.DeviceName = nickName;
                                    UpdataRendererItem(rendererItem);
                                }
                            }

                            return false;
                        }
                    }
                    // Checked only after the duplicate scan, so an item with an empty MAC can
                    // still rename a matching stored entry but is never added.
                    if (item.MacAddress == null || item.MacAddress.Trim() == "")
                        return false;

                    // The file is parsed a second time here, as an XmlDocument, to append the new
                    // element.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(DMRListXmlFileName);
                    XmlElement root = xmlDoc.DocumentElement;

                    XmlElement xml = xmlDoc.CreateElement("DMR");

                    // Same four-step icon fallback as GetTempRendererItem; the chosen name
                    // overwrites both icon fields of the caller's item.
                    string iconName = GetDefaultIcon(item.ModelName);

                    if (iconName == "icon11")
                    {
                        iconName = GetDefaultIcon(item.DeviceName);

                        if (iconName == "icon11")
                        {
                            iconName = GetEctIcon(item.ModelName);
                            if (iconName == "icon11")
                                iconName = GetEctIcon(item.DeviceName);
                        }
                    }

                    item.ActiveIconName = iconName;
                    item.DefaultIconName = iconName;

                    SharingService service = new SharingService();

                    // Null fields are replaced by empty strings on the caller's item as well as in
                    // the element, so every DMR element gets all the attributes whose .Value the
                    // readers access.
                    if (item.NickName == null)
                        item.NickName = "";
                    xml.SetAttribute("NickName", item.NickName);
                    if (item.DeviceName == null)
                        item.DeviceName = "";
                    xml.SetAttribute("DeviceName", item.DeviceName);
                    if (item.MacAddress == null)
                        item.MacAddress = "";
                    xml.SetAttribute("MacAddress", item.MacAddress);
                    // SharingStatus is always written empty, whatever the item holds; readers map
                    // it to false, and ConnectStatus counts it as neither True nor False.
                    xml.SetAttribute("SharingStatus", "");
                    if (item.UID == null)
                        item.UID = "";
                    xml.SetAttribute("UID", item.UID);
                    if (item.ActiveIconName == null)
                        item.ActiveIconName = "";
                    xml.SetAttribute("ActiveIconName", item.ActiveIconName);
                    if (item.DefaultIconName == null)
                        item.DefaultIconName = "";
                    xml.SetAttribute("DefaultIconName", item.DefaultIconName);
                    if (item.ModelName == null)
                        item.ModelName = "";
                    xml.SetAttribute("ModelName", item.ModelName);
                    // Appends after existing elements, so file order is insertion order, which
                    // decides the first match in GetRendererItem(uid).
                    root.AppendChild(xml);
                    xmlDoc.Save(DMRListXmlFileName);                   
                    return true;
                }
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.Debug, "AddRendererItem : " + e);
                return false;
            }
        }
        /// <summary>
        /// Selects elements by MacAddress and UID, saves the file and raises
        /// DmrItemPropertiesChanged with the item; every exception is swallowed.
        /// </summary>
        public void UpdataRendererIpAddress(RendererItem item)
        {
            try
            {
                XElement DMRList = XElement.Load(DMRListXmlFileName);

                var r = from el in DMRList.Elements("DMR")
                        where (string)el.Attribute("MacAddress") == item.MacAddress &&
                            (string)el.Attribute("UID") == item.UID
                        select el;

                foreach (XElement el in r)
                {
                    try
                    {
                        if (el.Attribute("IpAddress") != null)
                        {
                            string ip = item.IpAddress;
                        }
                    }
                    catch { }
                }

                DMRList.Save(DMRListXmlFileName);

                this.mDmrItemPropertiesChanged(item, new EventArgs());
            }
            catch { }
        }
        /// <summary>
        /// Writes NickName, DeviceName, SharingStatus and ActiveIconName of the first element
        /// matching MacAddress and UID; DefaultIconName, ModelName and both keys are left
        /// unchanged. Exceptions, including one from a missing attribute, are swallowed.
        /// </summary>
        public void UpdataRendererItem(RendererItem item)
        {
            try
            {
                XElement DMRList = XElement.Load(DMRListXmlFileName);

                var r = from el in DMRList.Elements("DMR")
                        where (string)el.Attribute("MacAddress") == item.MacAddress &&
                            (string)el.Attribute("UID") == item.UID
                        select el;
                string oldNickName = string.Empty;
                foreach (XElement el in r)
                {
                    oldNickName = el.Attribute("NickName").Value;
                    el.Attribute("NickName").Value = item.NickName;
                    el.Attribute("DeviceName").Value = item.DeviceName;
                    // bool.ToString gives "True" or "False", the exact strings that the readers
                    // and ConnectStatus compare against.
                    el.Attribute("SharingStatus").Value = item.SharingStatus.ToString();
                    el.Attribute("ActiveIconName").Value = item.ActiveIconName;

                    break;
                }

                // Saved even when nothing matched, and before the event is raised, so handlers
                // that reload the file see the change.
                DMRList.Save(DMRListXmlFileName);

                this.mDmrItemPropertiesChanged(item, new EventArgs());

                // Sends the old nickname with the UID. If no element matched, oldNickName stays
                // empty, so any non-empty NickName triggers the message.
                if (oldNickName != item.NickName)
                {
                    SmartShare.ViewUtils.MiniControllerProtocol.Instance.SendMessage(oldNickName, item.UID, MiniRequestType.MINIREQ_TITLECHANGED);
                }
            }
            catch { }
            
        }
        /// <summary>
        /// Returns one item per DMR element in file order, with SharingStatus true only for the
        /// exact string "True" and an empty IP address, since the file holds none. Errors loading
        /// the file propagate to the caller.
        /// </summary>
        public List<RendererItem> GetRendererItems()
        {
            WpfApplication.DoEvents();
            XElement DMRList = XElement.Load(DMRListXmlFileName);

            var r = from el in DMRList.Elements("DMR") select el;

            List<RendererItem> items = new List<RendererItem>();

            foreach (XElement el in r)
            {
                try
                {
                    items.Add(new RendererItem(
                        el.Attribute("NickName").Value,
                        el.Attribute("DeviceName").Value,
                        el.Attribute("UID").Value,
                        el.Attribute("SharingStatus").Value == "True" ? true : false,
                        el.Attribute("ActiveIconName").Value,
                        el.Attribute("DefaultIconName").Value,
                        el.Attribute("MacAddress").Value,
                        el.Attribute("ModelName").Value,
                        ""));
                }
                catch
                {
                    items.Add(new RendererItem(
                        el.Attribute("NickName").Value,
                        el.Attribute("DeviceName").Value,
                        el.Attribute("UID").Value,
                        el.Attribute("SharingStatus").Value == "True" ? true : false,
                        el.Attribute("ActiveIconName").Value,
                        el.Attribute("DefaultIconName").Value,
                        el.Attribute("MacAddress").Value,
                        el.Attribute("ModelName").Value,
                        ""));
                }
            }
            return items;
        }

        /// <summary>
        /// Maps elements the same way as GetRendererItems, but from the device list file; a missing
        /// file gives an empty list rather than an exception.
        /// </summary>
        public List<RendererItem> GetDeviceItems()
        {
            WpfApplication.DoEvents();
            List<RendererItem> items = new List<RendererItem>();
            if (!File.Exists(DeviceListXmlFileName))
            {
                return items;
            }
            XElement DMRList = XElement.Load(DeviceListXmlFileName);

            var r = from el in DMRList.Elements("DMR") select el;

            foreach (XElement el in r)
            {
                try
                {
                    items.Add(new RendererItem(
                        el.Attribute("NickName").Value,
                        el.Attribute("DeviceName").Value,
                        el.Attribute("UID").Value,
                        el.Attribute("SharingStatus").Value == "True" ? true : false,
                        el.Attribute("ActiveIconName").Value,
                        el.Attribute("DefaultIconName").Value,
                        el.Attribute("MacAddress").Value,
                        el.Attribute("ModelName").Value,
                        ""));
                }
                catch
                {
                    items.Add(new RendererItem(
                        el.Attribute("NickName").Value,
                        el.Attribute("DeviceName").Value,
                        el.Attribute("UID").Value,
                        el.Attribute("SharingStatus").Value == "True" ? true : false,
                        el.Attribute("ActiveIconName").Value,
                        el.Attribute("DefaultIconName").Value,
                        el.Attribute("MacAddress").Value,
                        el.Attribute("ModelName").Value,
                        ""));
                }
            }
            return items;
        }


        /// <summary>
        /// True when some renderer, matched by UID and MacAddress, has a different SharingStatus in
        /// the two lists; items present in only one list never count. Example: old {A, false} and
        /// new {A, true} give true, while old {A} and new {B} give false whatever their statuses.
        /// </summary>
        public bool ChangedDeviceList(List<RendererItem> oItems, List<RendererItem> nItems)
        {
            foreach (RendererItem item in oItems)
            {
                foreach (RendererItem item2 in nItems)
                {
                    if (item.UID == item2.UID && item.MacAddress == item2.MacAddress
                        && item.SharingStatus != item2.SharingStatus)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first element matching both keys; when none matches it returns a
        /// RendererItem from the parameterless constructor, never null.
        /// </summary>
        public RendererItem GetRendererItem(string mac, string uid)
        {
            XElement DMRList = XElement.Load(DMRListXmlFileName);

            var r = from el in DMRList.Elements("DMR")
                    where (string)el.Attribute("MacAddress") == mac &&
                        (string)el.Attribute("UID") == uid
                    select el;

            foreach (XElement el in r)
            {
                try
                {
                    return new RendererItem(
                        el.Attribute("NickName").Value,
                        el.Attribute("DeviceName").Value,
                        el.Attribute("UID").Value,
                        el.Attribute("SharingStatus").Value == "True" ? true : false,
                        el.Attribute("ActiveIconName").Value,
                        el.Attribute("DefaultIconName").Value,
                        el.Attribute("MacAddress").Value,
                        el.Attribute("ModelName").Value,
                        "");
                }
                catch
                {
                    return new RendererItem(
                        el.Attribute("NickName").Value,
                        el.Attribute("DeviceName").Value,
                        el.Attribute("UID").Value,
                        el.Attribute("SharingStatus").Value == "True" ? true : false,
                        el.Attribute("ActiveIconName").Value,
                        el.Attribute("DefaultIconName").Value,
                        el.Attribute("MacAddress").Value,
                        el.Attribute("ModelName").Value,
                        "");
                }
            }
            return new RendererItem();
        }

        /// <summary>
        /// Matches on UID alone; if several elements share the UID under different MAC addresses,
        /// the earliest in the file wins.
        /// </summary>
        public RendererItem GetRendererItem(string uid)
        {
            XElement DMRList = XElement.Load(DMRListXmlFileName);

            var r = from el in DMRList.Elements("DMR")
                    where (string)el.Attribute("UID") == uid
                    select el;

            foreach (XElement el in r)
            {
                try
                {
                    return new RendererItem(
                        el.Attribute("NickName").Value,
                        el.Attribute("DeviceName").Value,
                        el.Attribute("UID").Value,
                        el.Attribute("SharingStatus").Value == "True" ? true : false,
                        el.Attribute("ActiveIconName").Value,
                        el.Attribute("DefaultIconName").Value,
                        el.Attribute("MacAddress").Value,
                        el.Attribute("ModelName").Value,
                        "");
                }
                catch
                {
                    return new RendererItem(
                        el.Attribute("NickName").Value,
                        el.Attribute("DeviceName").Value,
                        el.Attribute("UID").Value,
                        el.Attribute("SharingStatus").Value == "True" ? true : false,
                        el.Attribute("ActiveIconName").Value,
                        el.Attribute("DefaultIconName").Value,
                        el.Attribute("MacAddress").Value,
                        el.Attribute("ModelName").Value,
                        "");
                }
            }
            return new RendererItem();
        }

        /// <summary>
        /// Fallback icon rules applied after GetDefaultIcon finds nothing. They are
        /// case-insensitive substring tests, with "sonos" checked before "dsm-210" and icon11 as
        /// the no-match result that every caller tests for. A null name throws.
        /// </summary>
        public string GetEctIcon(string dName)
        {
            Match result = Regex.Match(dName.ToLower(), "sonos");
            if (result.Success)
            {
                return "icon6";
            }
            else
            {
                result = Regex.Match(dName.ToLower(), "dsm-210");
                if (result.Success)
                {
                    return "icon10";
                }
            }

            return "icon11";
        }

        /// <summary>
        /// First matching rule wins, in this order: "windows media player" anywhere gives icon1, a
        /// name starting with "lgpc" gives icon1, "tv" anywhere gives icon7, "phone" anywhere gives
        /// icon8, otherwise icon11.
        /// </summary>
        public string GetDefaultIcon(string dName)
        {
            Match result = Regex.Match(dName.ToLower(), "windows media player");

            if (result.Success)
            {
                return "icon1";
            }
            else
            {
                // The length test is strictly greater than 4, so a name that is exactly "LGPC" is
                // not caught here and, containing neither tv nor phone, ends as icon11.
                if (dName.Length > 4 && dName.Substring(0, 4).ToLower() == "lgpc")
                    return "icon1";

                // Substring test, so any name containing the letters tv, such as "Living Room TV",
                // gives icon7 even if it also contains "phone".
                result = Regex.Match(dName.ToLower(), "tv");
                if (result.Success)
                {
                    return "icon7";
                }
                else
                {
                    result = Regex.Match(dName.ToLower(), "phone");
                    if (result.Success)
                    {
                        return "icon8";
                    }
                }
            }

            return "icon11";
        }
        /// <summary>
        /// With state true, reports whether any element has SharingStatus "False"; with false,
        /// whether any has "True". Elements with an empty or missing status count for neither, and
        /// only the presence of a match matters, since the counter is just compared with zero.
        /// </summary>
        public bool ConnectStatus(bool state)
        {
            if (state)
            {
                XElement DMRList = XElement.Load(DMRListXmlFileName);

                var r = from el in DMRList.Elements("DMR")
                        where (string)el.Attribute("SharingStatus") == "False"
                        select el;
                int connectedDisk = 0;
                foreach (XElement el in r)
                {
                    connectedDisk++;
                }
                if (connectedDisk == 0)
                    return false;
                else
                    return true;
            }
            else
            {
                XElement DMRList = XElement.Load(DMRListXmlFileName);

                var r = from el in DMRList.Elements("DMR")
                        where (string)el.Attribute("SharingStatus") == "True"
                        select el;

                int connectedDisk = 0;
                foreach (XElement el in r)
                {
                    connectedDisk++;
                }
                if (connectedDisk == 0)
                    return false;
                else
                    return true;
            }
        }
        #endregion Public Method


        #region IconData       

        /// <summary>
        /// One selectable icon: a name used as the lookup key, the image path, and a second path
        /// that GetIconToName can prefix per media type.
        /// </summary>
        public class IconData
        {

            public string IconName
            {
                get;
                set;

            }
            public string IconFullPath
            {
                get;
                set;
            }
            public string OverIconFullPath
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Rebuilds the list on every access: built-in icons from the resource, then image files in
        /// the user icon folder, then icons added through AddIconData. Changes made to a returned
        /// list are lost on the next get.
        /// </summary>
        public List<IconData> IconList
        {
            get
            {
                iconList = LoadIconData();
                // Reading IconFolder creates the folder if needed, so GetFiles does not fail on a
                // first run.
                DirectoryInfo dir = new DirectoryInfo(IconFolder);

                foreach (FileInfo fileInfo in dir.GetFiles())
                {
                    // Extensions are compared lower-cased, so "PHOTO.PNG" is accepted; both paths
                    // are set to the file, and IconName is the file name with extension.
                    if (fileInfo.Extension.ToLower() == ".jpg"
                        || fileInfo.Extension.ToLower() == ".gif"
                        || fileInfo.Extension.ToLower() == ".png"
                        || fileInfo.Extension.ToLower() == ".bmp"
                        || fileInfo.Extension.ToLower() == ".ico")
                    {
                        iconList.Add(new IconData
                        {
                            IconFullPath = fileInfo.FullName,
                            OverIconFullPath = fileInfo.FullName,
                            IconName = fileInfo.Name
                        });
                    }
                }

                // Added icons come last, so a lookup by name finds a built-in or folder icon of
                // that name first.
                iconList.AddRange(addedIconList);
                return iconList;
            }
        }

        /// <summary>
        /// Each call rebuilds IconList (a resource read plus a folder scan) and returns the first
        /// icon with this name, or an empty IconData, never null.
        /// </summary>
        public IconData GetIconToName(string name)
        {
            foreach (IconData data in IconList)
            {
                if (data.IconName == name)
                {
                    return data;
                }
            }
            return new IconData();
        }

        /// <summary>
        /// Works like GetIconToName but compares IconFullPath exactly, so paths differing in case
        /// or slashes do not match.
        /// </summary>
        public IconData GetIconToPath(string path)
        {
            foreach (IconData data in IconList)
            {
                if (data.IconFullPath == path)
                {
                    return data;
                }
            }
            return new IconData();
        }

        /// <summary>
        /// Built-in icons get OverIconFullPath prefixed with the per-type folder from the resource.
        /// Built-ins come first in IconList and are rebuilt on every access, so the prefix goes
        /// onto a fresh object and does not pile up across calls.
        /// </summary>
        public IconData GetIconToName(string name, string type)
        {
            foreach (IconData data in IconList)
            {
                if (data.IconName == name)
                {
                    if (DefaultIconList(data.IconName))
                    {
                        // Example: type "Photo" with a resource photo attribute "P/" and IconOver
                        // "a.png" gives "P/a.png". A missing attribute makes the prefix null,
                        // which string concatenation treats as empty.
                        data.OverIconFullPath = DefaultIconOverPath(type) + data.OverIconFullPath;
                        return data;
                    }
                    return data;
                }
            }
            return new IconData();


        }

        /// <summary>
        /// The icon is kept in a separate list that every IconList access appends, so the added
        /// icon stays in IconList for the lifetime of this instance.
        /// </summary>
        public void AddIconData(string name,string path)
        {
            foreach (IconData data in IconList)
            {
                if (data.IconName == name)
                {
                    return;
                }
            }
            // The name check covers built-in, folder and earlier added icons, so a duplicate name
            // is ignored and the first path registered for it stays.
            addedIconList.Add(new IconData { IconName =name, IconFullPath = path, OverIconFullPath = path});
        }

        /// <summary>
        /// Reads the resource again on each call; true only for names of built-in Item entries.
        /// </summary>
        public bool DefaultIconList(string name)
        {
            List<IconData> items = LoadIconData();
            foreach (IconData data in items)
            {
                if (data.IconName == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// "Movie" and "Photo" are matched exactly and case-sensitively; any other type, including
        /// null, falls back to the music path.
        /// </summary>
        private string DefaultIconOverPath(string type)
        {
            if ("Movie".Equals(type))
            {
                return LoadIconPath("Movie");
            }
            else if ("Photo".Equals(type))
            {
                return LoadIconPath("Photo");
            }
            return LoadIconPath("Music");
        }

        /// <summary>
        /// Any element named Item, at any depth, becomes an icon built from its Name, Icon and
        /// IconOver attributes, and a missing attribute leaves that field null. On any error the
        /// items read so far are returned, and the reader is closed in finally.
        /// </summary>
        private List<IconData> LoadIconData()
        {
            XmlReader reader = null;
            List<IconData> items = new List<IconData>();
            try
            {
                System.Windows.Resources.StreamResourceInfo res = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/IconList.xml"));
                reader = new XmlTextReader(res.Stream);

                while (reader.Read())
                {
                    // check if we are at the list
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "Item":
                                items.Add(new IconData { IconName = reader.GetAttribute("Name"), IconFullPath = reader.GetAttribute("Icon"), OverIconFullPath = reader.GetAttribute("IconOver") });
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
                if (reader != null) reader.Close();
            }
            return items;
        }

        /// <summary>
        /// Returns the movie, photo or music attribute of the first iconList element in the
        /// resource, or an empty string if there is none or reading fails; a present element
        /// lacking the attribute yields null.
        /// </summary>
        private string LoadIconPath(string type)
        {
            XmlReader reader = null;
            try
            {
                System.Windows.Resources.StreamResourceInfo res = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/IconList.xml"));
                reader = new XmlTextReader(res.Stream);

                while (reader.Read())
                {
                    // check if we are at the list
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "iconList":
                                if ("Movie".Equals(type))
                                {
                                    return reader.GetAttribute("movie");
                                }
                                else if ("Photo".Equals(type))
                                {
                                    return reader.GetAttribute("photo");
                                }
                                return reader.GetAttribute("music");
                        }
                    }

                }
            }
            catch
            {
            }
            finally
            {
                if (reader != null) reader.Close();
            }
            return "";

        }
        #endregion IconData

    }

}
