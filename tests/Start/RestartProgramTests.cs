/*
 * Runs the restart program as a separate process from a temporary install tree, then checks which
 * parts it started and which firewall rules it left behind. The constructor copies the program and
 * its interop library into Update and writes a recording shell script for each part. Run starts
 * the program with FIREWALL_STANDIN_FILE set, Firewall reads that file back, Started waits for the
 * part log, and Dispose removes the tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using NetFwTypeLib;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// SmartShareRestart run as its callers run it, from Update\ of a temporary install tree whose parts are scripts
    /// that record how they were started. The firewall it applies is read from the file that the in-memory firewall
    /// writes when FIREWALL_STANDIN_FILE names one.
    /// </summary>
    public class RestartProgramTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps parallel or repeated runs from sharing a tree.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "restart-" + Guid.NewGuid().ToString("N"));
        readonly string log;
        readonly string firewallFile;

        public RestartProgramTests()
        {
            // Both the log and the firewall file live under root, so Dispose removes them with it.
            log = Path.Combine(root, "started.log");
            firewallFile = Path.Combine(root, "firewall.xml");
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(root, "Update"));
            // The interop library sits next to the program in Update, where it is loaded from.
            foreach (string file in new[] { "SmartShareRestart.exe", "NetFwTypeLib.dll" })
                File.Copy(Path.Combine(bin, file), Path.Combine(root, "Update", file));
            foreach (string part in new[] { "DMC/SmartShareIntro.exe", "DMS/SmartShareOption.exe", "Update/SmartShareTray.exe" })
            {
                string path = Path.Combine(root, part);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Each script appends its tree-relative path and its arguments to the log, so a
                // part given "start" logs its path followed by "start".
                File.WriteAllText(path, "#!/bin/sh\necho \"" + part + " $*\" >> \"" + log + "\"\n");
                // The program launches the scripts directly, so they need the execute bit.
                MakeExecutable(path);
            }
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        static void MakeExecutable(string path)
        {
            // Waiting ensures the file is executable before any run starts.
            using (Process chmod = Process.Start("chmod", "+x \"" + path + "\""))
                chmod.WaitForExit();
        }

        void Run(string args)
        {
            // UseShellExecute must be false for EnvironmentVariables to be passed to the process.
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(root, "Update", "SmartShareRestart.exe"), args) { UseShellExecute = false };
            info.EnvironmentVariables["FIREWALL_STANDIN_FILE"] = firewallFile;
            // Lets Mono resolve Windows-style paths, with their case and separators, onto the
            // tree.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process restart = Process.Start(info))
                Assert.True(restart.WaitForExit(60000));
        }

        FirewallState Firewall()
        {
            // With no file written, a new FirewallState stands for a firewall with no rules.
            if (!File.Exists(firewallFile))
                return new FirewallState();
            using (Stream stream = File.OpenRead(firewallFile))
                return (FirewallState)new XmlSerializer(typeof(FirewallState)).Deserialize(stream);
        }

        /// <summary>
        /// The parts started, once the expected number have recorded themselves (and a moment for any extra one).
        /// </summary>
        string[] Started(int expected)
        {
            // Polls every 100 ms for up to about ten seconds until enough lines exist.
            for (int i = 0; i < 100 && Lines().Length < expected; i++)
                Thread.Sleep(100);
            Thread.Sleep(300);
            // Sorting lets the checks ignore the order in which the parts started; the callers
            // sort the expected lines too.
            return Lines().OrderBy(s => s).ToArray();
        }

        string[] Lines()
        {
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        /// <summary>
        /// Each case gives the arguments, whether firewall rules are expected, and then the
        /// expected log lines as params.
        /// </summary>
        [Theory]
        [InlineData("start", false, "DMC/SmartShareIntro.exe start", "Update/SmartShareTray.exe start")]
        [InlineData("start firewall", true, "DMC/SmartShareIntro.exe start", "Update/SmartShareTray.exe start")]
        [InlineData("start firewall option", true, "DMS/SmartShareOption.exe start", "Update/SmartShareTray.exe start")]
        [InlineData("start firewall tray", true, "Update/SmartShareTray.exe start")]
        public void AppliesTheFirewallAndStartsTheParts(string args, bool firewall, params string[] started)
        {
            Run(args);

            FirewallState state = Firewall();
            // Seven rules when "firewall" is among the arguments, none otherwise.
            Assert.Equal(firewall ? 7 : 0, state.Rules.Count);
            if (firewall)
                Assert.Equal(2, state.Rules.Count(r => r.ApplicationName == root + "\\DMS\\SmartShareDMS.exe"));
            Assert.Equal(started.OrderBy(s => s), Started(started.Length));
        }

        [Fact]
        public void SecondCopyInTheSessionDoesNothing()
        {
            // Mono names every program it runs mono-sgen, so a native program copied under this name is the first copy.
            string first = Path.Combine(root, "SmartShareRestart");
            File.Copy(File.Exists("/bin/sleep") ? "/bin/sleep" : "/usr/bin/sleep", first);
            MakeExecutable(first);
            using (Process running = Process.Start(first, "60"))
            {
                try
                {
                    // Run is inside try, so the sleeping copy is killed even when Run's assertion
                    // fails.
                    Run("start firewall");
                }
                finally
                {
                    running.Kill();
                }
            }

            // The second copy must leave no rules and start no parts.
            Assert.Empty(Firewall().Rules);
            Assert.Empty(Started(0));
        }
    }
}
