using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Small
{
    /// <summary>
    /// 008 on a user folder of the tests' temporary data folder (%ProgramData%, which the test run
    /// points at a temporary folder and the program inherits). It removes every user's Cache
    /// folder there, so it runs apart from the aggregation cache tests.
    /// </summary>
    [Collection("Devices")]
    public class SmartShareCleanTests : IDisposable
    {
        private static readonly string dataFolder = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "SELSALIO Software/SELSALIO Smart Share");
        private readonly string userFolder = Path.Combine(dataFolder, "User", "clean" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(userFolder, true);
            // The folders above it go when the test made them.
            SmallPrograms.RemoveEmptyFolders(Path.Combine(dataFolder, "User"), 3);
        }

        [Fact]
        public void StartRemovesTheCachesAndKeepsTheUsersFiles()
        {
            string[] caches = { "Cache/CacheList.xml", "Cache/Thumbnail/uuid1/7.jpg" };
            string[] kept = { "Info.xml", "DeviceList.xml", "DB/ContentsDirectory.db" };
            foreach (string file in caches.Concat(kept))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(userFolder, file)));
                File.WriteAllText(Path.Combine(userFolder, file), "x");
            }

            SmallPrograms.RunMono(SmallPrograms.Built("SmartShareClean.exe"), "");
            SmallPrograms.RunMono(SmallPrograms.Built("SmartShareClean.exe"), "stop");
            foreach (string file in caches.Concat(kept))
                Assert.True(File.Exists(Path.Combine(userFolder, file)), file);

            SmallPrograms.RunMono(SmallPrograms.Built("SmartShareClean.exe"), "start");
            Assert.False(Directory.Exists(Path.Combine(userFolder, "Cache")));
            foreach (string file in kept)
                Assert.True(File.Exists(Path.Combine(userFolder, file)), file);
        }
    }
}
