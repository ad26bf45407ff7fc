/*
 * Reads and writes the media server's SQLite databases and its Appinfo.ini through one shared
 * instance. Rows from ContentsDirectory.db, TmpContentsDir.db and SSContents.db become
 * LibraryContainer items. Each row's DIDL text has its prefixes stripped and is parsed by the
 * Set...ContentData methods. Those methods build resource URLs from ServerIpAddress and thumbnail
 * paths from the art-URI lists that SetArtUriList loads, so the readers refill those lists before
 * building items. The server address and UUID come from Appinfo.ini through kernel32 profile calls
 * and are cached in instance fields, while the database and ini paths are built once per process
 * under the user's application folder. Most methods catch their own errors and return an empty
 * value, false, zero or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Data.SQLite;
using DMCStack.Utils;
using libDragType;
using System.Xml.Linq;
using DMCStack.MediaServer;
using System.IO;
using System.Threading;
using DMCStack.Common;
using System.Runtime.InteropServices;
namespace DMCStack.MediaServerAggregation
{
    public class DMSSQLControl
    {


        /// <summary>
        /// Win32 profile (ini) functions imported from kernel32. The calls below read section "1"
        /// of Appinfo.ini into a StringBuilder of 100 characters, so a longer value is cut to fit.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        public static extern uint GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);
        [DllImport("kernel32.dll")]
        public static extern uint GetPrivateProfileSection(string lpAppName, byte[] lpReturnedString, uint nSize, string lpFileName);
        [DllImport("kernel32.dll")]
        public static extern uint GetPrivateProfileSectionNames(byte[] lpszReturnBuffer, uint nSize, string lpFileName);
        /// <summary>
        /// Connection string shared by the instance methods. Each method overwrites it just before
        /// opening its own connection, so its value only matters between those two lines, and
        /// concurrent calls on the singleton all write this same field.
        /// </summary>
        private string dbConnection = null;

        /// <summary>
        /// Maps 1 to music, 2 to image and 3 to video. Any other value becomes None, which
        /// gets no resource data because no Set...ContentData branch matches it.
        /// </summary>
        public libDragType.LibraryObjectType TypeConverter(int i)
        {
            if (i == 1) return libDragType.LibraryObjectType.AudioItem;
            if (i == 2) return libDragType.LibraryObjectType.ImageItem;
            if (i == 3) return libDragType.LibraryObjectType.VideoItem;
            return libDragType.LibraryObjectType.None;
        }

        /// <summary>
        /// Pairs an object id with the albumarturi value read for it. GetArtUriPath searches lists
        /// of these by id.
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
        };

        /// <summary>
        /// Returns the Filename column of the tbl_contents row whose id matches, or "" when no row
        /// matches or the query fails. If several rows match, the last one read wins. A null id is
        /// bound as "", so it only matches an empty id. Open sits before the try, so a failure to
        /// open reaches the caller.
        /// </summary>
        public string GetProcContentFileName(string contentID)
        {

            dbConnection = string.Format("Data Source={0}; Version=3;Read Only=True;", DBSSContents);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);
            conn.Open();

            try
            {
                SQLiteCommand sqlcmd = new SQLiteCommand(conn);

                sqlcmd.CommandText = "SELECT Filename FROM tbl_contents WHERE id = @id";
                sqlcmd.Parameters.AddWithValue("@id", contentID ?? "");
                string ret = "";
                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {

                    // HasRows is false for an empty result, so the loop ends before Read and ret
                    // stays "".
                    while (reader.HasRows && reader.Read())
                    {
                        ret = reader.GetString(0);
                    }

                    reader.Close();
                }

                conn.Close();

                return ret;

            }
            catch (System.Exception)
            {
                conn.Close();
                return "";
            }
        }

        /// <summary>
        /// Lists the first column of every tbl_delfolder row in read order, or an empty list when
        /// the query fails. ProcRemoveDelFolders uses the count to decide whether to clear the
        /// table.
        /// </summary>
        public List<string> ProcDeleteFolders()
        {
            dbConnection = string.Format("Data Source={0}; Version=3;Read Only=True;", DBSSContents);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);
            conn.Open();

            try
            {
                SQLiteCommand sqlcmd = new SQLiteCommand(conn);

                sqlcmd.CommandText = "SELECT * FROM tbl_delfolder";

                List<string> retlist = new List<string>();

                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {

                    while (reader.HasRows && reader.Read())
                    {
                        retlist.Add(reader.GetString(0));
                    }

                    reader.Close();
                }

                conn.Close();

                return retlist;

            }
            catch (System.Exception)
            {
                conn.Close();
                return new List<string>();
            }
        }



        /// <summary>
        /// Empties tbl_delfolder, but only after ProcDeleteFolders has found at least one row. An
        /// empty or unqueryable table means no write connection is opened at all. Errors during the
        /// delete are swallowed.
        /// </summary>
        public void ProcRemoveDelFolders()
        {

            if (ProcDeleteFolders().Count == 0)
                return;
            // This connection string omits Read Only because the DELETE needs write access.
            dbConnection = string.Format("Data Source={0}; Version=3;", DBSSContents);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);
            conn.Open();

            try
            {
                SQLiteCommand sqlcmd = new SQLiteCommand(conn);

                sqlcmd.CommandText = "DELETE FROM tbl_delfolder";


                sqlcmd.ExecuteNonQuery();

                conn.Close();



            }
            catch (System.Exception)
            {
                conn.Close();

            }
        }

        /// <summary>
        /// Returns true when the matching tbl_contents row has a nonzero addflag, and false when it
        /// is 0, no row matches, or the read fails. For example, addflag 1 gives true, while an id
        /// with no row leaves ret at 0 and gives false. Open is inside the try here, so a database
        /// that cannot be opened also gives false.
        /// </summary>
        public bool ProcIsServiceContentItem(string id)
        {
            int ret = 0;

            dbConnection = string.Format("Data Source={0}; Version=3;Read Only=True;", DBSSContents);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);



            try
            {
                conn.Open();

                SQLiteCommand sqlcmd = new SQLiteCommand(conn);

                sqlcmd.CommandText = "SELECT addflag FROM tbl_contents WHERE id = @id";
                sqlcmd.Parameters.AddWithValue("@id", id ?? "");

                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {

                    while (reader.HasRows && reader.Read())
                    {
                        // GetInt32 throws on a NULL addflag, which the catch turns into false.
                        ret = reader.GetInt32(0);
                    }

                    reader.Close();
                }


                conn.Close();
                return ret == 0 ? false : true;
            }
            catch (System.Exception)
            {
                conn.Close();
                return false;
            }
        }

        /// <summary>
        /// Returns the ids (first column) of tbl_contents rows whose addflag is not 1. In SQL a
        /// NULL addflag makes the comparison NULL, so those rows are left out too. A missing
        /// database file or any error gives an empty list.
        /// </summary>
        public System.Collections.Generic.List<string> ProcGetRemoveContentList()
        {
            try
            {
                // The file is checked first because opening a writable data source that does not
                // exist makes SQLite create an empty file there.
                if (File.Exists(DBSSContents))
                {
                    DataSet ds = new DataSet();

                    String ns = string.Format("Data Source={0};", DBSSContents);
                    System.Collections.Generic.List<string> retlist =
                        new System.Collections.Generic.List<string>();

                    String sql = "SELECT * FROM tbl_contents WHERE addflag != 1";
                    // The adapter is built from a connection string, so Fill opens and closes its
                    // own connection.
                    SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(sql, ns);

                    dataAdapter.Fill(ds);

                    DataTable myTable = ds.Tables[0];
                    foreach (DataRow myRow in myTable.Rows)
                    {
                        retlist.Add(myRow[0].ToString());
                    }



                    return retlist;
                }
                else
                {
                    return new System.Collections.Generic.List<string>();
                }
            }
            catch
            {
                return new System.Collections.Generic.List<string>();
            }


        }

        /// <summary>
        /// Adds one row holding the id to tbl_qplayto in TmpContentsDir.db. Returns true when the
        /// insert ran and false on any error, such as a missing table. A null id is stored as "".
        /// The INSERT gives no column list, so the table must have exactly one column for it to
        /// succeed.
        /// </summary>
        public bool ProcAddQPlayTo(string id)
        {
            dbConnection = string.Format("Data Source={0}; Version=3;", DBTmpContentsDir);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);

            try
            {
                conn.Open();

                SQLiteCommand sqlcmd = new SQLiteCommand(conn);

                sqlcmd.CommandText = "INSERT INTO tbl_qplayto VALUES (@id) ";
                sqlcmd.Parameters.AddWithValue("@id", id ?? "");
                sqlcmd.ExecuteNonQuery();

                conn.Close();
                return true;
            }
            catch (System.Exception)
            {
                conn.Close();
                return false;
            }
        }

        /// <summary>
        /// Returns the number of shared files, the tbl_contents rows with addflag 1, as a double. A
        /// missing database or any error gives 0.
        /// </summary>
        public double ProcSSContentCount()
        {
            FileLogger.Instance.Log(LogLevel.INFO, "ProcSSContentCount Start");

            try
            {
                double count = 0;

                if (File.Exists(DBSSContents))
                {
                    FileLogger.Instance.Log(LogLevel.INFO, "ProcSSContentCount FileCheck True : DBSSContents");

                    DataSet ds = new DataSet();

                    String ns = string.Format("Data Source={0};", DBSSContents);

                    String sql = "SELECT count(*) FROM tbl_contents WHERE addflag = 1";
                    FileLogger.Instance.Log(LogLevel.INFO, "ProcSSContentCount  : " + sql);
                    SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(sql, ns);

                    dataAdapter.Fill(ds);
                    FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList SQLiteDataAdapter Fill Completed");

                    DataTable myTable = ds.Tables[0];
                    // count(*) always yields exactly one row, so the loop reads that row and
                    // breaks.
                    foreach (DataRow myRow in myTable.Rows)
                    {
                        count = double.Parse(myRow[0].ToString());
                        break;
                    }

                    return count;
                }
                FileLogger.Instance.Log(LogLevel.INFO, "ProcSSContentCount End");
                return count;
            }
            catch
            {
                FileLogger.Instance.Log(LogLevel.INFO, "ProcSSContentCount End");
                return 0;
            }
        }

        /// <summary>
        /// Return Computer IP Address
        /// </summary>
        public string ServerIpAddress
        {
            get
            {
                // Once loadedMyIpAddress is set, the cached address is returned. An address
                // already held is kept unless the text after its last colon is "0", a port of
                // zero; then Appinfo.ini is read once more and the new value is returned without
                // caching. With no address held, up to five passes read the ini. Each pass waits
                // one second before a second read when the value is empty or ends in ":0". For
                // example, an ini that always gives port 0 costs about five seconds and returns
                // the ":0" address uncached.
                try
                {
                    if (loadedMyIpAddress)
                        return ipAddress;



                    if (ipAddress != "")
                    {
                        String[] splitedIpAddress = ipAddress.Split(':');
                        if (splitedIpAddress[splitedIpAddress.Length - 1] == "0")
                        {
                            ipAddress = ProcGetIpAddr();
                        }
                        else
                        {
                            loadedMyIpAddress = true;
                        }

                        return ipAddress;

                    }

                    int count = 0;
                    do
                    {
                        // ProcGetIpAddr also stores its result in ipAddress, so the field and the
                        // returned value agree.
                        ipAddress = ProcGetIpAddr();
                        if (ipAddress == "")
                        {
                            Thread.Sleep(1000);
                            ipAddress = ProcGetIpAddr();
                        }

                        // An address still empty after the second read splits into a single empty
                        // part. It does not set loadedMyIpAddress, so the loop and later accesses
                        // read Appinfo.ini again.
                        String[] splitedIpAddress = ipAddress.Split(':');

                        // The value reread after this wait is not checked in this pass.
                        // loadedMyIpAddress stays false, so the loop condition sends control
                        // around again.
                        if (splitedIpAddress[splitedIpAddress.Length - 1] == "0")
                        {
                            Thread.Sleep(1000);
                            ipAddress = ProcGetIpAddr();
                        }
                        else if (ipAddress != "")
                        {
                            loadedMyIpAddress = true;
                        }

                        // The count limits the loop to five passes. An ini that never yields a
                        // usable address therefore returns after five to ten seconds of sleeps,
                        // with ipAddress holding the last value read.
                        count++;

                    } while (count < 5 && loadedMyIpAddress == false);


                }
                catch { }
                return ipAddress;
            }

        }

        /// <summary>
        /// 명령창을 실행
        /// </summary>
        /// <param name="strStandardInput">실행할 명령어</param>
        public static void CmdStart(string strStandardInput)
        {
            // Starts cmd hidden with redirected streams, writes the command as one input line,
            // then closes stdin. cmd runs that line, sees end of input and exits. The method does
            // not wait for the process and swallows every exception, so callers get no sign of
            // failure.
            try
            {
                // stanard 입력을 설정하는 ProcessStartInfo 생성
                ProcessStartInfo psi = new ProcessStartInfo();
                Process p = new Process();

                // ProcessStartInfo의 FileName 속성에 실행하려는 명령프롬프트 register 에 연결된 cmd 실행파일 지정
                psi.FileName = "cmd";
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                // UseShellExecute must be false, or the stream redirections below are not allowed.
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardInput = true;
                psi.RedirectStandardError = true;

                // ProcessStartInfo 속성 값을 Process의 StartInfo에 대입
                p.EnableRaisingEvents = false;
                p.StartInfo = psi;
                // 명령프롬프트를 실행
                p.Start();

                // 명령어를 standar Input스트림에 돌려주고 스트림을 닫음
                p.StandardInput.Write(strStandardInput + Environment.NewLine);
                p.StandardInput.Close();
            }
            catch { }
        }


        /// <summary>
        /// Cmd.exe를 이용하여 파일 실행하기 
        /// takeown /f File위치 : File권한 가져오기 
        /// icacls File위치 /grant Everyone:(OI)(CI)F /t : 모든 권한 설정 
        /// </summary> 
        /// <param name="strFilePath">접근하고자 하는 파일경로</param>
        public static void UserAccount(string strFilePath)
        {
            // Builds one cmd line. First, takeown makes the current user owner of the path. Then,
            // joined with && so it only runs if takeown succeeds, icacls grants the Everyone group
            // full control with object and container inheritance, recursively because of /t. Both
            // outputs go to nul, and CmdStart does not wait, so the change can finish after this
            // method returns.
            try
            {
                // A double quote in the path would end the quoted argument early, so such paths
                // are skipped entirely. A null path passes this test and becomes an empty quoted
                // argument.
                if (strFilePath != null && strFilePath.IndexOf('"') >= 0)
                    return;

                // The Everyone group is found by its well-known world SID and then translated, so
                // the name given to icacls follows the system's language rather than a fixed word.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                NTAccount account = everyone.Translate(typeof(NTAccount)) as NTAccount;

                string strCmdLine = "takeown /f \"" + strFilePath + "\">nul" + // File소유권 가져오기
                    // 파일이나 디렉터리의 모든 권한 설정 
                    " && icacls \"" + strFilePath + "\" /grant \"" + account.ToString() + "\":(OI)(CI)f /t>nul";

                FileLogger.Instance.Log(LogLevel.OFF, "UserAccount : " + strCmdLine);

                CmdStart(strCmdLine);
            }
            catch { }
        }



        public string ProcGetIpAddr()
        {

            try
            {
                string hostAddress = "";
                string strHostAddress = "";
                string portNumber = "";

                FileLogger.Instance.Log(LogLevel.OFF, "ProcGetIpAddr = 1");
                // The AppInfoIniFile property must be read before the field appInfoIniFile is
                // passed to GetPrivateProfileString, because the property fills the field on first
                // use.
                if (File.Exists(AppInfoIniFile))
                {
                    FileLogger.Instance.Log(LogLevel.OFF, "ProcGetIpAddr = 2");
                    StringBuilder temp = new StringBuilder(100);
                    GetPrivateProfileString("1", "IPAddr", "", temp, 100, appInfoIniFile);
                    hostAddress = temp.ToString();
                    FileLogger.Instance.Log(LogLevel.OFF, "ProcGetIpAddr = 3 " + hostAddress);

                }

                if (File.Exists(AppInfoIniFile))
                {
                    FileLogger.Instance.Log(LogLevel.OFF, "ProcGetIpAddr = 4");
                    StringBuilder tempPort = new StringBuilder(100);
                    GetPrivateProfileString("1", "Port", "", tempPort, 100, appInfoIniFile);
                    FileLogger.Instance.Log(LogLevel.OFF, "ProcGetIpAddr = 5");

                    portNumber = tempPort.ToString();
                    FileLogger.Instance.Log(LogLevel.OFF, "ProcGetIpAddr = 6" + portNumber);
                }




                // Both parts must be present; a host without a port, or a port without a host,
                // leaves the result as "".
                if (hostAddress != "" && portNumber != "")
                {
                    strHostAddress = "http://" + hostAddress.Trim() + ":" + portNumber.Trim();
                }

                FileLogger.Instance.Log(LogLevel.OFF, "ProcGetIpAddr = 7" + ipAddress);

                ipAddress = strHostAddress;
                return strHostAddress;
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.OFF, "ProcGetIpAddr = " + ex.ToString());
                return "";


            }


        }

        /// <summary>
        /// Looks up the art-URI value for an id in the list for its type and returns
        /// "&lt;UserApplicationDirectory&gt;Thumbnail\&lt;value&gt;.jpg". All entries are scanned,
        /// so with duplicate ids the last one wins. No match, or a type other than video, image or
        /// music, leaves the value "" and gives "Thumbnail\.jpg". For example, id "5" paired with
        /// "a5" yields "...Thumbnail\a5.jpg". The lists are only as current as the last
        /// SetArtUriList call.
        /// </summary>
        private string GetArtUriPath(string id, libDragType.LibraryObjectType type)
        {



            try
            {
                string uri = "";

                if (type == libDragType.LibraryObjectType.VideoItem)
                {
                    foreach (StringArtUri litem in VideoArtUri)
                    {
                        if (id == litem.ID)
                        {
                            uri = litem.ArtUri;
                        }
                    }
                }
                else if (type == libDragType.LibraryObjectType.ImageItem)
                {
                    foreach (StringArtUri litem in PhotoArtUri)
                    {
                        if (id == litem.ID)
                        {
                            uri = litem.ArtUri;
                        }
                    }
                }
                else if (type == libDragType.LibraryObjectType.AudioItem)
                {
                    foreach (StringArtUri litem in MusicArtUri)
                    {
                        if (id == litem.ID)
                        {
                            uri = litem.ArtUri;
                        }
                    }
                }
                return string.Format(@"{0}Thumbnail\{1}.jpg", UserSettings.Instance.UserApplicationDirectory, uri);
            }
            catch
            {
                return "";
            }

        }
        /// <summary>
        /// Per-type lists that pair ids with art URIs. SetArtUriList fills them from tbl_music_mt,
        /// tbl_photo_mt and tbl_movie_mt, and GetArtUriPath reads them.
        /// </summary>
        private List<StringArtUri> MusicArtUri = new List<StringArtUri>();       
        private List<StringArtUri> PhotoArtUri = new List<StringArtUri>();
        private List<StringArtUri> VideoArtUri = new List<StringArtUri>();

        /// <summary>
        /// Reloads the three art-URI lists from ContentsDirectory.db in the order video, image,
        /// music, reusing one command and one connection. The lists are cleared before reading, so
        /// an error in a later query leaves the earlier lists filled and the later ones empty.
        /// Errors are swallowed, but Open sits before the try, so a database that cannot be opened
        /// throws to the caller.
        /// </summary>
        public void SetArtUriList()
        {
            dbConnection = string.Format("Data Source={0}; Version=3;Read Only=True;", DBContentDirectory);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);
            conn.Open();

            try
            {
                VideoArtUri.Clear();
                PhotoArtUri.Clear();
                MusicArtUri.Clear();
                SQLiteCommand sqlcmd = new SQLiteCommand(conn);
                DataTable table = new DataTable();
                sqlcmd.CommandText = "SELECT id, albumarturi FROM tbl_movie_mt";
                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {
                    // DataTable 형식의 table 변수에 데이터 셋 테이블 형태로  Load
                    table.Load(reader);
                    // DataRow 형식의 Row 변수에 DataRowCollection(데이터 테이블 행들) 형태로 Row 데이터 저장
                    foreach (DataRow row in table.Rows)
                    {
                        VideoArtUri.Add(new StringArtUri(row[0].ToString(), row[1].ToString()));
                    }
                }

                sqlcmd.CommandText = "SELECT id, albumarturi FROM tbl_photo_mt";
                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {
                    // A new DataTable for each query keeps the previous query's columns and rows
                    // from mixing into this one.
                    table = new DataTable();
                    table.Load(reader);

                    foreach (DataRow row in table.Rows)
                    {
                        PhotoArtUri.Add(new StringArtUri(row[0].ToString(), row[1].ToString()));
                    }
                }

                sqlcmd.CommandText = "SELECT id, albumarturi FROM tbl_music_mt";
                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {
                    table = new DataTable();
                    table.Load(reader);

                    foreach (DataRow row in table.Rows)
                    {
                        MusicArtUri.Add(new StringArtUri(row[0].ToString(), row[1].ToString()));
                    }
                }


                conn.Close();

            }
            catch
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Return a item list of computer content
        /// </summary>
        public DMCStack.Common.LibraryContainer GetContents(DMCStack.MediaServer.Server server, string contentID)
        {
            // Reads the Tbl_object row with the given id and turns the first row that converts
            // without error into a LibraryContainer. A row that throws, such as one whose DIDL
            // text does not parse, is logged and the next row is tried. No usable row gives null,
            // as does a query error. The art URIs are reloaded first so that GetArtUriPath, called
            // by SetVideoContentData, sees current data.
            SetArtUriList();

            // DB에서 데이터를 읽어 들인다.
            dbConnection = string.Format("Data Source={0}; Version=3;Read Only=True;", DBContentDirectory);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);
            conn.Open();

            try
            {

                SQLiteCommand sqlcmd = new SQLiteCommand(conn);

                DataTable dt = new DataTable();
                sqlcmd.CommandText = "SELECT * FROM Tbl_object WHERE id = @id";
                sqlcmd.Parameters.AddWithValue("@id", contentID ?? "");
                FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents CommandText --- " + sqlcmd.CommandText);
                FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents START");
                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {
                    FileLogger.Instance.Log(LogLevel.CRITICAL, "sqlcmd.ExecuteReader()");
                    // DataTable 형식의 table 변수에 데이터 셋 테이블 형태로  Load
                    dt.Load(reader);

                    // After Load the table already holds every row, so the connection is closed
                    // before conversion starts. The using block still disposes the reader
                    // afterwards.
                    conn.Close();
                    // DataRow 형식의 Row 변수에 DataRowCollection(데이터 테이블 행들) 형태로 Row 데이터 저장
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {

                            LibraryContainer object_item = new DMCStack.Common.LibraryContainer();
                            // Tbl_object columns as read here: 0 id, 1 parent id, 2 title, 4 type
                            // code for TypeConverter, 7 DIDL XML, 8 storage path, 9 library path.
                            // For music, video and image items the title is later replaced by the
                            // DIDL title, or "" when the DIDL has none.
                            object_item.Id = row[0].ToString();
                            object_item.ParentID = row[1].ToString();
                            object_item.Title = row[2].ToString();
                            // Convert.ToInt32 throws on a NULL type column, and the per-row catch
                            // logs that.
                            object_item.Type = TypeConverter(Convert.ToInt32(row[4]));
                            object_item.StoragePath = row[8].ToString();
                            object_item.LibraryPath = row[9].ToString();
                            // DMSUUID is read here as a field, not through GetUUID, so it stays
                            // empty and gives "uuid:" until GetUUID has run once on this instance.
                            object_item.UniqueDeviceName = "uuid:" + DMSUUID;

                            if (server != null)
                                object_item.Server = server;

                            string sRtnXML = row[7].ToString();

                            // Replace works on the whole text, so element names, attribute names
                            // and text values all lose these prefixes. For example, an element
                            // upnp:class becomes class.
                            sRtnXML = sRtnXML.Replace("dc:", "");
                            sRtnXML = sRtnXML.Replace("upnp:", "");
                            sRtnXML = sRtnXML.Replace("dlna:", "");

                            if (object_item.Type == libDragType.LibraryObjectType.AudioItem)
                            {
                                SetMusicContentData(sRtnXML, ref object_item);
                            }
                            else if (object_item.Type == libDragType.LibraryObjectType.VideoItem)
                            {
                                SetVideoContentData(sRtnXML, ref object_item);
                            }
                            else if (object_item.Type == libDragType.LibraryObjectType.ImageItem)
                            {
                                SetPhotoContentData(sRtnXML, ref object_item);
                            }
                            FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents :: " + object_item.Title);
                            // The first row converted is returned, and any later rows are not
                            // read.
                            return object_item;

                        }
                        catch (System.Exception ex)
                        {
                            FileLogger.Instance.Log(LogLevel.CRITICAL, ex.ToString());
                        }
                    }
                }
                FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents :: null");
                return null;
            }
            catch (System.Exception ex)
            {
                conn.Close();
                FileLogger.Instance.Log(LogLevel.CRITICAL, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds an item from the tbl_tmp_mt row of TmpContentsDir.db with the given id. Title and
        /// type come from orgItem; ids, paths and DIDL come from the row. The type, not the row,
        /// chooses which setter parses the DIDL, and that setter then replaces the title with the
        /// DIDL title. Returns null when no row matches, every row fails, or the query fails. A
        /// null orgItem makes each row fail.
        /// </summary>
        public LibraryContainer GetTmpContents(LibraryContainer orgItem, DMCStack.MediaServer.Server server, string id)
        {
            SetArtUriList();
            FileLogger.Instance.Log(LogLevel.OFF, "DEV TEST LOG ::: GetTmpContents ::: " + id);

            // DB에서 데이터를 읽어 들인다.
            dbConnection = string.Format("Data Source={0}; Version=3;Read Only=True;", DBTmpContentsDir);
            SQLiteConnection conn = new SQLiteConnection(dbConnection);
            conn.Open();
            try
            {
                LibraryContainer object_item = null;
                SQLiteCommand sqlcmd = new SQLiteCommand(conn);

                // Only five columns are selected, so indexes 0 to 4 below refer to this list, not
                // to the table's own layout.
                sqlcmd.CommandText = "SELECT id, profileid, storagepath, sharedpath, didlxml  FROM tbl_tmp_mt WHERE id == @id";
                sqlcmd.Parameters.AddWithValue("@id", id ?? "");
                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {

                    DataTable dt = new DataTable();
                    dt.Load(reader);

                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {

                            object_item = new LibraryContainer();
                            object_item.Id = row[0].ToString();
                            // Column 1 here is profileid, which is stored as the ParentID.
                            object_item.ParentID = row[1].ToString();
                            object_item.Title = orgItem.Title;
                            object_item.Type = orgItem.Type;
                            object_item.StoragePath = row[2].ToString();
                            object_item.LibraryPath = row[3].ToString();

                            object_item.UniqueDeviceName = "uuid:" + DMSUUID;

                            if (server != null)
                                object_item.Server = server;

                            string sRtnXML = row[4].ToString();

                            // The dc:, upnp: and dlna: prefixes are stripped here so that the
                            // DIDL text parses without namespace declarations.
                            sRtnXML = sRtnXML.Replace("dc:", "");
                            sRtnXML = sRtnXML.Replace("upnp:", "");
                            sRtnXML = sRtnXML.Replace("dlna:", "");

                            if (object_item.Type == libDragType.LibraryObjectType.AudioItem)
                            {
                                SetMusicContentData(sRtnXML, ref object_item);
                            }
                            else if (object_item.Type == libDragType.LibraryObjectType.VideoItem)
                            {
                                SetVideoContentData(sRtnXML, ref object_item);
                            }
                            else if (object_item.Type == libDragType.LibraryObjectType.ImageItem)
                            {
                                SetPhotoContentData(sRtnXML, ref object_item);
                            }

                            // The connection is closed before returning, because the method
                            // returns from inside the loop and the outer catch only closes on
                            // errors.
                            conn.Close();

                            return object_item;

                        }
                        catch (System.Exception ex)
                        {
                            FileLogger.Instance.Log(LogLevel.CRITICAL, ex.ToString());
                        }
                    }

                    conn.Close();

                    return null;
                }
            }
            catch (System.Exception ex)
            {
                conn.Close();
                FileLogger.Instance.Log(LogLevel.CRITICAL, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Counts, as a double, the Tbl_object rows whose GROUPID is not the storage-folder class;
        /// NULL GROUPIDs fall outside the count. It returns 0 when no row is read or when an error
        /// is swallowed. Open is before the try, so a failure to open reaches the caller.
        /// </summary>
        public double ProcContentDirCount()
        {
            dbConnection = string.Format("Data Source={0}; Version=3;Read Only=True;", DBContentDirectory);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);
            conn.Open();
            try
            {
                FileLogger.Instance.Log(LogLevel.OFF, "DEV TEST LOG ::: ProcGetContents ::: START");
                SQLiteCommand sqlcmd = new SQLiteCommand(conn);
                // In SQLite a double-quoted word that names no column is taken as a string
                // literal, so this compares GROUPID with that text.
                sqlcmd.CommandText = "SELECT count(*) FROM Tbl_object WHERE GROUPID != \"object.container.storageFolder\"";
                FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents CommandText --- SELECT * FROM Tbl_object WHERE GROUPID != \"object.container.storageFolder\"");
                DataTable dt = new DataTable();
                FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents START");
                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {
                    FileLogger.Instance.Log(LogLevel.CRITICAL, "sqlcmd.ExecuteReader()");
                    // DataTable 형식의 table 변수에 데이터 셋 테이블 형태로  Load
                    dt.Load(reader);
                    conn.Close();
                    // DataRow 형식의 Row 변수에 DataRowCollection(데이터 테이블 행들) 형태로 Row 데이터 저장
                    foreach (DataRow row in dt.Rows)
                    {
                        // count(*) gives one row, so the first pass of the loop returns its value.
                        return double.Parse(dt.Rows[0][0].ToString());
                    }
                }

            }
            catch { }
            FileLogger.Instance.Log(LogLevel.OFF, "DEV TEST LOG ::: ProcGetContents ::: END");
            return 0;
        }

        /// <summary>
        /// Appends one LibraryContainer to the given collection for each tbl_contents row with
        /// addflag 1, and returns that same collection. A null server, a missing database or an
        /// error returns a new empty collection instead, and rows appended before the error stay in
        /// the caller's collection. Columns are read as 0 id, 1 title, 2 type code, 3 storage path,
        /// 4 library path. No DIDL is parsed here, so these items carry no resources.
        /// </summary>
        public LibraryCollection ProcGetContentList(LibraryCollection collection, ref int startIndex, DMCStack.MediaServer.Server myServer)
        {
            if (myServer == null)
                return new LibraryCollection();

            FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList Start");

            try
            {

                if (File.Exists(DBSSContents))
                {
                    FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList FileCheck True : DBSSContents");

                    DataSet ds = new DataSet();

                    String ns = string.Format("Data Source={0};", DBSSContents);

                    String sql = "SELECT * FROM tbl_contents WHERE addflag = 1";
                    FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList  : " + sql);
                    SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(sql, ns);

                    dataAdapter.Fill(ds);
                    FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList SQLiteDataAdapter Fill Completed");

                    DataTable myTable = ds.Tables[0];

                    FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList  dt.Rows : " + myTable.Rows.Count.ToString());
                    foreach (DataRow myRow in myTable.Rows)
                    {

                        collection.AddItem(new DMCStack.Common.LibraryContainer()
                        {
                            Id = myRow[0].ToString(),
                            Title = myRow[1].ToString(),
                            Type = TypeConverter(int.Parse(myRow[2].ToString())),
                            StoragePath = myRow[3].ToString(),
                            LibraryPath = myRow[4].ToString(),
                            UniqueDeviceName = "uuid:" + GetUUID(),
                            Server = myServer
                        });

                    }

                    FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList End Count : " + collection.Items.Count.ToString());
                    return collection;
                }
                FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList End");
                return new LibraryCollection();
            }
            catch
            {
                FileLogger.Instance.Log(LogLevel.INFO, "ProcGetContentList End");
                return new LibraryCollection();
            }


        }

        /// <summary>
        /// Return a item list of computer content
        /// </summary>
        public LibraryCollection ProcGetContents(DMCStack.MediaServer.Server server, LibraryCollection retValue)
        {

            // Clearing the cached address makes ServerIpAddress reread Appinfo.ini the next time
            // it is used, which is while the setters convert the rows below. Each full listing
            // therefore picks up a changed host or port.
            loadedMyIpAddress = false;
            ipAddress = "";
            //-------------------------- Using memory instead of DB --------------------
            SetArtUriList();
            //-------------------------------------------------------------------------

            // DB에서 데이터를 읽어 들인다.
            dbConnection = string.Format("Data Source={0}; Version=3;Read Only=True;", DBContentDirectory);

            SQLiteConnection conn = new SQLiteConnection(dbConnection);
            conn.Open();

            // Reads every Tbl_object row that is not a storage folder and appends each converted
            // item to retValue, which is returned. A row that fails is logged and skipped. A query
            // error closes the connection and returns null rather than retValue.
            try
            {
                FileLogger.Instance.Log(LogLevel.OFF, "DEV TEST LOG ::: ProcGetContents ::: START");
                SQLiteCommand sqlcmd = new SQLiteCommand(conn);
                sqlcmd.CommandText = "SELECT * FROM Tbl_object WHERE GROUPID != \"object.container.storageFolder\"";                

                FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents CommandText --- SELECT * FROM Tbl_object WHERE GROUPID != \"object.container.storageFolder\"");
                DataTable dt = new DataTable();
                FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents START");
                using (SQLiteDataReader reader = sqlcmd.ExecuteReader())
                {
                    FileLogger.Instance.Log(LogLevel.CRITICAL, "sqlcmd.ExecuteReader()");
                    // DataTable 형식의 table 변수에 데이터 셋 테이블 형태로  Load
                    dt.Load(reader);
                    // Closing right after Load means the connection is not held while rows are
                    // converted, or while ServerIpAddress may sleep waiting for Appinfo.ini.
                    conn.Close();
                    FileLogger.Instance.Log(LogLevel.CRITICAL, "GetContents dt.Rows.Count : " + dt.Rows.Count);
                    // DataRow 형식의 Row 변수에 DataRowCollection(데이터 테이블 행들) 형태로 Row 데이터 저장
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {                          
                            LibraryContainer object_item = new DMCStack.Common.LibraryContainer();
                            object_item.Id = row[0].ToString();
                            object_item.ParentID = row[1].ToString();
                            object_item.Title = row[2].ToString();
                            object_item.Type = TypeConverter(Convert.ToInt32(row[4]));
                            object_item.StoragePath = row[8].ToString();
                            object_item.LibraryPath = row[9].ToString();
                            object_item.UniqueDeviceName = "uuid:" + DMSUUID;

                            if (server != null)
                                object_item.Server = server;

                            string sRtnXML = row[7].ToString();

                            sRtnXML = sRtnXML.Replace("dc:", "");
                            sRtnXML = sRtnXML.Replace("upnp:", "");
                            sRtnXML = sRtnXML.Replace("dlna:", "");

                            if (object_item.Type == libDragType.LibraryObjectType.AudioItem)
                            {
                                SetMusicContentData(sRtnXML, ref object_item);
                            }
                            else if (object_item.Type == libDragType.LibraryObjectType.VideoItem)
                            {
                                SetVideoContentData(sRtnXML, ref object_item);
                            }
                            else if (object_item.Type == libDragType.LibraryObjectType.ImageItem)
                            {
                                SetPhotoContentData(sRtnXML, ref object_item);
                            }

                            // An item is appended only after all its conversion steps succeed, so
                            // a failed row adds nothing to retValue.
                            retValue.AddItem(object_item);

                        }
                        catch (System.Exception ex)
                        {
                            FileLogger.Instance.Log(LogLevel.CRITICAL, ex.ToString());
                        }
                    }
                }

                FileLogger.Instance.Log(LogLevel.OFF, "DEV TEST LOG ::: ProcGetContents ::: " + retValue.Items.Count);
                FileLogger.Instance.Log(LogLevel.OFF, "DEV TEST LOG ::: ProcGetContents ::: END");
                return retValue;
            }
            catch (System.Exception ex)
            {
                conn.Close();
                FileLogger.Instance.Log(LogLevel.CRITICAL, ex.ToString());
                return null;
            }

        }



        /// <summary>
        /// Set Music resource data
        /// </summary>
        /// <param name="xml">DIDLXml</param>
        /// <param name="item">DIDL item</param>
        public void SetMusicContentData(string xml, ref LibraryContainer item)
        {
            // Parse throws on text that is not well-formed XML, and the row readers catch that per
            // row. The root must be named item. Otherwise root is null, the GetElementText calls
            // return "", and Descendants then throws.
            XDocument document = XDocument.Parse(xml);

            XElement root = document.Element("item");
            item.Title = GetElementText(root, "title");
            item.Genre = GetElementText(root, "genre");
            item.Album = GetElementText(root, "album");
            // The thumbnail path uses the item's own id without consulting the art-URI lists. For
            // example, id "7" gives "<UserApplicationDirectory>Thumbnail\7.jpg".
            item.ArtUri = string.Format(@"{0}Thumbnail\{1}.jpg", UserSettings.Instance.UserApplicationDirectory, item.Id);

            item.Artist = GetElementText(root, "artist");
            item.Date = GetElementText(root, "date");
            // DIDL -> item -> res

            // Linq 사용법 "from index in index in queryable where index < 10 select index"
            var results = from resItem in
                              root.Descendants("res")
                          select resItem;

            // index only marks the first res. Item-level size and duration come from that res
            // alone, while every res, including the first, is still considered as a resource
            // below.
            int index = 0;
            foreach (XElement resUri in results)
            {

                // 첫번째는 대표 size, duration
                if (index == 0)
                {
                    item.Size = GetAttribute(resUri, "size");
                    item.Duration = GetAttribute(resUri, "duration");
                    index++;
                }

                // protocolInfo에서 JPEG_TN의 값을 체크하여 썸네일 처리 
                libDragType.Resource _Resource = new libDragType.Resource();
                _Resource.ProtocolInfo = GetAttribute(resUri, "protocolInfo");



                // GetAttribute returns "" for a missing protocolInfo, so Contains always gets a
                // string and such a res is kept as a resource. Entries marked JPEG_TN are left out
                // of ResourceItems.
                if (!_Resource.ProtocolInfo.Contains("JPEG_TN"))
                {
                    _Resource.BitRate = GetAttribute(resUri, "bitrate");
                    _Resource.Duration = GetAttribute(resUri, "duration");
                    _Resource.Url = this.ServerIpAddress + resUri.Value.Substring(7, resUri.Value.Length - 7).Trim();
                    item.ResourceItems.Add(_Resource);
                }
            }

        }

        /// <summary>
        /// Set Video resource data
        /// </summary>
        /// <param name="xml">DIDLXml</param>
        /// <param name="item">DIDL item</param>
        public void SetVideoContentData(string xml, ref LibraryContainer item)
        {

            XDocument document = XDocument.Parse(xml);

            XElement root = document.Element("item");
            item.Title = GetElementText(root, "title");
            item.Genre = GetElementText(root, "genre");
            // This thumbnail path is replaced on the next line by GetArtUriPath, which uses the
            // albumarturi value from tbl_movie_mt rather than the id.
            item.ArtUri = string.Format(@"{0}Thumbnail\{1}.jpg", UserSettings.Instance.UserApplicationDirectory, item.Id);
            item.ArtUri = GetArtUriPath(item.Id, libDragType.LibraryObjectType.VideoItem);
            item.Date = GetElementText(root, "date");
            // DIDL -> item -> res

            // Linq 사용법 "from index in index in queryable where index < 10 select index"
            var results = from resItem in
                              root.Descendants("res")
                          select resItem;

            int index = 0;
            foreach (XElement resUri in results)
            {

                // 첫번째는 대표 size, duration
                if (index == 0)
                {
                    item.Size = GetAttribute(resUri, "size");
                    item.Duration = GetAttribute(resUri, "duration");
                    // Video also takes its item-level resolution from the first res.
                    item.Resolution = GetAttribute(resUri, "resolution");
                    index++;
                }

                // SetSubtitle runs for every res and sets item.SubTitle for that res only, so the
                // test below says whether this res is a subtitle. After the loop the flag reflects
                // only the last res, while SubTitlePath keeps the last subtitle found.
                SetSubtitle(resUri, ref item);

                if (item.SubTitle == false)
                {
                    // protocolInfo에서 JPEG_TN의 값을 체크하여 썸네일 처리 
                    libDragType.Resource _Resource = new libDragType.Resource();
                    _Resource.ProtocolInfo = GetAttribute(resUri, "protocolInfo");


                    if (!_Resource.ProtocolInfo.Contains("JPEG_TN"))
                    {
                        _Resource.BitRate = GetAttribute(resUri, "bitrate");
                        _Resource.Duration = GetAttribute(resUri, "duration");
                        _Resource.Resolution = GetAttribute(resUri, "resolution");
                        // Same URL rule as for music: the first seven characters are dropped and
                        // ServerIpAddress is put in front.
                        _Resource.Url = this.ServerIpAddress + resUri.Value.Substring(7, resUri.Value.Length - 7).Trim();
                        item.ResourceItems.Add(_Resource);
                    }
                }
            }

        }

        /// <summary>
        /// Marks the item as having a subtitle when this res's protocolInfo contains an http-get
        /// text type from smi, srt, sub, ass, plain, ssa or psb. SubTitlePath is then set to
        /// ServerIpAddress plus the res text after its first seven characters; the first type
        /// matched wins. Any other res sets SubTitle back to false. Unlike resource URLs, this path
        /// is not trimmed.
        /// </summary>
        public void SetSubtitle(XElement element, ref LibraryContainer item)
        {
            String protocolInfo = GetAttribute(element, "protocolInfo");

            if (protocolInfo == null) return;
            if (protocolInfo.Contains("http-get:*:text/smi"))
            {

                String t = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = this.ServerIpAddress + t.Substring(7, t.Length - 7);
                return;
            }

            if (protocolInfo.Contains("http-get:*:text/srt"))
            {

                String t = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = this.ServerIpAddress + t.Substring(7, t.Length - 7);
                return;

            }

            if (protocolInfo.Contains("http-get:*:text/sub"))
            {
                String t = element.Value;

                item.SubTitle = true;
                item.SubTitlePath = this.ServerIpAddress + t.Substring(7, t.Length - 7);
                return;

            }

            if (protocolInfo.Contains("http-get:*:text/ass"))
            {

                String t = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = this.ServerIpAddress + t.Substring(7, t.Length - 7);
                return;

            }

            if (protocolInfo.Contains("http-get:*:text/plain"))
            {

                String t = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = this.ServerIpAddress + t.Substring(7, t.Length - 7);
                return;

            }

            if (protocolInfo.Contains("http-get:*:text/ssa"))
            {
                String t = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = this.ServerIpAddress + t.Substring(7, t.Length - 7);
                return;

            }

            if (protocolInfo.Contains("http-get:*:text/psb"))
            {
                String t = element.Value;
                item.SubTitle = true;
                item.SubTitlePath = this.ServerIpAddress + t.Substring(7, t.Length - 7);
                return;

            }


            // This line is reached only when no subtitle type matched, and it clears a flag that
            // an earlier res may have set.
            item.SubTitle = false;
        }

        /// <summary>
        /// Set Photo resource data
        /// </summary>
        /// <param name="xml">DIDLXml</param>
        /// <param name="item">DIDL item</param>
        public void SetPhotoContentData(string xml, ref LibraryContainer item)
        {

            // Parse and root rules are the same as for music. Images read no genre, album, artist
            // or duration.
            XDocument document = XDocument.Parse(xml);

            XElement root = document.Element("item");
            item.Title = GetElementText(root, "title");
            item.ArtUri = string.Format(@"{0}Thumbnail\{1}.jpg", UserSettings.Instance.UserApplicationDirectory, item.Id);

            item.Date = GetElementText(root, "date");
            // DIDL -> item -> res

            // Linq 사용법 "from index in index in queryable where index < 10 select index"
            var results = from resItem in
                              root.Descendants("res")
                          select resItem;

            int index = 0;
            foreach (XElement resUri in results)
            {
                // 첫번째는 대표 size, resolution, colorDepth
                if (index == 0)
                {
                    // Only the first res supplies the item's colour depth, size and resolution.
                    item.ColorDepth = GetAttribute(resUri, "colorDepth");
                    item.Size = GetAttribute(resUri, "size");
                    item.Resolution = GetAttribute(resUri, "resolution");
                    index++;
                }

                // protocolInfo에서 JPEG_TN의 값을 체크하여 썸네일 처리 
                libDragType.Resource _Resource = new libDragType.Resource();
                _Resource.ProtocolInfo = GetAttribute(resUri, "protocolInfo");


                // Image resources keep bitrate and resolution but no duration. JPEG_TN entries are
                // skipped as with music.
                if (!_Resource.ProtocolInfo.Contains("JPEG_TN"))
                {

                    _Resource.BitRate = GetAttribute(resUri, "bitrate");
                    _Resource.Resolution = GetAttribute(resUri, "resolution");
                    _Resource.Url = this.ServerIpAddress + resUri.Value.Substring(7, resUri.Value.Length - 7).Trim();

                    item.ResourceItems.Add(_Resource);

                }
            }
        }

        /// <summary>
        /// Returns the text of the named child element, or "" when the element is missing or item
        /// is null, because the null dereference is caught. Only direct children are searched, so
        /// title must sit directly under item.
        /// </summary>
        private string GetElementText(XElement item, string attName)
        {
            try
            {
                return item.Element(attName).Value;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Returns the value of the named attribute, or "" when the attribute or the element is
        /// missing, so callers never see null.
        /// </summary>
        private string GetAttribute(XElement item, string attName)
        {
            try
            {
                return item.Attribute(attName).Value;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Cached server UUID, empty until GetUUID finds one. The readers that build
        /// UniqueDeviceName read this field directly.
        /// </summary>
        private string DMSUUID = "";

        /// <summary>
        /// Returns the cached UUID. On first call it loads the UUID key of section "1" in
        /// Appinfo.ini, and if that gives nothing, root/settingTable/dms_uuid from the user's
        /// DMSSettings.xml. Failures in either source are swallowed. If both give "", the field
        /// stays empty and the next call tries again. The ini value is trimmed; the XML value is
        /// not.
        /// </summary>
        public string GetUUID()
        {
            if (DMSUUID == "")
            {
                try
                {
                    if (File.Exists(AppInfoIniFile))
                    {
                        StringBuilder temp = new StringBuilder(100);
                        // The File.Exists check through AppInfoIniFile has already set the field
                        // that is passed here.
                        GetPrivateProfileString("1", "UUID", "", temp, 100, appInfoIniFile);
                        DMSUUID = temp.ToString().Trim();

                    }
                }
                catch { }

                if (DMSUUID != "")
                    return DMSUUID;

                try
                {
                    XDocument doc = XDocument.Load(UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DMSSettings.xml", UserInfo.UserName));
                    DMSUUID = doc.Element("root").Element("settingTable").Element("dms_uuid").Value;
                }
                catch { }
            }
            return DMSUUID;
        }



        /// <summary>
        /// Path of ContentsDirectory.db under the user's folder. It is built on first read and then
        /// kept in a static field for the life of the process, so a later change of
        /// UserInfo.UserName does not move it.
        /// </summary>
        public static string DBContentDirectory
        {
            get
            {
                if (dbContentDirectory == "")
                    dbContentDirectory = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DB\ContentsDirectory.db", UserInfo.UserName);
                FileLogger.Instance.Log(LogLevel.OFF, "dbContentDirectory == " + dbContentDirectory);


                return dbContentDirectory;
            }
        }
        private static string dbContentDirectory = "";
        /// <summary>
        /// Path of Appinfo.ini, built once like the database paths. ProcGetIpAddr and GetUUID read
        /// the backing field only after calling this getter.
        /// </summary>
        public static string AppInfoIniFile
        {
            get
            {
                if (appInfoIniFile == "")
                    appInfoIniFile = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DB\Appinfo.ini", UserInfo.UserName);
                FileLogger.Instance.Log(LogLevel.OFF, "appInfoIniFile == " + appInfoIniFile);


                return appInfoIniFile;
            }
        }
        private static string appInfoIniFile = "";

        /// <summary>
        /// Path of TmpContentsDir.db, built on first read and then fixed for the process.
        /// </summary>
        public static string DBTmpContentsDir
        {
            get
            {
                if (dbTmpContentsDir == "")
                    dbTmpContentsDir = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DB\TmpContentsDir.db", UserInfo.UserName);

                return dbTmpContentsDir;
            }
        }

        private static string dbTmpContentsDir = "";

        /// <summary>
        /// Path of SSContents.db, built on first read and then fixed for the process. The
        /// root-folder writes create its folder when missing.
        /// </summary>
        public static string DBSSContents
        {
            get
            {
                if (dbSSContents == "")
                    dbSSContents = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DB\SSContents.db", UserInfo.UserName);

                return dbSSContents;
            }
        }

        private static string dbSSContents = "";
        /// <summary>
        /// Last address read from Appinfo.ini, shared by ServerIpAddress and ProcGetIpAddr. ""
        /// means none has been read yet.
        /// </summary>
        private string ipAddress = "";

        /// <summary>
        /// The constructor is private, so the only instance is the one the static field below
        /// creates when the type is first used.
        /// </summary>
        private DMSSQLControl()
        {

            dataTable = new DataTable();

        }



        #region Private
        private DataTable dataTable;
        /// <summary>
        /// Set once a non-empty address not ending in ":0" has been read. ProcGetContents clears it
        /// so the address is read again.
        /// </summary>
        private bool loadedMyIpAddress;

        /// <summary>
        /// Created by the static initializer, so every caller of Instance shares its fields, lists
        /// and cached address.
        /// </summary>
        private static DMSSQLControl instance = new DMSSQLControl();

        #endregion

        /// <summary>
        /// Get Instance 
        /// </summary>
        public static DMSSQLControl Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The shared root folders the options program keeps in SSContents.db, table tbl_rootfolder
        /// (path, parent path, range as libDragType's text code). A missing database or table
        /// gives an empty list.
        /// </summary>
        public List<FolderData> ProcGetRootFoldreList()
        {
            List<FolderData> list = new List<FolderData>();
            // A NULL parent path is read back as null. The range text goes through the converter
            // of the same name that ExecuteRootFolder uses when storing it, and every folder read
            // is flagged Normal. A NULL path or range makes GetString throw, and ReadSSContents
            // logs that and stops reading.
            ReadSSContents("SELECT path, parentpath, range FROM tbl_rootfolder", reader =>
                list.Add(new FolderData() { Path = reader.GetString(0), ParentPath = reader.IsDBNull(1) ? null : reader.GetString(1), Range = TypeConvter.RangeStateConvter(reader.GetString(2)), Flag = AddFlag.Normal }));
            return list;
        }

        /// <summary>
        /// The shared files (tbl_contents rows with addflag 1: id, file name, type 1 music, 2 image,
        /// 3 video, storage folder, shared folder).
        /// </summary>
        public List<ContentData> ProcGetContentList()
        {
            List<ContentData> list = new List<ContentData>();
            ReadSSContents("SELECT * FROM tbl_contents WHERE addflag = 1", reader =>
            {
                // Any type code other than 1, 2 or 3 becomes VirtualFolder. A NULL type makes
                // Convert.ToInt32 throw, which ReadSSContents logs, ending the read with the rows
                // added so far.
                int type = Convert.ToInt32(reader[2]);
                list.Add(new ContentData()
                {
                    ID = reader[0].ToString(),
                    FileName = reader[1].ToString(),
                    Type = type == 1 ? TreeViewType.Music : type == 2 ? TreeViewType.Photo : type == 3 ? TreeViewType.Video : TreeViewType.VirtualFolder,
                    StoragePath = reader[3].ToString(),
                    SharePath = reader[4].ToString(),
                    Flag = AddFlag.Normal
                });
            });
            return list;
        }

        /// <summary>
        /// Reads each row of the query on SSContents.db; a missing database reads no row, and an
        /// error is logged.
        /// </summary>
        private void ReadSSContents(string sql, Action<SQLiteDataReader> readRow)
        {
            // The file is checked before connecting because a read-only open of a missing file
            // fails. Returning here leaves the caller's list empty and logs nothing.
            if (!File.Exists(DBSSContents))
                return;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0}; Version=3;Read Only=True;", DBSSContents)))
                {
                    conn.Open();
                    using (SQLiteDataReader reader = new SQLiteCommand(sql, conn).ExecuteReader())
                    {
                        // An exception thrown by readRow ends the loop, but rows handled before it
                        // stay in the caller's list.
                        while (reader.Read())
                            readRow(reader);
                    }
                }
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.INFO, sql + " : " + e.Message);
            }
        }

        /// <summary>
        /// Shares a root folder; one already stored under the same path takes the new range and
        /// parent path.
        /// </summary>
        public void ProcAddRootFolder(FolderData folder)
        {
            // Both statements run in one command with the delete first, so this call never leaves
            // two rows for one path. For example, adding "D:\Music" again with a new range removes
            // the old row and inserts the new one.
            ExecuteRootFolder("DELETE FROM tbl_rootfolder WHERE path = @path; INSERT INTO tbl_rootfolder (path, parentpath, range) VALUES (@path, @parentpath, @range)", folder);
        }

        public void ProcRemoveRootFolder(FolderData folder)
        {
            // Removes every stored row with the folder's path. No matching row is not an error,
            // and the table is created if it is missing.
            ExecuteRootFolder("DELETE FROM tbl_rootfolder WHERE path = @path", folder);
        }

        /// <summary>
        /// Runs the statements on tbl_rootfolder, which is created when missing, as is the
        /// database's folder. Errors are logged.
        /// </summary>
        private void ExecuteRootFolder(string sql, FolderData folder)
        {
            try
            {
                // Creating the database folder first lets the writable open below create a missing
                // database file on first use.
                Directory.CreateDirectory(Path.GetDirectoryName(DBSSContents));
                using (SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", DBSSContents)))
                {
                    conn.Open();
                    // The CREATE TABLE IF NOT EXISTS prefix lets adds and removes work on a
                    // database that has never held root folders. All the statements share the
                    // three bound parameters.
                    SQLiteCommand sqlcmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS tbl_rootfolder (path TEXT, parentpath TEXT, range TEXT); " + sql, conn);
                    sqlcmd.Parameters.AddWithValue("@path", folder.Path);
                    // A null parent path is stored as SQL NULL, which ProcGetRootFoldreList reads
                    // back as null.
                    sqlcmd.Parameters.AddWithValue("@parentpath", (object)folder.ParentPath ?? DBNull.Value);
                    sqlcmd.Parameters.AddWithValue("@range", TypeConvter.RangeStateConvter(folder.Range));
                    sqlcmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                // A null folder, a path that cannot be created, or a failing statement all end
                // here and are only logged, so callers cannot tell whether the change was stored.
                FileLogger.Instance.Log(LogLevel.ERROR, "ExecuteRootFolder : " + e.Message);
            }
        }
    }
}
