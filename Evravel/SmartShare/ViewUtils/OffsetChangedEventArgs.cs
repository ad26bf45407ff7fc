using System;


namespace SmartShare.ViewUtils
{
    /// <summary><see cref="EventArgs"/> class for reporting the horizontal and vertical change of an offset.</summary>
    internal sealed class OffsetChangedEventArgs : EventArgs
    {
        private readonly double horizontal;
        private readonly double vertical;

        /// <summary>Initializes a new instance of the <see cref="OffsetChangedEventArgs"/> class.</summary>
        /// <param name='horizontal'>The horizontal change of the arguments.</param>
        /// <param name='vertical'>The vertical change of the arguments.</param>
        internal OffsetChangedEventArgs(double horizontal, double vertical)
        {
            this.horizontal = horizontal;
            this.vertical = vertical;
        }

        /// <summary>gets the horizontal change of this <see cref="OffsetChangedEventArgs"/> instance.</summary>
        public double HorizontalChange
        {
            get { return this.horizontal; }
        }

        /// <summary>gets the vertical change of this <see cref="OffsetChangedEventArgs"/> instance.</summary>
        public double VerticalChange
        {
            get { return this.vertical; }
        }
    }
}
