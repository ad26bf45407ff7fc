using System.Windows;
using System.Windows.Controls;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// Scrolls a list while a rubber-band selection is dragged past its top or bottom.
    /// </summary>
    class AutoScroller
    {
        private readonly ScrollViewer viewer;

        public AutoScroller(ScrollViewer viewer)
        {
            this.viewer = viewer;
        }

        public void Update(Point position)
        {
            if (position.Y < 0)
                viewer.LineUp();
            else if (position.Y > viewer.ActualHeight)
                viewer.LineDown();
        }
    }
}
