using System.IO;
using System.Linq;
using System.Xml.Linq;
using SmartShareOption.ViewUtils;
using Xunit;

namespace Tests.Option
{
    /// <summary>
    /// The devices the options program allows or denies, kept in the user's DeviceList.xml (in
    /// the temporary data folder) and read back for the device list.
    /// </summary>
    public class DeviceListTests
    {
        [Fact]
        public void ADeviceIsStoredOnceAndItsSharingStateIsKept()
        {
            RendererListManager list = RendererListManager.Instance;
            try
            {
                Assert.True(list.AddRendererItem(new DeviceItem("Living room", "uuid:tv-1", true, "00-11-22-33-44-55", "Smart TV 42", "", "127.0.0.2", "http://127.0.0.2:1000/d.xml")));
                Assert.False(list.AddRendererItem(new DeviceItem("Living room", "uuid:tv-1", true, "00-11-22-33-44-55", "Smart TV 42", "", "127.0.0.2", "")));
                // A device without a MAC address is not stored.
                Assert.False(list.AddRendererItem(new DeviceItem("Phone", "uuid:p-1", true, " ", "Phone", "", "127.0.0.3", "")));

                // Denied on OK or Apply.
                list.UpdataDeviceStatus(new DeviceItem("Living room", "uuid:tv-1", false, "00-11-22-33-44-55", "Smart TV 42", "", "127.0.0.2", ""));

                DeviceItem device = list.GetRendererItems().Single();
                Assert.Equal("Living room", device.DeviceName);
                Assert.Equal("uuid:tv-1", device.UID);
                Assert.Equal("127.0.0.2", device.IPAddress);
                Assert.False(device.SharingStatus);
                Assert.Equal("icon7", device.DefaultIconName);
                Assert.Equal("False", (string)XElement.Load(list.DMRListXmlFileName).Element("DMR").Attribute("SharingStatus"));

                // The list is kept while another reader has it open.
                using (new FileStream(list.DMRListXmlFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    list.CreateRendererListXmlFile();
                Assert.Equal("Living room", list.GetRendererItems().Single().DeviceName);
            }
            finally
            {
                File.Delete(list.DMRListXmlFileName);
                list.CreateRendererListXmlFile();
            }
        }
    }
}
