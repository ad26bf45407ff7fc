/*
 * Converts media item metadata between the library container type and the drag payload type, in
 * either direction, by copying each matching field across. The two overloads mirror each other,
 * but only the container-to-drag direction also derives a content URL.
 */
using System;
using DMCStack.Common;

namespace DMCStack.Utils
{
    public class TypeConverter
    {
        public static DMCStack.Common.LibraryContainer DataConverter(libDragType.ContentDragData data)
        {
            // The identifier maps from ID to Id, and ContentURL on the drag data is not read, so
            // it does not carry over.
            return new DMCStack.Common.LibraryContainer() { UniqueDeviceName = data.UniqueDeviceName, Id = data.ID, ParentID = data.ParentID, Title = data.Title, Size = data.Size, Duration = data.Duration, Date = data.Date, Genre = data.Genre, Artist = data.Artist, TrackNumber = data.TrackNumber, BitRate = data.BitRate, Author = data.Author, Publisher = data.Publisher, Type = data.Type, LibraryPath = data.LibraryPath, ArtUri = data.ArtUri, Rating = data.Rating, Resolution = data.Resolution, SubTitle = data.SubTitle, SubTitlePath = data.SubTitlePath, StoragePath = data.StoragePath, ResourceItems = data.ResourceItems, Tag = data.Tag };
        }

         public static libDragType.ContentDragData DataConverter(DMCStack.Common.LibraryContainer data)
        {
            libDragType.ContentDragData cdd = new libDragType.ContentDragData();
            cdd.UniqueDeviceName = data.UniqueDeviceName;
            cdd.ID= data.Id;
            cdd.ParentID= data.ParentID;
            cdd.Title=data.Title;
            cdd.Size=data.Size;
            cdd.Duration=data.Duration;
            cdd.Date=data.Date;
            cdd.Genre=data.Genre;
            cdd.Artist=data.Artist;
            cdd.TrackNumber=data.TrackNumber;
            cdd.BitRate=data.BitRate;
            cdd.Author=data.Author;
            cdd.Publisher=data.Publisher;
            cdd.Type=data.Type;
            cdd.LibraryPath=data.LibraryPath;
            cdd.ArtUri=data.ArtUri;
            cdd.Rating=data.Rating;
            cdd.Resolution=data.Resolution;
            cdd.SubTitle=data.SubTitle;
            cdd.SubTitlePath=data.SubTitlePath;
            cdd.StoragePath=data.StoragePath;
            cdd.ResourceItems = data.ResourceItems;
            cdd.Tag = data.Tag;
                 // ContentURL comes from the first resource item only: with two items it gets item
                 // 0's Url, and with none it stays unset.
                 if(data.ResourceItems.Count>0){
                     cdd.ContentURL = data.ResourceItems[0].Url;
            }
            return cdd;
        }
    }
}
