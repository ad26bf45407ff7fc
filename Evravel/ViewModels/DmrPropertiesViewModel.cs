/*
 * Edits a media renderer's properties: a constructor copies nickname, device name and icon path
 * from a RendererItem into editable properties and registers that item with the
 * RendererListManager singleton. The save command writes the edits back to the item, while cancel
 * leaves it untouched. The icon-change command opens a modal DmrIconChangeView with its own view
 * model and, on confirmation, looks the chosen icon up in the manager and raises notifications for
 * Icon and IconName. Until save runs, edits live only in this view model.
 */
using System.Windows.Input;
using System.Windows;
using Evravel.Views;
using Localization;

using DMS = DMCStack.MediaServer;
using DMR = DMCStack.MediaRenderer;
using Evravel.ViewUtils;

namespace Evravel.ViewModels
{
    public class DmrPropertiesViewModel : ViewModelBase
    {
        /// <summary>
        /// These are auto-properties without change notification; only Icon and IconName are
        /// announced, and only after an icon change.
        /// </summary>
        public Evravel.Models.RendererItem DmrData { get; set; }
        public string NickName { get; set; }
        public string DeviceName { get; set; }
        public string Icon { get; set; }
        public string IconName { get; set; }

        public DmrPropertiesViewModel(Evravel.Models.RendererItem item)
        {
            DmrData = item;
            NickName = DmrData.NickName;
            DeviceName = DmrData.DeviceName;
            Icon = Evravel.ViewUtils.RendererListManager.Instance.GetIconToName(DmrData.ActiveIconName).IconFullPath;

            Evravel.ViewUtils.RendererListManager.Instance.AddRendererItem(item);
        }

        /// <summary>
        /// Looks the item up by MAC address and the renderer's unique device name; a result whose
        /// DeviceName is null is replaced by a temporary item built from the renderer.
        /// </summary>
        public DmrPropertiesViewModel(string mac, DMR.Renderer renderer)
        {
            DmrData = Evravel.ViewUtils.RendererListManager.Instance.GetRendererItem(mac, renderer.UniqueDeviceName);
            if (DmrData.DeviceName == null)
            {
                DmrData = Evravel.ViewUtils.RendererListManager.Instance.GetTempRendererItem(renderer);
            }
            NickName = DmrData.NickName;
            DeviceName = DmrData.DeviceName;
            Icon = Evravel.ViewUtils.RendererListManager.Instance.GetIconToName(DmrData.ActiveIconName).IconFullPath;

            Evravel.ViewUtils.RendererListManager.Instance.AddRendererItem(DmrData);
        }

        #region SaveButtonClick
        /// <summary>
        /// Each command is created lazily on first read and then reused; the private setter is
        /// empty, so assignment has no effect.
        /// </summary>
        private DelegateCommand saveButtonClick;
        public ICommand SaveButtonClick
        {
            get
            {
                if (this.saveButtonClick == null)
                {
                    this.saveButtonClick = new DelegateCommand(this.OnSaveButtonClick);
                }
                return this.saveButtonClick;
            }
            private set { }
        }

        /// <summary>
        /// The nickname is always written back, but ActiveIconName changes only when IconName is
        /// non-empty. IconName is set only by a confirmed icon change, so saving without one keeps
        /// the item's current icon.
        /// </summary>
        public void OnSaveButtonClick()
        {
            DmrData.NickName = NickName;
            if (IconName == "" || IconName == null)
            {
                return;
            }
            DmrData.ActiveIconName = IconName;
        }

        #endregion

        #region CancelButtonClick
        private DelegateCommand cancelButtonClick;
        public ICommand CancelButtonClick
        {
            get
            {
                if (this.cancelButtonClick == null)
                {
                    this.cancelButtonClick = new DelegateCommand(this.OnCancelButtonClick);
                }
                return this.cancelButtonClick;
            }
            private set { }
        }

        /// <summary>
        /// Nothing is needed here because DmrData is changed only by save.
        /// </summary>
        public void OnCancelButtonClick()
        {
        }
        #endregion

        #region IconChangeButtonClick
        private DelegateCommand iconChangeButtonClick;
        public ICommand IconChangeButtonClick
        {
            get
            {
                if (this.iconChangeButtonClick == null)
                {
                    this.iconChangeButtonClick = new DelegateCommand(this.OnIconChangeButtonClick);
                }
                return this.iconChangeButtonClick;
            }
            private set { }
        }

        public void OnIconChangeButtonClick()
        {
            DmrIconChangeView iconChangeDialog = new DmrIconChangeView();
            iconChangeDialog.DataContext = new DmrIconChangeViewModel();

            // The dialog is owned by the first active DmrPropertiesView; if none is active, the
            // dialog opens without an owner.
            foreach (Window win in Application.Current.Windows)
            {
                if (win is DmrPropertiesView && win.IsActive)
                {
                    iconChangeDialog.Owner = win;
                    break;
                }
            }
            
            // Reads the dialog result as the nullable's Value, so only a true result applies the
            // selection.
            if (iconChangeDialog.ShowDialog().Value == true)
            {
                Icon = Evravel.ViewUtils.RendererListManager.Instance.GetIconToName((iconChangeDialog.DataContext as DmrIconChangeViewModel).SelectedIcon).IconFullPath;
                IconName = Evravel.ViewUtils.RendererListManager.Instance.GetIconToName((iconChangeDialog.DataContext as DmrIconChangeViewModel).SelectedIcon).IconName;
                // Notifications are raised by hand because Icon and IconName are auto-properties
                // that announce nothing when assigned.
                OnPropertyChanged("Icon");
                OnPropertyChanged("IconName");
            }
        }
        #endregion
    }
}
