/*
 * Keeps the per-user media server settings file. CreateDMSSetting writes a default XML only when
 * no file exists. That default holds a fresh uuid, a display name made from the user and machine
 * names, and an empty folders_date element. GetDMSName reads the stored name back and falls back
 * to the generated name when the file or its elements cannot be read.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using DMCStack.Utils;

namespace SmartShare.ViewUtils
{
    class DMSSetting
    {
        /// <summary>
        /// Empty means not yet computed; the path is built on first access and then kept for the
        /// rest of the process.
        /// </summary>
        private static string dmsSettingPath = "";
        public static string DmsSettingPath
        {
            get
            {
                if (dmsSettingPath == "")
                    dmsSettingPath = UserSettings.Instance.UserApplicationDirectory
                        + string.Format(@"User\{0}\DMSSettings.xml", UserInfo.UserName);
                return dmsSettingPath;
            }
        }

        private static string DMSName
        {
            // For user u1 on machine HOST1 this gives "MediaPC u1 (HOST1)".
            get { return "MediaPC " + UserInfo.UserName + " (" + Environment.MachineName + ")"; }
        }

        /// <summary>
        /// Opening tests that the file exists. Only a missing file is written, and every write
        /// generates a new dms_uuid.
        /// </summary>
        public static void CreateDMSSetting()
        {
            try
            {
                // Opening with FileShare.ReadWrite lets the existence test succeed even while
                // another process writes the file. Only FileNotFoundException leads to a write, so
                // other errors, such as a missing User folder, reach the caller.
                FileStream fs = new FileStream(DmsSettingPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                fs.Flush();
                fs.Close();
            }
            catch (FileNotFoundException)
            {
                XmlTextWriter xmlwriter = null;
                xmlwriter = new XmlTextWriter(DmsSettingPath, System.Text.Encoding.UTF8);

                xmlwriter.Formatting = Formatting.Indented;

                xmlwriter.WriteStartElement("root");

                xmlwriter.WriteStartElement("settingTable");
                xmlwriter.WriteStartElement("dms_uuid");
                xmlwriter.WriteString(System.Guid.NewGuid().ToString());
                xmlwriter.WriteEndElement();
                xmlwriter.WriteStartElement("dms_name");
                xmlwriter.WriteString(DMSName);
                xmlwriter.WriteEndElement();
                xmlwriter.WriteStartElement("folders_date");
                xmlwriter.WriteEndElement();
                xmlwriter.WriteEndElement();

                xmlwriter.WriteEndElement();

                xmlwriter.Flush();
                xmlwriter.Close();
            }
            // Runs whether the file was just created or already existed.
            Utils.UserAccount(DmsSettingPath);
        }

        public static string GetDMSName()
        {
            try
            {
                XElement xDoc = XElement.Load(DmsSettingPath);
                // A missing settingTable or dms_name element throws here, and the catch turns that
                // into the generated name.
                XElement xmember = xDoc.Element("settingTable").Element("dms_name");
                return xmember.Value;
            }
            catch
            {
                return DMSName;
            }
        }
    }
}
