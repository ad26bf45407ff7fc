using System.IO;
using System.Xml;
using SmartShareOption.ViewUtils;
using Xunit;

namespace Tests.Option
{
    /// <summary>
    /// The server name and options the options program keeps in the user's Info.xml (in the
    /// temporary data folder), where the renderer and the main program read them.
    /// </summary>
    public class OptionInfoTests
    {
        [Fact]
        public void TheNameAndOptionsAreKeptInInfoXml()
        {
            try
            {
                Assert.True(OptionInfo.CreateInfosFile());
                Assert.False(OptionInfo.DmsStart);

                OptionInfo.DmsStart = true;
                OptionInfo.DMSName = "Den PC";
                OptionInfo.OrgPlayRequestMessage = false;
                OptionInfo.OrgTranscodingState = true;
                // An existing file is kept as it is, also while another reader has it open.
                using (new FileStream(OptionInfo.OptionsFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    Assert.True(OptionInfo.CreateInfosFile());

                Assert.True(OptionInfo.DmsStart);
                Assert.Equal("Den PC", OptionInfo.DMSName);
                Assert.False(OptionInfo.OrgPlayRequestMessage);
                Assert.True(OptionInfo.OrgTranscodingState);

                // Where the renderer (//DeviceName) and the main program (root/Dms/DmsStart) look.
                XmlDocument doc = new XmlDocument();
                doc.Load(OptionInfo.OptionsFilePath);
                Assert.Equal("Den PC", doc.SelectSingleNode("//DeviceName").InnerText);
                Assert.Equal("True", doc.SelectSingleNode("root/Dms/DmsStart").InnerText);
            }
            finally
            {
                File.Delete(OptionInfo.OptionsFilePath);
            }
        }
    }
}
