/*
 * Stores per-renderer playlists as serialized LibraryCollection XML files in a DMRPLAYLIST folder
 * and hands them to the external mini controller program for that renderer. PlayToMiniController
 * replaces the stored list and AddToMiniController appends to it. In both cases a running
 * controller window is told to reload and is raised to the top. A missing controller is launched
 * with the id as its argument, and a repeat launch for the same id within three seconds is
 * dropped.
 */
using System;
using System.IO;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using Evravel.ViewUtils;
using System.Xml.Serialization;
using System.Xml;
using System.Runtime.InteropServices;
using DMCStack.Common;
using System.Collections.ObjectModel;

namespace SmartShare.ViewUtils
{
    public class MiniControllerPlayLists
    {
        private const int SEE_MASK_NOCLOSEPROCESS = 0x40;

        /// <summary>
        /// Runs once, for Instance, and creates the playlist folder before any file is read or
        /// written.
        /// </summary>
        private MiniControllerPlayLists() 
        {
            if (!Directory.Exists(SubPath))
            {
                Directory.CreateDirectory(SubPath);
            }
        }

        [DllImport("Shell32.dll")]
        public static extern int ShellExecuteEx(SHELLEXECUTEINFO lpExecInfo);

        /// <summary>
        /// UserApplicationDirectory is joined by plain formatting, so it must end with a separator
        /// for the folder to sit inside it.
        /// </summary>
        public string SubPath = string.Format(@"{0}DMRPLAYLIST", UserSettings.Instance.UserApplicationDirectory);
        private string listStartDmrUUid = "";
        /// <summary>
        /// Time of the last launch; together with listStartDmrUUid it blocks repeat launches for
        /// the same id.
        /// </summary>
        private DateTime listMiniControllerStartDate = System.DateTime.Now;

        public static MiniControllerPlayLists Instance = new MiniControllerPlayLists();

        public LibraryCollection GetPlayLists(String uuid)
        {
            // Any id containing "uuid" loses its first five characters, so "uuid:1234" becomes
            // "1234", and that names the file.
            if (uuid.Contains("uuid"))
            {
                uuid = uuid.Substring(5,uuid.Length - 5);
            }

            // A missing file gives an empty collection rather than null, so callers can add to the
            // result directly.
            if( !File.Exists(Path.Combine(SubPath, uuid + ".xml"))) 
                return new LibraryCollection();

            LibraryCollection Collection;

            XmlSerializer serializer = new XmlSerializer(typeof(LibraryCollection));
            FileStream fStream = new FileStream(Path.Combine(SubPath, uuid + ".xml"), FileMode.Open);
            try
            {
                Collection = new LibraryCollection();
                // A file that fails to deserialize is treated as an empty list, and the stream is
                // closed in both outcomes.
                Collection = (LibraryCollection)serializer.Deserialize(fStream);
            }
            catch (Exception e)
            {
                Collection = new LibraryCollection();
            }
            
            fStream.Close();

            return Collection;
        }

        public void SetPlayLists(string uuid, LibraryCollection lc)
        {
            if (uuid.Contains("uuid"))
            {
                uuid = uuid.Substring(5, uuid.Length - 5);
            }

            DeletePlayList(uuid);

            XmlSerializer serializer = new XmlSerializer(typeof(LibraryCollection));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            // A UTF8Encoding built with no arguments emits no byte order mark, so the file starts
            // directly with the XML declaration.
            settings.Encoding = new System.Text.UTF8Encoding();
            string path = Path.Combine(SubPath, uuid + ".xml");
            
            XmlWriter writer = XmlWriter.Create(path, settings);
            lock (writer)
            {
                serializer.Serialize(writer, lc);
            }
            writer.Close();
        }

        /// <summary>
        /// Uses the id exactly as given; it strips no "uuid" prefix, so callers pass an id that has
        /// already been cut.
        /// </summary>
        public void DeletePlayList(string uuid)
        {
            if (File.Exists(Path.Combine(SubPath, uuid + ".xml"))) File.Delete(Path.Combine(SubPath, uuid + ".xml"));
        }

        public void PlayToMiniController(string uuid, ObservableCollection<LibraryContainer> items)
        {
            if (uuid.Contains("uuid"))
            {
                uuid = uuid.Substring(5, uuid.Length - 5);
            }

            int i = 0;
            LibraryCollection Collection = new LibraryCollection();
            // Replace mode: the new items become the whole stored list.
            if (MiniControllerProtocol.Instance.IsMiniControllerStart(uuid))
            {
                foreach (LibraryContainer item in items)
                {
                    // The item's own Tag is changed by appending its position, so tags "a" and "b"
                    // become "a_0" and "b_1"; passing the same items again adds a second suffix,
                    // as in "a_0_0".
                    item.Tag = item.Tag + "_" + i.ToString();
                    Collection.Items.Add(item);
                    i++;
                }
                MiniControllerPlayLists.Instance.SetPlayLists(uuid, Collection);
                // The file is written before the refresh message is sent, so the controller
                // reloads the new contents; the TOPMOST request then raises its window.
                MiniControllerProtocol.Instance.SendMessage(uuid, MiniRequestType.MINIREQ_PLAYLISTREFRESHTOPLAY);
                MiniControllerProtocol.Instance.ActiveMiniController(uuid);
            }
            else
            {
                foreach (LibraryContainer item in items)
                {
                    item.Tag = item.Tag + "_" + i.ToString();
                    Collection.Items.Add(item);
                    i++;
                }
                MiniControllerPlayLists.Instance.SetPlayLists(uuid, Collection);
                MiniControllerStart(uuid);
            }
        }

        public void AddToMiniController(string uuid, ObservableCollection<LibraryContainer> items)
        {
            if (uuid.Contains("uuid"))
            {
                uuid = uuid.Substring(5, uuid.Length - 5);
            }

            int i = 0;
            LibraryCollection Collection = new LibraryCollection();
            if (MiniControllerProtocol.Instance.IsMiniControllerStart(uuid))
            {
                // Append mode: the stored list is loaded first, and numbering restarts at 0 for
                // the added items, so their suffixes can repeat ones already in the file.
                Collection = MiniControllerPlayLists.Instance.GetPlayLists(uuid);
                foreach (LibraryContainer item in items)
                {
                    item.Tag = item.Tag + "_" + i.ToString();
                    Collection.Items.Add(item);
                    i++;
                }
                MiniControllerPlayLists.Instance.SetPlayLists(uuid, Collection);
                MiniControllerProtocol.Instance.SendMessage(uuid, MiniRequestType.MINIREQ_PLAYLISTREFRESH);
                MiniControllerProtocol.Instance.ActiveMiniController(uuid);
            }
            else
            {
                foreach (LibraryContainer item in items)
                {
                    item.Tag = item.Tag + "_" + i.ToString();
                    Collection.Items.Add(item);
                    i++;
                }
                MiniControllerPlayLists.Instance.SetPlayLists(uuid, Collection);
                MiniControllerStart(uuid);
            }
        }

        private void MiniControllerStart(string uuid)
        {
            // For example, launches for one id at 0 s and 2.5 s start one process, while a launch
            // for a different id goes ahead and becomes the new reference for the three-second
            // check.
            if (listStartDmrUUid != "" && listStartDmrUUid == uuid)
            {
                TimeSpan span = new TimeSpan(DateTime.Now.Ticks - listMiniControllerStartDate.Ticks);
                if (span.TotalSeconds <= 3)
                {
                    return;
                }
            }
            listMiniControllerStartDate = System.DateTime.Now;

            listStartDmrUUid = uuid;

            if (uuid.Contains("uuid"))
            {
                uuid = uuid.Substring(5, uuid.Length - 5);
            }

            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            info.hwnd = 0;
            info.fMask = SEE_MASK_NOCLOSEPROCESS;
            info.lpVerb = "open";
            info.lpFile = "DMRController.exe";
            // Started from the DMC folder of the setup path with the stripped id as its only
            // argument.
            info.lpDirectory = UserSettings.Instance.SmartShareSetupPath + "\\DMC\\";
            info.lpParameters = uuid;
            info.nShow = 1;
            FileLogger.Instance.Log(LogLevel.Normal, "MiniControllerStart UUID : " + uuid);
            FileLogger.Instance.Log(LogLevel.Normal, "MiniControllerStart PATH : " + info.lpDirectory + info.lpFile);
            ShellExecuteEx(info);
        }
    }
}
