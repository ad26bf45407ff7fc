/*
 * Supplies the UI language code, per-user data and log paths, the install location and duration
 * text for the application. UserName resolves the logged-on user of the current session once and
 * caches it in a static field. UserApplicationDirectory builds the shared data folder under
 * CommonApplicationData and creates a per-user subfolder from that cached field, and the playlist
 * and log paths build on it. Because the directory properties read the field rather than the
 * property, UserName must be read first for those folders to carry the user's name.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Windows;
using Microsoft.Win32;
using System.Diagnostics;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// Description of systemIO.
    /// </summary>
    internal class systemIO
    {
        public systemIO()
        {
        }
        /// <summary>
        /// Cache for UserName. Empty means not yet resolved, and the directory properties below
        /// read it directly.
        /// </summary>
        private static string userName = "";

        #region 영제추가
        // 목적 : 현재 언어 version을 가져온다. 
        public string g_Get_UserSelectedLanguage()
        {
            string language = "en-US";//default

            // The culture name is upper-cased and matched against the listed codes. Any other
            // culture, including a neutral name without a region such as "ko", falls back to
            // en-US. For example, "de-DE" becomes "DE-DE", matches, and returns "de-DE".
            switch (CultureInfo.CurrentUICulture.Name.ToUpperInvariant())
            {

                case "KO-KR":   //한국
                    language = "ko-KR";
                    break;

                case "PT-BR":	//포루투칼 브라질
                    language = "pt-BR";
                    break;

                case "PT-PT":	//포루투칼
                    language = "pt-PT";
                    break;

                case "DA-DK":	//덴마크
                    language = "da-DK";
                    break;

                case "DE-DE":	//독일
                    language = "de-DE";
                    break;

                case "ES-ES":	//스페인
                    language = "es-ES";
                    break;

                case "FI-FI":	//핀란드
                    language = "fi-FI";
                    break;

                case "FR-FR":	//프랑스
                    language = "fr-FR";
                    break;

                case "NB-NO":	//노르웨이
                    language = "nb-NO";
                    break;

                case "SV-SE":	//스웨덴
                    language = "sv-SE";
                    break;

                case "TR-TR":	//터키
                    language = "tr-TR";
                    break;

                case "ZH-CN":   	//중국
                    language = "zh-CN";
                    break;

                case "ZH-TW":	//대만
                    language = "zh-TW";
                    break;

                case "CS-CZ":	//체코
                    language = "cs-CZ";
                    break;

                case "NL-NL":	//네덜란드  
                    language = "nl-NL";
                    break;

                case "EL-GR":	//그리스
                    language = "el-GR";
                    break;

                case "HU-HU":	//헝가리
                    language = "hu-HU";
                    break;


                case "IT-IT":	//이탈리아
                    language = "it-IT";
                    break;

                case "JA-JP":	//일본
                    language = "ja-JP";
                    break;

                case "PL-PL":
                    language = "pl-PL";
                    break;

                case "RU-RU":
                    // Unlike the other branches, this one and the Thai branch return the code in
                    // upper case.
                    language = "RU-RU";
                    break;

                case "TH-TH":
                    language = "TH-TH";
                    break;

                default: //default
                    language = "en-US";
                    break;
            }

            return language;
        }
        #endregion

        #region 영제추가
        public string languageApplicationDirectory
        {
            get
            {
                // This is the process working directory, which follows how the process was started
                // and need not be the executable's folder.
                return Environment.CurrentDirectory;
            }
        }
        #endregion


        public string DmrplaylistApplicationDirectory
        {
            get
            {
                string strPath = null;
                // Concatenating onto null yields just the appended text. UserApplicationDirectory
                // ends in a backslash, giving "...\SELSALIO Smart Share\User\<user>". It is
                // evaluated before UserName, so on the very first read its folder check still sees
                // the empty cache.
                strPath = strPath + UserApplicationDirectory + "\\User" + "\\" + UserName;

                return strPath;
            }
        }

        public static string UserName
        {
            get
            {
                // The cache is resolved once per process. If the lookup returns an empty string,
                // the cache stays empty and the lookup runs again on the next read.
                if (userName == "")
                {
                    csCommon objCommon = new csCommon();
                    string tempStr = objCommon.GetOSVersion();

                    // Only the first '-'-separated segment of GetOSVersion's text is tested. "XP"
                    // uses the process account name; anything else uses the registry lookup.
                    string[] strSplit = tempStr.Split('-');


                    switch(strSplit[0])
                    {
                        case "XP":
                            userName = Environment.UserName;
                            break;
                        default:
                            userName = gGetUserName();
                            break;
                    }                    
                }

                return userName;
            }
        }

        // 목적 : 로그인 session의 userName을 가져온다.
        private static string gGetUserName()
        {
            try
            {
                // Before major version 6 (Windows Vista), the LogonUI session data is not
                // consulted.
                if (Environment.OSVersion.Version.Major < 6)
                {
                    return Environment.UserName;
                }

                string strUserName = string.Empty;
                string stringSessionId = string.Empty;
                string strSubKey;

                // The key is chosen by this process's session id. The name therefore belongs to
                // whoever is logged on to this session, which may not be the account the process
                // runs under.
                stringSessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString();
                strSubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\LogonUI\SessionData\" + stringSessionId;

                RegistryKey key;

                // The view matches the OS bitness, so a 32-bit process on 64-bit Windows reads the
                // native key instead of the WOW6432Node copy.
                if (Environment.Is64BitOperatingSystem)
                {
                    key = RegistryKey.OpenBaseKey(
                                Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64
                                );

                    // When the session has no entry, OpenSubKey returns null. Each GetValue call
                    // below then throws: the first two are absorbed by their catches, and the
                    // third escapes to the outer catch, which returns the process account name.
                    key = key.OpenSubKey(strSubKey, false);
                }
                else
                {
                    key = RegistryKey.OpenBaseKey(
                               Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32
                               );

                    key = key.OpenSubKey(strSubKey, false);
                }

                try
                {
                    // A missing value makes GetValue return null, so ToString throws. The empty
                    // catch leaves strUserName empty, which triggers the next attempt.
                    strUserName = key.GetValue("LoggedOnUsername").ToString();
                }
                catch
                {

                }

                //LoggedOnUsername이 없는 경우 LoggedOnUser로 시도
                if (strUserName == null || strUserName == "")
                {
                    try
                    {
                        strUserName = key.GetValue("LoggedOnUser").ToString();
                    }
                    catch
                    {
                        if (strUserName == null || strUserName == "")
                        {
                            // This is reached only when reading LoggedOnUser throws. If
                            // LoggedOnUser exists but is empty, the display name is never tried.
                            strUserName = key.GetValue("LoggedOnDisplayName").ToString();
                        }
                    }
                }

                if (strUserName != string.Empty && strUserName.LastIndexOf("\\") >= 0)
                {                    
                    strUserName = strUserName.Substring(strUserName.LastIndexOf("\\"));
                    strUserName = strUserName.Trim().Replace(@"\", "");
                }

                return strUserName;
            }
            catch
            {
                return Environment.UserName;
            }
        }

        public string logwirteApplicationDirectory
        {
            get
            {
                string   strPath = null;
                string strDir = null;
                // Reading UserApplicationDirectory first creates its User folder as a side effect.
                // The log folder is created here if missing. The returned value is a path prefix
                // ending in "DMR" inside that folder, e.g. "...\log\<user>\DMR".
                strDir =  strDir + UserApplicationDirectory + "log\\"+userName;
                if (!Directory.Exists(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }

                strPath = strPath + strDir+"\\DMR";
                return strPath; 
            }
        }

        //영상 길이 정보 보여주기.
        public string duration_info(int duration)    //초단위로 보인다. 
        {
            // The constructor normalises large second counts: 3725 gives "1:02:05". The h
            // specifier shows only the hours component, so 90000 seconds (one day and one hour)
            // prints "1:00:00".
            TimeSpan sub_duration = new TimeSpan(0, 0, duration);
            string sub_time = sub_duration.ToString(@"h\:mm\:ss");

            return sub_time;
        }
        
        /// <summary>
        /// 설치 경로를 레지스트리에서 가져온다.
        /// </summary>
        public static string SmartShareSetupPath
        {
            get
            {
                // Read from HKEY_USERS\.DEFAULT, the default profile hive, not the current user's
                // hive.
                string strSubKey = ".DEFAULT\\\\Software\\\\LGE\\\\SELSALIO Smart Share\\\\Parameters";
                string strInstallLocation = "";
                
                RegistryKey key;

                if (Environment.Is64BitOperatingSystem)
                {
                    key = RegistryKey.OpenBaseKey(
                        Microsoft.Win32.RegistryHive.Users, RegistryView.Registry64
                    );

                    key = key.OpenSubKey(strSubKey, false);
                }
                else
                {
                    key = RegistryKey.OpenBaseKey(
                       Microsoft.Win32.RegistryHive.Users, RegistryView.Registry32
                    );

                    key = key.OpenSubKey(strSubKey, false);
                }

                try
                {
                    // A missing key (null) or missing value makes this throw. The empty catch then
                    // returns an empty string, so callers must treat "" as no location found.
                    strInstallLocation = key.GetValue("InstallLocation").ToString();
                }
                catch
                {

                }

                return strInstallLocation;
            }
        }
        
        /// <summary>
        /// Application Directory Path를 Get
        /// </summary>
        public string UserApplicationDirectory
        {
            get
            {
                string strPath = "";

                csCommon objCitem = new csCommon();
                
                // On XP, only the drive root of the common application data folder is kept (first
                // three characters, e.g. "C:\"), and a ProgramData path is built on it. Other
                // systems use the folder as returned.
                if (objCitem.GetOSVersion().Contains("XP"))
                {
                    strPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    strPath = strPath.Substring(0, 3) + "\\ProgramData\\SELSALIO Software\\SELSALIO Smart Share\\";
                }
                else
                {
                    string _path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                
                    strPath = _path + "\\SELSALIO Software\\SELSALIO Smart Share\\";
                }

                // Every read checks for and creates the per-user folder. Because it uses the
                // cached field, before UserName has been read this only ensures the bare User
                // folder.
                if (!Directory.Exists(strPath + "User" + "\\" + userName))
                {
                    Directory.CreateDirectory(strPath + "User" + "\\" + userName);
                }

                return strPath;
            }
        }

        //영상 식간정보 보여주기.
        public string sum_duration(int sub_duration)
        {
            int hour = 0;
            int min = 0;
            string date = "";
            // Seconds are split into whole hours and leftover minutes, and remaining seconds are
            // dropped. For example, 3725 gives hour 1 and min 2, shown with Korean hour and minute
            // units as "1시2분". Under an hour only minutes appear, so 59 seconds gives "0분".
            hour = sub_duration / 3600;
            min = (sub_duration % 3600) / 60;

            if (hour > 0)
            {
                date = hour + "시" + min + "분";
            }
            else
            {
                date = min + "분";
            }

            return date;

        }
    }
}
