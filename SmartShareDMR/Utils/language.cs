/*
 * Loads localized UI strings from one XML resource and exposes them as flat structs of string
 * fields. fctLanguageInit reads every element named language, keys a dictionary by each one's
 * parent element name, and copies each recognized key into the member of the matching struct. The
 * fctXxxInit getters and the read-only properties then return copies of those structs.
 * Media_Video_info_menu, Media_audio_info_menu and Media_photo_info_menu repeat the load for one
 * struct each, store it, and wrap it in a one-element list. Button_Tooltip_menu,
 * ToolTip_list_item_menu and unknown rerun the full load first; the plain getters return null
 * strings until a loader has filled their field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Resources;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// Nothing here is static, so each instance holds its own copy of every loaded string, and a
    /// window that creates its own instance must load it itself.
    /// </summary>
    class language
    {
        #region A simple example to get the content of a language config file
        /// <summary>
        /// Text of the language_name entry; it stays null until a fctLanguageInit call has reached
        /// that key.
        /// </summary>
        private string _language;
        /// <summary>
        /// These structs are value types held in fields, so the loaders can assign their members in
        /// place; the same assignment through a property would not compile.
        /// </summary>
        private ToolTip_List_item _ToolTip_List_item;
        private btnTooltip _tooltip;
        private contextmenu _contextmenu_entrie;
        private string _title;
        private string _items;
        private file_unknown _file_unknown;
        private video_medio_info _medio_video_info;
        private audio_medio_info _medio_audio_info;
        private photo_medio_info _medio_photo_info;

        private media_error _media_error;

        /// <summary>
        /// Each getter returns a copy of its struct, so changing a member on the returned value
        /// leaves the stored strings untouched.
        /// </summary>
        public string languageName { get { return _language; } }
        public ToolTip_List_item ToolTip_List_item { get { return _ToolTip_List_item; } }
        public btnTooltip tooltip { get { return _tooltip; } }
        public contextmenu contextmenu_entrie { get { return _contextmenu_entrie; } }
        public string title { get { return _title; } }
        public string items { get { return _items; } }
        public file_unknown file_unknown { get { return _file_unknown; } }
        public video_medio_info medio_video_info { get { return _medio_video_info; } }
        public audio_medio_info medio_audio_info { get { return _medio_audio_info; } }
        public photo_medio_info medio_photo_info { get { return _medio_photo_info; } }
        public media_error media_error { get { return _media_error; } }



        /// <summary>
        /// Loads the whole language resource and fills every field above from it. Returns 0 once
        /// the load and all assignments finish, or -1 if anything throws. It can be called again:
        /// each call reads the resource afresh and overwrites the members whose keys it finds.
        /// </summary>
        public int fctLanguageInit()
        {
            #region GetLanguageParser Load
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities that the
                // document refers to.
                doc.XmlResolver = null;

                // LanguageConfigPath is resolved as a WPF resource URI, relative or absolute. A
                // resource that can't be opened, or a null stream, ends up in the catch below.
                StreamResourceInfo temp = System.Windows.Application.GetResourceStream(new Uri(SmartShareDMR.Properties.UiConstants.LanguageConfigPath, UriKind.RelativeOrAbsolute));

                doc.Load(temp.Stream);
                // The XPath //language matches language elements at any depth. The parent element,
                // not the language node, names the string.
                System.Xml.XmlNodeList nodeList = doc.SelectNodes("//language");

                // Maps each parent element name to what GetXmlNodes returns for that parent; only
                // the ToString result of that value is used later.
                Dictionary<string, object> dic = new Dictionary<string, object>();

                foreach (System.Xml.XmlNode node in nodeList)
                {
                    // The first parent with a given name wins, and later ones are skipped, because
                    // Add would throw on the duplicate and abort the load. Example: two language
                    // elements under parents named locPlay produce one locPlay entry, taken from
                    // the first parent.
                    if (!dic.ContainsKey(node.ParentNode.Name))
                    {
                        InnerXmlNode to = new InnerXmlNode();
                        dic.Add(node.ParentNode.Name, to.GetXmlNodes(node.ParentNode));
                    }
                }
                // count is never changed, so every count == 0 guard below holds and each matched
                // key is assigned.
                int count = 0;
                // Each key is compared with fixed names in turn, and names with no branch are
                // ignored. Each key writes a different member, so the dictionary's order does not
                // change the result.
                foreach (KeyValuePair<string, object> item in dic)
                {
                    if (item.Key == "language_name")
                    {
                        // A null value would throw on ToString and send the whole load to catch,
                        // so later keys would not be read.
                        if (count == 0) _language = item.Value.ToString();
                    }
                    #region ToolTip in items  List
                    else if (item.Key == "item_title")
                    {
                        // The keys item_title through item_items fill _ToolTip_List_item, one
                        // member each.
                        if (count == 0) _ToolTip_List_item.item_title = item.Value.ToString();
                    }
                    else if (item.Key == "item_duration")
                    {
                        if (count == 0) _ToolTip_List_item.item_duration = item.Value.ToString();
                    }
                    else if (item.Key == "item_type")
                    {
                        if (count == 0) _ToolTip_List_item.item_type = item.Value.ToString();
                    }
                    else if (item.Key == "item_SelectAll")
                    {
                        if (count == 0) _ToolTip_List_item.item_SelectAll = item.Value.ToString();
                    }
                    else if (item.Key == "item_items")
                    {
                        if (count == 0) _ToolTip_List_item.item_items = item.Value.ToString();
                    }
                    #endregion

                    #region ToolTip in Bottom
                    else if (item.Key == "locItems")
                    {
                        // The loc* keys fill _tooltip, and each key matches its member name
                        // exactly; for example, key locPlay sets _tooltip.locPlay.
                        if (count == 0) _tooltip.locItems = item.Value.ToString();
                    }
                    else if (item.Key == "locShowPin")
                    {
                        if (count == 0) _tooltip.locShowPin = item.Value.ToString();
                    }
                    else if (item.Key == "locShowPl")
                    {
                        if (count == 0) _tooltip.locShowPl = item.Value.ToString();
                    }
                    else if (item.Key == "locHidePl")
                    {
                        if (count == 0) _tooltip.locHidePl = item.Value.ToString();
                    }
                    else if (item.Key == "locPlaylist")
                    {
                        if (count == 0) _tooltip.locPlaylist = item.Value.ToString();
                    }
                    else if (item.Key == "locSelectAll")
                    {
                        if (count == 0) _tooltip.locSelectAll = item.Value.ToString();
                    }
                    else if (item.Key == "locDeselect")
                    {
                        if (count == 0) _tooltip.locDeselect = item.Value.ToString();
                    }
                    else if (item.Key == "locRemove")
                    {
                        if (count == 0) _tooltip.locRemove = item.Value.ToString();
                    }
                    else if (item.Key == "locRepeatOn")
                    {
                        if (count == 0) _tooltip.locRepeatOn = item.Value.ToString();
                    }
                    else if (item.Key == "locRepeatOff")
                    {
                        if (count == 0) _tooltip.locRepeatOff = item.Value.ToString();
                    }
                    else if (item.Key == "locShuffleOn")
                    {
                        if (count == 0) _tooltip.locShuffleOn = item.Value.ToString();
                    }
                    else if (item.Key == "locShuffleOff")
                    {
                        if (count == 0) _tooltip.locShuffleOff = item.Value.ToString();
                    }
                    else if (item.Key == "locSeek")
                    {
                        if (count == 0) _tooltip.locSeek = item.Value.ToString();
                    }
                    else if (item.Key == "locPlay")
                    {
                        if (count == 0) _tooltip.locPlay = item.Value.ToString();
                    }
                    else if (item.Key == "locPause")
                    {
                        if (count == 0) _tooltip.locPause = item.Value.ToString();
                    }
                    else if (item.Key == "locStop")
                    {
                        if (count == 0) _tooltip.locStop = item.Value.ToString();
                    }
                    else if (item.Key == "locPrev")
                    {
                        if (count == 0) _tooltip.locPrev = item.Value.ToString();
                    }
                    else if (item.Key == "locNext")
                    {
                        if (count == 0) _tooltip.locNext = item.Value.ToString();
                    }
                    else if (item.Key == "locMute")
                    {
                        if (count == 0) _tooltip.locMute = item.Value.ToString();
                    }
                    else if (item.Key == "locSound")
                    {
                        if (count == 0) _tooltip.locSound = item.Value.ToString();
                    }
                    else if (item.Key == "locRepeatsingle")
                    {
                        if (count == 0) _tooltip.locRepeatsingle = item.Value.ToString();
                    }
                    #endregion

                    #region Context Menu Entry
                    else if (item.Key == "entire_screen")
                    {
                        // Context-menu keys map to the _contextmenu_entrie members of the same
                        // names; for example, key stop sets stop.
                        if (count == 0) _contextmenu_entrie.entire_screen = item.Value.ToString();
                    }
                    else if (item.Key == "play_and_pause")
                    {
                        if (count == 0) _contextmenu_entrie.play_and_pause = item.Value.ToString();
                    }
                    else if (item.Key == "stop")
                    {
                        if (count == 0) _contextmenu_entrie.stop = item.Value.ToString();
                    }
                    else if (item.Key == "previous_file")
                    {
                        if (count == 0) _contextmenu_entrie.previous_file = item.Value.ToString();
                    }
                    else if (item.Key == "next_file")
                    {
                        if (count == 0) _contextmenu_entrie.next_file = item.Value.ToString();
                    }
                    else if (item.Key == "mute")
                    {
                        if (count == 0) _contextmenu_entrie.mute = item.Value.ToString();
                    }
                    else if (item.Key == "louder")
                    {
                        if (count == 0) _contextmenu_entrie.louder = item.Value.ToString();
                    }
                    else if (item.Key == "lower")
                    {
                        if (count == 0) _contextmenu_entrie.lower = item.Value.ToString();
                    }
                    else if (item.Key == "play_info")
                    {
                        if (count == 0) _contextmenu_entrie.play_info = item.Value.ToString();
                    }
                    #endregion


                    #region file_unknown

                    else if (item.Key == "unknown")
                    {
                        // The single key unknown fills _file_unknown.unknown.
                        if (count == 0) _file_unknown.unknown = item.Value.ToString();
                    }
                    #endregion

                    #region medio_info_device
                    else if (item.Key == "media_error_1")
                    {
                        // The keys media_error_1 and media_error_info_1 through media_error_info_6
                        // fill _media_error member for member.
                        if (count == 0) _media_error.media_error_1 = item.Value.ToString();
                    }
                    else if (item.Key == "media_error_info_1")
                    {
                        if (count == 0) _media_error.media_error_info_1 = item.Value.ToString();
                    }
                    else if (item.Key == "media_error_info_2")
                    {
                        if (count == 0) _media_error.media_error_info_2 = item.Value.ToString();
                    }
                    else if (item.Key == "media_error_info_3")
                    {
                        if (count == 0) _media_error.media_error_info_3 = item.Value.ToString();
                    }
                    else if (item.Key == "media_error_info_4")
                    {
                        if (count == 0) _media_error.media_error_info_4 = item.Value.ToString();
                    }
                    else if (item.Key == "media_error_info_5")
                    {
                        if (count == 0) _media_error.media_error_info_5 = item.Value.ToString();
                    }
                    else if (item.Key == "media_error_info_6")
                    {
                        if (count == 0) _media_error.media_error_info_6 = item.Value.ToString();
                    }

                    #endregion

                    #region medio_info_menu
                    else if (item.Key == "medio_video_info")
                    {
                        // The bare key medio_video_info sets property. Each medio_video_info_set_
                        // key sets the member named by the rest of the key; for example,
                        // medio_video_info_set_frame_size sets frame_size.
                        if (count == 0) _medio_video_info.property = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_title")
                    {
                        if (count == 0) _medio_video_info.title = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_duration")
                    {
                        if (count == 0) _medio_video_info.duration = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_frame_size")
                    {
                        if (count == 0) _medio_video_info.frame_size = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_file_size")
                    {
                        if (count == 0) _medio_video_info.file_size = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_date")
                    {
                        if (count == 0) _medio_video_info.date = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_publisher")
                    {
                        if (count == 0) _medio_video_info.publisher = item.Value.ToString();
                    }

                    else if (item.Key == "medio_audio_info")
                    {
                        // Audio keys follow the same pattern on _medio_audio_info; for example,
                        // medio_audio_info_set_track_num sets track_num.
                        if (count == 0) _medio_audio_info.property = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_title")
                    {
                        if (count == 0) _medio_audio_info.title = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_duration")
                    {
                        if (count == 0) _medio_audio_info.duration = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_composer")
                    {
                        if (count == 0) _medio_audio_info.composer = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_album")
                    {
                        if (count == 0) _medio_audio_info.album = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_genre")
                    {
                        if (count == 0) _medio_audio_info.genre = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_track_num")
                    {
                        if (count == 0) _medio_audio_info.track_num = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_musician")
                    {
                        if (count == 0) _medio_audio_info.musician = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_bitrate")
                    {
                        if (count == 0) _medio_audio_info.bitrate = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_file_size")
                    {
                        if (count == 0) _medio_audio_info.file_size = item.Value.ToString();
                    }

                    else if (item.Key == "medio_photo_info")
                    {
                        // Photo keys follow the same pattern on _medio_photo_info; for example,
                        // medio_photo_info_set_photo_size sets photo_size.
                        if (count == 0) _medio_photo_info.property = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_title")
                    {
                        if (count == 0) _medio_photo_info.title = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_photo_size")
                    {
                        if (count == 0) _medio_photo_info.photo_size = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_file_size")
                    {
                        if (count == 0) _medio_photo_info.file_size = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_date")
                    {
                        if (count == 0) _medio_photo_info.date = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_creator")
                    {
                        if (count == 0) _medio_photo_info.creator = item.Value.ToString();
                    }
                    #endregion


                    #region DMRList_title
                    else if (item.Key == "title")
                    {
                        // Only a parent element named exactly title reaches this branch. Prefixed
                        // keys such as medio_video_info_set_title are matched by their own
                        // branches.
                        if (count == 0) _title = item.Value.ToString();
                    }
                    #endregion

                    #region DMRList_items
                    else if (item.Key == "items")
                    {
                        // Only a parent named exactly items sets _items; item_items went to
                        // _ToolTip_List_item.
                        if (count == 0) _items = item.Value.ToString();
                    }
                    #endregion
                }

                // A return of 0 means the resource loaded and every entry was read. Expected keys
                // that were absent leave their members null.
                return 0;
            }
            catch (Exception)
            {
                // Members assigned before the exception keep their new values; the rest keep what
                // they held before the call.
                return -1;

            }
            #endregion


        }

        #region contextmenu_entrie_language
        /// <summary>
        /// Returns a copy of the context-menu strings without loading anything, so call
        /// fctLanguageInit first or every member is null.
        /// </summary>
        public contextmenu fctContextmenu_entrie_Init()
        {

            #region get button   and return value
            try
            {
                return _contextmenu_entrie;
            }
            catch
            {
                return _contextmenu_entrie;
            }
            #endregion

        }
        #endregion

        #region btnTooltip_language
        /// <summary>
        /// Returns a copy of the button tooltip strings as last loaded. Button_Tooltip_menu reloads
        /// them before returning the same data.
        /// </summary>
        public btnTooltip fctBtnTooltipInit()
        {

            #region get button and return value
            try
            {
                return _tooltip;
            }
            catch
            {
                return _tooltip;
            }
            #endregion

        }
        #endregion

        #region unknown_language
        /// <summary>
        /// Returns a copy of the unknown-file text as last loaded by fctLanguageInit or by unknown.
        /// </summary>
        public file_unknown fctUnknownInit()
        {

            #region get unknown   and return value
            try
            {
                return _file_unknown;
            }
            catch
            {
                return _file_unknown;
            }
            #endregion

        }
        #endregion

        #region tooltip_language
        /// <summary>
        /// Returns a copy of the list tooltip strings as last loaded by fctLanguageInit or by
        /// ToolTip_list_item_menu.
        /// </summary>
        public ToolTip_List_item fctTooltipInit()
        {

            #region get button   and return value
            try
            {
                return _ToolTip_List_item;
            }
            catch
            {
                return _ToolTip_List_item;
            }
            #endregion

        }
        #endregion

        #region DMRList_title_language
        /// <summary>
        /// Returns the string stored from the title key, or null if no load has reached it.
        /// </summary>
        public string fctDMRTitleInit()
        {

            #region get title and return value
            try
            {
                return _title;
            }
            catch
            {
                return _title;
            }
            #endregion

        }
        #endregion

        #region DMRList_items_language
        /// <summary>
        /// Returns the string stored from the items key, or null before any load has set it.
        /// </summary>
        public string fctDMRListInit()
        {

            #region get items and return value
            try
            {
                return _items;
            }
            catch
            {
                return _items;
            }
            #endregion

        }
        #endregion

        #region Media_Video_info_menu
        /// <summary>
        /// Rereads the language resource and builds a fresh video caption struct from the
        /// medio_video_info keys only. It stores the struct in _medio_video_info and returns it in
        /// a list of exactly one element. On any exception the list holds the previously stored
        /// struct instead, which is all null if nothing was loaded before.
        /// </summary>
        public List<video_medio_info> Media_Video_info_menu(string name)
        {
            List<video_medio_info> contentList = new List<video_medio_info>();
            #region Get Media_Video_info_menu   and return value
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;

                #region language xml nodes of child nodes

                // Uses the same load and keying as fctLanguageInit, so this method fills its
                // struct even if fctLanguageInit was never called.
                StreamResourceInfo temp = System.Windows.Application.GetResourceStream(new Uri(SmartShareDMR.Properties.UiConstants.LanguageConfigPath, UriKind.RelativeOrAbsolute));

                doc.Load(temp.Stream);
                System.Xml.XmlNodeList nodeList = doc.SelectNodes("//language");

                Dictionary<string, object> dic = new Dictionary<string, object>();

                foreach (System.Xml.XmlNode node in nodeList)
                {
                    // As before, a repeated parent name keeps its first value instead of throwing
                    // in Add.
                    if (!dic.ContainsKey(node.ParentNode.Name))
                    {
                        InnerXmlNode to = new InnerXmlNode();
                        dic.Add(node.ParentNode.Name, to.GetXmlNodes(node.ParentNode));
                    }
                }
                #endregion

                #region Get show Media_Video_info_menu
                // count stays 0 here too, so each matched key is assigned.
                int count = 0;
                // The struct is new on each call, so members whose keys are missing come back null
                // rather than keeping older text.
                video_medio_info medio_video_info = new video_medio_info();


                foreach (KeyValuePair<string, object> item in dic)
                {
                    #region medio_video_info

                    if (item.Key == "medio_video_info")
                    {
                        if (count == 0)
                        {
                            medio_video_info.property = item.Value.ToString();
                        }
                    }
                    else if (item.Key == "medio_video_info_set_title")
                    {
                        if (count == 0) medio_video_info.title = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_duration")
                    {
                        if (count == 0) medio_video_info.duration = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_frame_size")
                    {
                        if (count == 0) medio_video_info.frame_size = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_file_size")
                    {
                        if (count == 0) medio_video_info.file_size = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_date")
                    {
                        if (count == 0) medio_video_info.date = item.Value.ToString();
                    }
                    else if (item.Key == "medio_video_info_set_publisher")
                    {
                        if (count == 0) medio_video_info.publisher = item.Value.ToString();
                    }

                    #endregion
                }
                // Stored before returning, so the medio_video_info property then shows the same
                // captions.
                _medio_video_info = medio_video_info;
                contentList.Add(_medio_video_info);
                #endregion
                return contentList;

            }
            catch
            {
                // The fallback keeps the list at one element, so callers can index [0] on both
                // paths.
                contentList.Add(_medio_video_info);
                return contentList;
            }
            #endregion

        }
        #endregion

        #region Media_audio_info_menu
        /// <summary>
        /// Audio counterpart of Media_Video_info_menu. It does the same load, reads the
        /// medio_audio_info keys, stores the result in _medio_audio_info and returns it as a
        /// one-element list, or returns the previous value on failure.
        /// </summary>
        public List<audio_medio_info> Media_audio_info_menu(string name)
        {
            List<audio_medio_info> contentList = new List<audio_medio_info>();
            #region Get Media_audio_info_menu   and return value
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;

                #region language xml nodes of child nodes

                // Each call reads and parses the whole resource again.
                StreamResourceInfo temp = System.Windows.Application.GetResourceStream(new Uri(SmartShareDMR.Properties.UiConstants.LanguageConfigPath, UriKind.RelativeOrAbsolute));

                doc.Load(temp.Stream);
                System.Xml.XmlNodeList nodeList = doc.SelectNodes("//language");

                Dictionary<string, object> dic = new Dictionary<string, object>();

                foreach (System.Xml.XmlNode node in nodeList)
                {
                    if (!dic.ContainsKey(node.ParentNode.Name))
                    {
                        InnerXmlNode to = new InnerXmlNode();
                        dic.Add(node.ParentNode.Name, to.GetXmlNodes(node.ParentNode));
                    }
                }
                #endregion

                #region Get show Media_audio_info_menu
                int count = 0;
                // The struct is new, so missing keys give null members, not values from an earlier
                // call.
                audio_medio_info medio_audio_info = new audio_medio_info();

                foreach (KeyValuePair<string, object> item in dic)
                {
                    #region medio_audio_info

                    if (item.Key == "medio_audio_info")
                    {
                        if (count == 0)
                        {
                            medio_audio_info.property = item.Value.ToString();
                        }
                    }
                    else if (item.Key == "medio_audio_info_set_title")
                    {
                        if (count == 0) medio_audio_info.title = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_duration")
                    {
                        if (count == 0) medio_audio_info.duration = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_composer")
                    {
                        if (count == 0) medio_audio_info.composer = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_album")
                    {
                        if (count == 0) medio_audio_info.album = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_genre")
                    {
                        if (count == 0) medio_audio_info.genre = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_track_num")
                    {
                        if (count == 0) medio_audio_info.track_num = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_musician")
                    {
                        if (count == 0) medio_audio_info.musician = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_bitrate")
                    {
                        if (count == 0) medio_audio_info.bitrate = item.Value.ToString();
                    }
                    else if (item.Key == "medio_audio_info_set_file_size")
                    {
                        if (count == 0) medio_audio_info.file_size = item.Value.ToString();
                    }
                    #endregion
                }

                // Stored so that the medio_audio_info property returns the same data afterwards.
                _medio_audio_info = medio_audio_info;
                contentList.Add(_medio_audio_info);
                #endregion
                return contentList;

            }
            catch
            {
                // On failure the list still has one element: whatever _medio_audio_info held,
                // possibly all null.
                contentList.Add(_medio_audio_info);
                return contentList;
            }
            #endregion

        }
        #endregion

        #region Media_photo_info_menu
        /// <summary>
        /// Photo counterpart. It fills only the medio_photo_info keys into a new struct, stores it
        /// in _medio_photo_info and returns it as the single list element.
        /// </summary>
        public List<photo_medio_info> Media_photo_info_menu(string name)
        {
            List<photo_medio_info> contentList = new List<photo_medio_info>();
            #region Get Media_photo_info_menu and return value
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;

                #region language xml nodes of child nodes

                StreamResourceInfo temp = System.Windows.Application.GetResourceStream(new Uri(SmartShareDMR.Properties.UiConstants.LanguageConfigPath, UriKind.RelativeOrAbsolute));

                doc.Load(temp.Stream);
                System.Xml.XmlNodeList nodeList = doc.SelectNodes("//language");

                Dictionary<string, object> dic = new Dictionary<string, object>();

                foreach (System.Xml.XmlNode node in nodeList)
                {
                    if (!dic.ContainsKey(node.ParentNode.Name))
                    {
                        InnerXmlNode to = new InnerXmlNode();
                        dic.Add(node.ParentNode.Name, to.GetXmlNodes(node.ParentNode));
                    }
                }
                #endregion

                #region Get show Media_photo_info_menu
                int count = 0;
                // The struct is new, so a photo key missing from the resource leaves its member
                // null.
                photo_medio_info medio_photo_info = new photo_medio_info();

                foreach (KeyValuePair<string, object> item in dic)
                {
                    #region Media_photo_info_menu

                    if (item.Key == "medio_photo_info")
                    {
                        if (count == 0) medio_photo_info.property = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_title")
                    {
                        if (count == 0) medio_photo_info.title = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_photo_size")
                    {
                        if (count == 0) medio_photo_info.photo_size = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_file_size")
                    {
                        if (count == 0) medio_photo_info.file_size = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_date")
                    {
                        if (count == 0) medio_photo_info.date = item.Value.ToString();
                    }
                    else if (item.Key == "medio_photo_info_set_creator")
                    {
                        if (count == 0) medio_photo_info.creator = item.Value.ToString();
                    }

                    #endregion
                }
                // Stored so that the medio_photo_info property matches what is returned.
                _medio_photo_info = medio_photo_info;
                contentList.Add(_medio_photo_info);
                #endregion
                return contentList;

            }
            catch
            {
                // On failure the list still has one element: the previously stored photo struct.
                contentList.Add(_medio_photo_info);
                return contentList;
            }
            #endregion

        }
        #endregion

        #region Media_error_device
        /// <summary>
        /// Returns a copy of the media error texts. Only fctLanguageInit reads the media_error
        /// keys, directly or through the wrappers below.
        /// </summary>
        public media_error fctMediaErrorInit()
        {

            #region get button   and return value
            try
            {
                return _media_error;
            }
            catch
            {
                return _media_error;
            }
            #endregion

        }
        #endregion

        #region language file and lists of the window's parts
        /// <summary>
        /// The language file for a culture name. One file ships (LanguageConfigPath), so every
        /// culture gets it; the bottom bar loads it from this path.
        /// </summary>
        public string language_xml(string cultureName)
        {
            return SmartShareDMR.Properties.UiConstants.LanguageConfigPath;
        }

        /// <summary>
        /// Runs a full fctLanguageInit on every call and ignores its result, then wraps the tooltip
        /// struct in a one-element list. If the load fails, the list holds whatever _tooltip held
        /// before.
        /// </summary>
        public List<btnTooltip> Button_Tooltip_menu(string name)
        {
            fctLanguageInit();
            return new List<btnTooltip> { _tooltip };
        }

        /// <summary>
        /// Same pattern for the list tooltip strings: a full reload, the result code ignored, and a
        /// one-element list.
        /// </summary>
        public List<ToolTip_List_item> ToolTip_list_item_menu(string name)
        {
            fctLanguageInit();
            return new List<ToolTip_List_item> { _ToolTip_List_item };
        }

        /// <summary>
        /// Same pattern for the unknown-file text.
        /// </summary>
        public List<file_unknown> unknown(string name)
        {
            fctLanguageInit();
            return new List<file_unknown> { _file_unknown };
        }
        #endregion

        #endregion
    }

    #region utility structure

    // array item in SmartShareDMR.Utils.btnTooltip
    public struct btnTooltip
    {
        /// <summary>
        /// fctLanguageInit fills these member for member from the loc* keys of the same names; a
        /// key missing from the resource leaves its member null.
        /// </summary>
        public string locItems;
        public string locShowPin;
        public string locShowPl;
        public string locHidePl;
        public string locPlaylist;
        public string locSelectAll;
        public string locDeselect;
        public string locRemove;
        public string locRepeatOn;
        public string locRepeatOff;
        public string locShuffleOn;
        public string locShuffleOff;
        public string locSeek;
        public string locPlay;
        public string locPause;
        public string locStop;
        public string locPrev;
        public string locNext;
        public string locMute;
        public string locSound;
        public string locRepeatsingle;
    }
    // array item in SmartShareDMR.Utils.contextmenu
    public struct contextmenu
    {
        /// <summary>
        /// Each member is filled by fctLanguageInit from the key of the same name.
        /// </summary>
        public string entire_screen;

        public string play_and_pause;
        public string stop;

        public string previous_file;
        public string next_file;

        public string mute;
        public string louder;
        public string lower;

        public string play_info;
    }

    // array item in SmartShareDMR.Utils.DMRList
    public struct DMRList
    {
        public string title;
        public string size;
        public string src;
        public string sub_smi;
        public string duration;
        public string type;
        public string resolution;
        public string data;
        public string artist;
        public string author;
    }
    // array item in SmartShareDMR.Utils.media_error
    public struct media_error
    {
        /// <summary>
        /// media_error_1 and the six media_error_info_n members come from keys with identical
        /// names.
        /// </summary>
        public string media_error_1;
        public string media_error_info_1;
        public string media_error_info_2;
        public string media_error_info_3;
        public string media_error_info_4;
        public string media_error_info_5;
        public string media_error_info_6;
    }
    // array item in SmartShareDMR.Utils.video_medio_info

    public struct video_medio_info
    {
        /// <summary>
        /// property receives the bare medio_video_info key, and the filled members below receive
        /// their medio_video_info_set_ keys.
        /// </summary>
        public string property;
        public string title;
        public string duration;
        public string frame_size;
        public string file_size;
        public string date;
        public string publisher;
        /// <summary>
        /// discription, server_name and media_uri have no key in this class's loaders, so they stay
        /// null in any struct built there.
        /// </summary>
        public string discription;
        public string server_name;
        public string media_uri;
    }
    // array item in SmartShareDMR.Utils.audio_medio_info
    public struct audio_medio_info
    {
        /// <summary>
        /// Filled with the same key pattern, using the medio_audio_info prefix.
        /// </summary>
        public string property;
        public string title;
        public string duration;
        public string composer;
        public string album;
        public string genre;
        public string track_num;
        public string musician;
        public string bitrate;
        public string file_size;
        /// <summary>
        /// As for video, these three members get no key from the loaders here.
        /// </summary>
        public string discription;
        public string server_name;
        public string media_uri;
    }
    // array item in SmartShareDMR.Utils.photo_medio_info
    public struct photo_medio_info
    {
        /// <summary>
        /// Filled with the same key pattern, using the medio_photo_info prefix.
        /// </summary>
        public string property;
        public string title;
        public string photo_size;
        public string file_size;
        public string date;
        public string creator;
        /// <summary>
        /// These three members also get no key from the loaders here.
        /// </summary>
        public string discription;
        public string server_name;
        public string media_uri;
    }
    // array item in SmartShareDMR.Utils.file_unknown
    public struct file_unknown
    {
        /// <summary>
        /// Filled from the unknown key.
        /// </summary>
        public string unknown;
    }

    // array item in SmartShareDMR.Utils.ToolTip_List_item
    public struct ToolTip_List_item
    {
        /// <summary>
        /// Filled from the item_ keys of the same names.
        /// </summary>
        public string item_title;
        public string item_duration;
        public string item_type;
        public string item_SelectAll;
        public string item_items;
    }
    #endregion
}
