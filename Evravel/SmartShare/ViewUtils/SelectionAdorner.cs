using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SmartShare.ViewUtils
{
    /// <summary>
    /// A simple selection rubber band.
    /// </summary>
    internal sealed class SelectionAdorner : Adorner
    {
        private Rect selectionRect;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionAdorner"/> class.
        /// </summary>
        /// <param name="parent">Parent element.</param>
        public SelectionAdorner(UIElement parent)
            : base(parent)
        {
            // Lets mouse input pass through to the adorned element, so a drag over the band still
            // reaches the parent.
            this.IsHitTestVisible = false;
            // Redraws when enabled state flips, so disabling hides the band without setting a new
            // SelectionArea.
            this.IsEnabledChanged += (s, e) => this.InvalidateVisual();
        }

        /// <summary>
        /// Gets or sets selection area in parent coordinates.
        /// </summary>
        public Rect SelectionArea
        {
            get
            {
                return this.selectionRect;
            }

            set
            {
                this.selectionRect = value;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Draws rubber band.
        /// </summary>
        /// <param name="drawingContext">
        /// The drawing instructions for this adorner.
        /// </param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (this.IsEnabled)
            {
                // Guidelines are offset by half a pixel so the 1-pixel pen snaps to device pixels
                // and the edges stay sharp instead of blurring across two pixels.
                drawingContext.PushGuidelineSet(new GuidelineSet(
                      new double[] { this.SelectionArea.Left + 0.5, this.SelectionArea.Right + 0.5 },
                      new double[] { this.SelectionArea.Top + 0.5, this.SelectionArea.Bottom + 0.5 }));

                // System brushes are frozen, so a clone is needed before Opacity can be set.
                System.Windows.Media.Brush brush = System.Windows.SystemColors.HighlightBrush.Clone();
                brush.Opacity = 0.4;
                drawingContext.DrawRectangle(
                    brush,
                    new Pen(SystemColors.HighlightBrush, 1),
                    this.SelectionArea);
            }
        }
    }
}
