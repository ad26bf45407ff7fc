using System;
using System.IO;
using System.Xml.Linq;

namespace SmartShareOption.ViewUtils
{
    /// <summary>
    /// The options kept in the user's Info.xml under root/Dms: DmsStart (as 007's OptionInfo),
    /// DeviceName (the server name, which the renderer reads), PlayRequestMessage,
    /// TranscodingState and FastRefresh. Each Org* member and DMSName is the stored value; the
    /// member without the prefix is the value being edited, which starts as the stored one.
    /// </summary>
    public class OptionInfo
    {
        private static string deviceName;
        private static string orgDeviceName;
        private static bool? playRequestMessage;
        private static bool? transcodingState;
        private static bool? fastRefresh;

        public static string OptionsFilePath
        {
            get { return SmartShareInfo.OptionsFilePath; }
        }

        /// <summary>
        /// Writes Info.xml with the defaults (server off, this PC's name) when it cannot be opened.
        /// False when it can be neither opened nor written.
        /// </summary>
        public static bool CreateInfosFile()
        {
            try
            {
                using (new FileStream(OptionsFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                }
                return true;
            }
            catch
            {
                try
                {
                    new XElement("root", new XElement("Dms",
                        new XElement("DmsStart", "False"),
                        new XElement("DeviceName", Environment.MachineName),
                        new XElement("PlayRequestMessage", "True"),
                        new XElement("TranscodingState", "False"),
                        new XElement("FastRefresh", "True"))).Save(OptionsFilePath);
                    DMCStack.MediaServerAggregation.DMSSQLControl.UserAccount(OptionsFilePath);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the file on every call; null when the file or the value is missing.
        /// </summary>
        private static string Get(string name)
        {
            try
            {
                return (string)XElement.Load(OptionsFilePath).Element("Dms").Element(name);
            }
            catch
            {
                return null;
            }
        }

        private static void Set(string name, string value)
        {
            XElement root = XElement.Load(OptionsFilePath);
            root.Element("Dms").SetElementValue(name, value);
            root.Save(OptionsFilePath);
        }

        public static bool DmsStart
        {
            get { return Get("DmsStart") == "True"; }
            set { Set("DmsStart", value ? "True" : "False"); }
        }

        public static string DMSName
        {
            get { return Get("DeviceName"); }
            set { Set("DeviceName", value); }
        }

        public static bool OrgPlayRequestMessage
        {
            get { return Get("PlayRequestMessage") == "True"; }
            set { Set("PlayRequestMessage", value ? "True" : "False"); }
        }

        public static bool OrgTranscodingState
        {
            get { return Get("TranscodingState") == "True"; }
            set { Set("TranscodingState", value ? "True" : "False"); }
        }

        public static bool OrgFastRefresh
        {
            get { return Get("FastRefresh") == "True"; }
            set { Set("FastRefresh", value ? "True" : "False"); }
        }

        public static string DeviceName
        {
            get { return deviceName ?? (deviceName = DMSName); }
            set { deviceName = value; }
        }

        /// <summary>
        /// The name when the window opened, or when it was last saved.
        /// </summary>
        public static string OrgDeviceName
        {
            get { return orgDeviceName ?? (orgDeviceName = DMSName); }
            set { orgDeviceName = value; }
        }

        public static bool PlayRequestMessage
        {
            get { return playRequestMessage ?? OrgPlayRequestMessage; }
            set { playRequestMessage = value; }
        }

        public static bool TranscodingState
        {
            get { return transcodingState ?? OrgTranscodingState; }
            set { transcodingState = value; }
        }

        public static bool FastRefresh
        {
            get { return fastRefresh ?? OrgFastRefresh; }
            set { fastRefresh = value; }
        }

        /// <summary>
        /// The language dictionary with the str_* texts. One dictionary, in English, ships for
        /// every language.
        /// </summary>
        public static Uri SetLanguageDictionary()
        {
            return new Uri("pack://application:,,,/SmartShareOption;component/Language/StringResource.xaml");
        }
    }
}
