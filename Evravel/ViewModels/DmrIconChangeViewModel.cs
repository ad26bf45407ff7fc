/*
 * Backs an icon-picker dialog: it exposes the shared icon list held by the RendererListManager
 * singleton and tracks the selected icon name with change notification. Browsing copies a
 * user-chosen image into the manager's icon folder, registers it, and makes it the selection.
 */
using System;
using System.Collections.Generic;
using Evravel.Views;
using Localization;

namespace Evravel.ViewModels
{
    public class DmrIconChangeViewModel : ViewModelBase
    {
        private string selectedIcon;
        public string SelectedIcon
        {
            get { return this.selectedIcon; }
            set { this.selectedIcon = value; OnPropertyChanged("SelectedIcon"); }
        }



        public List<ViewUtils.RendererListManager.IconData> IconList
        {
            get { return ViewUtils.RendererListManager.Instance.IconList; }
        }

        /// <summary>
        /// Returns true only when the user confirms the file dialog; a cancelled or closed dialog
        /// gives false or null from ShowDialog, and both return false.
        /// </summary>
        public bool OnBrowseClick()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.Filter = "Image File | *.JPG;*.GIF;*.PNG;*.BMP;*.ICO"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                System.IO.FileInfo dest = new System.IO.FileInfo(dlg.FileName);
                try
                {
                    // The target path is built by plain string concatenation, so IconFolder must
                    // already end with a separator; overwrite is true, so a same-named icon file
                    // is replaced.
                    dest.CopyTo(ViewUtils.RendererListManager.Instance.IconFolder + dest.Name, true);
                    // SelectedIcon still holds the previous selection here, because it is
                    // reassigned only after this block.
                    ViewUtils.RendererListManager.Instance.AddIconData(dest.Name, SelectedIcon);
                }
                catch { }
                // Any exception from the copy or the registration is swallowed above, so the file
                // name is selected and true is returned even if the copy failed.
                this.SelectedIcon = dest.Name;
                return true;
            }
            return false;
        }
    }
}
