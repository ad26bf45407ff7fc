using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Control_WPF_HOST_down
{
    /// <summary>
    /// The seek bar: a slider that tells whether its thumb is being dragged, so the position the
    /// player reports does not move the thumb under the user's hand.
    /// </summary>
    public class CustomSlider : Slider
    {
        public bool IsDragging { get; private set; }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            IsDragging = true;
            base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            IsDragging = false;
            base.OnThumbDragCompleted(e);
        }
    }
}
