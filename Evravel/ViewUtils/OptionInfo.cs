/*
 * Keeps static snapshots of option values and compares them with the current state to tell whether
 * shared content needs refreshing. DmsStart reads or writes the DmsStart flag in the per-user
 * Info.xml on every access. CreateInfosFile only tests that this file opens for read and write.
 * IsContentRefreshChecked reports changes since the last GetCurrentOptionData or
 * IsContentRefreshChecked call, then takes a new snapshot.
 */
using System.Collections.Generic;
using DMCStack.Utils;
using System.Xml;
using System.IO;

namespace Evravel.ViewUtils
{
    public class OptionInfo
    {
        private static bool dmsStart;
        private static List<string> orgFolderList;
        private static List<Evravel.Models.RendererItem> orgDeviceList;
        private static bool isDmsStart;
        private static bool fastRefresh = true;
        private static bool isFastRefresh;
        private static string optionsFilePath = "";

        /// <summary>
        /// Creates nothing: FileMode.Open fails on a missing file, and any failure, including a
        /// sharing conflict, returns false.
        /// </summary>
        public static bool CreateInfosFile()
        {
            try
            {
                FileStream fs = new FileStream(OptionsFilePath, FileMode.Open, FileAccess.ReadWrite);
                fs.Flush();
                fs.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool DmsStart
        {
            get
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(OptionsFilePath);
                // Any text other than exactly "True" reads as false; a missing file or
                // Dms/DmsStart node throws, which is why the callers in this class check
                // CreateInfosFile first.
                dmsStart = (xDoc.SelectSingleNode("root/Dms/DmsStart").InnerText == "True") ? true : false;
                return dmsStart;
            }
            set
            {
                dmsStart = value;
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(OptionsFilePath);
                // Writes exactly "True" or "False", the strings the getter compares against.
                xDoc.SelectSingleNode("root/Dms/DmsStart").InnerText = (value ? "True" : "False");
                xDoc.Save(OptionsFilePath);
            }
        }

        public static bool FastRefresh
        {
            get
            {
                try
                {
                    return false;
                }
                catch
                {
                    return true;
                }
            }
        }

        public static string OptionsFilePath
        {
            get
            {
                // Built on first access and kept afterwards, so a later change of user name is not
                // picked up.
                if (optionsFilePath == "")
                    optionsFilePath = UserSettings.Instance.UserApplicationDirectory
                        + string.Format(@"User\{0}\Info.xml", UserInfo.UserName);
                return optionsFilePath;
            }
        }

        public static void GetCurrentOptionData()
        {
            orgFolderList = ShareFolders.GetFolderItems();
            isDmsStart = false;
            if( CreateInfosFile()){
                dmsStart = DmsStart;
            }
        }

        public static void GetCurrentFastRefreshData()
        {
            isFastRefresh = FastRefresh;
        }

        public static bool IsContentRefreshChecked()
        {
            bool flag = false;
            if (ShareFolders.ChangedFolderList(orgFolderList, ShareFolders.GetFolderItems()))
            {
                flag = true;
            }
            // When Info.xml cannot be opened the DMS flag is not compared, and only the folder
            // list decides.
            if (CreateInfosFile() && dmsStart != DmsStart)
            {
                flag = true;
            }
            // The snapshot is renewed on every call, so a change is reported once and the next
            // call compares against the new state.
            GetCurrentOptionData();
            return flag;
        }

        public static bool IsFastRefreshChanged
        {
            get
            {
                // Reports a change once and stores the new value as the baseline for the next
                // check.
                if (isFastRefresh != FastRefresh)
                {
                    isFastRefresh = FastRefresh;
                    return true;
                }
                return false;
            }
        }
    }
}
