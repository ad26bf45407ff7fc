/*
 * Tests adding, renaming, duplicate handling, the MAC address rule, rewriting while the file is
 * held open, and nickname derivation in the renderer list singleton. All tests share one instance
 * and one stored file, so each builds renderers with fresh GUID-based UIDs and MAC addresses and
 * looks up only its own entries. The xUnit collection keeps these tests from running in parallel
 * with the mini controller tests in the same collection.
 */
using System;
using System.IO;
using System.Linq;
using Evravel.Models;
using Evravel.ViewUtils;
using Xunit;

namespace Tests.Evravel
{
    /// <summary>
    /// The per-user renderer list (DmrItemList.xml in the test data folder) that the main program
    /// and the mini controller keep.
    /// </summary>
    // Shares the per-user DmrItemList.xml with the mini controller tests.
    [Collection("Devices")]
    public class RendererListTests
    {
        private static RendererItem NewRenderer(string name, string model)
        {
            // The "N" format gives 32 hex digits with no hyphens. The first 8 of them fill out the
            // MAC address, so id "3f2a9c10…" gives "02:00:3f2a9c10", which is unique to this
            // renderer.
            string id = Guid.NewGuid().ToString("N");
            return new RendererItem(name, name, "uuid:" + id, true, "", "", "02:00:" + id.Substring(0, 8), model, "127.0.0.1");
        }

        [Fact]
        public void ARendererIsAddedRenamedAndReadBack()
        {
            RendererListManager list = RendererListManager.Instance;
            RendererItem item = NewRenderer("Den TV", "Smart TV 2000");

            Assert.True(list.AddRendererItem(item));

            RendererItem stored = list.GetRendererItems().Single(r => r.UID == item.UID);
            Assert.Equal("Den TV", stored.NickName);
            Assert.Equal(item.MacAddress, stored.MacAddress);
            // The stored copy reports icon "icon7" and sharing off, whatever the constructor was
            // given.
            Assert.Equal("icon7", stored.ActiveIconName);
            Assert.False(stored.SharingStatus);

            stored.NickName = "Living room";
            // The rename reaches the store only through this call. Both the MAC+UID lookup and the
            // UID lookup then see it, and ToString returns the nickname.
            list.UpdataRendererItem(stored);

            Assert.Equal("Living room", list.GetRendererItem(item.MacAddress, item.UID).NickName);
            Assert.Equal("Living room", list.GetRendererItem(item.UID).ToString());
        }

        [Fact]
        public void AListedRendererIsNotAddedTwiceAndItsNicknameFollowsANewDeviceNameUnlessRenamed()
        {
            RendererListManager list = RendererListManager.Instance;
            RendererItem plain = NewRenderer("Player", "Box");
            RendererItem renamed = NewRenderer("Kitchen", "Box");
            list.AddRendererItem(plain);
            list.AddRendererItem(renamed);
            RendererItem stored = list.GetRendererItem(renamed.MacAddress, renamed.UID);
            stored.NickName = "My kitchen";
            list.UpdataRendererItem(stored);

            // Adding a known renderer again returns false, but it still updates the entry. A
            // nickname that was never changed follows the new device name, while a user-given
            // nickname is kept and only DeviceName changes.
            Assert.False(list.AddRendererItem(NewName(plain, "Player 2")));
            Assert.False(list.AddRendererItem(NewName(renamed, "Kitchen 2")));

            Assert.Equal(1, list.GetRendererItems().Count(r => r.UID == plain.UID));
            Assert.Equal("Player 2", list.GetRendererItem(plain.MacAddress, plain.UID).NickName);
            RendererItem kept = list.GetRendererItem(renamed.MacAddress, renamed.UID);
            Assert.Equal("My kitchen", kept.NickName);
            Assert.Equal("Kitchen 2", kept.DeviceName);
        }

        [Fact]
        public void ARendererWithoutMacAddressIsNotStored()
        {
            RendererItem item = NewRenderer("Phone", "Phone");
            // A MAC address of only whitespace counts as missing.
            item.MacAddress = " ";

            Assert.False(RendererListManager.Instance.AddRendererItem(item));
            // A lookup of an unknown UID returns an item whose UID is null, not a null item.
            Assert.Null(RendererListManager.Instance.GetRendererItem(item.UID).UID);
        }

        [Fact]
        public void AListHeldOpenByAReaderIsKept()
        {
            RendererItem item = NewRenderer("Hall", "Box");
            RendererListManager.Instance.AddRendererItem(item);

            // FileShare.Read blocks writers, so both managers must keep the existing list here
            // instead of failing or replacing it.
            using (new FileStream(RendererListManager.Instance.DMRListXmlFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                RendererListManager.Instance.CreateRendererListXmlFile();
                global::MiniController.Utils.RendererListManager.Instance.CreateRendererListXmlFile();
            }

            Assert.Equal("Hall", RendererListManager.Instance.GetRendererItem(item.UID).NickName);
        }

        [Fact]
        public void AMediaPlayerNameIsCutAtItsLastSuffixAndKeptWholeWithoutOne()
        {
            // The name is cut before its last " (" part: "Den PC (a) (user)" gives "Den PC (a)".
            // With no such part, the name is kept whole.
            Assert.Equal("Den PC (a)", RendererListManager.Instance.DmrNickName("Windows Media Player", "Den PC (a) (user)"));
            Assert.Equal("Den PC", RendererListManager.Instance.DmrNickName("Windows Media Player", "Den PC"));
            // The mini controller and the options program apply the same rule.
            Assert.Equal("Den PC", global::MiniController.Utils.RendererListManager.Instance.DmrNickName("Windows Media Player", "Den PC"));
            Assert.Equal("Den PC", global::SmartShareOption.ViewUtils.RendererListManager.Instance.DmrNickName("Windows Media Player", "Den PC"));
        }

        /// <summary>
        /// Same UID, MAC, model and IP as the given item, with only the device name changed.
        /// </summary>
        private static RendererItem NewName(RendererItem item, string deviceName)
        {
            return new RendererItem(deviceName, deviceName, item.UID, true, "", "", item.MacAddress, item.ModelName, item.IpAddress);
        }
    }
}
