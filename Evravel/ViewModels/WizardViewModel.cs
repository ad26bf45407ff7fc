/*
 * Holds the bindable state of a wizard view: flags for the DMS, DMR and subtitle steps,
 * visibilities for the navigation and home-group panels, and display text and color. Each setter
 * stores its value and raises a change notification so WPF bindings refresh. SetHomeGroup_Select
 * keeps the two home-group selection panels opposite to each other.
 */
using System;
using System.Windows;
using System.Windows.Media;
using SmartShare.Properties;
using Evravel.ViewUtils;
using Evravel.Subtitle;

namespace Evravel.ViewModels
{
    class WizardViewModel:ViewModelBase
    {
        bool _bDMSSet = false;
        bool _bDMRSet = false;
        bool _bSubTitleSet = false;
        Visibility _prevButtonVisible;
        /// <summary>
        /// Starts as Visible, so the not-set choice shows before SetHomeGroup_Select is ever
        /// assigned.
        /// </summary>
        Visibility _notSetHomeGroup_Select = Visibility.Visible;
        Visibility _setHomeGroup_Select;
        Visibility _setHomeGroup;
        Brush _colorDMS;
        String _strDMS;
        String _buttonNextAndComplete;

        public bool DMSSet
        {
            get { return _bDMSSet; }
            set { _bDMSSet = value; OnPropertyChanged("DMSSet");}
        }

        public bool DMRSet
        {
            get { return _bDMRSet; }
            set { _bDMRSet = value; OnPropertyChanged("DMRSet"); }
        }

        public bool SubTitleSet
        {
            get { return _bSubTitleSet; }
            set { _bSubTitleSet = value; OnPropertyChanged("SubTitleSet"); }
        }

        public Visibility PrevButtonVisible
        {
            get { return _prevButtonVisible; }
            set { _prevButtonVisible = value; OnPropertyChanged("PrevButtonVisible"); }
        }

        public Visibility NotSetHomeGroup_Select
        {
            get { return _notSetHomeGroup_Select; }
            set { _notSetHomeGroup_Select = value; OnPropertyChanged("NotSetHomeGroup_Select"); }
        }

        public Visibility SetHomeGroup_Select
        {
            get {
                return _setHomeGroup_Select;
            }
            set {
                // Keeps the two home-group panels opposite: Visible here hides
                // NotSetHomeGroup_Select, while Hidden or Collapsed shows it. Hidden keeps the
                // panel's layout space reserved, unlike Collapsed.
                if (value == System.Windows.Visibility.Visible)
                {
                    NotSetHomeGroup_Select = System.Windows.Visibility.Hidden;
                }
                else
                {
                    NotSetHomeGroup_Select = System.Windows.Visibility.Visible;
                }

                _setHomeGroup_Select = value; 
                OnPropertyChanged("SetHomeGroup_Select"); }
        }

        public Visibility SetHomeGroup
        {
            get { return _setHomeGroup; }
            set { _setHomeGroup = value; 
                OnPropertyChanged("SetHomeGroup"); }
        }

        public Brush ColorDMS
        {
            get { return _colorDMS; }
            set { _colorDMS = value; OnPropertyChanged("ColorDMS"); }
        }

        public String StrDMS
        {
            get { return _strDMS; }
            set { _strDMS = value; OnPropertyChanged("StrDMS"); }
        }

        public String TitleName
        {
            get
            {
                // Reads OptionProperties on every get, so the displayed title follows the stored
                // option; when UserTitleStatus is false it falls back to the fixed text Media.
                if (OptionProperties.Instance.UserTitleStatus)
                {
                    return OptionProperties.Instance.Title;
                }
                else
                {
                    return "Media";
                }
            }
            // The assigned value is discarded; setting TitleName only raises the notification, so
            // bindings re-read the getter after the options change.
            set
            {
                OnPropertyChanged("TitleName");
            }
        }

        public String ButtonNextAndComplete
        {
            get
            {
                return _buttonNextAndComplete;
            }
            set
            {
                _buttonNextAndComplete = value;
                OnPropertyChanged("ButtonNextAndComplete");
            }
        }
    }
}
