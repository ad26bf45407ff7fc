using System;
using System.Runtime.InteropServices;

namespace SmartShare.ViewUtils
{
    /// <summary>
    /// Argument of ShellExecuteEx. cbSize is set here; the callers fill in the rest. The callers
    /// declare ShellExecuteEx with the default (ANSI) character set, so the strings are ANSI too.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class SHELLEXECUTEINFO
    {
        public int cbSize = Marshal.SizeOf(typeof(SHELLEXECUTEINFO));
        public int fMask;
        public int hwnd;
        public string lpVerb;
        public string lpFile;
        public string lpParameters;
        public string lpDirectory;
        public int nShow;
        public IntPtr hInstApp;
        public IntPtr lpIDList;
        public string lpClass;
        public IntPtr hkeyClass;
        public int dwHotKey;
        public IntPtr hIcon;
        public IntPtr hProcess;
    }
}
