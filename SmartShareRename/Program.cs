/*
 * Finishes a pending update in the program's folder. Main checks the arguments and stops if
 * another copy already runs in the same session; ReName then waits for the updater to exit, swaps
 * staged .new files into place, runs SmartShareClean and starts companion programs chosen by the
 * second argument. Every exception is caught, so a failed step ends silently and shows no message.
 */
namespace SmartShareRename
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    
    static class Program
    {
        [DllImport("GDI32.DLL")]
        private static extern int AddFontResource(string lpszFilename);
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main(string[] aryParameter)
        {
            try
            {
                string startSmartshare = string.Empty;

                // At least two arguments are required. The first is passed on as sPara, and the
                // second selects the programs started at the end.
                if(aryParameter.Length < 2)
                {
                    return;
                }

                // The comparison is case-sensitive. Any value other than dmc, tray or option
                // leaves startSmartshare empty, so files are still swapped but nothing is started
                // afterwards.
                if(aryParameter[1] == "dmc")
                {
                    startSmartshare = "dmc";
                }
                else if(aryParameter[1] == "tray")
                {
                    startSmartshare = "tray";
                }
                else if(aryParameter[1] == "option")
                {
                    startSmartshare = "option";
                }

                // Returns if another SmartShareRename process runs in the current session, so a
                // second copy does not also move the files. Copies in other sessions do not block
                // this one.
                Process[] pArry = Process.GetProcessesByName("SmartShareRename");

                foreach(Process pp in pArry)
                {
                    if((pp.Id != Process.GetCurrentProcess().Id) && (pp.SessionId == Process.GetCurrentProcess().SessionId))
                    {
                        return;
                    }
                }
                
                ReName(aryParameter[0], startSmartshare);
            }
            catch
            {
            }
        }

        private static bool ReName(string sPara, string startSmartshare)
        {
            try
            {
                // Polls every 100 ms, pumping messages, until each running SmartShareUpdate has
                // exited. Its executable is replaced below, and Windows does not allow a running
                // executable to be deleted.
                Process[] pArry = Process.GetProcessesByName("SmartShareUpdate");

                foreach(Process pp in pArry)
                {
                    while(true)
                    {
                        if(pp.HasExited)
                        {
                            break;
                        }

                        Thread.Sleep(100);

                        Application.DoEvents();
                    }
                }

                Thread.Sleep(1000);
                
                string sFile = Application.StartupPath + "\\SmartShareUpdate.exe";
                string sNew = Application.StartupPath + "\\SmartShareUpdate.new";

                // The staged SmartShareUpdate.new replaces SmartShareUpdate.exe. Attributes are
                // reset to Normal first so that a read-only file can still be deleted or moved.
                if(File.Exists(sNew) == true)
                {
                    if(File.Exists(sFile) == true)
                    {
                        File.SetAttributes(sFile, FileAttributes.Normal);
                        File.Delete(sFile);
                        
                        Application.DoEvents();
                    }

                    File.SetAttributes(sNew, FileAttributes.Normal);
                    File.Move(sNew, sFile);
                    
                    Application.DoEvents();
                }

                string sImgDir = Application.StartupPath + "\\Images";


                if(Directory.Exists(sImgDir))
                {
                    string[] sArry = Directory.GetFiles(sImgDir);

                    foreach(string sRePaht in sArry)
                    {
                        // Each file in Images ending in .new, in any case, becomes a .png with the
                        // same base name. Because the whole path is lowercased,
                        // C:\App\Images\Logo.new becomes c:\app\images\logo.png, which Windows
                        // resolves to the same folder.
                        if(sRePaht.Substring(sRePaht.Length - 4, 4).ToLowerInvariant() == ".new")
                        {
                            string sTmp = sRePaht.Substring(0, sRePaht.Length - 4).ToLowerInvariant() + ".png";

                            if(File.Exists(sTmp) == true)
                            {
                                File.SetAttributes(sTmp, FileAttributes.Normal);
                                File.Delete(sTmp);

                                Application.DoEvents();
                            }

                            if(File.Exists(sRePaht) == true)
                            {
                                File.SetAttributes(sRePaht, FileAttributes.Normal);
                                File.Move(sRePaht, sTmp);

                                Application.DoEvents();
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {
            }

            try
            {
                // The cleaner runs hidden with the argument start, and WaitForExit holds back the
                // launches below until it finishes. This step has its own catch, so a failure here
                // does not stop the launches.
                if(File.Exists(Application.StartupPath + "\\SmartShareClean.exe") == true)
                {
                    Process pSmartShareClean = new Process();

                    pSmartShareClean.StartInfo.FileName = Application.StartupPath + "\\SmartShareClean.exe";
                    pSmartShareClean.StartInfo.Arguments = "start";
                    pSmartShareClean.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    pSmartShareClean.Start();

                    pSmartShareClean.WaitForExit();
                }
            }
            catch
            {
            }

            // Programs are found in sibling folders of the startup folder's parent; for example,
            // C:\App\Update gives C:\App\DMC\SmartShareIntro.exe. Each of the three modes starts
            // Update\SmartShareTray.exe if it exists, and dmc and option first start their own
            // program.
            if(startSmartshare == "dmc")
            {
                if(File.Exists(Directory.GetParent(Application.StartupPath).FullName + "\\DMC\\SmartShareIntro.exe") == true)
                {
                    Process.Start(Directory.GetParent(Application.StartupPath).FullName + "\\DMC\\SmartShareIntro.exe", "start");
                }

                if(File.Exists(Directory.GetParent(Application.StartupPath).FullName + "\\Update\\SmartShareTray.exe") == true)
                {
                    Process.Start(Directory.GetParent(Application.StartupPath).FullName + "\\Update\\SmartShareTray.exe", "start");    
                }
            }
            else if(startSmartshare == "tray")
            {
                if(File.Exists(Directory.GetParent(Application.StartupPath).FullName + "\\Update\\SmartShareTray.exe") == true)
                {
                    Process.Start(Directory.GetParent(Application.StartupPath).FullName + "\\Update\\SmartShareTray.exe", "start");    
                }
            }
            else if(startSmartshare == "option")
            {
                if(File.Exists(Directory.GetParent(Application.StartupPath).FullName + "\\DMS\\SmartShareOption.exe") == true)
                {
                    Process.Start(Directory.GetParent(Application.StartupPath).FullName + "\\DMS\\SmartShareOption.exe", "start");
                }

                if(File.Exists(Directory.GetParent(Application.StartupPath).FullName + "\\Update\\SmartShareTray.exe") == true)
                {
                    Process.Start(Directory.GetParent(Application.StartupPath).FullName + "\\Update\\SmartShareTray.exe", "start");    
                }
            }

            // Main ignores this result.
            return true;
        }
    }
}
