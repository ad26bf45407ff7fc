using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

namespace DMCStack.Utils
{
    /// <summary>
    /// Per-user paths and settings of the stack. The settings live in
    /// &lt;data&gt;User\&lt;user&gt;\DMCStackSettings.xml.
    /// </summary>
    public class UserSettings
    {
        private static readonly UserSettings instance = new UserSettings();

        public static UserSettings Instance { get { return instance; } }

        /// <summary>Seconds a photo stays on screen in a slide show.</summary>
        public int SlideShowTimeout { get; set; }

        /// <summary>
        /// Semicolon-separated device-description URLs. When set, discovery asks only these and
        /// sends no SSDP search. Default: the DMCSTACK_DEVICE_URLS environment variable when set,
        /// else what SaveSettings stored, else empty.
        /// </summary>
        public string DeviceDescriptionUrls { get; set; }

        private UserSettings()
        {
            XElement root = Load();
            int timeout;
            SlideShowTimeout = int.TryParse((string)root.Element("SlideShowTimeout"), out timeout) ? timeout : 5;
            DeviceDescriptionUrls = Environment.GetEnvironmentVariable("DMCSTACK_DEVICE_URLS") ?? (string)root.Element("DeviceDescriptionUrls") ?? "";
        }

        /// <summary>
        /// &lt;CommonAppData&gt;\SELSALIO Software\SELSALIO Smart Share\ (XP: &lt;drive&gt;\ProgramData\...), with its trailing separator.
        /// The ProgramData environment variable, which Windows sets to the same folder, is used
        /// when present. The per-user folder under it is created on every read.
        /// </summary>
        public string UserApplicationDirectory
        {
            get
            {
                string common = Environment.GetEnvironmentVariable("ProgramData");
                if (string.IsNullOrEmpty(common))
                    common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // XP has no ProgramData folder of its own: the parts use one on the system drive.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5)
                    common = Path.GetPathRoot(common) + "ProgramData";
                string path = common + "\\SELSALIO Software\\SELSALIO Smart Share\\";
                Directory.CreateDirectory(path + "User\\" + UserInfo.UserName);
                return path;
            }
        }

        /// <summary>
        /// The install folder (InstallLocation under the .DEFAULT user's Parameters key), without
        /// a trailing separator; "" when it is not recorded.
        /// </summary>
        public string SmartShareSetupPath
        {
            get
            {
                try
                {
                    using (RegistryKey users = RegistryKey.OpenBaseKey(RegistryHive.Users, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                    using (RegistryKey key = users.OpenSubKey(@".DEFAULT\Software\LGE\SELSALIO Smart Share\Parameters", false))
                    {
                        return key.GetValue("InstallLocation").ToString().TrimEnd('\\');
                    }
                }
                catch
                {
                    return "";
                }
            }
        }

        private string SettingsFile
        {
            get { return UserApplicationDirectory + "User\\" + UserInfo.UserName + "\\DMCStackSettings.xml"; }
        }

        private XElement Load()
        {
            try
            {
                return XElement.Load(SettingsFile);
            }
            catch
            {
                return new XElement("UserSettings");
            }
        }

        private void Save(XElement root)
        {
            try
            {
                root.Save(SettingsFile);
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, e);
            }
        }

        public void SaveSettings()
        {
            XElement root = Load();
            root.SetElementValue("SlideShowTimeout", SlideShowTimeout);
            root.SetElementValue("DeviceDescriptionUrls", DeviceDescriptionUrls);
            Save(root);
        }

        /// <summary>
        /// Stores the media servers last seen (UDN, name and IP address of each), replacing the
        /// list stored before.
        /// </summary>
        public void saveDMSLIST(string[] uniqueDeviceNames, string[] names, string[] ipAddresses)
        {
            XElement root = Load();
            root.SetElementValue("DMSLIST", null);
            root.Add(new XElement("DMSLIST", uniqueDeviceNames.Select((udn, i) =>
                new XElement("DMS", new XAttribute("UUID", udn ?? ""), new XAttribute("NAME", names[i] ?? ""), new XAttribute("IPADDR", ipAddresses[i] ?? "")))));
            Save(root);
        }

        /// <summary>
        /// True when a list is stored and holds exactly the given servers, in any order.
        /// </summary>
        public bool verifyDMSList(string[] uniqueDeviceNames)
        {
            XElement list = Load().Element("DMSLIST");
            if (list == null)
                return false;
            var stored = list.Elements("DMS").Select(e => (string)e.Attribute("UUID")).OrderBy(s => s, StringComparer.Ordinal);
            return stored.SequenceEqual(uniqueDeviceNames.Select(s => s ?? "").OrderBy(s => s, StringComparer.Ordinal));
        }
    }
}
