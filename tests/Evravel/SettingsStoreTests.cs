/*
 * Checks the main program's stored settings. The media server identity is written by an internal
 * settings class, which these tests reach through reflection. The options singleton is checked for
 * typed values, clamping, the column-width fallback and rebuilding an unreadable file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using DMCStack.Utils;
using Evravel.ViewUtils;
using Xunit;

namespace Tests.Evravel
{
    /// <summary>
    /// The per-user XML stores of the main program in the test data folder: the media server's
    /// identity (DMSSettings.xml) and the options (OptionProperties.xml).
    /// </summary>
    public class SettingsStoreTests
    {
        /// <summary>
        /// DMSSetting is internal to the program, so it is reached by reflection.
        /// </summary>
        private static object CallDMSSetting(string member)
        {
            // Passing true makes GetType throw if the type is missing, so the test fails at once
            // instead of on a null reference.
            Type dmsSetting = typeof(OptionProperties).Assembly.GetType("SmartShare.ViewUtils.DMSSetting", true);
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            PropertyInfo property = dmsSetting.GetProperty(member, flags);
            // The member is tried first as a static property and then as a parameterless static
            // method, both called with no instance.
            return property != null ? property.GetValue(null) : dmsSetting.GetMethod(member, flags).Invoke(null, null);
        }

        [Fact]
        public void TheServerIdentityIsWrittenOnceAndKept()
        {
            CallDMSSetting("CreateDMSSetting");
            string path = (string)CallDMSSetting("DmsSettingPath");
            string uuid = XElement.Load(path).Element("settingTable").Element("dms_uuid").Value;
            // Guid.Parse throws if the stored value is not a GUID, which fails the test.
            Guid.Parse(uuid);
            Assert.Equal("MediaPC " + UserInfo.UserName + " (" + Environment.MachineName + ")", CallDMSSetting("GetDMSName"));

            // A second call must leave the existing uuid alone rather than write a new one.
            CallDMSSetting("CreateDMSSetting");
            Assert.Equal(uuid, XElement.Load(path).Element("settingTable").Element("dms_uuid").Value);

            // Also while another reader has the file open.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                CallDMSSetting("CreateDMSSetting");
            Assert.Equal(uuid, XElement.Load(path).Element("settingTable").Element("dms_uuid").Value);
        }

        [Fact]
        public void OptionsAreStoredAndReadBack()
        {
            OptionProperties options = OptionProperties.Instance;

            options.UserTitleStatus = true;
            options.MusicViewType = ViewType.Album;
            options.StartContentViewType = ContentType.Photo;
            options.RefreshIntervalVal = 30;

            Assert.True(options.UserTitleStatus);
            Assert.Equal(ViewType.Album, options.MusicViewType);
            Assert.Equal(ContentType.Photo, options.StartContentViewType);
            Assert.Equal(30, options.RefreshIntervalVal);

            options.RefreshIntervalVal = -5;
            // A negative interval is stored as 1.
            Assert.Equal(1, options.RefreshIntervalVal);
        }

        [Fact]
        public void MissingOrBrokenColumnWidthsFallBackToTheDefaultsAndAreRewritten()
        {
            OptionProperties options = OptionProperties.Instance;
            // Only 2 of the 13 widths are given, and the second value, 100, matches its default.
            options.SetStringOptionProperties("TestColumns", "200,100");

            GridViewColumnSize size = options.GetGridViewSize("TestColumns");

            Assert.Equal(200, size.title);
            Assert.Equal(150, size.rating);
            // The given title width of 200 is used, and the missing widths take their defaults,
            // such as rating 150. The full 13-value list is written back in place of the short
            // one.
            Assert.Equal("200,100,80,100,100,100,200,150,100,100,100,100,100", options.GetStringOptionProperties("TestColumns"));
        }

        [Fact]
        public void AnUnreadableOptionsFileIsRebuilt()
        {
            OptionProperties options = OptionProperties.Instance;
            // After this overwrite, reading any option must rebuild the file with defaults, such
            // as RefreshOnStatus true and Title "Media".
            File.WriteAllText(options.OptionXmlFileName, "not xml");

            Assert.True(options.RefreshOnStatus);
            Assert.Equal("Media", XElement.Load(options.OptionXmlFileName).Element("Title").Value);
        }
    }
}
