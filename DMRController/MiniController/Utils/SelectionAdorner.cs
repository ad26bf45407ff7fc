using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace MiniController.Utils
{
    /// <summary>
    /// This adorner provides visual feedback for a selection made by dragging on a Control
    /// </summary>
    internal sealed class SelectionAdorner : Adorner
    {
        private Rect selectionRect;

        public SelectionAdorner(UIElement parent) : base(parent)
        {
            // The overlay must not take mouse input away from the control it covers.
            this.IsHitTestVisible = false;

            this.IsEnabledChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                //no need to do any cleanup here, we don't have any visuals that remain, and the renderer will handle any change in this state anyway
                this.InvalidateVisual();
            };
        }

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

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (this.IsEnabled)
            {
                //force the rectangle to align on pixel-device boundaries
                double[] xs = { SelectionArea.Left + 0.5, SelectionArea.Right + 0.5 };
                double[] ys = { SelectionArea.Top + 0.5, SelectionArea.Bottom + 0.5 };
                // With Left at 10 the guideline sits at 10.5, so the 1-pixel border snaps onto one
                // device pixel instead of blurring across two.
                drawingContext.PushGuidelineSet(new GuidelineSet(xs, ys));

                // System brushes are frozen, so setting Opacity needs a copy. The fill is 40%
                // opaque, while the border uses the solid brush.
                Brush brush = SystemColors.HighlightBrush.Clone();
                brush.Opacity = 0.4;

                drawingContext.DrawRectangle(brush, new Pen(SystemColors.HighlightBrush, 1.0), SelectionArea);
            }
        }
    }
}
