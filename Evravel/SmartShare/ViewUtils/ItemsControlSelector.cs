using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SmartShare.ViewUtils
{
    /// <summary>
    /// This class allows you to select items in a given ItemsControl through a rubber band equivalent.
    /// </summary>
    /// <remarks>You can only select the visible items and this class does not have a mouse effect! Use it when you have to implement data virtualization and/or want to have custom mouse behavior.</remarks>
    internal sealed class ItemsControlSelector
    {
        private readonly ItemsControl itemsControl;
        private Rect previousArea = new Rect();

        /// <summary>Initializes a new instance of the <see cref="ItemsControlSelector"/> class.</summary>
        /// <param name='itemsControl'>The <see cref="System.Windows.Controls.ItemsControl"/> in which the items can be selected.</param>
        public ItemsControlSelector(ItemsControl itemsControl)
        {
            if (itemsControl == null)
            {
                throw new ArgumentNullException("itemsControl");
            }
            this.itemsControl = itemsControl;
        }

        /// <summary>Resets the state of this <see cref="ItemsControlSelector"/> instance.</summary>
        public void Reset()
        {
            this.previousArea = new Rect();
        }

        /// <summary>Compensates the scrolling of the <see cref="System.Windows.Controls.ItemsControl"/>.</summary>
        public void Scroll(double x, double y)
        {
            // Moves the stored area against the scroll so it stays over the same items. For
            // example, scrolling down by 30 moves it up by 30.
            this.previousArea.Offset(-x, -y);
        }

        /// <summary>Updates the selection of all items in the <see cref="System.Windows.Controls.ItemsControl"/>.</summary>
        /// <param name="area">The target selection area.</param>
        public void UpdateSelection(Rect area)
        {
            // Only items with a realized container are checked; virtualized items keep their
            // current selection state.
            for (var i = 0; i < this.itemsControl.Items.Count; i++)
            {
                var container = this.itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container != null)
                {
                    // Item bounds are in itemsControl coordinates, so the area must be given in
                    // the same space.
                    var position = container.TranslatePoint(new Point(), this.itemsControl);
                    var itemArea = new Rect(position.X, position.Y, container.ActualWidth, container.ActualHeight);
                    // Any overlap selects the item; everything else that is realized is
                    // deselected, so the area replaces the selection.
                    if (itemArea.IntersectsWith(area))
                    {
                        Selector.SetIsSelected(container, true);
                    }
                    else
                    {
                        Selector.SetIsSelected(container, false);
                    }
                }
            }
            // Kept so later Scroll calls can offset it.
            this.previousArea = area;
        }
    }
}
