using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;

namespace TakeOwnership
{
    /// <summary>
    /// Takes ownership of the given path and grants Everyone full control of it and everything
    /// under it, with takeown and icacls through cmd as the other parts do, appends the command
    /// that ran to log\filter\Powershell.txt and closes. A null path only closes.
    /// </summary>
    public class Form1 : Form
    {
        private string strTarget;

        public Form1(string strPath)
        {
            strTarget = strPath;
            Text = "TakeOwnership";
            ShowInTaskbar = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // A quote or line break would end the quoted path on the cmd line.
            if (strTarget != null && strTarget.IndexOfAny(new[] { '"', '\r', '\n' }) < 0)
            {
                try
                {
                    // Everyone is resolved from its well-known SID, since its name follows the
                    // Windows language.
                    NTAccount everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;
                    string strCommand = "takeown /f \"" + strTarget + "\">nul && icacls \"" + strTarget + "\" /grant \"" + everyone.ToString() + "\":(OI)(CI)f /t>nul";

                    ProcessStartInfo si = new ProcessStartInfo("cmd");
                    si.WindowStyle = ProcessWindowStyle.Hidden;
                    si.CreateNoWindow = true;
                    si.UseShellExecute = false;
                    si.RedirectStandardInput = true;

                    // Waits for both commands, so the path is ready when the program exits.
                    Process pro = Process.Start(si);
                    pro.StandardInput.Write(strCommand + Environment.NewLine);
                    pro.StandardInput.Close();
                    pro.WaitForExit();

                    String strLogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Acme Software\\Acme Share\\log\\filter\\";
                    Directory.CreateDirectory(strLogPath);
                    using (StreamWriter sw = new StreamWriter(strLogPath + "Powershell.txt", true))
                    {
                        sw.WriteLine("{0} {1} (exit {2})", DateTime.Now, strCommand, pro.ExitCode);
                    }
                }
                catch
                {
                }
            }

            Close();
        }
    }
}
