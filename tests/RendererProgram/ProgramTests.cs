/*
 * Checks two parts of the renderer program: registry values that the bottom bar's regedit_io
 * writes and the window's regedit class reads, which must meet in one HKEY_LOCAL_MACHINE key, and
 * LibraryContainer's lower-case property aliases. The registry test creates the key if it is
 * absent. In finally it removes only what the test made: the four values if the key existed
 * before, otherwise the key tree it created.
 */
using System;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using libDragType;
using SmartShareDMR;
using SmartShareDMR.Properties;
using SmartShareDMR.Utils;
using Xunit;

namespace Tests.RendererProgram
{
    public class ProgramTests
    {
        [Fact]
        public void RegistryValuesTheBottomBarWritesAreTheOnesTheWindowReads()
        {
            // The installer makes the key; fctSetReg does not create it.
            Assert.Equal(-1, new Control_WPF_HOST_bottom.regedit_io().fctSetReg(ConstFile.REG_Setting + " absent", "dmr_volume", 1));
            // company is SOFTWARE plus the first segment of REG_Setting. Whether it and the full
            // key existed beforehand decides how much the finally block deletes.
            string company = "SOFTWARE\\" + ConstFile.REG_Setting.Split('\\')[0];
            bool companyExisted = Registry.LocalMachine.OpenSubKey(company) != null;
            bool existed = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + ConstFile.REG_Setting) != null;
            // CreateSubKey opens the key if it already exists, so this works either way. Close
            // releases the handle at once.
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\" + ConstFile.REG_Setting).Close();
            try
            {
                var bar = new Control_WPF_HOST_bottom.regedit_io();
                var window = new regedit();
                // The bar's path (UserControl_down) and the window's (ConstFile.REG_Setting and its literals) are one key.
                Assert.Equal(0, bar.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_volume", 35));
                bar.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_mute", 1);
                Assert.Equal(35, window.fctGetReg(ConstFile.REG_Setting, "dmr_volume", 50));
                Assert.Equal(1, window.fctGetReg(ConstFile.REG_Setting, "dmr_mute", 0));
                // A value that is absent gives back the default passed in, here 7.
                Assert.Equal(7, window.fctGetReg(ConstFile.REG_Setting, "no such value", 7));

                // The window's set_control_btn and media-info flag, read back by the bar and by the window's own reader.
                window.fctSetReg(ConstFile.REG_Setting, "set_control_btn", 2);
                Assert.Equal(2, bar.fctGetReg("GALRALIO\\SELSALIO Smart Share", "set_control_btn", 0));
                window.fctSetReg(ConstFile.REG_Setting, "dmr_media_info", 1);
                // The parameterless fctGetReg loads the stored values into fields, and
                // dmrMediaInfo holds dmr_media_info as a string.
                window.fctGetReg();
                Assert.Equal("1", window.dmrMediaInfo);
            }
            finally
            {
                // Passing false to DeleteValue means a value that is missing raises no error.
                // Without the key, the tree is deleted from the highest level this test created.
                if (existed)
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + ConstFile.REG_Setting, true))
                        foreach (string name in new[] { "dmr_volume", "dmr_mute", "set_control_btn", "dmr_media_info" })
                            key.DeleteValue(name, false);
                else
                    Registry.LocalMachine.DeleteSubKeyTree(companyExisted ? "SOFTWARE\\" + ConstFile.REG_Setting : company);
            }
        }

        [Fact]
        public void PlayListItemsKeepOneValueUnderBothNames()
        {
            // As DMR_doubleclick builds the queue: lower-case names set, upper-case ones read.
            LibraryContainer item = new LibraryContainer();
            string changed = null;
            // Setting the lower-case title raises PropertyChanged under "Title", the upper-case
            // name that is read.
            item.PropertyChanged += (s, e) => changed = e.PropertyName;
            item.title = "Holiday";
            Assert.Equal("Title", changed);
            item.type = LibraryObjectType.ImageItem;
            item.duration = "0:01:00";
            item.subTitlePath = "http://127.0.0.1:1/a.srt";
            item.fontColor = "2";
            Assert.Equal("Holiday", item.Title);
            Assert.Contains("Image", item.Type.ToString());
            Assert.Equal("0:01:00", item.Duration);
            Assert.Equal("http://127.0.0.1:1/a.srt", item.SubTitlePath);
            Assert.Equal("2", item.FontColor);
        }
    }
}
