/*
 * Fetches and caches thumbnail images for library items, reporting the outcome through each item's
 * ArtUri and IsBGVisibility. DownloadThumbnail moves the work to a background thread. There,
 * DownloadThumbnailFile reuses a local ProgramData image or a cached file under a per-user,
 * per-server folder, or else downloads the image over HTTP into that folder. On a re-download
 * request, GetFileSize compares the remote length with the cached copy. IsInsideFolder keeps every
 * computed cache path under the shared cache root.
 */
using System;
using System.Windows;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using DMCStack.Common;
using DMCStack.Utils;

namespace SmartShare.ViewUtils
{
    public class Thumbnail
    {
        /// <summary>
        /// Cache root, built once when the type is first used, so it reflects the user name at that
        /// moment.
        /// </summary>
        private static string FolderPath = System.IO.Path.Combine(UserSettings.Instance.UserApplicationDirectory, string.Format(@"User\{0}\Cache\Thumbnail\", UserInfo.UserName));

        /// <summary>
        /// Returns at once and the worker's result is discarded, so callers see completion only
        /// through changes to item.ArtUri and item.IsBGVisibility, made on the worker thread.
        /// </summary>
        public static void DownloadThumbnail(LibraryContainer item, bool isFileDwonload)
        {
            BackgroundWorker bgWorker = new BackgroundWorker();

            bgWorker.DoWork += new DoWorkEventHandler(
                delegate(object s, DoWorkEventArgs e)
                {
                    DownloadThumbnailFile(item, isFileDwonload);
                });
            bgWorker.RunWorkerAsync();
        }
        
        /// <summary>
        /// Returns the path in use, or an empty string after clearing ArtUri and hiding the
        /// background. With isFileDwonload false, an existing cached file is reused as is; with it
        /// true, the cache is kept only if its length matches the remote length.
        /// </summary>
        private static string DownloadThumbnailFile(LibraryContainer item, bool isFileDwonload)
        {
            if (item.ArtUri.Contains("ProgramData"))
            {
                if (File.Exists(item.ArtUri))
                {
                    item.IsBGVisibility = Visibility.Visible;
                    return item.ArtUri;
                }
            }

            var itemThumbFolderPath = System.IO.Path.Combine(UserSettings.Instance.UserApplicationDirectory, string.Format(@"User\{0}\Cache\Thumbnail\{1}\", UserInfo.UserName, item.Server.UniqueDeviceName.Replace(":", "")));
            var thumbPath = itemThumbFolderPath + item.Id + ".jpg";

            // Device names and ids go straight into the path, so segments such as ".." could
            // resolve outside the cache root; such items get no thumbnail.
            if (!IsInsideFolder(itemThumbFolderPath, FolderPath) || !IsInsideFolder(thumbPath, FolderPath))
            {
                item.IsBGVisibility = Visibility.Hidden;
                item.ArtUri = "";
                return "";
            }

            if (Directory.Exists(itemThumbFolderPath))
            {
                if (thumbPath != "" && File.Exists(thumbPath) && isFileDwonload == false)
                {
                    item.IsBGVisibility = Visibility.Visible;
                    item.ArtUri = thumbPath;
                    return thumbPath;
                }
                else if (thumbPath != "" && File.Exists(thumbPath))
                {
                    if (isFileDwonload)
                    {
                        // GetFileSize returns -1 on failure or unknown length, which never equals
                        // a file length, so the image is then downloaded again.
                        long originSize = GetFileSize(item.ArtUri);
                        FileInfo thumbFileinfo = new FileInfo(thumbPath);
                        if (thumbFileinfo.Length == originSize)
                        {
                            item.IsBGVisibility = Visibility.Visible;
                            item.ArtUri = thumbPath;
                            return thumbPath;
                        }
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(itemThumbFolderPath);
            }

            if (item.ArtUri != null && item.ArtUri.Contains(@"/SmartShare;component/Images/"))
            {
                return item.ArtUri;
            }

            try
            {
                System.Windows.Forms.Application.DoEvents();

                var request = (HttpWebRequest)WebRequest.Create(item.ArtUri);
                request.Timeout = 10000;
                var response = (HttpWebResponse)request.GetResponse();

                bool isImageContentType = response.ContentType.StartsWith("image", StringComparison.OrdinalIgnoreCase);

                if ((
                   response.StatusCode == HttpStatusCode.OK ||
                   response.StatusCode == HttpStatusCode.MovedPermanently ||
                   response.StatusCode == HttpStatusCode.Found)
                   && isImageContentType)
                {
                    using (Stream readStream = response.GetResponseStream())
                    {
                        using (Stream writeStream = File.Create(thumbPath))
                        {
                            //버퍼단위로 Copy..
                            int bufferSize = 4096;
                            byte[] byteBuffer = new byte[bufferSize];
                            int readBytes;

                            do
                            {
                                readBytes = readStream.Read(byteBuffer, 0, byteBuffer.Length);
                                writeStream.Write(byteBuffer, 0, readBytes);
                            } while (readBytes != 0);
                        }
                    }

                    if (File.Exists(thumbPath))
                    {
                        FileInfo fileInfo = new FileInfo(thumbPath);

                        // Without this, a zero-length file would later be reused as a valid cache
                        // entry.
                        if (fileInfo.Length == 0)
                        {
                            fileInfo.Delete();

                            item.IsBGVisibility = Visibility.Hidden;
                            item.ArtUri = "";
                            return "";
                        }
                    }
                }
                else
                {
                    FileLogger.Instance.Log(LogLevel.ERROR, "DownloadThumbnailFile response.StatusCode : " + response.StatusCode);

                    item.IsBGVisibility = Visibility.Hidden;
                    item.ArtUri = "";
                    return "";
                }
            }
            catch (Exception)
            {
                // Timeouts (10 seconds), network errors, invalid URIs and file errors all end
                // here, in the same cleared state.
                item.IsBGVisibility = Visibility.Hidden;
                item.ArtUri = "";
                return "";
            }
            item.IsBGVisibility = Visibility.Visible;
            item.ArtUri = thumbPath;
            return thumbPath;
        }

        /// <summary>
        /// Resolves both paths to absolute form, so ".." is applied before the case-insensitive
        /// prefix test. The added separator stops folder C:\Cache\Thumb from matching
        /// C:\Cache\Thumbnail\x.jpg; a path GetFullPath rejects counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            try
            {
                string fullFolder = System.IO.Path.GetFullPath(folder);
                if (!fullFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    fullFolder += System.IO.Path.DirectorySeparatorChar;
                }
                return System.IO.Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the reported Content-Length, or -1 when the request fails or no length is sent.
        /// Only HTTP requests get default credentials; the response is closed in finally.
        /// </summary>
        public static long GetFileSize(string url)
        {
            WebResponse response = null;
            Int64 size = -1;

            try
            {
                WebRequest request = WebRequest.Create(url);
                if (request is HttpWebRequest)
                {
                    request.Credentials = CredentialCache.DefaultCredentials;
                }   

                request.Timeout = 3000;
                response = request.GetResponse();
                size = response.ContentLength;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
            return size;
        }
    }
}
