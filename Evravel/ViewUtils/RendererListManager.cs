/*
 * Keeps a per-user XML list of media renderers, a DMRList root with one DMR element per device
 * keyed by MacAddress and UID, and works out the icons shown for them. The single static instance
 * creates the list file when it is built. The methods that read or change the list load the file
 * from disk, edit an XElement or XmlDocument tree and save it back, so the file, not memory, is
 * the shared state. New entries get icon names from a chain of substring rules, and later name,
 * status or address edits raise DmrItemPropertiesChanged after saving. Icon data combines the
 * IconList.xml application resource, image files in the user's icon folder and icons added at run
 * time, and is rebuilt on every IconList read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Evravel.Models;
using System.Xml.Linq;
using System.Windows;
using System.Xml;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using DMCStack.MediaServer;
using DMCStack.Common;
using Encoder = System.Text.Encoder;
using System.Net;
using DMCStack.Utils;
using DMCStack.MediaRenderer;
using SmartShare.ViewUtils;

namespace Evravel.ViewUtils
{
    /// <summary>
    /// DMR Manager
    /// </summary>
    public class RendererListManager
    {
        /// <summary>
        /// Each read creates the icon folder if it is missing, so IconList can enumerate it without
        /// its own existence check.
        /// </summary>
        public string IconFolder
        {
            get
            {
                if( !Directory.Exists( iconFolder ) )
                {
                    Directory.CreateDirectory( iconFolder );
                }
                return iconFolder;
            }
        }
        /// <summary>
        /// The path is fixed when the instance is built, from the user application directory and
        /// UserInfo.UserName at that moment; a later change of user name does not move it.
        /// </summary>
        private string iconFolder = UserSettings.Instance.UserApplicationDirectory
            + string.Format( @"User\{0}\Icon\", UserInfo.UserName );

        /// <summary>
        /// This is the list the class reads and writes; the constructor makes sure it exists before
        /// any other member uses it. The same string object is what AddRendererItem locks on.
        /// </summary>
        public string DMRListXmlFileName = UserSettings.Instance.UserApplicationDirectory
            + string.Format( @"User\{0}\DmrItemList.xml", UserInfo.UserName );

        /// <summary>
        /// Only read, by GetDeviceItems; nothing in this class creates or writes this file.
        /// </summary>
        public string DeviceListXmlFileName = UserSettings.Instance.UserApplicationDirectory
            + string.Format( @"User\{0}\DeviceList.xml", UserInfo.UserName );

        /// <summary>
        /// Private, so the static instance field holds the only instance; it runs once, on first
        /// use of the class, and creates the list file then.
        /// </summary>
        private RendererListManager()
        {
            CreateRendererListXmlFile();
        }

        /// <summary>
        /// RendererListManager instance
        /// </summary>
        public static RendererListManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// create RendererXMLList File
        /// </summary>
        public void CreateRendererListXmlFile()
        {
            try
            {
                // FileMode.Open throws when the file does not exist, and that exception alone
                // leads to writing a new list.
                FileStream fs = new FileStream( DMRListXmlFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
                fs.Flush();
                fs.Close();
            }
            catch( FileNotFoundException )
            {
                // Reached only when the file is missing; the containing user directory must
                // already exist, because a missing directory raises DirectoryNotFoundException,
                // which this catch does not take.
                XmlTextWriter xmlWriter = new XmlTextWriter( DMRListXmlFileName, Encoding.UTF8 );
                xmlWriter.Formatting = Formatting.Indented;

                // write initial elements
                xmlWriter.WriteStartElement( "DMRList" );

                // The result is an empty DMRList root, the element whose DMR children every reader
                // below enumerates.
                xmlWriter.WriteEndElement();

                xmlWriter.Flush();
                xmlWriter.Close();
            }

            SmartShare.ViewUtils.Utils.UserAccount( DMRListXmlFileName );
        }

        /// <summary>
        /// Display name of a renderer
        /// </summary>
        /// <param name="modelName"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public string DmrNickName( string modelName, string name )
        {
            // Both strings must be non-null, since ToLower is called on them. The name is cut at
            // its last " (" when either the model name or the name contains "windows media
            // player". Example: "Den PC (Player)" gives "Den PC".
            // RightToLeft finds the last " (", so "A (b) (c)" gives "A (b)". A name without " ("
            // is kept whole.
            Match cut = Regex.Match( name, " \\(", RegexOptions.RightToLeft );
            // Regex.Match here is a plain substring test, since the pattern has no special
            // characters; the model name is tested before the device name, and a match on either
            // returns the same cut of name.
            if( Regex.Match( modelName.ToLower(), "windows media player" ).Success == true )
            {
                return cut.Success ? name.Substring( 0, cut.Index ) : name;
            }

            if( Regex.Match( name.ToLower(), "windows media player" ).Success == true )
            {
                return cut.Success ? name.Substring( 0, cut.Index ) : name;
            }

            return name;
        }

        /// <summary>
        /// DMR add to file
        /// </summary>
        /// <param name="renderer"></param>
        /// <returns></returns>
        public bool AddRendererItem( Renderer renderer )
        {
            try
            {
                // The true SharingStatus and the empty icon names never reach the file, because
                // the RendererItem overload picks the icons itself and stores SharingStatus as an
                // empty string. Any exception, including one from a null IPAddress or from
                // Helper.GetMacAddress, is logged and gives false.
                RendererItem addItem = new RendererItem( DmrNickName( renderer.ModelName, renderer.Name ),
                   renderer.Name, renderer.UniqueDeviceName, true, "", "",
                   Helper.GetMacAddress( renderer.IPAddress.ToString() ), renderer.ModelName, renderer.IPAddress.ToString() );
                return AddRendererItem( addItem );
            }
            catch( Exception ex )
            {
                FileLogger.Instance.Log( LogLevel.Error, "AddRendererItem : " + ex );
                return false;
            }
        }

        /// <summary>
        /// Builds the same item AddRendererItem would store, icon chain included, but with an empty
        /// MAC address and without touching the file.
        /// </summary>
        public RendererItem GetTempRendererItem( DMCStack.MediaRenderer.Renderer renderer )
        {
            RendererItem tmpItem = new RendererItem( RendererListManager.Instance.DmrNickName( renderer.ModelName, renderer.Name ),
                   renderer.Name, renderer.UniqueDeviceName, true, "", "", "", renderer.ModelName, renderer.IPAddress.ToString() );

            // Icon chain: the general rules on the model name, then on the device name, then the
            // narrower GetEctIcon rules on each; "icon11" is what both rule sets return when
            // nothing matches, so it means try the next. Example: model "X1" and name "Living Room
            // TV" give icon11 from the model, then icon7 from the name.
            string icon = Instance.GetDefaultIcon( tmpItem.ModelName );
            if( icon == "icon11" )
            {
                icon = Instance.GetDefaultIcon( tmpItem.DeviceName );
                if( icon == "icon11" )
                {
                    icon = Instance.GetEctIcon( tmpItem.ModelName );
                    if( icon == "icon11" )
                    {
                        icon = Instance.GetEctIcon( tmpItem.DeviceName );
                    }
                }
            }
            // Both get the same value; UpdataRendererItem can later change ActiveIconName, while
            // DefaultIconName keeps the rule result.
            tmpItem.ActiveIconName = icon;
            tmpItem.DefaultIconName = icon;

            return tmpItem;
        }

        /// <summary>
        /// DMR add to file
        /// </summary>
        /// <param name="item"></param>
        public bool AddRendererItem( RendererItem item )
        {
            try
            {
                // The lock makes concurrent AddRendererItem calls on the instance run one at a
                // time, so two calls cannot both pass the duplicate check and append the same
                // device; the other file methods here do not take it.
                lock( DMRListXmlFileName )
                {
                    // This tree is used only for the duplicate check; the append further down
                    // reloads the file into an XmlDocument.
                    XElement xdoc = XElement.Load( DMRListXmlFileName );
                    IEnumerable<XElement> dmrList = from el in xdoc.Elements( "DMR" )
                                                    select el;

                    FileLogger.Instance.Log( LogLevel.Info, "AddRendererItem 1" );

                    foreach( XElement element in dmrList )
                    {
                        // An entry matches only on both MacAddress and UID; an element lacking
                        // either attribute throws here, and the catch logs it and returns false.
                        if( element.Attribute( "MacAddress" ).Value == item.MacAddress )
                        {
                            if( element.Attribute( "UID" ).Value == item.UID )
                            {
                                // A known device whose reported name changed gets its stored name
                                // refreshed. If the stored NickName still equals the stored
                                // DeviceName, it follows the new name too; a NickName that differs
                                // is kept. Example: stored "Den"/"Den" with new name "Den 2" gives
                                // "Den 2"/"Den 2".
                                if( element.Attribute( "DeviceName" ).Value != item.DeviceName )
                                {
                                    if( element.Attribute( "DeviceName" ).Value == element.Attribute( "NickName" ).Value )
                                    {
                                        string devicename = RendererListManager.Instance.DmrNickName( item.ModelName, item.DeviceName );
                                        // GetRendererItem and UpdataRendererItem each reload and
                                        // save the file themselves, which leaves the tree loaded
                                        // above out of date; nothing is lost, because this method
                                        // returns right after without saving that tree.
                                        RendererItem tmpitem = RendererListManager.Instance.GetRendererItem( element.Attribute( "MacAddress" ).Value, element.Attribute( "UID" ).Value );
                                        tmpitem.DeviceName = devicename;
                                        tmpitem.NickName = devicename;
                                        RendererListManager.Instance.UpdataRendererItem( tmpitem );
                                    }
                                    else
                                    {
                                        string devicename = RendererListManager.Instance.DmrNickName( item.ModelName, item.DeviceName );
                                        RendererItem tmpitem = RendererListManager.Instance.GetRendererItem( element.Attribute( "MacAddress" ).Value, element.Attribute( "UID" ).Value );
                                        tmpitem.DeviceName = devicename;
                                        RendererListManager.Instance.UpdataRendererItem( tmpitem );
                                    }
                                }
                                // A match always returns false, with or without a rename, so a
                                // device is never stored twice under the same MAC and UID.
                                return false;
                            }
                        }
                    }

                    // A blank MAC cannot serve as a key, so such an item is never appended.
                    if( ( item.MacAddress == null ) || ( item.MacAddress.Trim() == "" ) )
                    {
                        return false;
                    }

                    XmlDocument dataDoc = new XmlDocument();
                    // With a null resolver, Load does not fetch any external DTD or entity the
                    // file refers to.
                    dataDoc.XmlResolver = null;
                    dataDoc.Load( DMRListXmlFileName );

                    XmlElement root = dataDoc.DocumentElement;
                    XmlElement dmrElemt = dataDoc.CreateElement( "DMR" );

                    // Same chain as in GetTempRendererItem; any icon names the item arrived with
                    // are overwritten.
                    string icon = GetDefaultIcon( item.ModelName );
                    if( icon == "icon11" )
                    {
                        icon = GetDefaultIcon( item.DeviceName );
                        if( icon == "icon11" )
                        {
                            icon = GetEctIcon( item.ModelName );
                            if( icon == "icon11" )
                            {
                                icon = GetEctIcon( item.DeviceName );
                            }
                        }
                    }
                    item.ActiveIconName = icon;
                    item.DefaultIconName = icon;
                    SharingService server = new SharingService();
                    
                    // Each null property is replaced by "" on the caller's item itself, and
                    // SetAttribute always writes the attribute, so every stored DMR has all eight
                    // attributes the readers below expect.
                    if(item.NickName == null)
                        item.NickName = "";
                    dmrElemt.SetAttribute( "NickName", item.NickName );

                    if (item.DeviceName == null)
                        item.DeviceName = "";
                    dmrElemt.SetAttribute("DeviceName", item.DeviceName);

                    if (item.MacAddress == null)
                        item.MacAddress = "";
                    dmrElemt.SetAttribute("MacAddress", item.MacAddress);
                    // Stored empty, not "True" or "False", so a new entry reads back as false and
                    // counts for neither branch of ConnectStatus until UpdataRendererItem writes
                    // it.
                    dmrElemt.SetAttribute("SharingStatus", "");

                    if (item.UID == null)
                        item.UID = "";
                    dmrElemt.SetAttribute("UID", item.UID);
                    if (item.ActiveIconName == null)
                        item.ActiveIconName = "";
                    dmrElemt.SetAttribute("ActiveIconName", item.ActiveIconName);
                    if (item.DefaultIconName == null)
                        item.DefaultIconName = "";
                    dmrElemt.SetAttribute("DefaultIconName", item.DefaultIconName);

                    if (item.ModelName == null)
                        item.ModelName = "";
                    dmrElemt.SetAttribute("ModelName", item.ModelName);  

                    root.AppendChild( dmrElemt );

                    // The whole document is written back over the file while the lock is still
                    // held.
                    dataDoc.Save( DMRListXmlFileName );

                    return true;
                }
            }
            catch( Exception ex )
            {
                FileLogger.Instance.Log( LogLevel.Error, "AddRendererItem : " + ex );
                return false;
            }
        }

        /// <summary>
        /// Only entries that already carry an IpAddress attribute are changed; the attribute is
        /// never created here, and AddRendererItem does not write one.
        /// </summary>
        public void UpdataRendererIpAddress( RendererItem item )
        {
            try
            {
                XElement root = XElement.Load( DMRListXmlFileName );
                // The (string) casts give null for a missing attribute instead of throwing, so
                // elements without MacAddress or UID just do not match.
                IEnumerable<XElement> dmrList = from el in root.Elements( "DMR" )
                                                where ( (string)el.Attribute( "MacAddress" ) == item.MacAddress &&
                                                ( (string)el.Attribute( "UID" ) == item.UID ) )
                                                select el;

                foreach( XElement element in dmrList )
                {
                    try
                    {
                        if( element.Attribute( "IpAddress" ) != null )
                        {
                            element.Attribute( "IpAddress" ).Value = item.IpAddress;
                        }
                    }
                    catch
                    {
                    }
                }

                // The file is saved even when no entry matched, and the event is then raised with
                // the item as passed in.
                root.Save( DMRListXmlFileName );
                DmrItemPropertiesChanged( item, new EventArgs() );
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raised by UpdataRendererIpAddress and UpdataRendererItem after the file is saved, with
        /// the caller's item as sender, so handlers that reread the file see the new values.
        /// </summary>
        public event DMREventHandler DmrItemPropertiesChanged;

        /// <summary>
        /// DMR itme properties update
        /// </summary>
        /// <param name="item"></param>
        public void UpdataRendererItem( RendererItem item )
        {
            try
            {
                // Finds the entry by MacAddress and UID and rewrites NickName, DeviceName,
                // SharingStatus and ActiveIconName; UID, ModelName and DefaultIconName keep their
                // stored values.
                XElement root = XElement.Load( DMRListXmlFileName );
                IEnumerable<XElement> dmrList = from el in root.Elements( "DMR" )
                                                where ( (string)el.Attribute( "MacAddress" ) == item.MacAddress &&
                                                ( (string)el.Attribute( "UID" ) == item.UID ) )
                                                select el;
                // Holds the NickName from before the change, for the rename message below.
                string title = string.Empty;
                foreach( XElement element in dmrList )
                {
                    title = element.Attribute( "NickName" ).Value;

                    element.Attribute( "NickName" ).Value = item.NickName;
                    element.Attribute( "DeviceName" ).Value = item.DeviceName;
                    // bool.ToString gives "True" or "False", the exact strings that the readers
                    // and ConnectStatus compare against.
                    element.Attribute( "SharingStatus" ).Value = item.SharingStatus ? true.ToString() : false.ToString();
                    element.Attribute("ActiveIconName").Value = item.ActiveIconName;

                    //MacAddress can't be changed.                    

                    break;                    
                }

                root.Save( DMRListXmlFileName );  
                DmrItemPropertiesChanged( item, new EventArgs() );
                // After saving and raising the event, a changed nickname is announced through
                // MiniControllerProtocol with the old title and the UID; an unchanged one sends
                // nothing.
                if( title != item.NickName )
                {
                    MiniControllerProtocol.Instance.SendMessage( title, item.UID, MiniRequestType.MINIREQ_TITLECHANGED );
                }
            }
            catch
            {
            }
        }      

        /// <summary>
        /// Returns one item per DMR element in document order, with an empty IP address, since the
        /// file holds none. DoEvents lets pending UI messages run before the blocking file read.
        /// </summary>
        public List<RendererItem> GetRendererItems()
        {
            WpfApplication.DoEvents();

            IEnumerable<XElement> dmrList = from el in XElement.Load( DMRListXmlFileName ).Elements( "DMR" ) select el;
            List<RendererItem> list = new List<RendererItem>();
            
            foreach( XElement element in dmrList )
            {
                try
                {
                    // SharingStatus is true only for the exact string "True"; "" or "False" give
                    // false.
                    list.Add( new RendererItem( element.Attribute( "NickName" ).Value,
                       element.Attribute( "DeviceName" ).Value,
                       element.Attribute( "UID" ).Value,
                       ( element.Attribute( "SharingStatus" ).Value == "True" ? true : false ),
                       element.Attribute( "ActiveIconName" ).Value,
                       element.Attribute( "DefaultIconName" ).Value,
                       element.Attribute( "MacAddress" ).Value,
                       element.Attribute( "ModelName" ).Value, "" ) );
                }
                catch
                {
                    list.Add( new RendererItem( element.Attribute( "NickName" ).Value,
                       element.Attribute( "DeviceName" ).Value,
                       element.Attribute( "UID" ).Value,
                       ( element.Attribute( "SharingStatus" ).Value == "True" ? true : false ),
                       element.Attribute( "ActiveIconName" ).Value,
                       element.Attribute( "DefaultIconName" ).Value,
                       element.Attribute( "MacAddress" ).Value,
                       element.Attribute( "ModelName" ).Value, "" ) );
                }
            }
            return list;
        }

        public List<RendererItem> GetDeviceItems()
        {
            WpfApplication.DoEvents();

            List<RendererItem> nList = new List<RendererItem>();

            // Unlike GetRendererItems, a missing file gives an empty list rather than an exception
            // from XElement.Load.
            if( !File.Exists( DeviceListXmlFileName ) )
            {
                return nList;
            }

            
            IEnumerable<XElement> dmrList = from el in XElement.Load( DeviceListXmlFileName ).Elements( "DMR" )
                                            select el;

            foreach( XElement element in dmrList )
            {
                try
                {
                    nList.Add( new RendererItem( element.Attribute( "NickName" ).Value,
                    element.Attribute( "DeviceName" ).Value,
                    element.Attribute( "UID" ).Value,
                    ( element.Attribute( "SharingStatus" ).Value == "True" ? true : false ),
                    element.Attribute( "ActiveIconName" ).Value,
                    element.Attribute( "DefaultIconName" ).Value,
                    element.Attribute( "MacAddress" ).Value,
                    element.Attribute( "ModelName" ).Value, "" ) );
                }
                catch
                {
                    nList.Add( new RendererItem( element.Attribute( "NickName" ).Value,
                    element.Attribute( "DeviceName" ).Value,
                    element.Attribute( "UID" ).Value,
                    ( element.Attribute( "SharingStatus" ).Value == "True" ? true : false ),
                    element.Attribute( "ActiveIconName" ).Value,
                    element.Attribute( "DefaultIconName" ).Value,
                    element.Attribute( "MacAddress" ).Value,
                    element.Attribute( "ModelName" ).Value, "" ) );
                }
            }
            return nList;
        }

        /// <summary>
        /// True only when some device present in both lists under the same UID and MAC has a
        /// different SharingStatus; added or removed devices do not count. Example: old [A/m1 true]
        /// and new [A/m1 false, B/m2 true] give true; old [A/m1 true] and new [B/m2 true] give
        /// false.
        /// </summary>
        public bool ChangedDeviceList( List<RendererItem> oItems, List<RendererItem> nItems )
        {
            foreach( RendererItem oItem in oItems )
            {
                foreach( RendererItem nItem in nItems )
                {
                    if( oItem.UID == nItem.UID && 
                        oItem.MacAddress == nItem.MacAddress &&
                        oItem.SharingStatus != nItem.SharingStatus )
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry in document order with this MAC and UID, or an item from the
        /// parameterless constructor when none matches, so the result is never null.
        /// </summary>
        public RendererItem GetRendererItem( string mac, string uid )
        {
            IEnumerable<XElement> dmrList = from el in XElement.Load( DMRListXmlFileName ).Elements( "DMR" )
                                            where ( ( (string)el.Attribute( "MacAddress" ) == mac && 
                                                    (string)el.Attribute( "UID" ) == uid ) )
                                            select el;
            foreach( XElement element in dmrList )
            {
                try
                {
                    return new RendererItem( element.Attribute( "NickName" ).Value,
                       element.Attribute( "DeviceName" ).Value,
                       element.Attribute( "UID" ).Value,
                       ( element.Attribute( "SharingStatus" ).Value == "True" ? true : false ),
                       element.Attribute( "ActiveIconName" ).Value,
                       element.Attribute( "DefaultIconName" ).Value,
                       element.Attribute( "MacAddress" ).Value,
                       element.Attribute( "ModelName" ).Value, "" );

                }
                catch
                {
                    return new RendererItem( element.Attribute( "NickName" ).Value,
                       element.Attribute( "DeviceName" ).Value,
                       element.Attribute( "UID" ).Value,
                       ( element.Attribute( "SharingStatus" ).Value == "True" ? true : false ),
                       element.Attribute( "ActiveIconName" ).Value,
                       element.Attribute( "DefaultIconName" ).Value,
                       element.Attribute( "MacAddress" ).Value,
                       element.Attribute( "ModelName" ).Value, "" );

                }
            }
            return new RendererItem();
        }

        /// <summary>
        /// Matches on UID alone; if the same UID is stored under two MACs, the first in the file
        /// wins.
        /// </summary>
        public RendererItem GetRendererItem( string uid )
        {
            IEnumerable<XElement> dmrList = from el in XElement.Load(DMRListXmlFileName).Elements("DMR")
                                            where ( ( (string)el.Attribute("UID" ) == uid ) )  
                                            select el;
            foreach (XElement element in dmrList)
            {
                try
                {
                    return new RendererItem(element.Attribute("NickName").Value,
                       element.Attribute("DeviceName").Value,
                       element.Attribute("UID").Value,
                       (element.Attribute("SharingStatus").Value == "True" ? true : false),
                       element.Attribute("ActiveIconName").Value,
                       element.Attribute("DefaultIconName").Value,
                       element.Attribute("MacAddress").Value,
                       element.Attribute("ModelName").Value, "");

                }
                catch
                {
                    return new RendererItem(element.Attribute("NickName").Value,
                       element.Attribute("DeviceName").Value,
                       element.Attribute("UID").Value,
                       (element.Attribute("SharingStatus").Value == "True" ? true : false),
                       element.Attribute("ActiveIconName").Value,
                       element.Attribute("DefaultIconName").Value,
                       element.Attribute("MacAddress").Value,
                                      element.Attribute("ModelName").Value, "");

                }
            }
            return new RendererItem();
        }

        /// <summary>
        /// Narrower rules used once GetDefaultIcon has found nothing; they test lowercase
        /// substrings, "icon11" means no match, and dName must be non-null.
        /// </summary>
        public string GetEctIcon( string dName )
        {
            if( Regex.Match( dName.ToLower(), "sonos" ).Success == true )
            {
                return "icon6";
            }
            else if( Regex.Match( dName.ToLower(), "dsm-210" ).Success == true )
            {
                return "icon10";
            }
            return "icon11";
        }

        /// <summary>
        /// Rules run in order and the first match wins: the player substring, then a name longer
        /// than four characters that starts with "lgpc" in any case, then "tv", then "phone".
        /// Example: "LGPC-Den" gives icon1 and "Smartphone TV" gives icon7, because "tv" is tested
        /// before "phone"; "LGPC" alone is only four characters, so it falls through to icon11.
        /// </summary>
        public string GetDefaultIcon( string dName )
        {
            if( Regex.Match( dName.ToLower(), "windows media player" ).Success == true )
            {
                return "icon1";
            }
            else if( ( dName.Length > 4 ) && ( dName.Substring( 0, 4 ).ToLower() == "lgpc" ) )
            {
                return "icon1";
            }
            else if( Regex.Match( dName.ToLower(), "tv" ).Success == true )
            {
                return "icon7";
            }
            else if( Regex.Match( dName.ToLower(), "phone" ).Success == true )
            {
                return "icon8";
            }

            return "icon11";
        }

        /// <summary>
        /// Tells whether switching every entry to the given state would change anything: true looks
        /// for any entry stored as "False", false for any stored as "True". Example: entries "True"
        /// and "" with state true count 0 and give false.
        /// </summary>
        public bool ConnectStatus( bool state )
        {
            if (state)
            {
                IEnumerable<XElement> dmrList = from el in XElement.Load(DMRListXmlFileName).Elements("DMR")
                                                where (string)el.Attribute("SharingStatus") == "False"
                                                select el;

                int cnt = 0;
                foreach (XElement element in dmrList)
                {
                    cnt++;
                }

                if (cnt == 0)
                {// nothing to change
                    return false;
                }

                return true;
            }
            else
            {
                IEnumerable<XElement> dmrList = from el in XElement.Load(DMRListXmlFileName).Elements("DMR")
                                                where (string)el.Attribute("SharingStatus") == "True"
                                                select el;
                int cnt = 0;
                foreach (XElement element in dmrList)
                {
                    cnt++;
                }

                if (cnt == 0)
                {// nothing to change
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Created by the static initializer on first use of the class, which runs the constructor
        /// and so creates the renderer list file.
        /// </summary>
        private static RendererListManager instance = new RendererListManager();
        /// <summary>
        /// Replaced with a fresh list on every IconList read, so changes made to it directly are
        /// lost at the next read.
        /// </summary>
        public List<IconData> iconList;
        /// <summary>
        /// Icons registered through AddIconData; held only in memory for the life of the instance
        /// and appended last on every IconList read.
        /// </summary>
        private List<IconData> addedIconList = new List<IconData>();

        public List<IconData> IconList
        {
            get
            {
                // Rebuilt on every read: resource icons first, then image files in the icon
                // folder, then added icons. The lookups below return the first match, so a
                // resource icon shadows a folder file or added icon with the same name. Each read
                // parses the resource and lists the folder again.
                iconList = LoadIconData();

                DirectoryInfo dirInfo = new DirectoryInfo( IconFolder );

                foreach( FileInfo fileInfo in dirInfo.GetFiles() )
                {
                    // Extensions are compared lowercased, so ".PNG" counts; a folder icon uses its
                    // file path as both normal and over image, and its file name, extension
                    // included, as IconName.
                    if( fileInfo.Extension.ToLower() == ".jpg"
                            || fileInfo.Extension.ToLower() == ".gif"
                            || fileInfo.Extension.ToLower() == ".png"
                            || fileInfo.Extension.ToLower() == ".bmp"
                            || fileInfo.Extension.ToLower() == ".ico" )
                    {
                        iconList.Add( new IconData() { IconFullPath = fileInfo.FullName, OverIconFullPath = fileInfo.FullName, IconName = fileInfo.Name } );
                    }
                }

                iconList.AddRange( addedIconList );

                return iconList;
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match; returns an IconData with all properties null when
        /// nothing matches.
        /// </summary>
        public IconData GetIconToName( string name )
        {
            foreach( IconData iconData in IconList )
            {
                if( iconData.IconName == name )
                {
                    return iconData;
                }
            }
            return new IconData();
        }

        /// <summary>
        /// Matches the exact full path string, so case and separators must agree.
        /// </summary>
        public IconData GetIconToPath( string path )
        {
            foreach( IconData iconData in IconList )
            {
                if( iconData.IconFullPath == path )
                {
                    return iconData;
                }
            }
            return new IconData();
        }

        /// <summary>
        /// For an icon listed in the resource, the over-image path gets the type's folder from
        /// IconList.xml put in front of it. The prefix does not build up over calls, because
        /// IconList recreates the resource IconData objects on each read and AddIconData refuses
        /// names already listed, so a kept added icon never has a resource name.
        /// </summary>
        public IconData GetIconToName( string name , string type )
        {
            foreach( IconData iconData in IconList )
            {
                if( iconData.IconName == name )
                {
                    if( DefaultIconList( iconData.IconName ) )
                    {
                        iconData.OverIconFullPath = DefaultIconOverPath( type ) + iconData.OverIconFullPath;
                        return iconData;
                    }
                    return iconData;
                }
            }
            return new IconData();
        }

        /// <summary>
        /// Skips a name already present from any source, so no duplicate is added; the one path
        /// serves as both normal and over image.
        /// </summary>
        public void AddIconData( string name, string path )
        {
            foreach( IconData iconData in IconList )
            {
                if( iconData.IconName == name )
                {
                    return;
                }
            }
            addedIconList.Add( new IconData() { IconName = name, IconFullPath = path, OverIconFullPath = path } );
        }

        /// <summary>
        /// Plain holder whose properties the lookups compare by exact string.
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
        /// Parses the resource again on each call; true only for names listed as Item there, not
        /// for folder or added icons.
        /// </summary>
        public bool DefaultIconList( string name )
        {
            List<IconData> iconList = LoadIconData();
            
            foreach( IconData iconData in iconList )
            {
                if( iconData.IconName == name )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Anything other than exactly "Movie" or "Photo", null included, falls back to the music
        /// path.
        /// </summary>
        private string DefaultIconOverPath( string type ) 
        {
            if( "Movie".Equals( type ) )
            {
                return LoadIconPath( "Movie" );
            }
            else if( "Photo".Equals( type ) )
            {
                return LoadIconPath( "Photo" );
            }
            else
            {
                return LoadIconPath( "Music" );
            }
        }

        /// <summary>
        /// Every element named Item, at any depth, gives one IconData, with null for any missing
        /// attribute. Any exception, such as a missing resource, is swallowed and the icons read up
        /// to that point are returned.
        /// </summary>
        private List<IconData> LoadIconData()
        {
            List<IconData> iconData = new List<IconData>();

            XmlReader xmlReader = null;

            try
            {
                xmlReader = new XmlTextReader( Application.GetResourceStream( ( new Uri( "pack://application:,,,/Resources/IconList.xml") ) ).Stream );


                while( xmlReader.Read() )
                {
                    if( xmlReader.NodeType == XmlNodeType.Element )
                    {
                        string xmlElementName = xmlReader.Name;
                        switch( xmlElementName )
                        {
                            case "Item":
                                iconData.Add( new IconData() { IconName = xmlReader.GetAttribute( "Name" ), IconFullPath = xmlReader.GetAttribute( "Icon" ), OverIconFullPath = xmlReader.GetAttribute( "IconOver" ) } );
                                break;
                            default:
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
                if( xmlReader != null )
                    xmlReader.Close();
            }
            return iconData;
        }

        /// <summary>
        /// Returns the type's attribute from the first iconList element, with the same Movie, Photo
        /// or other mapping as DefaultIconOverPath; "" when there is no such element or reading
        /// fails, and null when the element lacks the attribute.
        /// </summary>
        private string LoadIconPath( string type )
        {
            XmlReader xmlReader = null;
            try
            {
                xmlReader = new XmlTextReader( Application.GetResourceStream( (new Uri( "pack://application:,,,/Resources/IconList.xml" )) ).Stream );

                while( xmlReader.Read() )
                {
                    if( xmlReader.NodeType == XmlNodeType.Element )
                    {
                        string xmlElementName = xmlReader.Name;
                        switch( xmlElementName )
                        {
                            // Element names are case-sensitive, so this matches only the exact
                            // name "iconList".
                            case "iconList":
                                if( "Movie".Equals( type ) )
                                {
                                    return xmlReader.GetAttribute( "movie" );
                                }
                                else if( "Photo".Equals( type ) )
                                {
                                    return xmlReader.GetAttribute( "photo" );
                                }
                                else
                                {
                                    return xmlReader.GetAttribute( "music" );
                                }
                            default:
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
                if( xmlReader != null )
                    xmlReader.Close();
            }
            return "";
        }
    }
}
