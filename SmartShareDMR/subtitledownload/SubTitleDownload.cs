using System;
using System.IO;
using System.Net;

namespace SmartShareDMR.subtitledownload
{
    /// <summary>
    /// Fetches the subtitle that comes with a played item, so the player finds it in the
    /// subtitles folder.
    /// </summary>
    class SubTitleDownload
    {
        /// <summary>
        /// Downloads url into folder under the last segment of its path, replacing an older copy;
        /// returns the file's path.
        /// </summary>
        public string Playlist_double_click_subtitle(string url, string folder)
        {
            string file = Path.Combine(folder, Path.GetFileName(new Uri(url).LocalPath));
            using (WebClient client = new WebClient())
                client.DownloadFile(url, file);
            return file;
        }
    }
}
