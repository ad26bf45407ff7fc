// Stand-in for the folders of the Windows media libraries (Videos, Pictures, Music), which only
// Windows has: each library here is the user's own folder of that kind, when it exists.
using System;
using System.Collections.Generic;
using System.IO;
using libDragType;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class WMPLibFolder
    {
        private static readonly WMPLibFolder instance = new WMPLibFolder();

        public static WMPLibFolder Instance
        {
            get { return instance; }
        }

        public List<FolderData> GetVideoShareFolder()
        {
            return Library(Environment.SpecialFolder.MyVideos);
        }

        public List<FolderData> GetPhotoShareFolder()
        {
            return Library(Environment.SpecialFolder.MyPictures);
        }

        public List<FolderData> GetMusicShareFolder()
        {
            return Library(Environment.SpecialFolder.MyMusic);
        }

        /// <summary>
        /// The library's folders, each shared with its subfolders.
        /// </summary>
        private static List<FolderData> Library(Environment.SpecialFolder folder)
        {
            List<FolderData> list = new List<FolderData>();
            string path = Environment.GetFolderPath(folder);
            if (path != "" && Directory.Exists(path))
                list.Add(new FolderData() { Path = path, Range = RangeState.ALL });
            return list;
        }
    }
}
