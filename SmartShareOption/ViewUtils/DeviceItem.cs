/*
 * Holds one device's display data (name, id, sharing flag, MAC, model, IP, icon name, URL and
 * renderer) for data binding. Every property setter stores its value and then raises
 * PropertyChanged with the property's name so bound views refresh. Setting SharingStatus also
 * sends a DMR access request through the DMSProtocol singleton unless IsSharingStatusEvent has
 * been cleared.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Controls;
using DMCStack;
using System.ComponentModel;
using System.Windows;
using System.Data.SQLite;
using System.Data.OleDb;
using System.Net.NetworkInformation;

using System.Management;
using DMCStack.MediaRenderer;

namespace SmartShareOption.ViewUtils
{
    public class DeviceItem : INotifyPropertyChanged
    {
        private DMCStack.MediaRenderer.Renderer rendererItem;
        private string deviceName;
        private string uID;
        private bool sharingStatus;
        private String macAddress;
        private String modelName;
        private String ipAddress;
        private String defaultIconName;
        private String url;

        /// <summary>
        /// Defaults to true, so each SharingStatus assignment sends a request; set it to false
        /// first to change the flag without any protocol message.
        /// </summary>
        public bool IsSharingStatusEvent = true;

        public DeviceItem()
        {

        }

        /// <summary>
        /// Name, id, sharing flag, MAC and model are written to the fields directly, so building an
        /// item never sends a DMR access request; icon, IP and URL go through their setters, which
        /// only raise PropertyChanged.
        /// </summary>
        public DeviceItem(String deName, String uid, bool sharStatus, String mac, String mName, String icon, String ip, String url)
        {
            deviceName = deName;
            uID = uid;
            sharingStatus = sharStatus;
            macAddress = mac;
            modelName = mName;
            DefaultIconName = icon;
            this.IPAddress = ip;
            this.URL = url;
        }

        public DMCStack.MediaRenderer.Renderer RendererItem
        {
            set
            {
                rendererItem = value;
                this.OnPropertyChanged("RendererItem");
            }
            get
            {
                return rendererItem;
            }
        }

        public String DeviceName
        {
            set
            {
                deviceName = value;
                this.OnPropertyChanged("DeviceName");
            }
            get
            {
                return deviceName;
            }
        }

        public String UID
        {
            set
            {
                uID = value;
                this.OnPropertyChanged("UID");
            }
            get
            {
                return uID;
            }
        }

        public bool SharingStatus
        {
            set
            {
                sharingStatus = value;
                // The request goes out on every assignment, even when the value is unchanged, and
                // before listeners hear of the change.
                if (this.IsSharingStatusEvent)
                {
                    DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_DMRACCESS);
                }
                this.OnPropertyChanged("SharingStatus");
            }
            get
            {
                return sharingStatus;
            }
        }

        public String MacAddress
        {
            set
            {
                macAddress = value;
                this.OnPropertyChanged("MacAddress");
            }
            get
            {
                return macAddress;
            }
        }

        public String ModelName
        {
            set
            {
                modelName = value;
                this.OnPropertyChanged("ModelName");
            }
            get
            {
                return modelName;
            }
        }

        public String IPAddress
        {
            set
            {
                ipAddress = value;
                this.OnPropertyChanged("IPAddress");
            }
            get
            {
                return ipAddress;
            }
        }

        public String DefaultIconName
        {
            set
            {
                defaultIconName = value;
                this.OnPropertyChanged("DefaultIconName");
            }
            get
            {
                return defaultIconName;
            }
        }

        public String URL
        {
            set
            {
                url = value;
                this.OnPropertyChanged("URL");
            }
            get
            {
                return url;
            }
        }

        /// <summary>
        /// List controls without an item template show the device name; this returns null if
        /// DeviceName was never set.
        /// </summary>
        public override string ToString()
        {
            return this.DeviceName;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Reading the delegate into a local first means a listener unsubscribing between the
            // null check and the call cannot make the call fail; with no subscribers the event is
            // simply skipped.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
