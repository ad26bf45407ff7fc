/*
 * Keeps nine descriptive values of one renderer behind properties, so a bound list or view redraws
 * when any of them is replaced. An entry is built either empty or with all nine values at once;
 * both constructors write the fields directly, so neither raises a change event.
 */
using System;
using System.ComponentModel;

namespace Evravel.Models
{
    /// <summary>
    /// One renderer entry of the per-user renderer list (DmrItemList.xml). Every setter raises
    /// PropertyChanged. Its text is the nickname, which the mini controller's window title carries.
    /// </summary>
    public class RendererItem : INotifyPropertyChanged
    {
        private string nickName;
        private string deviceName;
        private string uID;
        private bool sharingStatus;
        private string activeIconName;
        private string defaultIconName;
        private string macAddress;
        private string modelName;
        private string ipAddress;

        /// <summary>
        /// Leaves every string null and SharingStatus false; values are then set one by one, each
        /// raising its own notification.
        /// </summary>
        public RendererItem()
        {
        }

        /// <summary>
        /// Arguments map to fields in order, so the seventh becomes MacAddress and the last
        /// IpAddress; nothing is checked or raised here.
        /// </summary>
        public RendererItem(string nick, string deName, string uid, bool sharStatus, string activeIcon, string defaultIcon, string mac, string mName, string ip)
        {
            nickName = nick;
            deviceName = deName;
            uID = uid;
            sharingStatus = sharStatus;
            activeIconName = activeIcon;
            defaultIconName = defaultIcon;
            macAddress = mac;
            modelName = mName;
            ipAddress = ip;
        }

        public string NickName
        {
            get { return nickName; }
            // The event is raised even when the new value equals the old one.
            set { nickName = value; OnPropertyChanged("NickName"); }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; OnPropertyChanged("DeviceName"); }
        }

        public string UID
        {
            get { return uID; }
            set { uID = value; OnPropertyChanged("UID"); }
        }

        public bool SharingStatus
        {
            get { return sharingStatus; }
            set { sharingStatus = value; OnPropertyChanged("SharingStatus"); }
        }

        public string ActiveIconName
        {
            get { return activeIconName; }
            set { activeIconName = value; OnPropertyChanged("ActiveIconName"); }
        }

        public string DefaultIconName
        {
            get { return defaultIconName; }
            set { defaultIconName = value; OnPropertyChanged("DefaultIconName"); }
        }

        public string MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; OnPropertyChanged("MacAddress"); }
        }

        public string ModelName
        {
            get { return modelName; }
            set { modelName = value; OnPropertyChanged("ModelName"); }
        }

        public string IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; OnPropertyChanged("IpAddress"); }
        }

        public override string ToString()
        {
            // Null until NickName is set on an entry made by the parameterless constructor.
            return NickName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Reading the event into a local keeps the null check and the call on the same
            // delegate if a handler is removed meanwhile.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
