/*
 * Reads and writes application settings under HKEY_LOCAL_MACHINE\SOFTWARE. fctSetReg and its
 * string wrapper write one value to a subkey the caller names, and fctGetReg with arguments reads
 * one integer with a fallback. The parameterless fctGetReg reads a fixed set of named values from
 * one fixed subkey into private string fields. It substitutes a default string when a value is
 * absent and, for most values, when it is empty. The properties only expose those fields, which
 * are null on a new instance. No method lets an exception escape: writers return -1, and readers
 * fall back or keep old values.
 */
using System;
using Microsoft.Win32;

namespace SmartShareDMR.Utils
{
    class regedit
    {
        #region A simple example to get the content of a deep registry key
        /// <summary>
        /// Each field caches one registry value as text; the parameterless fctGetReg is the only
        /// code in this class that assigns any of them.
        /// </summary>
        private string _language;
        private string _bgrImagePath;
        private string _qurrentVolume;
        private string _sliderPoistion;
        private string _contentPage;
        private string _friendlyName;
        private string _playIPAdress;
        private string _playTitle;
        private string _playPosition;
        private string _playMax;
        private string _playNow;
        private string _playType;
        private string _playFileName;
        private string _thumbPath;
        private string _subPath;
        private string _is_sub;
        private string _playPath;
        private string _playUri;
        private string _playResolution;
        private string _playDescritption;
        private string _iconUrl;
        private string _iconMimeType;
        private string _iconWidth;
        private string _iconHeight;
        private string _iconColorDepth;
        private string _audioTrackCount;
        private string _mediaSize;
        private string _directVolume;
        private string _dmrMediaInfo;


        /// <summary>
        /// Values stay strings even when they look numeric, such as the volume, so any numeric use
        /// needs parsing.
        /// </summary>
        public string language { get { return _language; } }
        public string bgrImagePath { get { return _bgrImagePath; } }
        public string qurrentVolume { get { return _qurrentVolume; } }
        public string sliderPoistion { get { return _sliderPoistion; } }
        public string contentPage { get { return _contentPage; } }
        public string friendlyName { get { return _friendlyName; } }
        public string playIPAdress { get { return _playIPAdress; } }
        public string playTitle { get { return _playTitle; } }
        public string playPosition { get { return _playPosition; } }
        public string playMax { get { return _playMax; } }
        public string playNow { get { return _playNow; } }
        public string playType { get { return _playType; } }
        public string playFileName { get { return _playFileName; } }
        public string thumbPath { get { return _thumbPath; } }
        public string subPath { get { return _subPath; } }
        public string is_sub { get { return _is_sub; } }
        public string playPath { get { return _playPath; } }
        public string playUri { get { return _playUri; } }
        public string playResolution { get { return _playResolution; } }
        public string playDescritption { get { return _playDescritption; } }
        public string iconUrl { get { return _iconUrl; } }
        public string iconMimeType { get { return _iconMimeType; } }
        public string iconWidth { get { return _iconWidth; } }
        public string iconHeight { get { return _iconHeight; } }
        public string iconColorDepth { get { return _iconColorDepth; } }
        public string audioTrackCount { get { return _audioTrackCount; } }
        public string mediaSize { get { return _mediaSize; } }
        public string directVolume { get { return _directVolume; } }
        public string dmrMediaInfo { get { return _dmrMediaInfo; } }

        /// <summary>
        /// Opens HKLM\SOFTWARE for writing, then regPath below it, and stores regValue under
        /// regKey. The registry type follows the .NET type of regValue, so the int 0 becomes a
        /// DWORD and a string becomes REG_SZ. Returns 0 on success. If regPath does not exist,
        /// OpenSubKey gives null and SetValue throws; that, or denied write access to HKLM, returns
        /// -1. The subkey is never created here.
        /// </summary>
        public int fctSetReg(string regPath, string regKey, object regValue)
        {
            #region Set reg value
            try
            {
                RegistryKey myRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                // regPath may contain several backslash-separated levels below SOFTWARE.
                RegistryKey testRegKey = myRegKey.OpenSubKey(regPath, true);
                testRegKey.SetValue(regKey, regValue);
                testRegKey.Close();
                myRegKey.Close();
                return 0;
            }
            catch
            {
                return -1;
            }
            #endregion
        }

        /// <summary>
        /// Writes a string value, as fctSetReg does.
        /// </summary>
        public int fctSetRegStr(string regPath, string regKey, string regValue)
        {
            // Passing a string through the object overload makes SetValue store it as a REG_SZ
            // value.
            return fctSetReg(regPath, regKey, regValue);
        }

        /// <summary>
        /// Reads an int value under HKLM\SOFTWARE\regPath; defaultValue when the key or the value
        /// is missing or not a number.
        /// </summary>
        public int fctGetReg(string regPath, string regKey, int defaultValue)
        {
            // Examples: a DWORD 7 returns 7, and a string "12" returns 12. A string "abc" throws
            // FormatException in Convert.ToInt32, so defaultValue is returned. A missing key gives
            // a null testRegKey, whose GetValue throws and also yields defaultValue.
            try
            {
                // OpenSubKey without the writable flag opens the key read-only, and using closes
                // it on both the return path and the exception path.
                using (RegistryKey testRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + regPath))
                    return Convert.ToInt32(testRegKey.GetValue(regKey, defaultValue));
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Fills the cached fields from one fixed subkey. Each value is fetched twice, once to test
        /// for null and once to read; GetValue returns null for a missing value, which selects the
        /// default branch. If the subkey itself is missing, testRegKey is null, the first GetValue
        /// throws, and the empty catch leaves every field as it was. A failure partway through
        /// leaves earlier fields updated and later ones unchanged.
        /// </summary>
        public void fctGetReg()
        {
            
            #region Get SmartShareDMR reg value
            try
            {
                RegistryKey myRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE");
                // This is the same fixed subkey the info windows write dmr_media_info to when they
                // close.
                RegistryKey testRegKey = myRegKey.OpenSubKey("GALRALIO\\SELSALIO Smart Share");

                // A missing or empty language value both fall back to "english".
                if (testRegKey.GetValue("language") != null)
                {
                    _language = testRegKey.GetValue("language").ToString();
                    if (_language == "") _language = "english";
                }
                else
                {
                    _language = "english";
                }

                // An empty string is kept here; only a missing value gets the default "15".
                if (testRegKey.GetValue("qurrent_volume") != null)
                {
                    _qurrentVolume = testRegKey.GetValue("qurrent_volume").ToString();

                }
                else
                {
                    _qurrentVolume = "15";
                }
                // Same rule as the volume: an empty value is kept, and a missing one becomes
                // "0.0".
                if (testRegKey.GetValue("slider_poistion") != null)
                {
                    _sliderPoistion = testRegKey.GetValue("slider_poistion").ToString();
                }
                else
                {
                    _sliderPoistion = "0.0";
                }
                // A missing or empty name becomes the fixed prompt text.
                if (testRegKey.GetValue("friendly_name") != null)
                {
                    _friendlyName = testRegKey.GetValue("friendly_name").ToString();
                    if (_friendlyName == "") _friendlyName = "Click here to write server name!";
                }
                else
                {
                    _friendlyName = "Click here to write server name!";
                }
                if (testRegKey.GetValue("play_playIPAdress") != null)
                {
                    _playIPAdress = testRegKey.GetValue("play_playIPAdress").ToString();
                    if (_playIPAdress == "") _playIPAdress = "SELSALIO Smart Share";
                }
                else
                {
                    _playIPAdress = "SELSALIO Smart Share";
                }
                // play_title keeps an empty string; only a missing value falls back.
                if (testRegKey.GetValue("play_title") != null)
                {
                    _playTitle = testRegKey.GetValue("play_title").ToString();
                }
                else
                {
                    _playTitle = "SELSALIO Smart Share";
                }
                // A missing or empty value becomes "00:00:00".
                if (testRegKey.GetValue("play_position") != null)
                {
                    _playPosition = testRegKey.GetValue("play_position").ToString();
                    if (_playPosition == "") _playPosition = "00:00:00";
                }
                else
                {
                    _playPosition = "00:00:00";
                }
                // A missing or empty value becomes "400".
                if (testRegKey.GetValue("play_max") != null)
                {
                    _playMax = testRegKey.GetValue("play_max").ToString();
                    if (_playMax == "") _playMax = "400";
                }
                else
                {
                    _playMax = "400";
                }
                // play_now keeps empty strings; a missing value becomes "0".
                if (testRegKey.GetValue("play_now") != null)
                {
                    _playNow = testRegKey.GetValue("play_now").ToString();
                }
                else
                {
                    _playNow = "0";
                }
                if (testRegKey.GetValue("play_type") != null)
                {
                    _playType = testRegKey.GetValue("play_type").ToString();
                    if (_playType == "") _playType = "none";
                }
                else
                {
                    _playType = "none";
                }
                if (testRegKey.GetValue("play_file_name") != null)
                {
                    _playFileName = testRegKey.GetValue("play_file_name").ToString();
                    if (_playFileName == "") _playFileName = "SELSALIO Smart Share";
                }
                else
                {
                    _playFileName = "SELSALIO Smart Share";
                }
                // thumbPath keeps empty strings; a missing value becomes "none".
                if (testRegKey.GetValue("thumbPath") != null)
                {
                    _thumbPath = testRegKey.GetValue("thumbPath").ToString();
                }
                else
                {
                    _thumbPath = "none";
                }
                if (testRegKey.GetValue("subPath") != null)
                {
                    _subPath = testRegKey.GetValue("subPath").ToString();
                    if (_subPath == "") _subPath = "none";
                }
                else
                {
                    _subPath = "none";
                }
                // is_sub is text, not a bool. A missing or empty value reads "false", and any
                // other value reads as its text; a stored DWORD 1, for example, reads "1".
                if (testRegKey.GetValue("is_sub") != null)
                {
                    _is_sub = testRegKey.GetValue("is_sub").ToString();
                    if (_is_sub == "") _is_sub = "false";
                }
                else
                {
                    _is_sub = "false";
                }
                if (testRegKey.GetValue("playPath") != null)
                {
                    _playPath = testRegKey.GetValue("playPath").ToString();
                    if (_playPath == "") _playPath = "none";
                }
                else
                {
                    _playPath = "none";
                }
                if (testRegKey.GetValue("playUri") != null)
                {
                    _playUri = testRegKey.GetValue("playUri").ToString();
                    if (_playUri == "") _playUri = "none";
                }
                else
                {
                    _playUri = "none";
                }
                // playResolution also defaults to "false", not "none".
                if (testRegKey.GetValue("playResolution") != null)
                {
                    _playResolution = testRegKey.GetValue("playResolution").ToString();
                    if (_playResolution == "") _playResolution = "false";
                }
                else
                {
                    _playResolution = "false";
                }
                if (testRegKey.GetValue("playDescritption") != null)
                {
                    _playDescritption = testRegKey.GetValue("playDescritption").ToString();
                    if (_playDescritption == "") _playDescritption = "none";
                }
                else
                {
                    _playDescritption = "none";
                }
                if (testRegKey.GetValue("iconUrl") != null)
                {
                    _iconUrl = testRegKey.GetValue("iconUrl").ToString();
                    if (_iconUrl == "") _iconUrl = "none";
                }
                else
                {
                    _iconUrl = "none";
                }
                // The registry names for this value and the following ones start with dmr_, which
                // the fields drop. Each falls back to "none" when missing or empty.
                if (testRegKey.GetValue("dmr_iconMimeType") != null)
                {
                    _iconMimeType = testRegKey.GetValue("dmr_iconMimeType").ToString();
                    if (_iconMimeType == "") _iconMimeType = "none";
                }
                else
                {
                    _iconMimeType = "none";
                }
                if (testRegKey.GetValue("dmr_iconWidth") != null)
                {
                    _iconWidth = testRegKey.GetValue("dmr_iconWidth").ToString();
                    if (_iconWidth == "") _iconWidth = "none";
                }
                else
                {
                    _iconWidth = "none";
                }
                if (testRegKey.GetValue("dmr_iconHeight") != null)
                {
                    _iconHeight = testRegKey.GetValue("dmr_iconHeight").ToString();
                    if (_iconHeight == "") _iconHeight = "none";
                }
                else
                {
                    _iconHeight = "none";
                }
                if (testRegKey.GetValue("dmr_iconColorDepth") != null)
                {
                    _iconColorDepth = testRegKey.GetValue("dmr_iconColorDepth").ToString();
                    if (_iconColorDepth == "") _iconColorDepth = "none";
                }
                else
                {
                    _iconColorDepth = "none";
                }
                if (testRegKey.GetValue("dmr_audioTrackCount") != null)
                {
                    _audioTrackCount = testRegKey.GetValue("dmr_audioTrackCount").ToString();
                    if (_audioTrackCount == "") _audioTrackCount = "none";
                }
                else
                {
                    _audioTrackCount = "none";
                }
                if (testRegKey.GetValue("dmr_mediaSize") != null)
                {
                    _mediaSize = testRegKey.GetValue("dmr_mediaSize").ToString();
                    if (_mediaSize == "") _mediaSize = "none";
                }
                else
                {
                    _mediaSize = "none";
                }
                if (testRegKey.GetValue("dmr_directVolume") != null)
                {
                    _directVolume = testRegKey.GetValue("dmr_directVolume").ToString();
                    if (_directVolume == "") _directVolume = "none";
                }
                else
                {
                    _directVolume = "none";
                }
                // The info windows reset this value to DWORD 0 on close, which reads here as "0",
                // the same as a missing or empty value.
                if (testRegKey.GetValue("dmr_media_info") != null)
                {
                    _dmrMediaInfo = testRegKey.GetValue("dmr_media_info").ToString();
                    if (_dmrMediaInfo == "") _dmrMediaInfo = "0";
                }
                else
                {
                    _dmrMediaInfo = "0";
                }
                myRegKey.Close();
            }
            catch
            {
                
            }
            #endregion
        }
        #endregion
    }
}
