/*
 * Stores per-user display options in one XML file under the user's folder and reads them back on
 * demand, with no in-memory cache. The file holds a root with a Title text, an Option section for
 * true/false and number flags, and an Others section for free strings such as view types and
 * column lists. Each getter loads the file again, and each setter loads, edits and saves it.
 * Setters first add a missing element with the new value and then overwrite it. Most XML and file
 * errors are swallowed and turned into defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;

using System.Windows.Interop;

using DMCStack.Utils;
using Evravel.ViewUtils;
namespace Evravel.ViewUtils
{
    /// <summary>
    /// A single shared instance, reached through Instance, reads and writes the option file;
    /// property setters raise PropertyChanged so bound views can refresh.
    /// </summary>
    public class OptionProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor runs after the OptionXmlFileName initializer, so the path is already set
        /// when the file is checked or created.
        /// </summary>
        private OptionProperties() 
        {
            CreateOptionXmlFile();
        }

        public static OptionProperties Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Created during static initialization, so the option file is checked or created the first
        /// time the class is touched.
        /// </summary>
        static private OptionProperties instance = new OptionProperties();

        /// <summary>
        /// The directory string is joined to the relative part without adding a separator, so it
        /// has to end with one for the path to land inside it.
        /// </summary>
        public string OptionXmlFileName = UserSettings.Instance.UserApplicationDirectory +
                                          string.Format(@"User\{0}\OptionProperties.xml", UserInfo.UserName);

        /// <summary>
        /// Makes sure a readable option file exists at OptionXmlFileName. It then passes the path
        /// to SmartShare.ViewUtils.Utils.UserAccount in every case.
        /// </summary>
        public void CreateOptionXmlFile()
        {
            try
            {
                // Opening with FileMode.Open only tests that the file exists and can be opened for
                // read and write. Nothing is read or written.
                FileStream fs = new FileStream(OptionXmlFileName,FileMode.Open,FileAccess.ReadWrite);
                fs.Flush();
                fs.Close();
            }catch
            {
                // Any failure to open, whether the file is missing or cannot be opened, replaces
                // it with the default skeleton: root, Title "Media", and empty Option and Others
                // elements.
                XmlTextWriter writer = new XmlTextWriter(OptionXmlFileName, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("root");
                writer.WriteStartElement("Title");
                    writer.WriteValue("Media");
                writer.WriteEndElement();
                writer.WriteStartElement("Option");
                writer.WriteEndElement();
                writer.WriteStartElement("Others");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
            SmartShare.ViewUtils.Utils.UserAccount(OptionXmlFileName);
            
        }

        /// <summary>
        /// Reads a flag from the Option section and returns true only when its text is exactly
        /// "True". A load or parse failure deletes the file and rebuilds the default skeleton. When
        /// no element is found, "Sound" and "RefreshOn" are added as true and report true.
        /// </summary>
        public bool GetOptionProperties(string name)
        {
            try
            {     
                var optionProperties = from el in XElement.Load(@OptionXmlFileName)
                                       .Element("Option").Elements(name)
                                       select el;

                foreach (XElement xel in optionProperties)
                {
                    // Only the first element with this name is used; the loop returns on its first
                    // pass.
                    return xel.Value == "True" ? true : false;
                }
            }catch
            {
                // The file is deleted before rewriting, so every stored option is lost and later
                // reads fall back to their defaults.
                File.Delete(OptionXmlFileName);
                XmlTextWriter writer = new XmlTextWriter(OptionXmlFileName, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("root");
                writer.WriteStartElement("Title");
                writer.WriteValue("Media");
                writer.WriteEndElement();
                writer.WriteStartElement("Option");
                writer.WriteEndElement();
                writer.WriteStartElement("Others");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
                SmartShare.ViewUtils.Utils.UserAccount(OptionXmlFileName);
            }
            
            if(name.Equals("Sound"))
            {
                // AddOptionElement runs outside any try here, so an exception from its first load
                // reaches the caller of this getter.
                AddOptionElement(name, true);
                return true;
            }
            else if(name.Equals("RefreshOn"))
            {
                AddOptionElement(name, true);
                return true;
            }
            return false; //포맷 오류가 나면 false로 리턴한다.

        }

        /// <summary>
        /// Reads a number from the Option section. An empty element gives 1, and text that
        /// Convert.ToInt16 cannot parse is caught. A missing or unparsable "RefreshInterval" is
        /// stored as 10 if no element exists yet and reported as 1, and any other name gives 0.
        /// </summary>
        public short GetOptionIntProperties(string name)
        {
            try
            {
                var optionProperties = from el in XElement.Load(@OptionXmlFileName)
                                       .Element("Option").Elements(name)
                                       select el;

                foreach (XElement xel in optionProperties)
                {
                    if (xel.Value == "")
                    {
                        return 1;
                    }
                    else
                    {
                        // Convert.ToInt16 throws on values outside -32768..32767 or on non-numeric
                        // text; the empty catch below then sends control to the fallback.
                        return Convert.ToInt16(xel.Value);
                    }
                }
            }catch
            {

            }
            if (name.Equals("RefreshInterval"))
            {
                AddOptionElement(name, 10);
                return 1;
            }
            return 0;

        }

        /// <summary>
        /// Writes a flag as "True" or "False", the same text that GetOptionProperties compares
        /// against.
        /// </summary>
        public void SetOptionProperties(string name, bool data)
        {
            try
            {
                AddOptionElement(name, data);    // 만약 저장된 Option Element가 없는 경우 추가한다.

                // Reloaded after AddOptionElement so the element it may just have saved is found
                // and edited.
                XElement root = XElement.Load(@OptionXmlFileName);
                var optionProperties = from el in root
                                       .Element("Option").Elements(name)
                                       select el;
                // Only the first matching element is edited and the file is saved once before the
                // break.
                foreach (XElement xel in optionProperties)
                {
                    string value;
                    value = data ? "True" : "False";
                    xel.Value = value;
                    root.Save(OptionXmlFileName);
                    break;
                }
            }catch
            {
            }
           
        }

        /// <summary>
        /// Reads 13 column widths for the given key from one comma-separated string in Others, in
        /// the fixed order SetGridViewSize writes them. Any failure writes the default widths back
        /// to the file. A missing key yields "", which fails in Int32.Parse, and fewer than 13
        /// parts fails on the index.
        /// </summary>
        public GridViewColumnSize GetGridViewSize(string type)
        {
            GridViewColumnSize gridviewSize = new GridViewColumnSize();
            
            try
            {
                // Example: "200,100,80,100,100,100,200,150,100,100,100,100,100" splits into 13
                // parts, and part 0 becomes title = 200 while part 12 becomes bitrate = 100.
                string[] optionProperties = GetStringOptionProperties(type).Split(',');

                gridviewSize.title = Int32.Parse(optionProperties[0]);
                gridviewSize.duration = Int32.Parse(optionProperties[1]);
                gridviewSize.subTitle = Int32.Parse(optionProperties[2]);
                gridviewSize.size = Int32.Parse(optionProperties[3]);
                gridviewSize.date = Int32.Parse(optionProperties[4]);
                gridviewSize.resolution = Int32.Parse(optionProperties[5]);
                gridviewSize.dmsName = Int32.Parse(optionProperties[6]);
                gridviewSize.rating = Int32.Parse(optionProperties[7]);
                gridviewSize.artist = Int32.Parse(optionProperties[8]);
                gridviewSize.genre = Int32.Parse(optionProperties[9]);
                gridviewSize.album = Int32.Parse(optionProperties[10]);
                gridviewSize.trackNumber = Int32.Parse(optionProperties[11]);
                gridviewSize.bitrate = Int32.Parse(optionProperties[12]);
            }
            catch
            {
                gridviewSize.title = 200;
                gridviewSize.duration = 100;
                gridviewSize.subTitle = 80;
                gridviewSize.size = 100;
                gridviewSize.date = 100;
                gridviewSize.resolution = 100;
                gridviewSize.dmsName = 200;
                gridviewSize.rating = 150;
                gridviewSize.artist = 100;
                gridviewSize.genre = 100;
                gridviewSize.album = 100;
                gridviewSize.trackNumber = 100;
                gridviewSize.bitrate = 100;

                // Saving the defaults means the next read of this key parses cleanly instead of
                // falling back again.
                SetGridViewSize(type, gridviewSize);

            }

            return gridviewSize;
        }

        /// <summary>
        /// Serializes the 13 widths as comma-separated numbers in the same order GetGridViewSize
        /// parses them. The trailing comma is left off the last value, so splitting gives exactly
        /// 13 parts.
        /// </summary>
        public void SetGridViewSize(string type, GridViewColumnSize gridview)
        {
            string column = "";
            try
            {
                column += gridview.title + ",";
                column += gridview.duration + ",";
                column += gridview.subTitle + ",";
                column += gridview.size + ",";
                column += gridview.date + ",";
                column += gridview.resolution + ",";
                column += gridview.dmsName + ",";
                column += gridview.rating + ",";
                column += gridview.artist + ",";
                column += gridview.genre + ",";
                column += gridview.album + ",";
                column += gridview.trackNumber + ",";
                column += gridview.bitrate;

                SetStringOptionProperties(type, column);
            }
            catch
            {
                SetStringOptionProperties(type, column);
            }
        }

        /// <summary>
        /// Writes a number to the Option section. Values of zero or less are stored as "1": data 0
        /// gives "1", and data 15 gives "15".
        /// </summary>
        public void SetOptionIntProperties(string name, int data)
        {
            try
            {
                // If the element is missing it is created with the raw data, which can be zero or
                // negative. The loop below then overwrites it with the adjusted value.
                AddOptionElement(name, data);    // 만약 저장된 Option Element가 없는 경우 추가한다.

                XElement root = XElement.Load(@OptionXmlFileName);
                var optionProperties = from el in root
                                       .Element("Option").Elements(name)
                                       select el;
                foreach (XElement xel in optionProperties)
                {
                    string value = "1";
                    if (data > 0)
                    {
                        value = data.ToString();
                    }
                    xel.Value = value;
                    root.Save(OptionXmlFileName);
                    break;
                }
            }catch
            {
            }
        }


        /// <summary>
        /// Appends name with the given value under the last Option element, but only when no
        /// element of that name exists yet. The existence check loads the file outside the try, so
        /// a missing file or a missing Option element throws to the caller.
        /// </summary>
        private void AddOptionElement(string name, int value)
        {
            var elementNames = from el in XElement.Load(@OptionXmlFileName)
                               .Element("Option").Elements(name)
                        select el;

            // Counting matches tests for existence; any count above zero means the element is left
            // untouched.
            int count = 0;  //해당 요소가 있는지 검사한다.
            foreach (var em in elementNames)
            {
                count++;
            }

            if (count != 0)     // 만약 해당 요소 이름이 있다면 추가하지 않고 그냥 리턴한다.
            {   
                return;
            }

            try
            {
                XElement xel = XElement.Load(OptionXmlFileName);
                // The file is loaded again to be edited. Last() picks the final Option element if
                // there is more than one, and throws if there is none, which is then swallowed.
                xel.Elements("Option").Last().Add(new XElement(name, value.ToString()));
                xel.Save(OptionXmlFileName);
            }catch
            {
            }
        }

        /// <summary>
        /// Same as the int overload, but the value is written through bool.ToString, giving "True"
        /// or "False".
        /// </summary>
        private void AddOptionElement(string name, bool value)
        {
            var elementNames = from el in XElement.Load(@OptionXmlFileName)
                               .Element("Option").Elements(name)
                               select el;

            int count = 0;  //해당 요소가 있는지 검사한다.
            foreach (var em in elementNames)
            {
                count++;
            }

            if (count != 0)     // 만약 해당 요소 이름이 있다면 추가하지 않고 그냥 리턴한다.
            {
                return;
            }

            try
            {
                XElement xel = XElement.Load(OptionXmlFileName);
                xel.Elements("Option").Last().Add(new XElement(name, value.ToString()));
                xel.Save(OptionXmlFileName);
            }catch
            {
            }
        }

        /// <summary>
        /// Same add-if-missing pattern for the Others section, used for string options and grid
        /// column data.
        /// </summary>
        private void AddOthersElement(string name, string value)
        {
            var elementNames = from el in XElement.Load(@OptionXmlFileName)
                               .Element("Others").Elements(name)
                               select el;

            int count = 0;  //해당 요소가 있는지 검사한다.
            foreach (var em in elementNames)
            {
                count++;
            }

            if (count != 0)     // 만약 해당 요소 이름이 있다면 추가하지 않고 그냥 리턴한다.
            {
                return;
            }

            try
            {
                XElement xel = XElement.Load(OptionXmlFileName);
                xel.Elements("Others").Last().Add(new XElement(name, value.ToString()));
                xel.Save(OptionXmlFileName);
            }catch
            {
            }
        }



        /// <summary>
        /// Returns the text of the first matching element under Others. It returns "" when the
        /// element is absent or the file cannot be read, so callers treat "" as not set.
        /// </summary>
        public string GetStringOptionProperties(string name)
        {
            try
            {
                var optionProperties = from el in XElement.Load(@OptionXmlFileName)
                                       .Element("Others").Elements(name)
                                       select el;
                foreach (XElement xel in optionProperties)
                {
                    return xel.Value;
                }
            }
            catch
            {
            }
            return "";     
        }

        /// <summary>
        /// Stores a string option under Others, creating the element first if needed. Every failure
        /// is swallowed, so a failed save leaves the old value in place.
        /// </summary>
        public void SetStringOptionProperties(string name, string data)
        {

            try
            {
                AddOthersElement(name, data);    // 만약 저장된 Others Element가 없는 경우 추가한다.

                XElement root = XElement.Load(@OptionXmlFileName);
                var optionProperties = from el in root
                                       .Element("Others").Elements(name)
                                       select el;
                foreach (XElement xel in optionProperties)
                {
                    string value = data;
                    xel.Value = value;
                    root.Save(OptionXmlFileName);
                    break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stored as the enum's ToString text. The getter maps "Music", "Movie" and "Photo" back to
        /// the enum and treats anything else, including "", as Movie.
        /// </summary>
        public ContentType StartContentViewType
        {
            get
            {
                try
                {
                    string startTab = GetStringOptionProperties("StartContentViewType");
                    if (startTab.Equals("Music"))
                    {
                        return ContentType.Music;
                    }
                    else if (startTab.Equals("Movie"))
                    {
                        return ContentType.Movie;
                    }
                    else if (startTab.Equals("Photo"))
                    {
                        return ContentType.Photo;
                    }
                }catch
                {

                }
                return ContentType.Movie;
            }
            set
            {
                SetStringOptionProperties("StartContentViewType", value.ToString());
            }
        }

        /// <summary>
        /// Backed by the "RefreshOn" flag, which GetOptionProperties creates as true on first read
        /// when it is absent.
        /// </summary>
        public bool RefreshOnStatus
        {
            get
            {
                return GetOptionProperties("RefreshOn");
            }
            set
            {
                SetOptionProperties("RefreshOn", value);
                OnPropertyChanged("RefreshOn");
            }
        }

        /// <summary>
        /// Backed by "RefreshInterval". Stored values of zero or less become "1" on write.
        /// </summary>
        public int RefreshIntervalVal
        {
            get
            {
                return GetOptionIntProperties("RefreshInterval");
            }
            set
            {
                SetOptionIntProperties("RefreshInterval", value);
                OnPropertyChanged("RefreshInterval");
            }
        }

        public bool SoundStatus
        {
            get
            {
                return false;
            }
            set
            {
                SetOptionProperties("Sound", value);
                OnPropertyChanged("Sound");
            }
        }

        /// <summary>
        /// A missing "UserTitle" element reads as false and is not created on read.
        /// </summary>
        public bool UserTitleStatus
        {
            get
            {
                return GetOptionProperties("UserTitle");
            }
            set
            {
                SetOptionProperties("UserTitle", value);
                OnPropertyChanged("UserTitleStatus");
            }
        }


        

        /// <summary>
        /// Only Grid, List and Tile are stored. Any other value is dropped without saving or
        /// raising PropertyChanged, and an unknown stored text reads back as Grid.
        /// </summary>
        public ViewType MovieViewType
        {
            get
            {
                return StringToViewType(GetStringOptionProperties("MovieViewType"));
            }
            set
            {
                if (value == ViewType.Grid || value == ViewType.List || value == ViewType.Tile)
                {
                    SetStringOptionProperties("MovieViewType", ViewTypeToString(value));
                    OnPropertyChanged("MovieViewType");
                }
            }
        }

        public ViewType PhotoViewType
        {
            get
            {
                return StringToViewType(GetStringOptionProperties("PhotoViewType"));
            }
            set
            {
                if (value == ViewType.Grid || value == ViewType.List || value == ViewType.Tile)
                {
                    SetStringOptionProperties("PhotoViewType", ViewTypeToString(value));
                    OnPropertyChanged("PhotoViewType");
                }
            }
        }

        /// <summary>
        /// Unlike the movie and photo views, the music view also accepts Album.
        /// </summary>
        public ViewType MusicViewType
        {
            get
            {
                return StringToViewType(GetStringOptionProperties("MusicViewType"));
            }
            set
            {
                if (value == ViewType.Grid || value == ViewType.List || value == ViewType.Tile || value == ViewType.Album)
                {
                    SetStringOptionProperties("MusicViewType", ViewTypeToString(value));
                    OnPropertyChanged("MusicViewType");
                }
            }
        }

        /// <summary>
        /// On first read the empty value is replaced through the setter, which saves the default
        /// list and raises PropertyChanged. The file is then read again so the saved text is
        /// returned.
        /// </summary>
        public string CoverFlowGridViewColumns
        {
            get
            {
                if (GetStringOptionProperties("CoverFlowGridViewColumns") == "")
                { 
                    CoverFlowGridViewColumns = "Title,Length,Subtitle,Size,FrameSize,Date,DMSName"; // CoverFlowGridView 초기 Column 목록
                }

                return GetStringOptionProperties("CoverFlowGridViewColumns");
            }
            set
            {
                SetStringOptionProperties("CoverFlowGridViewColumns", value);
                OnPropertyChanged("CoverFlowGridViewColumns");
            }
        }

        /// <summary>
        /// Same default-on-first-read pattern as CoverFlowGridViewColumns, with the movie column
        /// list.
        /// </summary>
        public string MovieGridViewColumns
        {
            get
            {
                if (GetStringOptionProperties("MovieGridViewColumns") == "")
                {
                    MovieGridViewColumns = "Title,Length,Subtitle,Size,FrameSize,Date,DMSName"; // MovieGridView 초기 Column 목록
                }

                return GetStringOptionProperties("MovieGridViewColumns");
            }
            set
            {
                SetStringOptionProperties("MovieGridViewColumns", value);
                OnPropertyChanged("MovieGridViewColumns");
            }
        }

        /// <summary>
        /// Same default-on-first-read pattern, with the photo column list.
        /// </summary>
        public string PhotoGridViewColumns
        {
            get
            {
                if (GetStringOptionProperties("PhotoGridViewColumns") == "")
                {
                    PhotoGridViewColumns = "Title,PhotoSize,Size,Date,DMSName";   // PhotoGridView 초기 Column 목록
                }

                return GetStringOptionProperties("PhotoGridViewColumns");
            }
            set
            {
                SetStringOptionProperties("PhotoGridViewColumns", value);
                OnPropertyChanged("PhotoGridViewColumns");
            }
        }

        /// <summary>
        /// Same default-on-first-read pattern, with the music column list.
        /// </summary>
        public string MusicGridViewColumns
        {
            get
            {
                if (GetStringOptionProperties("MusicGridViewColumns") == "")
                {
                    MusicGridViewColumns = "Title,Length,Artist,Genre,Album,Track,Size,DMSName";    // MusicGridView 초기 Column 목록
                }

                return GetStringOptionProperties("MusicGridViewColumns");
            }
            set
            {
                SetStringOptionProperties("MusicGridViewColumns", value);
                OnPropertyChanged("MusicGridViewColumns");
            }
        }

        /// <summary>
        /// Maps stored view text to ViewType by exact, case-sensitive match. Any other text,
        /// including "", gives Grid.
        /// </summary>
        private ViewType StringToViewType(string type)
        {
            if (type == "Album")
            {
                return ViewType.Album;
            }
            else if (type == "Grid")
            {
                return ViewType.Grid;
            }
            else if (type == "List")
            {
                return ViewType.List;
            }
            else if (type == "Tile")
            {
                return ViewType.Tile;
            }
            return ViewType.Grid;
        }

        /// <summary>
        /// Inverse of StringToViewType. Unlisted enum values are written as "Grid", so they read
        /// back as Grid.
        /// </summary>
        private string ViewTypeToString(ViewType type)
        {
            if (type == ViewType.Album)
            {
                return "Album";
            }
            else if (type == ViewType.Grid)
            {
                return "Grid";
            }
            else if (type == ViewType.List)
            {
                return "List";
            }
            else if (type == ViewType.Tile)
            {
                return "Tile";
            }
            return "Grid";
        }



        /// <summary>
        /// Title lives directly under root, not in Option or Others. A read failure returns
        /// "Media", the same text the default skeleton writes. A failed write is ignored and raises
        /// no event.
        /// </summary>
        public string Title
        {
            get
            {
                try
                {
                    return XElement.Load(@OptionXmlFileName).Element("Title").Value;
                }
                catch
                {
                    return "Media";
                }
            }
            set
            {
                try
                {

                    XElement xel = XElement.Load(OptionXmlFileName);
                    xel.Element("Title").Value = value;
                    xel.Save(OptionXmlFileName);
                    OnPropertyChanged("Title");
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Stored as text in Others. Only exactly "True" reads as true, and a missing value or any
        /// other text reads as false. The setter writes bool.ToString and raises no
        /// PropertyChanged.
        /// </summary>
        public bool EvravelStartShareingStatus
        {
            get
            {
                if (GetStringOptionProperties("EvravelStartShareingStatus") == "")
                {
                    return false;
                }
                else if (GetStringOptionProperties("EvravelStartShareingStatus") == "True")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                SetStringOptionProperties("EvravelStartShareingStatus", value.ToString());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is read in the null check and again in the call, so it is raised only when
        /// at least one subscriber is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
