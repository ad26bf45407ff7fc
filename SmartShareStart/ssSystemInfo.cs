/*
 * Reports facts about the running system as short strings. These include language codes from the
 * current culture's LCID and short OS names such as "W7" or "XP-PRO". There are also BIOS and
 * model strings and an OS SKU number. Static helpers read Environment.OSVersion and the WMI
 * Win32_OperatingSystem class, and GetOSInfo caches its answer in _OS after the first successful
 * lookup. The instance method GetOSVersion calls GetVersionEx through P/Invoke. When the version
 * is 6.x it also calls GetProductInfo to add an edition suffix. GetBios and GetModel read single
 * properties from WMI classes. Most of these methods swallow failures and return empty or
 * placeholder strings, but getOSSKU lets exceptions through.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Globalization;

namespace SmartShareStart
{
	/// <summary>
	/// ssSystemInfo에 대한 요약 설명입니다.
	/// </summary>
	internal class ssSystemInfo
	{
		#region Win32 API 정의
        /// <summary>
        /// Mirrors the Win32 OSVERSIONINFOEX layout field by field, with ANSI strings to match the
        /// GetVersionExA entry point. dwOSVersionInfoSize must be set before the call so the API
        /// knows which of the two layouts it is filling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;        // 아래의 값을 설정
            public int dwMajorVersion;             // 주 버전정보
            public int dwMinorVersion;             // 부 버전정보
            public int dwBuildNumber;              // 빌드 번호
            public int dwPlatformId;               // 플렛폼 ID (Win98이하는 4, NT는 2)
            /// <summary>
            /// In ANSI marshaling this is stored inline as 128 single-byte characters. That inline
            /// storage is what makes the struct size work out to the constants below.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;            // 버전정보와 함께 반환되는 부가적인 문자열

            // OSVERSIONINFOEX를 위해서 추가된 부분
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// Five ints (20 bytes) plus the 128-byte string give 148 for the basic layout. Adding
        /// three shorts and two bytes (8 bytes) gives 156 for the extended layout.
        /// </summary>
        public const short OSVERSIONINFOEX_SIZE = 156;
        public const short OSVERSIONINFO_SIZE = 148;

        //
        // Platform
        //

        public const byte VER_PLATFORM_WIN32s = 0;
        /// <summary>
        /// These match the numeric values of System.PlatformID (Win32S, Win32Windows, Win32NT),
        /// which lets getOSPlatform compare a cast of Environment.OSVersion.Platform directly
        /// against them.
        /// </summary>
        public const byte VER_PLATFORM_WIN32_WINDOWS = 1;
        public const byte VER_PLATFORM_WIN32_NT = 2;

        //
        // ServicePack Mask
        //

        public const short VER_SUITE_PERSONAL = 0x0200;
        /// <summary>
        /// These are bit masks tested against wSuiteMask. Only the personal bit is checked in
        /// GetOSVersion, to tell XP Home from XP Pro.
        /// </summary>
        public const short VER_SUITE_DATACENTER = 0x0080;
        public const short VER_SUITE_ENTERPRISE = 0x0002;
        public const short VER_SUITE_BLADE = 0x0400;

        // OS Product Type
        public const uint PRODUCT_STARTER = 11;
        /// <summary>
        /// These are product type codes compared against the value GetProductInfo returns. Each
        /// edition has a base code plus separate _E and _N variants, and each code maps to its own
        /// suffix in GetOSVersion.
        /// </summary>
        public const uint PRODUCT_STARTER_E = 66;
        public const uint PRODUCT_STARTER_N = 47;

        public const uint PRODUCT_BUSINESS = 6;
        public const uint PRODUCT_BUSINESS_N = 16;

        public const uint PRODUCT_HOME_BASIC = 2;
        public const uint PRODUCT_HOME_BASIC_E = 67;
        public const uint PRODUCT_HOME_BASIC_N = 5;

        public const uint PRODUCT_HOME_PREMIUM = 3;
        public const uint PRODUCT_HOME_PREMIUM_E = 68;
        public const uint PRODUCT_HOME_PREMIUM_N = 26;

        public const uint PRODUCT_PROFESSIONAL = 48;
        public const uint PRODUCT_PROFESSIONAL_E = 69;
        public const uint PRODUCT_PROFESSIONAL_N = 49;

        public const uint PRODUCT_ULTIMATE = 1;
        public const uint PRODUCT_ULTIMATE_E = 71;
        public const uint PRODUCT_ULTIMATE_N = 28;

        public const uint PRODUCT_ENTERPRISE = 4;
        public const uint PRODUCT_ENTERPRISE_E = 70;
        public const uint PRODUCT_ENTERPRISE_N = 27;

        /// <summary>
        /// The starting value for the GetProductInfo out parameter before the call.
        /// </summary>
        public const uint PRODUCT_UNDEFINED = 0;

        //
        // DLL Import
        //
        [DllImport("kernel32.dll", EntryPoint = "GetVersionExA")]
        public static extern int GetVersionEx(ref OSVERSIONINFOEX o);

        /// <summary>
        /// Returns true and sets the product type for the given OS and service pack version.
        /// GetOSVersion calls it only when the major version is 6.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool GetProductInfo(
            int dwOSMajorVersion,
            int dwOSMinorVersion,
            int dwSpMajorVersion,
            int dwSpMinorVersion,
            out UInt32 pdwReturnedProductType
            );

        #endregion

        #region 정적 메서드

        /// <summary>
        /// 현재 윈도우에 설치된 언어를 반환합니다.
        /// </summary>
        /// <returns>설치언어를 반환</returns>
        static public string GetSysLang()
        {
            // Uses CurrentCulture, the formatting culture, while GetUserLang uses
            // CurrentUICulture. The two can differ on the same machine.
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            // For en-US the LCID is 0x0409. Masking to the low 10 bits leaves 9, and GetLang turns
            // that into "Eng".
            int primaryLangID = PRIMARYLANGID(cultureInfo.LCID);
            return GetLang(primaryLangID);
        }

        /// <summary>
        /// 현재유저의 UI언어정보를 확인합니다.
        /// </summary>
        /// <returns>유저 UI언어 정보 반환</returns>
        static public string GetUserLang()
        {
            CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
            int primaryLangID = PRIMARYLANGID(cultureInfo.LCID);
            return GetLang(primaryLangID);
        }


        static public int MAKELANGID(int primary, int sub)
        {
            // Packs the sublanguage into bits 10-15 above the 10-bit primary ID. For example,
            // primary 9 and sub 1 give (1 << 10) | 9 = 0x0409.
            return (ushort)sub << 10 | (ushort)primary;
        }

        static public int PRIMARYLANGID(int lcid)
        {
            // The ushort cast drops the sort bits above bit 15, and & 0x3ff keeps bits 0-9. For
            // example, 0x0412 gives 0x12 (18), which GetLang maps to "Kor".
            return (ushort)lcid & 0x3ff;
        }

        static public int SUBLANGID(int lcid)
        {
            // Shifts out the 10 primary-language bits after dropping everything above bit 15. For
            // example, 0x0409 gives 1.
            return (ushort)lcid >> 10;
        }

        /// <summary>
        /// ID값으로 설치언어코드를 반환합니다.
        /// </summary>
        /// <param name="keyValue">ID</param>
        /// <returns>반환된 언어코드</returns>
        static public string GetLang(int keyValue)
        {
            string strLang = string.Empty;

            // Maps primary language IDs to three-letter codes. Any ID not listed, including 0,
            // falls through to the same "Eng" that 9 produces, so the result is never empty.
            switch (keyValue)
            {
                case 9:
                    strLang = "Eng";
                    break;
                case 18:
                    strLang = "Kor";
                    break;
                case 22:
                    strLang = "Brz";
                    break;
                case 6:
                    strLang = "Dan";
                    break;
                case 7:
                    strLang = "Deu";
                    break;
                case 10:
                    strLang = "Esn";
                    break;
                case 11:
                    strLang = "Fin";
                    break;
                case 12:
                    strLang = "Fra";
                    break;
                case 20:
                    strLang = "Nor";
                    break;
                case 29:
                    strLang = "Sve";
                    break;
                case 31:
                    strLang = "Trk";
                    break;
                case 16:
                    strLang = "Ita";
                    break;
                default:
                    strLang = "Eng";
                    break;
            }

            return strLang;
        }

        /// <summary>
        /// Caches GetOSInfo's answer. Once it holds a non-blank value, later calls return it
        /// without querying WMI or Environment again.
        /// </summary>
        private static string _OS = string.Empty;
        public static string GetOSInfo()
        {
            if (string.IsNullOrWhiteSpace(_OS))
            {
                // This branch runs only when OSCurrentVersion returns blank. In that case the
                // answer comes from Environment.OSVersion's numeric fields.
                if (string.IsNullOrWhiteSpace(OSCurrentVersion()))
                {
                    if (Environment.OSVersion.Version.Major == 5)
                    {
                        _OS = "XP";
                    }
                    else if (Environment.OSVersion.Version.Major == 6)
                    {
                        // Version 6 with a minor version outside 0-3 leaves _OS empty. That case
                        // returns an empty string, and the next call tries the lookup again.
                        if (Environment.OSVersion.Version.Minor == 0)
                        {
                            _OS = "VISTA";
                        }
                        else if (Environment.OSVersion.Version.Minor == 1)
                        {
                            _OS = "W7";
                        }
                        else if (Environment.OSVersion.Version.Minor == 2)
                        {
                            _OS = "W8";
                        }
                        else if (Environment.OSVersion.Version.Minor == 3)
                        {
                            _OS = "W81";
                        }
                    }
                    else if (Environment.OSVersion.Version.Major == 10)
                    {
                        _OS = "W10";
                    }
                    else
                    {
                        _OS = "UNKNOWN_" + Environment.OSVersion.VersionString;
                    }
                }
                else
                {
                    // Calls OSCurrentVersion again, which runs a second WMI query instead of
                    // reusing the result from the check above.
                    string osversion = OSCurrentVersion();
                    // Matching works on string prefixes. "6.1.7601" gives "W7" and "10.0.19045"
                    // gives "W10". Anything unmatched is stored as "UNKNOWN_" plus the raw string,
                    // so this branch always fills the cache.
                    if (osversion.StartsWith("5."))
                    {
                        _OS = "XP";
                    }
                    else if (osversion.StartsWith("6.0"))
                    {
                        _OS = "VISTA";
                    }
                    else if (osversion.StartsWith("6.1"))
                    {
                        _OS = "W7";
                    }
                    else if (osversion.StartsWith("6.2"))
                    {
                        _OS = "W8";
                    }
                    else if (osversion.StartsWith("6.3"))
                    {
                        _OS = "W81";
                    }
                    else if (osversion.StartsWith("10."))
                    {
                        _OS = "W10";
                    }
                    else
                    {
                        _OS = "UNKNOWN_" + osversion;
                    }
                }                
            }            

            return _OS;
        }

        public static string OSCurrentVersion()
        {
            string ver = string.Empty;
            // 이 방법은 GetOSInfo()와 OS 버젼(WindowsFamily Build)이 다르게 출력됩니다.
            try
            {
                // WMI returns the Version property as a dotted string. If there are several
                // instances, the last one wins, and any query failure is swallowed so the fallback
                // below can run.
                ManagementObjectSearcher obj = new ManagementObjectSearcher("SELECT *FROM Win32_OperatingSystem"); // 윈도우 운영체제의 정보
                foreach (ManagementObject objResult in obj.Get())
                {
                    ver = objResult["Version"].ToString(); // OS정보모음에서 <버전>을 선택
                }
            }
            catch { }

            try
            {
                if (string.IsNullOrWhiteSpace(ver))
                {
                    // Used only when WMI gave nothing. Version.ToString gives four parts, for
                    // example "6.2.9200.0".
                    ver = System.Environment.OSVersion.Version.ToString();
                }
            }
            catch { }

            return ver;   //버전
        }

        public static int getOSSKU()
        {
            // Unlike the other WMI readers, this method catches nothing. A failed query or a null
            // property throws. If no instances come back, strSKU stays "" and int.Parse throws a
            // FormatException.
            ManagementObjectSearcher winrmobj = new ManagementObjectSearcher("select * from win32_operatingsystem");

            int intSKU = 0;
            string strSKU = "";
            foreach (ManagementObject objResult in winrmobj.Get())
            {
                strSKU = objResult["operatingsystemsku"].ToString();
            }
            intSKU = int.Parse(strSKU);


            return intSKU;
        }

        public static string getOSPlatform()
        {
            string strOSPlatform = "";
            int intMajorVersion;
            int intMinorVersion;
            System.OperatingSystem OS = System.Environment.OSVersion;

            try
            {
                intMajorVersion = OS.Version.Major;
                intMinorVersion = OS.Version.Minor;

                // The platform enum is cast to short so it can match the byte constants above.
                // Platforms other than 0-2 fall through and return an empty string.
                switch ((short)OS.Platform)
                {
                    case ssSystemInfo.VER_PLATFORM_WIN32s:
                        strOSPlatform = "Windows " + intMajorVersion.ToString() + "." + intMinorVersion.ToString();
                        break;
                    case ssSystemInfo.VER_PLATFORM_WIN32_WINDOWS:
                        // The 9x family is told apart only by minor version: 10 is 98, 90 is ME,
                        // and every other value is reported as 95.
                        if (intMinorVersion == 10)
                        {
                            strOSPlatform = "Windows 98";
                        }
                        else if (intMinorVersion == 90)
                        {
                            strOSPlatform = "Windows ME";
                        }
                        else
                        {
                            strOSPlatform = "Windows 95";
                        }
                        break;
                    case ssSystemInfo.VER_PLATFORM_WIN32_NT:
                        switch (intMajorVersion)
                        {
                            case 5:
                                if (intMinorVersion == 0)
                                {
                                    strOSPlatform = "Windows 2000";
                                }
                                else if (intMinorVersion == 1)
                                {
                                    strOSPlatform = "Windows XP";
                                }
                                else if (intMinorVersion >= 2)
                                {
                                    strOSPlatform = "Windows XP64";
                                }
                                break;
                            case 6:
                                // This is the default for major version 6. Minor 0 and any minor
                                // above 2, such as 6.3, stay "Windows VS". Major versions other
                                // than 5 and 6, such as 10, leave the result empty.
                                strOSPlatform = "Windows VS";
                                if (intMinorVersion == 1)
                                {
                                    strOSPlatform = "Windows 7";
                                }
                                else if (intMinorVersion == 2)
                                {
                                    strOSPlatform = "Windows 8";
                                }
                                break;
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception while reading the version gives an empty string, the same as an
                // unrecognized platform.
                strOSPlatform = "";
            }

            return strOSPlatform;
        }

        #endregion

        #region 인스턴스 메서드

        //
        // 인스턴스 메서드
        //
        public string GetOSVersion()
        {
            string result = string.Empty;

            OSVERSIONINFOEX osActiveInfo = new OSVERSIONINFOEX();
            // The extended size is tried first. If the call fails (returns 0), it is retried with
            // the basic size. That retry fills only the basic fields, so the service pack and
            // suite fields keep their default zeros. The retry's own result is not checked.
            osActiveInfo.dwOSVersionInfoSize = ssSystemInfo.OSVERSIONINFOEX_SIZE;

            int rtn = ssSystemInfo.GetVersionEx(ref osActiveInfo);
            if (rtn == 0)
            {
                osActiveInfo.dwOSVersionInfoSize = ssSystemInfo.OSVERSIONINFO_SIZE;
                ssSystemInfo.GetVersionEx(ref osActiveInfo);
            }

            string OsVer = "Unknow Windows";
            // Only the NT platform is decoded. Every other platform, and NT versions such as 5.0
            // or 6.3, keep "Unknow Windows" as the base name.
            switch (osActiveInfo.dwPlatformId)
            {
                case ssSystemInfo.VER_PLATFORM_WIN32_NT: // VER_PLATFORM_WIN32_NT
                    if (osActiveInfo.dwMajorVersion == 5) // XP 이상
                    {

                        if (osActiveInfo.dwMinorVersion != 0)
                        {
                            OsVer = "XP";

                            // The personal bit in the suite mask marks Home. Every other 5.x NT
                            // system with a non-zero minor version is labelled PRO.
                            if ((osActiveInfo.wSuiteMask & ssSystemInfo.VER_SUITE_PERSONAL) == ssSystemInfo.VER_SUITE_PERSONAL)
                            {
                                OsVer += "-HOME";
                            }
                            else
                            {
                                OsVer += "-PRO";
                            }
                        }
                    }
                    else if (osActiveInfo.dwMajorVersion == 6) // Vista 이상
                    {
                        switch (osActiveInfo.dwMinorVersion)
                        {
                            case 0:
                                OsVer = "VS";
                                break;
                            case 1:
                                OsVer = "W7";
                                break;
                            case 2:
                                OsVer = "W8";
                                break;
                        }

                        UInt32 dwOSProductType = ssSystemInfo.PRODUCT_UNDEFINED;
                        // Passes the service pack numbers along with the OS version. If the call
                        // returns false, no edition suffix is added. Unmatched product codes
                        // append "Unknown " without a leading hyphen.
                        if (ssSystemInfo.GetProductInfo(osActiveInfo.dwMajorVersion, osActiveInfo.dwMinorVersion, osActiveInfo.wServicePackMajor, osActiveInfo.wServicePackMinor, out dwOSProductType))
                        {
                            switch (dwOSProductType)
                            {
                                case ssSystemInfo.PRODUCT_STARTER:
                                    OsVer += "-STA";
                                    break;
                                case ssSystemInfo.PRODUCT_STARTER_E:
                                    OsVer += "-STA_E";
                                    break;
                                case ssSystemInfo.PRODUCT_STARTER_N:
                                    OsVer += "-STA_N";
                                    break;
                                case ssSystemInfo.PRODUCT_BUSINESS:
                                    OsVer += "-BUS";
                                    break;
                                case ssSystemInfo.PRODUCT_BUSINESS_N:
                                    OsVer += "-BUS_N";
                                    break;
                                case ssSystemInfo.PRODUCT_HOME_BASIC:
                                    OsVer += "-HOMB";
                                    break;
                                case ssSystemInfo.PRODUCT_HOME_BASIC_E:
                                    OsVer += "-HOMB_E";
                                    break;
                                case ssSystemInfo.PRODUCT_HOME_BASIC_N:
                                    OsVer += "-HOMB_N";
                                    break;
                                case ssSystemInfo.PRODUCT_HOME_PREMIUM:
                                    OsVer += "-HOMP";
                                    break;
                                case ssSystemInfo.PRODUCT_HOME_PREMIUM_E:
                                    OsVer += "-HOMP_E";
                                    break;
                                case ssSystemInfo.PRODUCT_HOME_PREMIUM_N:
                                    OsVer += "-HOMP_N";
                                    break;
                                case ssSystemInfo.PRODUCT_PROFESSIONAL:
                                    OsVer += "-PRO";
                                    break;
                                case ssSystemInfo.PRODUCT_PROFESSIONAL_E:
                                    OsVer += "-PRO_E";
                                    break;
                                case ssSystemInfo.PRODUCT_PROFESSIONAL_N:
                                    OsVer += "-PRO_N";
                                    break;
                                case ssSystemInfo.PRODUCT_ULTIMATE:
                                    OsVer += "-ULT";
                                    break;
                                case ssSystemInfo.PRODUCT_ULTIMATE_E:
                                    OsVer += "-ULT_E";
                                    break;
                                case ssSystemInfo.PRODUCT_ULTIMATE_N:
                                    OsVer += "-ULT_N";
                                    break;
                                case ssSystemInfo.PRODUCT_ENTERPRISE:
                                    OsVer += "-ENT";
                                    break;
                                case ssSystemInfo.PRODUCT_ENTERPRISE_E:
                                    OsVer += "-ENT_E";
                                    break;
                                case ssSystemInfo.PRODUCT_ENTERPRISE_N:
                                    OsVer += "-ENT_N";
                                    break;
                                default:
                                    OsVer += "Unknown ";
                                    break;
                            }
                        }
                    }

                    break;

            }

            // The service pack major number is always appended. For example, version 6.1 with
            // product code 1 and service pack 1 gives "W7-ULT-SP1".
            result = OsVer + "-SP" + osActiveInfo.wServicePackMajor;

            return result;
        }

        /// <summary>
        /// BIOS Version을 반환합니다. (SystemBiosMajorVersion, SystemBiosMinorVersion)
        /// </summary>
        /// <returns></returns>
        public string GetBios()
        {
            string result = string.Empty;
            try
            {
                // Reads SMBIOSBIOSVersion from Win32_BIOS. With several instances the last one
                // wins. Any failure, including a null property, leaves an empty string.
                ManagementClass managementClass = new ManagementClass("Win32_BIOS");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    result = managementObject["SMBIOSBIOSVersion"].ToString();
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// 제조업체가 시스템에 부여한 기종이나 모델 일련번호를 반환합니다.
        /// </summary>
        /// <returns></returns>
        public string GetModel()
        {
            string result = string.Empty;
            try
            {
                // Reads Model from Win32_ComputerSystem, keeping the last instance's value. Errors
                // are swallowed and return an empty string.
                ManagementClass managementClass = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    result = managementObject["Model"].ToString();
                }
            }
            catch
            {
            }

            return result;
        }

        #endregion	// 인스턴스 메서드
    }
}
