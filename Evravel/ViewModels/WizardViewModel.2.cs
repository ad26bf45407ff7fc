/*
 * View model for a setup wizard whose properties are bound from XAML. Each setter stores the value
 * and calls OnPropertyChanged with the property's name, even when the value is unchanged. Two
 * properties are derived rather than simply stored: NotSetHomeGroup_Select is kept opposite to
 * SetHomeGroup_Select, and TitleName is read from OptionProperties.
 */
using System.Windows.Media;
using System.Windows;
using DMCStack.MediaServer;
using Evravel.ViewModels.Factory;
using Evravel.Models;
using Evravel.Service;
using DMCStack.MediaDirectory;
using Evravel.ViewUtils;
using DMCStack.Device;
using DMCStack.MediaServerAggregation;
using System.Windows.Threading;
using CoverFlowLib;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using System.Windows.Media;
using DMCStack.Localization;
using System.Windows.Controls;
using Evravel.ViewUtils;
using DMCStack.MediaServer;
using Microsoft.Windows.Shell;
using DMCStack.Frameworks.Routing.WAN;
using System.Collections.Concurrent;
using DMCStack.Utils;
using DMCStack.Service;
using Evravel.Views;

namespace Evravel.ViewModels
{
    internal class WizardViewModel : ViewModelBase
    {
        private bool _bDMSSet;
        public bool DMSSet
        {
            get { return _bDMSSet; }
            set
            {
                _bDMSSet = value;
                OnPropertyChanged("DMSSet");
            }
        }

        private bool _bDMRSet;
        public bool DMRSet
        {
            get { return _bDMRSet; }
            set
            {
                _bDMRSet = value;
                OnPropertyChanged("DMRSet");
            }
        }

        private bool _bSubTitleSet;
        public bool SubTitleSet
        {
            get { return _bSubTitleSet; }
            set
            {
                _bSubTitleSet = value;
                OnPropertyChanged("SubTitleSet");
            }
        }

        private System.Windows.Visibility _prevButtonVisible;
        public System.Windows.Visibility PrevButtonVisible
        {
            get { return _prevButtonVisible; }
            set
            {
                _prevButtonVisible = value;
                OnPropertyChanged("PrevButtonVisible");
            }
        }
        
        private System.Windows.Visibility _notSetHomeGroup_Select;
        public System.Windows.Visibility NotSetHomeGroup_Select
        {
            get { return _notSetHomeGroup_Select; }
            set
            {
                _notSetHomeGroup_Select = value;
                OnPropertyChanged("NotSetHomeGroup_Select");
            }
        }

        private System.Windows.Visibility _setHomeGroup_Select;
        public System.Windows.Visibility SetHomeGroup_Select
        {
            get { return _setHomeGroup_Select; }
            set
            {
                // Keeps the pair opposite: Visible here makes NotSetHomeGroup_Select Hidden, and
                // Hidden or Collapsed here makes it Visible. Its notification is raised before
                // this property's own, and the partner's setter does not update this one back.
                if (value == System.Windows.Visibility.Visible)
                    NotSetHomeGroup_Select = System.Windows.Visibility.Hidden;
                else
                    NotSetHomeGroup_Select = System.Windows.Visibility.Visible;
                _setHomeGroup_Select = value;
                OnPropertyChanged("SetHomeGroup_Select");
            }
        }

        private System.Windows.Visibility _setHomeGroup;
        public System.Windows.Visibility SetHomeGroup 
        {
            get { return _setHomeGroup; }
            set
            {
                _setHomeGroup = value;
                OnPropertyChanged("SetHomeGroup");
            }
        }

        private System.Windows.Media.Brush _colorDMS;
        public System.Windows.Media.Brush ColorDMS
        {
            get { return _colorDMS; }
            set
            {
                _colorDMS = value;
                OnPropertyChanged("ColorDMS");
            }
        }

        private string _strDMS;
        public string StrDMS
        {
            get { return _strDMS; }
            set
            {
                _strDMS = value;
                OnPropertyChanged("StrDMS");
            }
        }

        public string TitleName
        {
            // Returns the user's title when UserTitleStatus is on, otherwise the fixed text Media;
            // nothing is cached, so each read reflects the current settings.
            get
            {
                if (OptionProperties.Instance.UserTitleStatus)
                    return OptionProperties.Instance.Title;
                return "Media";
            }
            // The assigned value is ignored; setting the property only raises the notification, so
            // bindings read the getter again after OptionProperties changes.
            set
            {
                OnPropertyChanged("TitleName");
            }
        }

        private string _buttonNextAndComplete;
        public string ButtonNextAndComplete
        {
            get { return _buttonNextAndComplete; }
            set 
            { 
                _buttonNextAndComplete = value;
                OnPropertyChanged("ButtonNextAndComplete");
            }
        }
        
    }
}
