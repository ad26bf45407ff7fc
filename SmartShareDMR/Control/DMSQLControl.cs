/*
 * Builds LibraryContainer objects from the XML stored in per-user SQLite databases, and records or
 * checks content IDs in those databases. GetTmpContents reads a row from TmpContentsDir.db and
 * strips the dc:, upnp: and dlna: prefixes. It then hands the XML to the music, video or photo
 * setter chosen by the original item's Type. Those setters fill metadata and resource URLs,
 * prefixing each URL with ServerIpAddress. ServerIpAddress reads address and port from Appinfo.ini
 * through ProcGetIpAddr, retrying with one-second pauses and caching the first usable result.
 * Database and ini paths are built lazily from the common application data folder and
 * systemIO.UserName, then cached in static fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml.Linq;
using System.Collections.Generic; // List
using System.Data.SQLite;
using System.Runtime.InteropServices;

using SmartShareDMR.Utils;

namespace SmartShareDMR.Control
{
    /// <summary>
    /// One shared instance is exposed through Instance. Each database method rewrites dbConnection
    /// just before connecting, so its value reflects only the most recent call.
    /// </summary>
    class DMSQLControl
    {
        private static DMSQLControl instance = new DMSQLControl();

        private static string dbSSContents = "";
        public string dbConnection;
        /// <summary>
        /// Cached path of TmpContentsDir.db, filled on the first read of DBTmpContentsDir and
        /// reused afterwards.
        /// </summary>
        public string dbTmpContentsDir = "";

        /// <summary>
        /// Supplies UserApplicationDirectory, under whose Thumbnail folder the art paths are built.
        /// </summary>
        systemIO sIO = new systemIO();

        /// <summary>
        /// Builds the Appinfo.ini path once, under the common application data folder and a
        /// User\&lt;UserName&gt;\DB subfolder, and caches it in appInfoIniFile. Later reads return
        /// the cached value even if systemIO.UserName changes.
        /// </summary>
        public static string AppInfoIniFile
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                appData += "\\SELSALIO Software\\SELSALIO Smart Share\\";
                if (appInfoIniFile == "")
                {
                    appInfoIniFile = appData + String.Format(@"User\{0}\DB\Appinfo.ini", systemIO.UserName);
                }
                return appInfoIniFile;
            }
        }
        /// <summary>
        /// ProcGetIpAddr reads this field directly, so the AppInfoIniFile getter must have run
        /// first to fill it.
        /// </summary>
        private static string appInfoIniFile = "";

        /// <summary>
        /// ID-to-art entries per media type, searched by GetArtUriPath; when several IDs match, the
        /// last entry wins.
        /// </summary>
        private List<StringArtUri> MusicAriUri = new List<StringArtUri>();
        private List<StringArtUri> PhotoAriUri = new List<StringArtUri>();
        private List<StringArtUri> VideoAriUri = new List<StringArtUri>();
        //
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string lpAppName,
                                                         string lpKeyName,
                                                         string lpDefault,
                                                         StringBuilder lpReturnedString,
                                                         int nSize,
                                                         string lpFileName);


        /// <summary>
        /// Same lazy caching as AppInfoIniFile, for the TmpContentsDir.db file that GetTmpContents
        /// reads and ProcAddQPlayTo writes.
        /// </summary>
        public string DBTmpContentsDir
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                appData += "\\SELSALIO Software\\SELSALIO Smart Share\\";
                if (dbTmpContentsDir == "")
                {
                    dbTmpContentsDir = appData + String.Format(@"User\{0}\DB\TmpContentsDir.db", systemIO.UserName);
                }
                return dbTmpContentsDir;
            }
        }
        /// <summary>
        /// Inserts id as a new row of tbl_qplayto in TmpContentsDir.db, over a read-write
        /// connection, and reports true. Any exception while opening or executing closes the
        /// connection and reports false instead of propagating.
        /// </summary>
        public bool ProcAddQPlayTo(string id)
        {
            try
            {
                this.dbConnection = "Data Source=" + DBTmpContentsDir + "; Version=3;";
                SQLiteConnection connectToDB = new SQLiteConnection(dbConnection);
                try
                {
                    connectToDB.Open();
                    SQLiteCommand readToDB = new SQLiteCommand(connectToDB);
                    readToDB.CommandText = "INSERT INTO tbl_qplayto VALUES (@id) ";
                    readToDB.Parameters.AddWithValue("@id", id);
                    readToDB.ExecuteNonQuery();
                    connectToDB.Close();
                    return true;
                }
                catch
                {
                    connectToDB.Close();
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        public static DMSQLControl Instance
        {
            get { return DMSQLControl.instance; }
        }

        /// <summary>
        /// Returns true when the tbl_contents row for id in SSContents.db has a nonzero addflag,
        /// for example 2. No matching row, an addflag of 0, or any error gives false. If several
        /// rows match, the last one read decides.
        /// </summary>
        public bool ProcIsServiceContentItem(string id)
        {
            int addflag = 0;

            this.dbConnection = "Data Source=" + DBSSContents + "; Version=3;Read Only=True;";
            SQLiteConnection connectToDB = new SQLiteConnection(dbConnection);
            try
            {
                connectToDB.Open();
                SQLiteCommand readToDB = new SQLiteCommand(connectToDB);
                readToDB.CommandText = "SELECT addflag FROM tbl_contents WHERE id = @id";
                readToDB.Parameters.AddWithValue("@id", id);
                using (SQLiteDataReader SQLReader = readToDB.ExecuteReader())
                {
                    while (SQLReader.HasRows && SQLReader.Read())
                    {
                        addflag = SQLReader.GetInt32(0);
                    }
                    SQLReader.Close();
                }
                connectToDB.Close();
                return (addflag == 0 ? false : true);
            }
            catch
            {
                connectToDB.Close();
                return false;
            }
        }

        /// <summary>
        /// Lazily built and cached path of SSContents.db, in the same per-user DB folder as
        /// Appinfo.ini.
        /// </summary>
        public static string DBSSContents
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                appData += "\\SELSALIO Software\\SELSALIO Smart Share\\";
                if (dbSSContents == "")
                {
                    dbSSContents = appData + String.Format(@"User\{0}\DB\SSContents.db", systemIO.UserName);
                }
                return dbSSContents;
            }
        }

        /// <summary>
        /// Pairs a content ID with the art value that GetArtUriPath places between Thumbnail\ and
        /// .jpg.
        /// </summary>
        private struct StringArtUri
        {
            public string ID;
            public string ArtUri;

            public StringArtUri(string id, string uri)
            {
                ID = id;
                ArtUri = uri;
            }
        }

        #region LibraryContainer

        /// <summary>
        /// Looks up id in tbl_tmp_mt and returns a new LibraryContainer. Id and ParentID come from
        /// the row's id and profileid columns, Title, ContentURL and Type are copied from orgItem,
        /// and the rest comes from the didlxml column. A row that throws while being filled is
        /// skipped and the next one tried; the first row that succeeds is returned at once. No
        /// match, or failure on every row, gives null.
        /// </summary>
        public LibraryContainer GetTmpContents(LibraryContainer orgItem, string id)
        {
            this.dbConnection = "Data Source=" + DBTmpContentsDir + "; Version=3;Read Only=True;";
            SQLiteConnection connectToDB = new SQLiteConnection(dbConnection);
            // Open sits outside the try, so a failure to open the database reaches the caller as
            // an exception rather than a null result.
            connectToDB.Open();

            LibraryContainer outItem;

            try
            {
                outItem = null;
                SQLiteCommand readToDB = new SQLiteCommand(connectToDB);
                readToDB.CommandText = "SELECT id, profileid, storagepath, sharedpath, didlxml  FROM tbl_tmp_mt WHERE id == @id";
                readToDB.Parameters.AddWithValue("@id", id);
                using (SQLiteDataReader SQLReader = readToDB.ExecuteReader())
                {
                    DataTable dataTable = new DataTable();
                    dataTable.Load(SQLReader);
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        try
                        {
                            outItem = new LibraryContainer();

                            outItem.Id = dataRow[0].ToString();
                            outItem.ParentID = dataRow[1].ToString();
                            // The music, video and photo setters overwrite this Title with the XML
                            // title, which is empty when the XML has none.
                            outItem.Title = orgItem.Title;
                            outItem.ContentURL = orgItem.ContentURL;
                            outItem.Type = orgItem.Type;

                            string didlxml = dataRow[4].ToString();
                            // Dropping these prefixes lets the setters find elements such as
                            // title, album and artist by bare name, without declaring namespaces.
                            didlxml = didlxml.Replace("dc:", "");
                            didlxml = didlxml.Replace("upnp:", "");
                            didlxml = didlxml.Replace("dlna:", "");


                            // A Type other than music, video or image keeps only the fields copied
                            // above, and the item is still returned.
                            if (outItem.Type == libDragType.LibraryObjectType.musicItem)
                            {
                                SetMusicContentData(didlxml, ref outItem);
                            }
                            else if (outItem.Type == libDragType.LibraryObjectType.videoItem)
                            {
                                SetVideoContentData(didlxml, ref outItem);
                            }
                            else if (outItem.Type == libDragType.LibraryObjectType.imageItem)
                            {
                                SetPhotoContentData(didlxml, ref outItem);
                            }

                            connectToDB.Close();
                            return outItem;
                        }
                        catch
                        {
                        }
                    }
                }
                connectToDB.Close();
                return null;
            }
            catch
            {
                connectToDB.Close();
                return null;
            }
        }
        #region SET_LibraryContainer
        /// <summary>
        /// Fills music metadata from the item element: title, genre, album, artist and date, each
        /// empty when missing, plus a thumbnail path built from the item Id. The first res element
        /// supplies item Size and Duration and clears Resolution. Every res whose protocolInfo
        /// lacks JPEG_TN becomes a resource with bitrate, duration and URL, with ProtocolInfo
        /// cleared. Exceptions are swallowed, leaving the item partly filled.
        /// </summary>
        public void SetMusicContentData(string xml, ref LibraryContainer item)
        {
            try
            {
                XDocument xdoc = XDocument.Parse(xml);
                // The parsed root must be named item. Any other root makes didlLite null, so the
                // text lookups give empty strings and the res query throws.
                XElement didlLite = xdoc.Element("item");
                IEnumerable<XElement> items;

                item.Title = GetElementText(didlLite, "title");
                item.Genre = GetElementText(didlLite, "genre");
                item.Album = GetElementText(didlLite, "album");

                item.ArtUri = String.Format(@"{0}Thumbnail\{1}.jpg", sIO.UserApplicationDirectory, item.Id);

                item.Artist = GetElementText(didlLite, "artist");
                item.Date = GetElementText(didlLite, "date");

                items = from resItem in didlLite.Descendants("res") select resItem;
                int i = 0;
                foreach (XElement element in items)
                {
                    // The counter limits item-level size and duration to the first res element;
                    // later ones only add resources.
                    if (i == 0)
                    {
                        item.Size = GetAttribute(element, "size");
                        item.Duration = GetAttribute(element, "duration");
                        item.Resolution = null;
                        i++;
                    }
                    libDragType.Resource res = new libDragType.Resource();
                    // url 초기화
                    res.ProtocolInfo = null;
                    res.BitRate = null;
                    res.Duration = null;
                    res.Resolution = null;
                    res.Url = null;
                    res.ProtocolInfo = GetAttribute(element, "protocolInfo");
                    if (!res.ProtocolInfo.Contains("JPEG_TN"))
                    {
                        res.BitRate = GetAttribute(element, "bitrate");
                        res.Duration = GetAttribute(element, "duration");
                        res.Resolution = null;
                        res.ProtocolInfo = null;
                        res.Url = ServerIpAddress + element.Value.Substring(7, element.Value.Length - 7).Trim();
                        item.resourceItems.Add(res);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Fills video metadata like the music setter, plus Resolution from the first res element.
        /// Exceptions are not caught here, so a parse failure reaches GetTmpContents, which skips
        /// that row. Subtitle res elements set SubTitle and SubTitlePath instead of becoming
        /// resources.
        /// </summary>
        public void SetVideoContentData(string xml, ref LibraryContainer item)
        {
            XDocument xdoc = XDocument.Parse(xml);
            XElement didlLite = xdoc.Element("item");
            IEnumerable<XElement> items;

            item.Title = GetElementText(didlLite, "title");

            item.Genre = GetElementText(didlLite, "genre");
            item.ArtUri = String.Format(@"{0}Thumbnail\{1}.jpg", sIO.UserApplicationDirectory, item.Id);

            // Replaces the Id-based path just assigned with one built from the VideoAriUri entry
            // for this Id; with no match the file name is just .jpg.
            item.ArtUri = GetArtUriPath(item.Id, libDragType.LibraryObjectType.videoItem);

            item.Date = GetElementText(didlLite, "date");

            items = from resItem in didlLite.Descendants("res") select resItem;
            int i = 0;
            foreach (XElement element in items)
            {
                if (i == 0)
                {
                    item.Size = GetAttribute(element, "size");
                    item.Duration = GetAttribute(element, "duration");
                    item.Resolution = GetAttribute(element, "resolution");
                    i++;
                }
                // SetSubtitle sets SubTitle afresh for each res, so the check below excludes only
                // the subtitle resources themselves. After the loop, SubTitle reflects the last
                // res element while SubTitlePath keeps the last subtitle found.
                SetSubtitle(element, ref item);
                if (!item.SubTitle)
                {
                    libDragType.Resource res = new libDragType.Resource();
                    res.ProtocolInfo = GetAttribute(element, "protocolInfo");
                    if (!res.ProtocolInfo.Contains("JPEG_TN"))
                    {
                        res.BitRate = GetAttribute(element, "bitrate");
                        res.Duration = GetAttribute(element, "duration");
                        res.Resolution = GetAttribute(element, "resolution");
                        res.Url = ServerIpAddress + element.Value.Substring(7, element.Value.Length - 7).Trim();
                        item.ResourceItems.Add(res);
                    }
                }
            }
        }
        /// <summary>
        /// Fills photo metadata: title, date, the thumbnail path, and Size and Resolution from the
        /// first res element. Each non-JPEG_TN res becomes a resource with bitrate, resolution and
        /// URL. Exceptions propagate as in the video setter.
        /// </summary>
        public void SetPhotoContentData(string xml, ref LibraryContainer item)
        {
            XDocument xdoc = XDocument.Parse(xml);
            XElement didlLite = xdoc.Element("item");
            IEnumerable<XElement> items;

            item.Title = GetElementText(didlLite, "title");

            item.ArtUri = String.Format(@"{0}Thumbnail\{1}.jpg", sIO.UserApplicationDirectory, item.Id);

            item.Date = GetElementText(didlLite, "date");

            items = from resItem in didlLite.Descendants("res") select resItem;
            int i = 0;
            foreach (XElement element in items)
            {
                if (i == 0)
                {
                    item.Size = GetAttribute(element, "size");
                    item.Resolution = GetAttribute(element, "resolution");
                    i++;
                }
                libDragType.Resource res = new libDragType.Resource();
                res.ProtocolInfo = GetAttribute(element, "protocolInfo");
                if (!res.ProtocolInfo.Contains("JPEG_TN"))
                {
                    res.BitRate = GetAttribute(element, "bitrate");
                    res.Resolution = GetAttribute(element, "resolution");
                    res.Url = ServerIpAddress + element.Value.Substring(7, element.Value.Length - 7).Trim();
                    item.ResourceItems.Add(res);
                }
            }
        }
        //
        public void SetSubtitle(XElement element, ref LibraryContainer item)
        {
            // Marks item as having a subtitle when protocolInfo contains one of the seven
            // http-get:*:text/ types below. SubTitlePath becomes ServerIpAddress plus the res text
            // minus its first seven characters, untrimmed, unlike resource URLs. Any other
            // protocolInfo clears SubTitle but leaves SubTitlePath unchanged.
            String protocolInfo = GetAttribute(element, "protocolInfo");

            if (protocolInfo == null) return;

            if (protocolInfo.Contains("http-get:*:text/smi"))
            {
                string url = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = ServerIpAddress + url.Substring(7, url.Length - 7);
            }
            else if (protocolInfo.Contains("http-get:*:text/srt"))
            {
                string url = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = ServerIpAddress + url.Substring(7, url.Length - 7);
            }
            else if (protocolInfo.Contains("http-get:*:text/sub"))
            {
                string url = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = ServerIpAddress + url.Substring(7, url.Length - 7);
            }
            else if (protocolInfo.Contains("http-get:*:text/ass"))
            {
                string url = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = ServerIpAddress + url.Substring(7, url.Length - 7);
            }
            else if (protocolInfo.Contains("http-get:*:text/plain"))
            {
                string url = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = ServerIpAddress + url.Substring(7, url.Length - 7);
            }
            else if (protocolInfo.Contains("http-get:*:text/ssa"))
            {
                string url = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = ServerIpAddress + url.Substring(7, url.Length - 7);
            }
            else if (protocolInfo.Contains("http-get:*:text/psb"))
            {
                string url = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = ServerIpAddress + url.Substring(7, url.Length - 7);
            }
            else
            {
                item.SubTitle = false;
            }
        }
        /// <summary>
        /// Builds &lt;UserApplicationDirectory&gt;Thumbnail\&lt;art&gt;.jpg from the last entry in
        /// the type's list whose ID equals id. With no match, or a type outside the three lists,
        /// art is empty and the path ends in Thumbnail\.jpg. An exception yields an empty string.
        /// </summary>
        private string GetArtUriPath(string id, libDragType.LibraryObjectType type)
        {
            string rtValue, reValue;
            try
            {
                rtValue = "";
                if (type == libDragType.LibraryObjectType.videoItem)
                {
                    foreach (StringArtUri item in VideoAriUri)
                    {
                        if (id == item.ID)
                        {
                            rtValue = item.ArtUri;
                        }
                    }
                }
                else if (type == libDragType.LibraryObjectType.imageItem)
                {
                    foreach (StringArtUri item in PhotoAriUri)
                    {
                        if (id == item.ID)
                        {
                            rtValue = item.ArtUri;
                        }
                    }
                }
                else if (type == libDragType.LibraryObjectType.musicItem)
                {
                    foreach (StringArtUri item in MusicAriUri)
                    {
                        if (id == item.ID)
                        {
                            rtValue = item.ArtUri;
                        }
                    }
                }
                reValue = String.Format(@"{0}Thumbnail\{1}.jpg", sIO.UserApplicationDirectory, rtValue);
            }
            catch
            {
                reValue = "";
            }
            return reValue;
        }
        /// <summary>
        /// Maps stored type codes: 1 music, 2 image, 3 video; any other value, including 0, gives
        /// none.
        /// </summary>
        public libDragType.LibraryObjectType TypeConverter(int i)
        {
            if (i == 1)
            {
                return libDragType.LibraryObjectType.musicItem;
            }
            else if (i == 2)
            {
                return libDragType.LibraryObjectType.imageItem;
            }
            else if (i == 3)
            {
                return libDragType.LibraryObjectType.videoItem;
            }
            return libDragType.LibraryObjectType.none;
        }

        #endregion
        #endregion
        //
        public string ProcGetIpAddr()
        {
            try
            {
                string Addr = "";
                string Port = "";
                string str = "";
                if (File.Exists(AppInfoIniFile))
                {
                    StringBuilder temp = new StringBuilder(100);
                    // The 100-character buffer caps each value at 99 characters; a missing key
                    // yields the empty default.
                    GetPrivateProfileString("1", "IPAddr", "", temp, 100, appInfoIniFile);
                    Addr = temp.ToString();
                }
                if (File.Exists(AppInfoIniFile))
                {
                    StringBuilder temp = new StringBuilder(100);
                    GetPrivateProfileString("1", "Port", "", temp, 100, appInfoIniFile);
                    Port = temp.ToString();
                }
                if (Addr != "" && Port != "")
                    str = "http://" + Addr.Trim() + ":" + Port.Trim();

                ipAddress = str;
                return str;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the base URL that prefixes resource and subtitle URLs. Once a URL whose last
        /// colon-separated part is not 0 has been accepted, it is returned from cache. Otherwise
        /// Appinfo.ini is read for up to five rounds, pausing one second after an empty read and
        /// after one ending in :0, so a caller can block several seconds. The result can still be
        /// empty or end in :0. Exceptions are swallowed.
        /// </summary>
        public string ServerIpAddress
        {
            get
            {
                // ipAddress를 구한 후에도 매번 호출될 경우 잘못된 ipAddress를 구할 수 있어 부하방지를 위해 변수 추가
                try
                {
                    if (loadedMyIpAddress)
                        return ipAddress;

                    // An address already held, for example from an earlier ProcGetIpAddr call, is
                    // re-read once if it ends in :0 and returned without caching; any other is
                    // accepted and cached.
                    if (ipAddress != "")
                    {
                        string[] tmpStrArray = ipAddress.Split(new char[] { ':' });
                        if (tmpStrArray[tmpStrArray.Length - 1] == "0")
                            ipAddress = ProcGetIpAddr();
                        else
                            loadedMyIpAddress = true;

                        return ipAddress;
                    }

                    int trycount = 0;
                    do
                    {
                        ipAddress = ProcGetIpAddr();
                        if (ipAddress == "")
                        {
                            System.Threading.Thread.Sleep(1000);
                            ipAddress = ProcGetIpAddr();
                        }

                        string[] tmpStrArray = ipAddress.Split(new char[] { ':' });
                        if (tmpStrArray[tmpStrArray.Length - 1] == "0")
                        {
                            System.Threading.Thread.Sleep(1000);
                            ipAddress = ProcGetIpAddr();
                        }
                        else if (ipAddress != "")
                            loadedMyIpAddress = true;

                        trycount++;

                    } while (trycount < 5 && loadedMyIpAddress == false);
                }
                catch
                { }
                return ipAddress;
            }
        }

        private bool loadedMyIpAddress;
        private string ipAddress = "";
        #region  XML
        /// <summary>
        /// Returns the named child element's text, or an empty string when the element or the
        /// parent is missing.
        /// </summary>
        private string GetElementText(XElement item, string attName)
        {
            try
            {
                return item.Element(attName).Value;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the named attribute's value, or an empty string when the attribute or element is
        /// missing, so callers never get null from it.
        /// </summary>
        private string GetAttribute(XElement item, string attName)
        {
            try
            {
                return item.Attribute(attName).Value;
            }
            catch
            {
                return "";
            }
        }

        #endregion
    }
}
