/*
 * Reads media facts about local files. It gets a duration string from Windows Shell properties, a
 * MIME type sniffed from the first 256 bytes through urlmon with a registry fallback, and an
 * IMAGE, AUDIO, VIDEO or NULL category from that MIME type. GetMimeTypeFromFileAndRegistry's
 * result is the kind of value GetMediaTypeFromMimetype takes; the duration path is separate.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;

using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.Win32;

namespace SmartShareDMR.Control
{
    class Fileattribute
    {
        [DllImport("urlmon.dll", CharSet = CharSet.Auto)]
        private static extern UInt32 FindMimeFromData(
            UInt32 pBC,
            [MarshalAs(UnmanagedType.LPStr)] String pwzUrl,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 3)] byte[] pBuffer,
            UInt32 cbSize,
            [MarshalAs(UnmanagedType.LPStr)] String pwzMimeProposed,
            UInt32 dwMimeFlags,
            out IntPtr ppwzMimeOut,
            UInt32 dwReserverd
        );
        /// <summary>
        /// Returns the Shell media duration as h:mm:ss, or an empty string when it is zero, missing
        /// or unreadable. For example, 1,800,000,000 hundred-nanosecond units become 180,000 ms,
        /// 180 seconds and 0:03:00. The minute and second split recombines to the same seconds, and
        /// the int cast drops fractions of a second.
        /// </summary>
        public string file_duration(string file_path)
        {
            try
            {
                ShellFile items = ShellFile.FromFilePath(file_path);
                double Duration_str;
                double.TryParse(items.Properties.System.Media.Duration.Value.ToString(), out Duration_str);
                if (Duration_str > 0)
                {
                    Duration_str = (Convert100NanosecondsToMilliseconds(Duration_str) / 1000);
                    int totalSeconds = (int)Duration_str;
                    int Duration_Temp1 = totalSeconds / 60;
                    int Duration_Temp2 = totalSeconds % 60;
                    int Duration = (Duration_Temp1 * 60) + Duration_Temp2;
                    TimeSpan t = new TimeSpan(0, 0, Duration);
                    string answer = t.ToString(@"h\:mm\:ss");
                    
                    return answer;
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        public static double Convert100NanosecondsToMilliseconds(double nanoseconds)
        {
            // 1 nanosecond = 1/1,000,000,000 of second
            // 100 nanosecon == 0.0001 millisecond
            return nanoseconds * 0.0001;
           
        }

        /// <summary>
        /// Reads the Content Type value of the extension's key under HKEY_CLASSES_ROOT, falling
        /// back to application/octetstream when the key or value is absent.
        /// </summary>
        private static string GetMimeFromRegistry(string Filename)
        {
            //get mime-type from registry
            string mimetype = "application/octetstream";
            string ext = System.IO.Path.GetExtension(Filename).ToLower();
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
            if (rk != null && rk.GetValue("Content Type") != null)
                mimetype = rk.GetValue("Content Type").ToString();
            return mimetype;
        }
        /// <summary>
        /// Returns null for a missing file. Otherwise it sniffs the MIME type from up to 256
        /// leading bytes, and uses the registry lookup by extension when sniffing throws or gives
        /// an empty, text/plain or application/octet-stream result.
        /// </summary>
        public String GetMimeTypeFromFileAndRegistry(string filename)
        {
            if (!File.Exists(filename))
                return null;

            // Bytes the file does not fill stay zero, and a read error is ignored, so sniffing
            // runs on whatever was read.
            byte[] buffer = new byte[256];

            //try to read the file
            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    if (fs.Length >= 256)
                        fs.Read(buffer, 0, 256);
                    else
                        fs.Read(buffer, 0, (int)fs.Length);

                    //close fs
                    fs.Close();
                }
            }
            catch { }

            //try to detect filetype
            try
            {
                IntPtr mimetype;
                // The full 256-byte size is passed even for short files, and no URL or proposed
                // type is given, so the result depends only on the buffer.
                FindMimeFromData(0, null, buffer, 256, null, 0, out mimetype, 0);
                string mime = Marshal.PtrToStringUni(mimetype);
                Marshal.FreeCoTaskMem(mimetype);

                //found valid mimetype?
                if (string.IsNullOrWhiteSpace(mime) || mime == "text/plain" || mime == "application/octet-stream")
                    return GetMimeFromRegistry(filename);

                return mime;
            }
            catch
            {
                return GetMimeFromRegistry(filename);
            }
        }
        /// <summary>
        /// Maps a MIME type by prefix, ignoring case: image/ gives IMAGE, audio/ AUDIO, video/
        /// VIDEO. Any application/ type gives VIDEO except those ending in /ogg or /flac, which
        /// give AUDIO, so application/x-shockwave-flash gives VIDEO. Every other prefix, such as
        /// text/, gives the string NULL.
        /// </summary>
        public String GetMediaTypeFromMimetype(string mimetype)
        {
            if (mimetype.StartsWith("image/", StringComparison.CurrentCultureIgnoreCase))
                return "IMAGE";

            if (mimetype.StartsWith("audio/", StringComparison.CurrentCultureIgnoreCase))
                return "AUDIO";

            if (mimetype.StartsWith("video/", StringComparison.CurrentCultureIgnoreCase))
                return "VIDEO";

            if (mimetype.StartsWith("application/", StringComparison.CurrentCultureIgnoreCase))
            {
                //with new files (2011 and after) OGG isn't video
                //audio is more likely
                if (mimetype.EndsWith("/ogg", StringComparison.CurrentCultureIgnoreCase))
                    return "AUDIO";

                if (mimetype.EndsWith("/flac", StringComparison.CurrentCultureIgnoreCase))
                    return "AUDIO";

                return "VIDEO";
            }

            return "NULL";
        }

       
    }
}
