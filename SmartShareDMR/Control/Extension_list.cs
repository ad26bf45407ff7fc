/*
 * Classifies file names by extension and reads WPL playlist files into PLAYLIST_WPL entries. Each
 * check takes the text after the last dot, or the whole name when there is none. The two boolean
 * checks lowercase that text before comparing it with fixed values. WPL_Reader walks a playlist's
 * smil/body/seq/media nodes and copies their attributes.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace SmartShareDMR.Control
{
    class Extension_list
    {
        /// <summary>
        /// Returns the text after the last dot with its case kept: song.MP3 gives MP3. A name with
        /// no dot comes back whole because LastIndexOf gives -1, and a trailing dot gives an empty
        /// string.
        /// </summary>
        public string sample_info_compare(string str)
        {
            string fileExtendsion = null;

            int iDot = str.LastIndexOf('.');
            fileExtendsion = str.Substring(iDot + 1, str.Length - iDot - 1);

            return fileExtendsion;
        }
        /// <summary>
        /// Returns true only when the lowercased extension is one of the listed values. For example
        /// clip.MKV gives mkv and true, while notes.txt and a dotless readme give false. Only the
        /// last dot counts, so archive.mp4.zip gives false.
        /// </summary>
        public bool type_info_str_compare(string str)
        {
             //allowed file type
            string fileExtendsion = null;

            int iDot = str.LastIndexOf('.');
           
            fileExtendsion = str.Substring(iDot + 1, str.Length - iDot - 1);

            fileExtendsion = fileExtendsion.ToLowerInvariant();
            if (fileExtendsion == "3g2" ||
            fileExtendsion == "3gp" ||
            fileExtendsion == "aac" ||
            fileExtendsion == "ac3" ||
            fileExtendsion == "ac4" ||
            fileExtendsion == "asf" ||
            fileExtendsion == "asx" ||
            fileExtendsion == "c" ||
            fileExtendsion == "avi" ||
            fileExtendsion == "bmp" ||
            fileExtendsion == "dat" ||
            fileExtendsion == "divx" ||
            fileExtendsion == "dmo" ||
            fileExtendsion == "dts" ||
            fileExtendsion == "f4a" ||
            fileExtendsion == "flac" ||
            fileExtendsion == "fiv" ||
            fileExtendsion == "gif" ||
            fileExtendsion == "jpe" ||
            fileExtendsion == "jpeg" ||
            fileExtendsion == "jpg" ||
            fileExtendsion == "jps" ||
            fileExtendsion == "m2ts" ||
            fileExtendsion == "m4a" ||
            fileExtendsion == "m4v" ||
            fileExtendsion == "mka" ||
            fileExtendsion == "mkv" ||
            fileExtendsion == "mov" ||
            fileExtendsion == "mpa" ||
            fileExtendsion == "mp" ||
            fileExtendsion == "mp1" ||
            fileExtendsion == "mp2" ||
            fileExtendsion == "mp3" ||
            fileExtendsion == "mp4" ||
            fileExtendsion == "mpeg" ||
            fileExtendsion == "mpg" ||
            fileExtendsion == "mpo" ||
            fileExtendsion == "mpv" ||
            fileExtendsion == "ogg" ||
            fileExtendsion == "ogm" ||
            fileExtendsion == "ogv" ||
            fileExtendsion == "pcm" ||
            fileExtendsion == "png" ||
            fileExtendsion == "ps" ||
            fileExtendsion == "qt" ||
            fileExtendsion == "swf" ||
            fileExtendsion == "tif" ||
            fileExtendsion == "tiff" ||
			fileExtendsion == "ra" ||
            fileExtendsion == "ram" ||
            fileExtendsion == "tts" ||
            fileExtendsion == "ts" ||
            fileExtendsion == "vob" ||
            fileExtendsion == "webm" ||
            fileExtendsion == "wav" ||
            fileExtendsion == "wma" ||
            fileExtendsion == "wmv" ||
            fileExtendsion == "xmf" ||
            fileExtendsion == "wtv" ||
            fileExtendsion == "k3g" ||
            fileExtendsion == "flv" ||
            fileExtendsion == "f4v" ||
            fileExtendsion == "mp2p" ||
            fileExtendsion == "mp2t" ||
            fileExtendsion == "dvr-ms" ||
            fileExtendsion == "m1v" ||
            fileExtendsion == "mpe" ||
            fileExtendsion == "m2v" ||
            fileExtendsion == "mpeg2" ||
            fileExtendsion == "mpg2" ||
            fileExtendsion == "dv" ||
            fileExtendsion == "mp4ps" ||
            fileExtendsion == "aif" ||
            fileExtendsion == "aiff" ||
			fileExtendsion =="au")
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Uses the same extension rule but accepts only wpl, in any case, so list.WPL gives true.
        /// </summary>
        public bool type_info_str_wpl(string str)
        {
            //allowed file type
            string fileExtendsion = null;

            int iDot = str.LastIndexOf('.');

            fileExtendsion = str.Substring(iDot + 1, str.Length - iDot - 1);

            fileExtendsion = fileExtendsion.ToLowerInvariant();
            if (fileExtendsion == "wpl")
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns one entry per media node under smil/body/seq, copying its src, duration, title,
        /// type and subTitle attributes; node and attribute names must match case exactly. A
        /// missing file, unparsable XML or a missing node yields an empty list. A media node
        /// lacking any of the five attributes stops the read there, keeping only the earlier
        /// entries.
        /// </summary>
        public List<PLAYLIST_WPL> WPL_Reader(String path)
        {
            List<PLAYLIST_WPL> wplList = new List<PLAYLIST_WPL>();

            try
            {
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as a DTD the file
                // refers to.
                xDoc.XmlResolver = null;
                xDoc.Load(path);
                XmlNode smil = xDoc.SelectSingleNode("smil");
                XmlNode body = smil.SelectSingleNode("body");
                XmlNode seq = body.SelectSingleNode("seq");
                XmlNodeList medias = seq.SelectNodes("media");
                for (int i = 0; i < medias.Count; i++ )
                {
                    PLAYLIST_WPL tempPLAYLIST_WPL = new PLAYLIST_WPL();
                    tempPLAYLIST_WPL.contentURL = medias[i].Attributes["src"].Value;
                    tempPLAYLIST_WPL.duration = medias[i].Attributes["duration"].Value;
                    tempPLAYLIST_WPL.title = medias[i].Attributes["title"].Value;
                    tempPLAYLIST_WPL.Type = medias[i].Attributes["type"].Value;
                    tempPLAYLIST_WPL.subTitle = medias[i].Attributes["subTitle"].Value;

                    wplList.Add(tempPLAYLIST_WPL);

                }

            }
            catch
            {
            }

            return wplList;

        }
    }
}
