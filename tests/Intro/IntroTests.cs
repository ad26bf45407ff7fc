using System;
using System.IO;
using System.Reflection;
using System.Resources;
using DMCStack.Utils;
using SmartShareIntro;
using Xunit;

namespace Tests.Intro
{
    /// <summary>
    /// The intro's marker and strings. Its classes are internal, and StringResource starts from
    /// typeof(App), a WPF type that Mono can't load; so the marker is reached through reflection
    /// and the strings under the resource name that StringResource reads.
    /// </summary>
    public class IntroTests
    {
        private static readonly Assembly Intro = typeof(DMCProtocol).Assembly;

        private static bool Marker(string method)
        {
            Type type = Intro.GetType("SmartShareIntro.infoFile");
            object marker = type.GetField("Interface").GetValue(null);
            return type.GetMethod(method).Invoke(marker, null) as bool? ?? false;
        }

        /// <summary>
        /// The marker that the first-run notice was shown, in the test run's data folder: absent,
        /// then created, then kept as it is.
        /// </summary>
        [Fact]
        public void TheNoticeMarkerIsAbsentThenCreatedThenKept()
        {
            string marker = UserSettings.Instance.UserApplicationDirectory + "introInfo.txt";
            File.Delete(marker);
            try
            {
                Assert.False(Marker("InfoFileCheck"));
                Marker("CreateIfoFile");
                Assert.True(File.Exists(marker));
                Assert.True(Marker("InfoFileCheck"));

                File.WriteAllText(marker, "shown");
                Marker("CreateIfoFile");
                Assert.Equal("shown", File.ReadAllText(marker));
            }
            finally
            {
                File.Delete(marker);
            }
        }

        /// <summary>
        /// The texts StringResource reads: under its resource name, with their line breaks; a
        /// missing key gives null, on which StringResource's Replace throws.
        /// </summary>
        [Fact]
        public void TheStringsComeWithTheirLineBreaks()
        {
            // Mono's ResourceManager reads the assembly's attributes, one of which is WPF's.
            ResourceSet strings = new ResourceSet(Intro.GetManifestResourceStream("SmartShareIntro.Strings.Strings.resources"));

            foreach (string key in new[] { "resource_str_RebootMsg", "resource_str_UserInfoMsg" })
                Assert.Equal(2, strings.GetString(key).Split('\n').Length);
            Assert.Null(strings.GetString("resource_str_Missing"));
        }
    }
}
