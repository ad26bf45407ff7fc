/*
 * Keeps the per-user list of shared folder paths in an XML file under the common application data
 * folder, as a root element holding a folderTable of folder elements whose text is a path. All
 * members are static, and the file path is worked out once and cached. AddFolder and RemoveFolder
 * create the file first if it is missing, load the whole document, change it and save it back.
 * ChangedFolderList compares two in-memory path lists without reading the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DMCStack.Utils;
using System.Xml;
using System.IO;

namespace Evravel.ViewUtils
{
    public class ShareFolders
    {
        /// <summary>
        /// Cache for OsVersion, where "" means not yet read.
        /// </summary>
        private static string os = "";

        public static string UserApplicationDirectory
        {
            // Built on the common application data folder, which all users share; the per-user
            // part is added in FoldersFilePath.
            get { return Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + @"\Contoso Software\Contoso Smart Share\"; }
        }

        public static string OsVersion
        {
            get
            {
                if( os == "" )
                {
                    csCommon myCommon = new csCommon();
                    // Keeps only the text before the first '-', or the whole string when it has
                    // none. If that part is empty, the cache stays "" and the next read calls
                    // csCommon again.
                    os = myCommon.g_Get_OSVersion().Split( '-' )[0];
                }
                return os;
            }
        }

        private static string foldersFilePath = "";

        public static string FoldersFilePath
        {
            get
            {
                if( foldersFilePath == "" )
                {
                    // Fixed at first read from the current UserInfo.UserName; a later change of
                    // user name does not change it.
                    foldersFilePath = UserApplicationDirectory + String.Format( @"User\{0}\Folders.xml", UserInfo.UserName );
                }
                return foldersFilePath;
            }
        }

        /// <summary>
        /// True when the counts differ or some path in either list is missing from the other; order
        /// is ignored and matching is exact and case-sensitive. Duplicates can hide a change:
        /// ["a","a","b"] and ["a","b","b"] have equal counts and every path appears in both, so the
        /// result is false.
        /// </summary>
        public static bool ChangedFolderList(List<string> orgList, List<string> list)
        {
            if (orgList.Count != list.Count)
                return true;

            foreach (string org in orgList)
            {
                bool isExist = false;

                foreach (string folder in list)
                {
                    if (org == folder)
                        isExist = true;
                }

                if (!isExist)
                    return true;
            }

            foreach (string folder in list)
            {
                bool isExist = false;

                foreach (string org in orgList)
                {
                    if (folder == org)
                        isExist = true;
                }

                if (!isExist)
                    return true;
            }

            return false;
            
        }

        public static List<string> GetFolderItems()
        {
            // A missing file gives an empty list and is not created.
            if( !File.Exists( FoldersFilePath ) )
            {
                return new List<string>();
            }

            List<string> nList = new List<string>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load( FoldersFilePath );

            XmlNodeList rootList = doc.SelectNodes( "root" );
            // Uses the first root element; every child node of folderTable is cast to XmlElement,
            // so a comment or text node there throws InvalidCastException.
            XmlNodeList folderTable = rootList[0].SelectNodes( "folderTable" );

            foreach( XmlElement element in folderTable )
            {
                foreach( XmlElement folder in element )
                {
                    nList.Add( folder.InnerText );
                }
            }
            return nList;
        }

        public static void CreateFoldersFile()
        {
            try
            {
                // Any exception on opening, not only a missing file, leads to writing the empty
                // structure, which replaces whatever the file held if the write succeeds.
                FileStream fs = new FileStream( FoldersFilePath, FileMode.Open, FileAccess.ReadWrite );
                fs.Flush();
                fs.Close();
            }
            catch
            {
                XmlTextWriter xmlWriter = new XmlTextWriter( FoldersFilePath, Encoding.UTF8 );
                xmlWriter.Formatting = Formatting.Indented;

                // write initial elements
                xmlWriter.WriteStartElement( "root" );
                // AddFolder later finds this empty folderTable through the path root/folderTable
                // and appends to it.
                xmlWriter.WriteStartElement( "folderTable" );
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();

                xmlWriter.Flush();
                xmlWriter.Close();
            }
            SmartShare.ViewUtils.Utils.UserAccount( FoldersFilePath );
        }

        public static bool AddFolder( string path )
        {
            if( !File.Exists( FoldersFilePath ) )
            {
                CreateFoldersFile();
            }

            List<string> NewfolderList = new List<string>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load( FoldersFilePath );
            XmlNodeList rootList = doc.SelectNodes( "root" );
            XmlNodeList folderTable = rootList[0].SelectNodes( "folderTable" );

            bool isListed = false;
            foreach( object item in folderTable )
            {
                foreach( object item2 in (XmlElement)item )
                {
                    // Exact string match, so "C:\Music" and "C:\Music\" count as different
                    // folders. isListed is set when the path is already listed.
                    if( ( (XmlElement)item2 ).InnerText == path )
                    {
                        // The break leaves only the inner loop; one match is enough, since
                        // isListed only ever goes from false to true.
                        isListed = true;
                        break;
                    }
                }
            }

            if( !isListed )
            {
                XmlElement folder;
                // The new folder goes into the first root/folderTable, and the file is saved only
                // when something was added.
                XmlNode root = doc.SelectSingleNode( "root/folderTable" );

                folder = doc.CreateElement( "folder" );
                folder.InnerText = path;
                root.AppendChild( folder );

                doc.Save( FoldersFilePath );

                doc.Clone();
            }

            // True means the path was added; false means it was already listed.
            return !isListed;
        }

        public static void RemoveFolder( string path )
        {
            if( !File.Exists( FoldersFilePath ) )
            {
                CreateFoldersFile();
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load( FoldersFilePath );
            XmlNodeList rootList = doc.SelectNodes( "root" );
            XmlNodeList folderTable = rootList[0].SelectNodes( "folderTable" );

            foreach( XmlElement element in folderTable )
            {
                foreach( object item in element )
                {
                    XmlElement folder = (XmlElement)item;
                    // The break stops enumerating the child list right after it changed, so each
                    // folderTable loses at most its first matching entry and a duplicate path
                    // stays. Because saving happens inside the loop, nothing is written when no
                    // entry matches.
                    if( folder.InnerText == path )
                    {
                        element.RemoveChild( folder );

                        doc.Save( FoldersFilePath );

                        doc.Clone();
                        break;
                    }
                }
            }
        }
    }
}
