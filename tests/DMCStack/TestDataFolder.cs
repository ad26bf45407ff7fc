using System;
using System.IO;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("Tests.DMCStack.TestDataFolderFramework", "Tests")]

namespace Tests.DMCStack
{
    /// <summary>
    /// Points the programs' data folder (UserSettings.UserApplicationDirectory, which follows the
    /// ProgramData environment variable) at a temporary folder for the whole test run, before any
    /// test starts, and removes it at the end. The stack caches some paths per process, so every
    /// test shares this one folder.
    /// </summary>
    public class TestDataFolderFramework : XunitTestFramework, IDisposable
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "dmcstack-tests-" + Guid.NewGuid().ToString("N"));

        public TestDataFolderFramework(IMessageSink messageSink) : base(messageSink)
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("ProgramData", Root);
        }

        void IDisposable.Dispose()
        {
            Dispose();
            try { Directory.Delete(Root, true); } catch { }
        }
    }
}
