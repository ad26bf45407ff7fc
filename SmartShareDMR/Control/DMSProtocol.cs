/*
 * Starts QPlayto.exe with the -autoservice argument from the DMS folder of the setup path that
 * systemIO supplies, through one shared Instance.
 */
using System.Windows.Forms;
using System.Diagnostics;

using SmartShareDMR.Utils;

namespace SmartShareDMR.Control
{
    class DMSProtocol
    {
        private static DMSProtocol instance = new DMSProtocol();
        public static DMSProtocol Instance
        {
            get { return DMSProtocol.instance; }
        }

        public void StartQPlayToExe()
        {
            Process QplaytExe = new Process();
            QplaytExe.StartInfo.FileName = SetupApplicationDirectory + @"DMS\QPlayto.exe";
            QplaytExe.StartInfo.Arguments = "-autoservice";
            QplaytExe.Start();
        }

        private static string SetupApplicationDirectory
        {
            get
            {
                // Adds the trailing backslash that the DMS\QPlayto.exe suffix relies on.
                return systemIO.SmartShareSetupPath + @"\";
            }
        }
    }
}
