using System;
using System.Diagnostics;
using DMCStack.Utils;

namespace Evravel.ViewUtils
{
    /// <summary>
    /// Times one photo of a slideshow. The clock runs from creation (Start restarts it at zero),
    /// stops on Pause and goes on from there on Resume. The photo has expired once the clock has
    /// reached SlideShowTimeout seconds.
    /// </summary>
    public class SlideshowHelper
    {
        private readonly Stopwatch clock = Stopwatch.StartNew();

        public SlideshowHelper()
        {
            SlideShowTimeout = UserSettings.Instance.SlideShowTimeout;
        }

        /// <summary>
        /// Seconds each photo is shown.
        /// </summary>
        public double SlideShowTimeout { get; set; }

        public TimeSpan Duration
        {
            get { return TimeSpan.FromSeconds(SlideShowTimeout); }
        }

        /// <summary>
        /// Time shown so far, never past Duration.
        /// </summary>
        public TimeSpan Position
        {
            get { return clock.Elapsed < Duration ? clock.Elapsed : Duration; }
        }

        public void Start()
        {
            clock.Restart();
        }

        public void Pause()
        {
            clock.Stop();
        }

        public void Resume()
        {
            clock.Start();
        }

        public bool HasExpired()
        {
            return clock.Elapsed >= Duration;
        }
    }
}
