/*
 * Builds a short Windows version code from GetVersionEx, adding the edition through GetProductInfo
 * only for major version 6. Each public method calls Info afresh, so nothing is cached between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// The OS short code, built as ssSystemInfo.GetOSVersion of the clean-up and start programs
    /// builds it: version, edition and service pack, e.g. "XP-PRO-SP3" or "W7-ULT-SP1".
    /// </summary>
    class csCommon
    {
        /// <summary>
        /// Sequential layout keeps the native field order; with the ANSI entry point, szCSDVersion
        /// is an inline block of 128 one-byte characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor, wServicePackMinor, wSuiteMask;
            public byte wProductType, wReserved;
        }

        [DllImport("kernel32.dll", EntryPoint = "GetVersionExA")]
        private static extern int GetVersionEx(ref OSVERSIONINFOEX o);

        [DllImport("kernel32.dll")]
        private static extern bool GetProductInfo(int major, int minor, int spMajor, int spMinor, out uint productType);

        // Product types (the E and N variants of an edition share its code).
        private static readonly Dictionary<uint, string> editions = new Dictionary<uint, string>
        {
            { 0x0B, "-STA" }, { 0x42, "-STA" }, { 0x2F, "-STA" }, { 0x06, "-BUS" }, { 0x10, "-BUS" },
            { 0x02, "-HOMB" }, { 0x43, "-HOMB" }, { 0x05, "-HOMB" }, { 0x03, "-HOMP" }, { 0x44, "-HOMP" }, { 0x1A, "-HOMP" },
            { 0x30, "-PRO" }, { 0x45, "-PRO" }, { 0x31, "-PRO" }, { 0x01, "-ULT" }, { 0x47, "-ULT" }, { 0x1C, "-ULT" },
            { 0x04, "-ENT" }, { 0x46, "-ENT" }, { 0x1B, "-ENT" }
        };

        private OSVERSIONINFOEX Info()
        {
            OSVERSIONINFOEX osInfo = new OSVERSIONINFOEX();
            // The API reads the size field first. If the call with 156 fails, it is retried with
            // 148, and whatever that second call fills in is returned.
            osInfo.dwOSVersionInfoSize = 156;
            if (GetVersionEx(ref osInfo) == 0)
            {
                // The second result is not checked. If it also fails, the fields stay zero and
                // GetOSVersion yields "Unknow Windows-SP0".
                osInfo.dwOSVersionInfoSize = 148;
                GetVersionEx(ref osInfo);
            }
            return osInfo;
        }

        public string GetOSVersion()
        {
            OSVERSIONINFOEX osInfo = Info();
            string verStr = "Unknow Windows";
            if (osInfo.dwPlatformId == 2 && osInfo.dwMajorVersion == 5 && osInfo.dwMinorVersion != 0)
            {
                // The 0x200 suite bit picks HOME. Any other 5.x with a non-zero minor version
                // reads as PRO.
                verStr = "XP" + ((osInfo.wSuiteMask & 0x200) == 0x200 ? "-HOME" : "-PRO");
            }
            else if (osInfo.dwPlatformId == 2 && osInfo.dwMajorVersion == 6)
            {
                string[] names = { "VS", "W7", "W8" };
                // Minor 0, 1 and 2 index the names. Minor 3 or higher keeps "Unknow Windows" and
                // still gets an edition appended.
                if (osInfo.dwMinorVersion < names.Length)
                    verStr = names[osInfo.dwMinorVersion];
                uint productType;
                if (GetProductInfo(osInfo.dwMajorVersion, osInfo.dwMinorVersion, osInfo.wServicePackMajor, osInfo.wServicePackMinor, out productType))
                {
                    string edition;
                    // Example: 6.1 with product type 0x01 and service pack 1 gives "W7" + "-ULT" +
                    // "-SP1". An unlisted type appends "Unknown " with its space.
                    verStr += editions.TryGetValue(productType, out edition) ? edition : "Unknown ";
                }
            }
            return verStr + "-SP" + osInfo.wServicePackMajor;
        }

        public int GetPlatform()
        {
            // Each getter calls GetVersionEx again.
            return Info().dwPlatformId;
        }

        public int GetMajor()
        {
            return Info().dwMajorVersion;
        }

        public int GetMinor()
        {
            return Info().dwMinorVersion;
        }
    }
}
