/*
 * Checks SlideshowHelper's photo timer. Duration is taken from UserSettings.SlideShowTimeout, in
 * seconds, when the helper is constructed, and setting the helper's own SlideShowTimeout is
 * expected to change it. Position stops at Duration once the time is up, and Pause freezes
 * Position until Resume.
 */
using System;
using System.Threading;
using DMCStack.Utils;
using Evravel.ViewUtils;
using Xunit;

namespace Tests.Evravel
{
    /// <summary>
    /// The photo timer of a slideshow on a renderer.
    /// </summary>
    public class SlideshowHelperTests
    {
        [Fact]
        public void APhotoExpiresAfterTheSlideshowTime()
        {
            int saved = UserSettings.Instance.SlideShowTimeout;
            UserSettings.Instance.SlideShowTimeout = 7;
            SlideshowHelper helper = new SlideshowHelper();
            // Restoring the setting right after construction does not change the helper's
            // Duration, which was already fixed at 7 seconds.
            UserSettings.Instance.SlideShowTimeout = saved;
            Assert.Equal(TimeSpan.FromSeconds(7), helper.Duration);

            helper.SlideShowTimeout = 0.3;
            helper.Start();
            Assert.False(helper.HasExpired());
            Assert.True(helper.Position < helper.Duration);

            // 450 ms leaves a 150 ms margin over the 0.3-second timeout. The next check expects
            // Position to stop at a Duration of 0.3 seconds.
            Thread.Sleep(450);
            Assert.True(helper.HasExpired());
            Assert.Equal(helper.Duration, helper.Position);
        }

        [Fact]
        public void APausedPhotoKeepsItsTimeUntilResumed()
        {
            SlideshowHelper helper = new SlideshowHelper { SlideShowTimeout = 0.3 };
            helper.Start();
            helper.Pause();
            TimeSpan paused = helper.Position;

            // The wait is longer than the whole timeout, so expiring here would show the paused
            // time still running.
            Thread.Sleep(450);
            Assert.False(helper.HasExpired());
            Assert.Equal(paused, helper.Position);

            helper.Resume();
            Thread.Sleep(450);
            Assert.True(helper.HasExpired());
        }
    }
}
