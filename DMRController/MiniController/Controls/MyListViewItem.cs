/*
 * List view item that selects itself as the mouse moves over it while its enclosing
 * MultiSelectListView reports IsDragging, so dragging across rows builds a selection; otherwise
 * mouse moves get normal ListViewItem handling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MiniController.Controls
{
     public class MyListViewItem : ListViewItem
        {
            /// <summary>
            /// Left empty so the base mouse-enter handling does not run.
            /// </summary>
            protected override void OnMouseEnter(MouseEventArgs e)
            {
            }
            protected override void OnMouseMove(MouseEventArgs e)
            {
                MultiSelectListView ctrl = FindListViewForItem(this);
                if (ctrl.IsDragging)
                    IsSelected = true;
                else
                    base.OnMouseMove(e);
            }
            /// <summary>
            /// Walks up the visual tree one parent at a time and returns the first
            /// MultiSelectListView ancestor, or null once the root is passed.
            /// </summary>
            private static MultiSelectListView FindListViewForItem(ListViewItem listViewItem)
            {
                DependencyObject obj = VisualTreeHelper.GetParent(listViewItem);

                while(obj != null)
                {
                    if(obj is MultiSelectListView)
                        return obj as MultiSelectListView;
                    else 
                        obj= VisualTreeHelper.GetParent(obj);
                }
                return null;

            }
        }
}
