using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.Small
{
    /// <summary>
    /// Runs the small programs of the tree as processes under Mono, as the README starts them
    /// (MONO_IOMAP and the display come from the command that runs the tests).
    /// </summary>
    static class SmallPrograms
    {
        /// <summary>The built program, copied beside the tests by their project references.</summary>
        public static string Built(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        /// <summary>Runs a program under Mono with extra NAME=value environment pairs and waits for it.</summary>
        public static void RunMono(string exePath, string arguments, params string[] environment)
        {
            Run("mono", "\"" + exePath + "\" " + arguments, null, environment);
        }

        /// <summary>Runs a shell command line (no single quotes) in the given folder.</summary>
        public static void Shell(string folder, string commandLine)
        {
            Assert.Equal(0, Run("sh", "-c '" + commandLine + "'", folder));
        }

        /// <summary>Removes the folder and up to levels - 1 folders above it while they are empty.</summary>
        public static void RemoveEmptyFolders(string folder, int levels)
        {
            for (; levels > 0 && Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0; levels--, folder = Path.GetDirectoryName(folder))
                Directory.Delete(folder);
        }

        private static int Run(string fileName, string arguments, string folder, params string[] environment)
        {
            ProcessStartInfo si = new ProcessStartInfo(fileName, arguments);
            si.UseShellExecute = false;
            si.WorkingDirectory = folder ?? "";
            foreach (string pair in environment)
            {
                string[] nameValue = pair.Split(new[] { '=' }, 2);
                si.EnvironmentVariables[nameValue[0]] = nameValue[1];
            }
            using (Process p = Process.Start(si))
            {
                Assert.True(p.WaitForExit(60000), fileName + " " + arguments + " did not exit");
                return p.ExitCode;
            }
        }
    }
}
