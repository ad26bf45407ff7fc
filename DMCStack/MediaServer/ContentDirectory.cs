/*
 * Fetches one container's listing from a media server with the SOAP Browse action and turns the
 * DIDL-Lite XML it returns into library items. BrowseChildren requests the children in pages and
 * passes each page's Result to ParseDidl. ParseDidl appends items to a shared list and adds child
 * container ids to a second list that the caller supplies, so the caller can walk deeper levels.
 * Element names are matched by local name only, so the DIDL, Dublin Core and UPnP namespaces need
 * no mapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DMCStack.Common;
using libDragType;

namespace DMCStack.MediaServer
{
    /// <summary>
    /// The ContentDirectory service of a media server: Browse and the DIDL-Lite it answers with.
    /// </summary>
    internal static class ContentDirectory
    {
        private const int PageSize = 100;

        /// <summary>
        /// Lists the direct children of a container, page by page. Items come back as library
        /// items; the ids of child containers are added to containerIds. A fault throws
        /// UpnpFaultException, a network error WebException.
        /// </summary>
        public static List<LibraryContainer> BrowseChildren(Server server, string objectId, List<string> containerIds)
        {
            List<LibraryContainer> items = new List<LibraryContainer>();
            // start is the next StartingIndex; returned and total come from each page's
            // NumberReturned and TotalMatches.
            int start = 0, returned, total;
            do
            {
                Dictionary<string, string> result = UpnpSoap.Invoke(server.Device.Services["ContentDirectory"], "Browse",
                    "ObjectID", objectId, "BrowseFlag", "BrowseDirectChildren", "Filter", "*",
                    "StartingIndex", start.ToString(CultureInfo.InvariantCulture), "RequestedCount", PageSize.ToString(CultureInfo.InvariantCulture), "SortCriteria", "");
                returned = int.Parse(result["NumberReturned"], CultureInfo.InvariantCulture);
                total = int.Parse(result["TotalMatches"], CultureInfo.InvariantCulture);
                ParseDidl(result["Result"], server, items, containerIds);
                // The loop ends on an empty page or once start reaches TotalMatches. A
                // TotalMatches of 0 is treated as unknown, so paging then goes on until a page
                // comes back empty. With 250 matches, pages of 100, 100 and 50 leave start at 250
                // and stop the loop.
                start += returned;
            }
            while (returned > 0 && (total == 0 || start < total));
            return items;
        }

        /// <summary>
        /// Maps each item of a DIDL-Lite document to a LibraryContainer: title, class, date,
        /// album, artist, genre, art, and its res entries. Thumbnails (JPEG_TN) give the art when
        /// there is no albumArtURI, subtitles (text/...) give SubTitlePath, the others become
        /// ResourceItems; the first of those gives the item's size, duration, resolution, bitrate
        /// and colour depth.
        /// </summary>
        public static void ParseDidl(string didl, Server server, List<LibraryContainer> items, List<string> containerIds)
        {
            // Only the direct children of the DIDL-Lite root are read; containers and items are
            // told apart by local name, and anything else is skipped.
            foreach (XElement element in XElement.Parse(didl).Elements())
            {
                if (element.Name.LocalName == "container")
                {
                    containerIds.Add((string)element.Attribute("id"));
                    continue;
                }
                if (element.Name.LocalName != "item")
                    continue;
                // A missing id or parentID becomes an empty string, and Text gives "" for any
                // absent child, so none of these text fields is left null.
                LibraryContainer item = new LibraryContainer
                {
                    Id = (string)element.Attribute("id") ?? "",
                    ParentID = (string)element.Attribute("parentID") ?? "",
                    Title = Text(element, "title"),
                    Type = ObjectType(Text(element, "class")),
                    Date = Text(element, "date"),
                    Album = Text(element, "album"),
                    Artist = Text(element, "artist"),
                    Author = Text(element, "creator"),
                    Genre = Text(element, "genre"),
                    TrackNumber = Text(element, "originalTrackNumber"),
                    ArtUri = Text(element, "albumArtURI"),
                    UniqueDeviceName = server.UniqueDeviceName,
                    Server = server
                };
                // first records whether a playable res has been seen yet; thumbnails and subtitles
                // leave it set.
                bool first = true;
                foreach (XElement res in element.Elements().Where(e => e.Name.LocalName == "res"))
                {
                    string protocolInfo = (string)res.Attribute("protocolInfo") ?? "";
                    string url = res.Value.Trim();
                    // The third colon-separated field of protocolInfo is the MIME type: in
                    // "http-get:*:text/srt:*", protocol[2] is "text/srt". A protocolInfo with
                    // fewer than three fields never counts as a subtitle.
                    string[] protocol = protocolInfo.Split(':');
                    // The JPEG_TN test runs first, so a thumbnail is never taken as a subtitle or
                    // a resource. An albumArtURI already read, or an earlier thumbnail with a
                    // non-empty URL, keeps its place.
                    if (protocolInfo.Contains("JPEG_TN"))
                    {
                        if (item.ArtUri == "")
                            item.ArtUri = url;
                    }
                    else if (protocol.Length > 2 && protocol[2].StartsWith("text/", StringComparison.OrdinalIgnoreCase))
                    {
                        // A later text res replaces the path of an earlier one.
                        item.SubTitle = true;
                        item.SubTitlePath = url;
                    }
                    else
                    {
                        Resource resource = new Resource
                        {
                            ProtocolInfo = protocolInfo,
                            Url = url,
                            Resolution = (string)res.Attribute("resolution") ?? "",
                            BitRate = (string)res.Attribute("bitrate") ?? "",
                            Duration = (string)res.Attribute("duration") ?? ""
                        };
                        item.ResourceItems.Add(resource);
                        // Only the first playable res fills the item-level size, duration,
                        // resolution, bitrate and colour depth; later ones are only added to
                        // ResourceItems.
                        if (first)
                        {
                            item.Size = (string)res.Attribute("size") ?? "";
                            item.Duration = resource.Duration;
                            item.Resolution = resource.Resolution;
                            item.BitRate = resource.BitRate;
                            item.ColorDepth = (string)res.Attribute("colorDepth") ?? "";
                            first = false;
                        }
                    }
                }
                items.Add(item);
            }
        }

        /// <summary>
        /// object.item.audioItem..., videoItem..., imageItem..., playlistItem; anything else is None.
        /// </summary>
        private static LibraryObjectType ObjectType(string upnpClass)
        {
            // Prefix matching maps subclasses to their base type, so
            // "object.item.audioItem.musicTrack" becomes AudioItem.
            if (upnpClass.StartsWith("object.item.audioItem"))
                return LibraryObjectType.AudioItem;
            if (upnpClass.StartsWith("object.item.videoItem"))
                return LibraryObjectType.VideoItem;
            if (upnpClass.StartsWith("object.item.imageItem"))
                return LibraryObjectType.ImageItem;
            if (upnpClass.StartsWith("object.item.playlistItem"))
                return LibraryObjectType.PlaylistItem;
            return LibraryObjectType.None;
        }

        private static string Text(XElement element, string localName)
        {
            // Returns the trimmed text of the first child with that local name, such as dc:title
            // for "title", or "" when there is none.
            return element.Elements().Where(e => e.Name.LocalName == localName).Select(e => e.Value.Trim()).FirstOrDefault() ?? "";
        }
    }
}
