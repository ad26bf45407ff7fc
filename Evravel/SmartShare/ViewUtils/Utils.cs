/*
 * Holds process-wide UI settings and helpers that hand ownership of a folder tree, and full access
 * to it, to the Everyone group. They do this by running takeown and icacls in a hidden cmd
 * process. A separate helper maps the Windows UI culture to the application's language names.
 * UserAccount and DataFolderAccount build the command line, reject paths that could break its
 * quoting, and pass it to CmdStart.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Security.Principal;
using System.Windows;
using DMCStack.Utils;
using Evravel.ViewUtils;

namespace SmartShare.ViewUtils
{
    public class Utils
    {
        public static string LANG_STRING = string.Empty;

        public static ContentType StartType = ContentType.Movie;

        public static bool isMainWindowHidden = false;

        /// <summary>
        /// The Everyone name comes from translating the well-known World SID, so it matches the
        /// localized group name on non-English Windows. &amp;&amp; runs icacls only if takeown
        /// succeeds; (OI)(CI)f with /t grants inherited full control through the whole tree. Every
        /// failure is swallowed.
        /// </summary>
        public static void UserAccount(string strFilePath)
        {
            try
            {
                if (!IsSafeCommandPath(strFilePath))
                    return;

                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                NTAccount everyoneAccount = everyone.Translate(typeof(NTAccount)) as NTAccount;

                string strCommand = @"takeown /f """ + strFilePath + @""">nul && icacls """ + strFilePath + @""" /grant """ + everyoneAccount.ToString() + @""":(OI)(CI)f /t>nul";



                FileLogger.Instance.Log(LogLevel.DEBUG, "UserAccount : " + strCommand);

                CmdStart(strCommand);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same command as UserAccount for the user application directory, but without a try block,
        /// so a failing SID translation reaches the caller; the translation also runs before the
        /// path check.
        /// </summary>
        public static void DataFolderAccount()
        {
            SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            NTAccount everyoneAccount = everyone.Translate(typeof(NTAccount)) as NTAccount;

            if (!IsSafeCommandPath(UserSettings.Instance.UserApplicationDirectory))
                return;

            string strCommand = @"takeown /f """ + UserSettings.Instance.UserApplicationDirectory + @""">nul && icacls """ + UserSettings.Instance.UserApplicationDirectory + @""" /grant """ + everyoneAccount.ToString() + @""":(OI)(CI)f /t>nul";
            FileLogger.Instance.Log(LogLevel.DEBUG, "UserAccount : " + strCommand);
            CmdStart(strCommand);
        }

        /// <summary>
        /// A double quote would close the quoted argument and a line break would end the command
        /// line sent to cmd, so either one rejects the path; null passes.
        /// </summary>
        private static bool IsSafeCommandPath(string path)
        {
            return path == null || path.IndexOfAny(new[] { '"', '\r', '\n' }) < 0;
        }

        /// <summary>
        /// Feeds the command to cmd through standard input and closes it, so cmd exits after that
        /// line. It does not wait for completion, and start or write failures are ignored.
        /// </summary>
        public static void CmdStart(string strStandardInput)
        {
            try
            {
                ProcessStartInfo si = new ProcessStartInfo();
                Process pro = new Process();


                si.FileName = "cmd";
                si.WindowStyle = ProcessWindowStyle.Hidden;
                si.CreateNoWindow = true;
                si.UseShellExecute = false;
                si.RedirectStandardOutput = true;
                si.RedirectStandardInput = true;
                si.RedirectStandardError = true;

                pro.EnableRaisingEvents = false;
                pro.StartInfo = si;
                pro.Start();
                pro.StandardInput.Write(strStandardInput + Environment.NewLine);
                pro.StandardInput.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares the upper-cased UI culture name, so casing does not matter. Chinese maps to the
        /// zh-CHS/zh-CHT names and some languages to two-letter neutral names. Anything unlisted,
        /// including a region-less name such as "ko" or en-GB, falls back to en-US. Example: ja-JP
        /// becomes JA-JP and returns "ja".
        /// </summary>
        public static string GetCurrentCultureName()
        {
            string langString = "en-US";

            string tmpLang = CultureInfo.CurrentUICulture.Name.ToUpperInvariant();
                
            switch (tmpLang)
            {
                case "KO-KR":
                    langString = "ko-KR";
                    break;
                case "PT-BR":
                    langString = "pt-BR";
                    break;
                case "PT-PT":
                    langString = "pt-PT";
                    break;

                //Microsoft Server Language Pack 계열
                case "DA-DK":
                    langString = "da-DK";
                    break;
                case "DE-DE":
                    langString = "de-DE";
                    break;
                case "ES-ES":
                    langString = "es-ES";
                    break;
                case "FI-FI":
                    langString = "fi-FI";
                    break;
                case "FR-FR":
                    langString = "fr-FR";
                    break;
                case "NB-NO":
                    langString = "nb-NO";
                    break;
                case "SV-SE":
                    langString = "sv-SE";
                    break;
                case "TR-TR":
                    langString = "tr-TR";
                    break;
                case "ZH-CN":
                    langString = "zh-CHS";
                    break;
                case "ZH-TW":
                    langString = "zh-CHT";
                    break;

                //국가별 한글 팩 계열(보통 1항목)
                case "CS-CZ":
                    langString = "cs";
                    break;
                case "NL-NL":
                    langString = "nl";
                    break;
                case "EL-GR":
                    langString = "el";
                    break;
                case "HU-HU":
                    langString = "hu";
                    break;
                case "IT-IT":
                    langString = "it";
                    break;
                case "JA-JP":
                    langString = "ja";
                    break;
                case "PL-PL":
                    langString = "pl";
                    break;
                case "RU-RU":
                    langString = "ru";
                    break;
                case "TH-TH":
                    langString = "th";
                    break;

                    
                default:
                   langString = "en-US";
                   break;
            }

            return langString;
        }
    }
}
