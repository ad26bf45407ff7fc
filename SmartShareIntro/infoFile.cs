/*
 * Manages a marker file named introInfo.txt in the user application directory through a single
 * static instance. Callers check whether it exists, or create it empty when it is absent.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;


namespace SmartShareIntro
{
    class infoFile
    {       

        /// <summary>
        /// Plain concatenation, so UserApplicationDirectory must already end with a path separator.
        /// </summary>
        private string filepath = DMCStack.Utils.UserSettings.Instance.UserApplicationDirectory + "introInfo.txt";

        public static infoFile Interface = new infoFile();

        private infoFile()
        { }

        //파일 존재 여부 체크
        public bool InfoFileCheck()
        {
            if (File.Exists(filepath))
                return true;
            else
                return false;
        }

        //파일 생성
        public void CreateIfoFile()
        {
            if (!InfoFileCheck())
                File.Create(filepath).Dispose();
        }
    }
}
