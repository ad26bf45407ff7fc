/*
 * Supplies per-user settings locations: a base data directory, XML file paths under User\<user
 * name>\ inside it, setup folders, the OS version and a version string read from the registry.
 * Path properties are static and computed lazily. Each caches its value in a static field, where
 * an empty string means not yet built. The base directory itself is recomputed on every call and
 * creates the user folder when it is missing, so reading any path also makes sure that folder
 * exists.
 */
using System;
using Microsoft.Win32;
using System.Management;
using System.Management.Instrumentation;

using Microsoft.VisualBasic.Logging;
using System.IO;



namespace SmartShareOption.ViewUtils
{
    public class SmartShareInfo
    {
        #region [SingleToon]

        /// <summary>
        /// Static fields initialize in textual order, so this instance is built before os and
        /// mainVersion are assigned. The constructor must therefore not read OsVersion, the paths
        /// or MainVersion.
        /// </summary>
        private static SmartShareInfo instance = new SmartShareInfo();
        private static string userName = "";
        private static string foldersFilePath = "";
        private static string backUpFoldersFilePath = "";
        private static string subFoldersFilePath = "";
        private static string settingFoldersFilePath = "";
        private static string metadataFilePath = "";
        private static string changedFilePath = "";
        private static string optionsFilePath = "";
        private static string dmsSettingsPath = "";

        private SmartShareInfo()
        {
            LogLevel = "CRITICAL";
        }
        
        public static SmartShareInfo Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        public string LogLevel { get; set; }
        
        /// <summary>
        /// User Name
        /// </summary>
        public static string UserName
        {
            get
            {
                return DMCStack.Utils.UserInfo.UserName;
            }
        }


        /// <summary>
        /// Folders XML 파일 경로
        /// </summary>
        public static string FoldersFilePath
        {
            get
            {
                // Built once on first read and returned from the cache afterwards, so a later
                // change of UserName is not reflected. The other path properties below follow the
                // same pattern.
                if (foldersFilePath == "")
                {
                    foldersFilePath = UserApplicationDirectory + string.Format("User\\{0}\\Folders.xml", UserName);
                }

                return foldersFilePath;
            }
        }
        
        /// <summary>
        /// 이전 Folders XML 파일 경로
        /// </summary>
        public static string BackUpFoldersFilePath
        {
            get
            {
                if (backUpFoldersFilePath == "")
                {
                    backUpFoldersFilePath = UserApplicationDirectory + string.Format("User\\{0}\\PreFolders.xml", UserName);
                }

                return backUpFoldersFilePath;
            }
        }

        /// <summary>
        /// SubFolders XML 파일 경로
        /// </summary>
        public static string SubFoldersFilePath
        {
            get
            {
                if (subFoldersFilePath == "")
                {
                    subFoldersFilePath = UserApplicationDirectory + string.Format("User\\{0}\\SubFolders.xml", UserName);
                }

                return subFoldersFilePath;
            }
        }

        public static string SettingFoldersFilePath
        {
            get
            {
                if (settingFoldersFilePath == "")
                {
                    settingFoldersFilePath = UserApplicationDirectory + string.Format("User\\{0}\\SettingFolders.xml", UserName);
                }

                return settingFoldersFilePath;
            }
        }

        /// <summary>
        /// Metadata XML 파일 경로
        /// </summary>
        public static string MetadataFilePath
        {
            get
            {
                if (metadataFilePath == "")
                {
                    metadataFilePath = UserApplicationDirectory + string.Format("User\\{0}\\Metadata.xml", UserName);
                }

                return metadataFilePath;
            }
        }

        /// <summary>
        /// Changed XML 파일 경로
        /// </summary>
        public static string ChangedFilePath
        {
            get
            {
                if (changedFilePath == "")
                {
                    changedFilePath = UserApplicationDirectory + string.Format("User\\{0}\\Changed.xml", UserName);
                }

                return changedFilePath;
            }
        }
        /// <summary>
        /// Info XML 파일 경로
        /// </summary>
        public static string OptionsFilePath
        {
            get
            {
                if (optionsFilePath == "")
                {
                    optionsFilePath = UserApplicationDirectory + string.Format("User\\{0}\\Info.xml", UserName);
                }

                return optionsFilePath;
            }
        }
        /// <summary>
        /// DMSSettings XML 파일 경로
        /// </summary>
        public static string DmsSettingsPath
        {
            get
            {
                if (dmsSettingsPath == "")
                {
                    dmsSettingsPath = UserApplicationDirectory + string.Format("User\\{0}\\DMSSettings.xml", UserName);
                }

                return dmsSettingsPath;
            }
        }

        public static string OsVersion
        {
            get
            {
                // An empty os means the version is not yet known. Only the text before the first
                // '-' of the reported version is kept. If the lookup throws, the error is dropped
                // and os stays empty, so the next read tries again and UserApplicationDirectory
                // takes its non-XP branch meanwhile.
                if (os == "")
                {
                    try
                    {
                        csCommon cs = new csCommon();
                        string[] strArr = cs.g_Get_OSVersion().Split('-');

                        os = strArr[0];
                    }
                    catch (Exception) { }
                }
                else
                {

                }

                return os;
            }
        }

        /// <summary>
        /// Not cached: each call reads OsVersion, picks the base folder and creates the user folder
        /// if it is absent. On XP, only the first three characters of the common application data
        /// folder, a drive root such as "C:\", are kept, and a fixed folder under ProgramData is
        /// appended.
        /// </summary>
        public static string UserApplicationDirectory
        {
            get
            {
                string path = "";
                if (OsVersion == "XP")
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    path = path.Substring(0, 3) + @"\ProgramData\SELSALIO Software\SELSALIO Smart Share\";
                }
                else
                {
                    // The same folder as the other parts use (UserSettings: CommonAppData, or ProgramData).
                    path = DMCStack.Utils.UserSettings.Instance.UserApplicationDirectory;
                }

                // Created here so callers can write files under User\<user name>\ without their
                // own directory check.
                if (!Directory.Exists(path + @"User\" + UserName))
                    Directory.CreateDirectory(path + @"User\" + UserName);

                return path;
            }
        }

        /// <summary>
        /// DMSDirectory and DMRDirectory are rebuilt on every read from the setup path in user
        /// settings, plus a trailing separator.
        /// </summary>
        public static string DMSDirectory
        {
            get
            {
                return SetupApplicationDirectory + @"DMS\";
            }
        }

        public static string DMRDirectory
        {
            get
            {
                return SetupApplicationDirectory + @"DMR\";
            }
        }

        private static string SetupApplicationDirectory
        {
            get
            {
                return DMCStack.Utils.UserSettings.Instance.SmartShareSetupPath + @"\";
            }
        }

        /// <summary>
        /// Reads the Version value under HKEY_USERS\.DEFAULT. A missing value returns an empty
        /// string. A missing key makes OpenSubKey return null, so GetValue throws; the error is
        /// logged at CRITICAL level and an empty string is returned. Called only to initialize
        /// mainVersion.
        /// </summary>
        private static string GetVersion()
        {
            string version = string.Empty;

            try
            {
                RegistryKey key;
                string keyPath = @".DEFAULT\\Software\\GALRALIO\\SELSALIO Smart Share\\Parameters";

                key = Registry.Users.OpenSubKey(keyPath, false);

                Object value = key.GetValue("Version", null);
                if (value == null)
                {
                    return version;
                }

                version = value.ToString();

            }
            catch (Exception e)
            {
                DMCStack.Utils.FileLogger.Instance.Log(DMCStack.Utils.LogLevel.CRITICAL, e.ToString());

            }
            return version;

        }

        public static string MainVersion
        {
            get
            {
                return mainVersion;
            }
        }
        private static string os = "";
        static bool s = true;

        /// <summary>
        /// Read once during type initialization; MainVersion never rereads the registry.
        /// </summary>
        private static string mainVersion = GetVersion();
    }
}
