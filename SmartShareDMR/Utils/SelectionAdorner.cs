/*
 * Draws a translucent, outlined rectangle over the adorned element to mark a selection area.
 * Setting SelectionArea or toggling IsEnabled triggers a redraw, and nothing is drawn while the
 * adorner is disabled.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace SmartShareDMR.Utils
{
    internal sealed class SelectionAdorner : Adorner
    {
        private Rect selectionRect;
        
        public SelectionAdorner(UIElement parent) : base(parent)
        {
            // Hit testing is off, so mouse input passes through to the element underneath.
            IsHitTestVisible = false;
            IsEnabledChanged += delegate { InvalidateVisual(); };
        }
        
        public Rect SelectionArea
        {
            get { return selectionRect; }
            set
            {
                selectionRect = value;
                InvalidateVisual();
            }
        }
        
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            
            if (IsEnabled) {
                // Half-pixel guidelines snap the 1-pixel outline to device pixels, so it stays
                // sharp instead of blurring across two pixels.
                double[] x = { SelectionArea.Left + 0.5, SelectionArea.Right + 0.5 };
                double[] y = { SelectionArea.Top + 0.5, SelectionArea.Bottom + 0.5 };
                drawingContext.PushGuidelineSet(new GuidelineSet(x, y));
                
                Brush illuminatedBrush = SystemColors.HighlightBrush.Clone();
                illuminatedBrush.Opacity = 0.4;
                drawingContext.DrawRectangle(illuminatedBrush, new Pen(SystemColors.HighlightBrush, 1), SelectionArea);
            }
        }
    }
}
