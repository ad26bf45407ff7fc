/*
 * A ListView whose item containers are MyListViewItem instances and which tracks one mouse
 * press-and-release. Pressing sets the flag that IsDragging reports and records the start point.
 * Releasing clears the flag and records the end point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiniController.Controls
{
    public partial class MultiSelectListView : System.Windows.Controls.ListView
    {
        private Point _startDrag;
        private Point _endDrag;

        private bool _dragging = false;

        /// <summary>
        /// Whether we are in the middle of dragging the mouse
        /// </summary>
        public bool IsDragging
        {
            get
            {
                return _dragging;
            }
        }

        public MultiSelectListView()
        {
            InitializeComponent();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MyListViewItem();
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // When neither Ctrl key is held, every press empties the selection before the base
            // handling runs. With Ctrl held, the current selection is left for the base handling
            // to change.
            if ((!Keyboard.IsKeyDown(Key.LeftCtrl)) &&
                (!Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                this.SelectedItems.Clear();
            }
            _dragging = true;
            // Positions are relative to this control, not to the clicked item.
            _startDrag = e.MouseDevice.GetPosition(this);
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            _dragging = false;
            _endDrag = e.MouseDevice.GetPosition(this);
            base.OnMouseUp(e);
        }

    }
}
