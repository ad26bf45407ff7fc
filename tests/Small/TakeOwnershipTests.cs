using System;
using System.IO;
using Xunit;

namespace Tests.Small
{
    /// <summary>
    /// 015 under Mono and Xvfb, with the command stand-ins of stubs/TakeOwnershipCommands first on
    /// the PATH; they record each command in a temporary file.
    /// </summary>
    public class TakeOwnershipTests : IDisposable
    {
        private static readonly string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Acme Software/Acme Share/log/filter/Powershell.txt");
        private readonly string folder = Path.Combine(Path.GetTempPath(), "owner" + Guid.NewGuid().ToString("N"));
        private readonly long logLength = File.Exists(logFile) ? new FileInfo(logFile).Length : -1;

        public void Dispose()
        {
            Directory.Delete(folder, true);
            if (logLength >= 0)
            {
                using (FileStream log = File.Open(logFile, FileMode.Open))
                    log.SetLength(logLength);
                return;
            }
            // The log and its folders go when this test made them.
            if (File.Exists(logFile))
                File.Delete(logFile);
            SmallPrograms.RemoveEmptyFolders(Path.GetDirectoryName(logFile), 4);
        }

        // Runs the program and returns the commands the stand-ins recorded and the lines it added to its log.
        private string[][] Run(string arguments)
        {
            string commands = Path.Combine(folder, "commands.txt");
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stubs, "stubs/TakeOwnershipCommands")))
                stubs = Path.GetDirectoryName(stubs);
            SmallPrograms.RunMono(SmallPrograms.Built("TakeOwnership.exe"), arguments,
                "PATH=" + Path.Combine(stubs, "stubs/TakeOwnershipCommands") + ":" + Environment.GetEnvironmentVariable("PATH"),
                "TAKEOWNERSHIP_COMMANDS_LOG=" + commands);

            string added = "";
            if (File.Exists(logFile))
                using (StreamReader log = new StreamReader(logFile))
                {
                    log.BaseStream.Position = Math.Max(logLength, 0);
                    added = log.ReadToEnd();
                }
            return new[] { File.Exists(commands) ? File.ReadAllLines(commands) : new string[0],
                added.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries) };
        }

        [Fact]
        public void PathIsTakenOverAndGrantedAndTheCommandLogged()
        {
            string target = Path.Combine(folder, "Shared");
            Directory.CreateDirectory(Path.Combine(target, "sub"));
            string[][] ran = Run("\"" + target + "\"");

            // The program opens its form from Windows 7 (6.1) on; under Mono the gate reads the kernel version.
            if (Environment.OSVersion.Version < new Version(6, 1))
            {
                Assert.Empty(ran[0]);
                Assert.Equal(new[] { string.Format("window version {0}.{1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor) }, ran[1]);
                return;
            }
            Assert.Equal(new[] { "takeown /f " + target, "icacls " + target + " /grant Everyone:(OI)(CI)f /t" }, ran[0]);
            Assert.Single(ran[1]);
            Assert.Contains("takeown /f \"" + target + "\">nul && icacls \"" + target + "\" /grant \"Everyone\":(OI)(CI)f /t>nul", ran[1][0]);
        }

        [Fact]
        public void NoPathRunsNothing()
        {
            Directory.CreateDirectory(folder);
            string[][] ran = Run("");

            Assert.Empty(ran[0]);
            if (Environment.OSVersion.Version >= new Version(6, 1))
                Assert.Empty(ran[1]);
        }
    }
}
