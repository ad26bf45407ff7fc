/*
 * Runs the rename program inside throwaway install trees and checks the files it leaves behind and
 * the log written by recorder scripts. It checks that the updater is swapped, the image is
 * renamed, the cleaner starts first, and then each part of the mode starts. With a single
 * argument, nothing changes. MakeTree builds a fresh tree for each call, Started waits for the log
 * to fill, and Dispose removes the root that holds every tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests.Small
{
    /// <summary>
    /// 012 after an update, in a temporary install tree: swaps in the new updater, renames the new
    /// images, runs SmartShareClean and waits for it, then relaunches the parts of the mode. The
    /// programs it starts are recorders that log their name and arguments.
    /// </summary>
    public class SmartShareRenameTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps runs apart; every tree is made under this root.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "rename" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The recursive delete also removes the symbolic links that MakeTree creates.
            Directory.Delete(root, true);
        }

        private string MakeTree(string name)
        {
            // Each mode gets its own named tree, so every loop pass starts from untouched files.
            string tree = Path.Combine(root, name);
            foreach (string folder in new[] { "Update/Images", "DMC", "DMS" })
                Directory.CreateDirectory(Path.Combine(tree, folder));
            File.Copy(SmallPrograms.Built("SmartShareRename.exe"), Path.Combine(tree, "Update/SmartShareRename.exe"));
            // The contents "old" and "new" let the checks tell whether the .new file replaced the
            // updater.
            File.WriteAllText(Path.Combine(tree, "Update/SmartShareUpdate.exe"), "old");
            File.WriteAllText(Path.Combine(tree, "Update/SmartShareUpdate.new"), "new");
            File.WriteAllText(Path.Combine(tree, "Update/Images/x.new"), "image");
            // The cleaner takes a while, so a relaunch before it ends would be logged first.
            foreach (string program in new[] { "Update/SmartShareClean.exe", "DMC/SmartShareIntro.exe", "Update/SmartShareTray.exe", "DMS/SmartShareOption.exe" })
                File.WriteAllText(Path.Combine(tree, program), "#!/bin/sh\n" + (program.Contains("Clean") ? "sleep 1\n" : "") + "echo \"" + program + " $*\" >> " + Path.Combine(tree, "started.txt") + "\n");
            // The images are moved to their lowercased path, which is the same folder on Windows.
            SmallPrograms.Shell(tree, "chmod +x */*.exe && ln -s Update update && ln -s Images Update/images");
            return tree;
        }

        private static string[] Started(string tree, int count)
        {
            string log = Path.Combine(tree, "started.txt");
            // Polls every 100 ms for at most 100 rounds, about ten seconds, until the log has
            // count lines. With count 0 and no log, it waits the full time, which gives a program
            // that should start nothing room to show it did not.
            for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < count); i++)
                Thread.Sleep(100);
            // A further 300 ms lets an unexpected extra start still reach the log before it is
            // read.
            Thread.Sleep(300);
            // A missing log gives an empty array, which the single-argument test expects.
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        [Fact]
        public void EachModeSwapsRenamesCleansAndRelaunchesItsParts()
        {
            // The "other" mode has no parts, so only the cleaner's line is expected.
            foreach (var mode in new[] {
                new { Name = "dmc", Parts = new[] { "DMC/SmartShareIntro.exe start", "Update/SmartShareTray.exe start" } },
                new { Name = "tray", Parts = new[] { "Update/SmartShareTray.exe start" } },
                new { Name = "option", Parts = new[] { "DMS/SmartShareOption.exe start", "Update/SmartShareTray.exe start" } },
                new { Name = "other", Parts = new string[0] } })
            {
                string tree = MakeTree(mode.Name);
                SmallPrograms.RunMono(Path.Combine(tree, "Update/SmartShareRename.exe"), "x " + mode.Name);

                // One line for the cleaner plus one for each part of the mode.
                string[] started = Started(tree, 1 + mode.Parts.Length);
                // The cleaner's line must come first, showing that the parts were started only
                // after it ended.
                Assert.Equal("Update/SmartShareClean.exe start", started.FirstOrDefault());
                // Both sides are sorted because the parts may record themselves in any order.
                Assert.Equal(mode.Parts.OrderBy(p => p), started.Skip(1).OrderBy(p => p));
                Assert.Equal("new", File.ReadAllText(Path.Combine(tree, "Update/SmartShareUpdate.exe")));
                Assert.False(File.Exists(Path.Combine(tree, "Update/SmartShareUpdate.new")));
                // The image x.new is expected as x.png, read through the Images folder that the
                // lowercased link points at.
                Assert.Equal("image", File.ReadAllText(Path.Combine(tree, "Update/Images/x.png")));
                Assert.False(File.Exists(Path.Combine(tree, "Update/Images/x.new")));
            }
        }

        [Fact]
        public void FewerThanTwoArgumentsDoNothing()
        {
            string tree = MakeTree("one");
            // Only one argument is passed, so the mode is missing.
            SmallPrograms.RunMono(Path.Combine(tree, "Update/SmartShareRename.exe"), "dmc");

            Assert.Empty(Started(tree, 0));
            Assert.Equal("old", File.ReadAllText(Path.Combine(tree, "Update/SmartShareUpdate.exe")));
            Assert.True(File.Exists(Path.Combine(tree, "Update/SmartShareUpdate.new")));
            Assert.True(File.Exists(Path.Combine(tree, "Update/Images/x.new")));
        }
    }
}
