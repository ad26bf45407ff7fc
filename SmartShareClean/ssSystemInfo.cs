/*
 * Reports the current language and Windows edition as short strings by calling kernel32 through
 * P/Invoke. The language helpers reduce the culture's LCID to its primary language number with
 * PRIMARYLANGID, then map that number through GetLang's table of three-letter codes, with English
 * as the fallback. GetOSInfo and GetOSVersion each fill an OSVERSIONINFOEX with GetVersionEx,
 * retrying with the shorter size when the first call fails. Each then picks a name from the
 * platform, major and minor versions, and for major version 6 appends an edition found through
 * GetProductInfo. GetOSInfo yields a spelled-out name followed by the service-pack text, while
 * GetOSVersion yields a compact hyphenated code ending in the service-pack number; no state is
 * kept between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace SmartShareClean
{
    /// <summary>
    /// Every member is static except GetOSVersion, which is an instance method, so that one call
    /// needs an ssSystemInfo object.
    /// </summary>
    class ssSystemInfo
    {
        /// <summary>
        /// Managed mirror of the block GetVersionEx fills. Fields keep declaration order
        /// (sequential layout, the default for a C# struct), and szCSDVersion is an inline
        /// 128-character buffer that takes 128 bytes under the ANSI entry point. Summing gives 5×4
        /// + 128 = 148 bytes through szCSDVersion, and 148 + 3×2 + 2×1 = 156 for the whole struct,
        /// matching the two size constants below.
        /// </summary>
        public struct OSVERSIONINFOEX
        {
            /// <summary>
            /// Must be set to one of the two size constants before each GetVersionEx call; the API
            /// reads it to learn which layout it was given.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            /// <summary>
            /// These trailing fields are filled only when the extended layout is accepted. After
            /// the fallback to the 148-byte size they keep what the struct held before the call,
            /// which is zero for a freshly created struct.
            /// </summary>
            public short wServicePackMajor;
            public short wServicePackMinor;
            /// <summary>
            /// Bit flags tested against the VER_SUITE_ constants; GetOSVersion uses
            /// VER_SUITE_PERSONAL to split XP into -HOME and -PRO.
            /// </summary>
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// Size of the full extended struct as laid out above, used for the first GetVersionEx
        /// attempt; the smaller size covers only the fields through szCSDVersion.
        /// </summary>
        public const short OSVERSIONINFOEX_SIZE = 156;
        public const short OSVERSIONINFO_SIZE = 148;
        /// <summary>
        /// Compared against dwPlatformId; only the NT value selects a branch in either OS method,
        /// so the other two end in the default text.
        /// </summary>
        public const byte VER_PLATFORM_WIN32s = 0;
        public const byte VER_PLATFORM_WIN32_WINDOWS = 1;
        public const byte VER_PLATFORM_WIN32_NT = 2;
        public const short VER_SUITE_PERSONAL = 0x00000200;
        public const short VER_SUITE_DATACENTER = 0x00000080;
        public const short VER_SUITE_ENTERPRISE = 0x00000002;
        public const short VER_SUITE_BLADE = 0x00000400;
        /// <summary>
        /// Edition codes returned through GetProductInfo's out parameter. GetOSVersion maps each E
        /// and N variant to the same short suffix as its base edition, while GetOSInfo spells out
        /// the letter.
        /// </summary>
        public const uint PRODUCT_STARTER = 0x0000000B;
        public const uint PRODUCT_STARTER_E = 0x00000042;
        public const uint PRODUCT_STARTER_N = 0x0000002F;
        public const uint PRODUCT_BUSINESS = 0x00000006;
        public const uint PRODUCT_BUSINESS_N = 0x00000010;
        public const uint PRODUCT_HOME_BASIC = 0x00000002;
        public const uint PRODUCT_HOME_BASIC_E = 0x00000043;
        public const uint PRODUCT_HOME_BASIC_N = 0x00000005;
        public const uint PRODUCT_HOME_PREMIUM = 0x00000003;
        public const uint PRODUCT_HOME_PREMIUM_E = 0x00000044;
        public const uint PRODUCT_HOME_PREMIUM_N = 0x0000001A;
        public const uint PRODUCT_PROFESSIONAL = 0x00000030;
        public const uint PRODUCT_PROFESSIONAL_E = 0x00000045;
        public const uint PRODUCT_PROFESSIONAL_N = 0x00000031;
        public const uint PRODUCT_ULTIMATE = 0x00000001;
        public const uint PRODUCT_ULTIMATE_E = 0x00000047;
        public const uint PRODUCT_ULTIMATE_N = 0x0000001C;
        public const uint PRODUCT_ENTERPRISE = 0x00000004;
        public const uint PRODUCT_ENTERPRISE_E = 0x00000046;
        public const uint PRODUCT_ENTERPRISE_N = 0x0000001B;
        public const uint PRODUCT_UNDEFINED = 0x00000000;

        /// <summary>
        /// Binds to the ANSI entry point, so szCSDVersion is marshaled as single-byte characters.
        /// The call returns nonzero on success and zero on failure, which is what the callers test.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVersionExA")]
        public static extern int GetVersionEx(ref OSVERSIONINFOEX o);

        /// <summary>
        /// Takes the OS and service-pack version numbers and reports the edition through the out
        /// parameter. The callers pass the short service-pack fields, which widen to int. A false
        /// result leaves the name without an edition part.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProductInfo")]
        public static extern bool GetProductInfo(
            int dwOSMajorVersion,
            int dwOSMinorVersion,
            int dwSpMajorVersion,
            int dwSpMinorVersion,
            out uint pdwReturnedProductType
            );

        /// <summary>
        /// Uses CurrentCulture, the thread's formatting culture, so the result can differ from
        /// GetUserLang when the regional format and the UI language differ.
        /// </summary>
        public static String GetSysLang()
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            int langId = PRIMARYLANGID(ci.LCID);
            return GetLang(langId);
        }

        /// <summary>
        /// Same lookup as GetSysLang, but driven by CurrentUICulture.
        /// </summary>
        public static String GetUserLang()
        {
            CultureInfo ci = CultureInfo.CurrentUICulture;
            int langId = PRIMARYLANGID(ci.LCID);
            return GetLang(langId);
        }

        /// <summary>
        /// Packs a LANGID with the sublanguage shifted above the ten low bits that hold the primary
        /// language. For example, MAKELANGID(18, 1) = (1 &lt;&lt; 10) | 18 = 1042, which is 0x412.
        /// </summary>
        public static int MAKELANGID(int primary, int sub)
        {
            return (((ushort)(sub)) << 10) | ((ushort)(primary));
        }

        /// <summary>
        /// Casting to ushort keeps only the low 16 bits of the LCID, and masking with 0x3FF then
        /// keeps the ten primary-language bits. Tracing 0x0412 gives 0x0412 &amp; 0x3FF = 0x012 =
        /// 18, which GetLang turns into "Kor".
        /// </summary>
        public static int PRIMARYLANGID(int lcid)
        {
            return ((ushort)(lcid)) & 0x3ff;
        }

        /// <summary>
        /// Drops the ten primary bits of the low 16, the counterpart of the packing in MAKELANGID,
        /// so 0x0412 &gt;&gt; 10 = 1. No other method here calls it.
        /// </summary>
        public static int SUBLANGID(int lcid)
        {
            return ((ushort)(lcid) >> 10);
        }

        /// <summary>
        /// Maps a primary-language number to a three-letter code. Only the listed numbers get their
        /// own code; every other value, including zero and negatives, falls through to "Eng", so
        /// the result is never empty.
        /// </summary>
        public static String GetLang(int keyValue)
        {
            String retVal = String.Empty;
            switch (keyValue)
            {
                case 9:
                    retVal = "Eng";
                    break;
                case 18:
                    retVal = "Kor";
                    break;
                case 22:
                    retVal = "Brz";
                    break;
                case 6:
                    retVal = "Dan";
                    break;
                case 7:
                    retVal = "Deu";
                    break;
                case 10:
                    retVal = "Esn";
                    break;
                case 11:
                    retVal = "Fin";
                    break;
                case 12:
                    retVal = "Fra";
                    break;
                case 20:
                    retVal = "Nor";
                    break;
                case 29:
                    retVal = "Sve";
                    break;
                case 31:
                    retVal = "Trk";
                    break;
                case 16:
                    retVal = "Ita";
                    break;
                default://Use English
                    retVal = "Eng";
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Builds a readable name such as "Windows 7 Ultimate " and appends szCSDVersion to it,
        /// even when that text is empty.
        /// </summary>
        public static String GetOSInfo()
        {
            String retVal = String.Empty;

            OSVERSIONINFOEX osInfo = new OSVERSIONINFOEX();
            // The 156-byte extended layout is tried first so that the suite mask, product type and
            // service-pack numbers get filled.
            osInfo.dwOSVersionInfoSize = OSVERSIONINFOEX_SIZE;
            int success = GetVersionEx(ref osInfo);
            if (success == 0)//if first call fails, make info less
            {
                // Falls back to the 148-byte basic layout. This second call's result is not
                // checked; if both calls fail, dwPlatformId stays 0, no case below matches, and
                // the default text is returned.
                osInfo.dwOSVersionInfoSize = OSVERSIONINFO_SIZE;
                GetVersionEx(ref osInfo);
            }

            // Kept for non-NT platforms, NT major versions other than 6, and minor versions other
            // than 0 or 1.
            String verStr = "Unknow Windows";
            uint productType;
            switch (osInfo.dwPlatformId)
            {
                case VER_PLATFORM_WIN32_NT:   // Vista or Win7
                    // Only major version 6 is named here. For minor versions above 1 the default
                    // text stays, but an edition is still appended after it.
                    if (osInfo.dwMajorVersion == 6)
                    {
                        switch (osInfo.dwMinorVersion)
                        {
                            case 0:
                                verStr = "Windows Vista ";
                                break;
                            case 1:
                                verStr = "Windows 7 ";
                                break;
                        }
                        productType = PRODUCT_UNDEFINED;
                        // The service-pack numbers come from the extended fields, so after the
                        // basic-layout fallback they are passed as zero.
                        if (GetProductInfo(
                           osInfo.dwMajorVersion,
                           osInfo.dwMinorVersion,
                           osInfo.wServicePackMajor,
                           osInfo.wServicePackMinor,
                           out productType
                        ))
                        {
                            // An unlisted edition code appends "Unknown " rather than leaving the
                            // edition out; a false return from GetProductInfo appends nothing.
                            switch (productType)
                            {
                                case PRODUCT_STARTER:
                                    verStr += "Starter ";
                                    break;
                                case PRODUCT_STARTER_E:
                                    verStr += "Starter E ";
                                    break;
                                case PRODUCT_STARTER_N:
                                    verStr += "Starter N ";
                                    break;
                                case PRODUCT_BUSINESS:
                                    verStr += "Business ";
                                    break;
                                case PRODUCT_BUSINESS_N:
                                    verStr += "Business N";
                                    break;
                                case PRODUCT_HOME_BASIC:
                                    verStr += "Home Basic ";
                                    break;
                                case PRODUCT_HOME_BASIC_E:
                                    verStr += "Home Basic E ";
                                    break;
                                case PRODUCT_HOME_BASIC_N:
                                    verStr += "Home Basic N ";
                                    break;
                                case PRODUCT_HOME_PREMIUM:
                                    verStr += "Home Premium ";
                                    break;
                                case PRODUCT_HOME_PREMIUM_E:
                                    verStr += "Home Premium E ";
                                    break;
                                case PRODUCT_HOME_PREMIUM_N:
                                    verStr += "Home Premium N ";
                                    break;
                                case PRODUCT_PROFESSIONAL:
                                    verStr += "Professional ";
                                    break;
                                case PRODUCT_PROFESSIONAL_E:
                                    verStr += "Professional E ";
                                    break;
                                case PRODUCT_PROFESSIONAL_N:
                                    verStr += "Professional N ";
                                    break;
                                case PRODUCT_ULTIMATE:
                                    verStr += "Ultimate ";
                                    break;
                                case PRODUCT_ULTIMATE_E:
                                    verStr += "Ultimate E ";
                                    break;
                                case PRODUCT_ULTIMATE_N:
                                    verStr += "Ultimate N ";
                                    break;
                                case PRODUCT_ENTERPRISE:
                                    verStr += "Enterprise ";
                                    break;
                                case PRODUCT_ENTERPRISE_E:
                                    verStr += "Enterprise E ";
                                    break;
                                case PRODUCT_ENTERPRISE_N:
                                    verStr += "Enterprise N ";
                                    break;
                                default:
                                    verStr += "Unknown ";
                                    break;
                            }
                        }
                    }
                    break;
            }

            // Joined without a separator, so the space at the end of most edition strings is what
            // separates the edition from the service-pack text.
            retVal = verStr + osInfo.szCSDVersion;
            return retVal;
        }

        /// <summary>
        /// Produces a compact code made of a base name, an optional edition suffix, then "-SP" and
        /// the service-pack major number. For NT 6.1 with PRODUCT_ULTIMATE and service pack 1 this
        /// traces to "W7" + "-ULT" + "-SP" + 1 = "W7-ULT-SP1". Unlike GetOSInfo, it also recognises
        /// major version 5 and minor version 2 under major 6.
        /// </summary>
        public String GetOSVersion()
        {
            String retVal = String.Empty;

            OSVERSIONINFOEX osInfo = new OSVERSIONINFOEX();
            // Uses the same extended-then-basic fetch as GetOSInfo, with the same unchecked second
            // call.
            osInfo.dwOSVersionInfoSize = OSVERSIONINFOEX_SIZE;
            int success = GetVersionEx(ref osInfo);
            if (success == 0)//if first call fails, make info less
            {
                osInfo.dwOSVersionInfoSize = OSVERSIONINFO_SIZE;
                GetVersionEx(ref osInfo);
            }

            String verStr = "Unknow Windows";
            uint productType;
            switch (osInfo.dwPlatformId)
            {
                case VER_PLATFORM_WIN32_NT:
                    switch (osInfo.dwMajorVersion)
                    {
                        // For major version 5, minor 0 keeps the default text and any other minor
                        // is reported as XP.
                        case 5:
                            switch (osInfo.dwMinorVersion)
                            {
                                case 0:
                                    break;
                                default:
                                    verStr = "XP";
                                    // The suite mask is filled only by the extended layout. After
                                    // the fallback it is zero, so this test fails and the result
                                    // reads "XP-PRO".
                                    if ((osInfo.wSuiteMask & VER_SUITE_PERSONAL) == VER_SUITE_PERSONAL)
                                    {
                                        verStr += "-HOME";
                                    }
                                    else
                                    {
                                        verStr += "-PRO";
                                    }
                                    break;
                            }
                            break;
                        // Minors 0, 1 and 2 become VS, W7 and W8. Other minors keep the default
                        // text, and the edition suffix is still added after it.
                        case 6:
                            switch (osInfo.dwMinorVersion)
                            {
                                case 0:
                                    verStr = "VS";
                                    break;
                                case 1:
                                    verStr = "W7";
                                    break;
                                case 2:
                                    verStr = "W8";
                                    break;
                            }
                            productType = PRODUCT_UNDEFINED;
                            if (GetProductInfo(
                               osInfo.dwMajorVersion,
                               osInfo.dwMinorVersion,
                               osInfo.wServicePackMajor,
                               osInfo.wServicePackMinor,
                               out productType
                            ))
                            {
                                // E and N variants collapse to one suffix per edition family. An
                                // unlisted code appends "Unknown " with no hyphen.
                                switch (productType)
                                {
                                    case PRODUCT_STARTER:
                                        verStr += "-STA";
                                        break;
                                    case PRODUCT_STARTER_E:
                                        verStr += "-STA";
                                        break;
                                    case PRODUCT_STARTER_N:
                                        verStr += "-STA";
                                        break;
                                    case PRODUCT_BUSINESS:
                                        verStr += "-BUS";
                                        break;
                                    case PRODUCT_BUSINESS_N:
                                        verStr += "-BUS";
                                        break;
                                    case PRODUCT_HOME_BASIC:
                                        verStr += "-HOMB";
                                        break;
                                    case PRODUCT_HOME_BASIC_E:
                                        verStr += "-HOMB";
                                        break;
                                    case PRODUCT_HOME_BASIC_N:
                                        verStr += "-HOMB";
                                        break;
                                    case PRODUCT_HOME_PREMIUM:
                                        verStr += "-HOMP";
                                        break;
                                    case PRODUCT_HOME_PREMIUM_E:
                                        verStr += "-HOMP";
                                        break;
                                    case PRODUCT_HOME_PREMIUM_N:
                                        verStr += "-HOMP";
                                        break;
                                    case PRODUCT_PROFESSIONAL:
                                        verStr += "-PRO";
                                        break;
                                    case PRODUCT_PROFESSIONAL_E:
                                        verStr += "-PRO";
                                        break;
                                    case PRODUCT_PROFESSIONAL_N:
                                        verStr += "-PRO";
                                        break;
                                    case PRODUCT_ULTIMATE:
                                        verStr += "-ULT";
                                        break;
                                    case PRODUCT_ULTIMATE_E:
                                        verStr += "-ULT";
                                        break;
                                    case PRODUCT_ULTIMATE_N:
                                        verStr += "-ULT";
                                        break;
                                    case PRODUCT_ENTERPRISE:
                                        verStr += "-ENT";
                                        break;
                                    case PRODUCT_ENTERPRISE_E:
                                        verStr += "-ENT";
                                        break;
                                    case PRODUCT_ENTERPRISE_N:
                                        verStr += "-ENT";
                                        break;
                                    default:
                                        verStr += "Unknown ";
                                        break;
                                }
                            }
                            break;
                    }
                    break;
            }
            // Appended whichever branch ran. A non-NT or unreadable system gives "Unknow
            // Windows-SP" plus the number, which is 0 when the field was never filled.
            retVal = verStr + "-SP" + osInfo.wServicePackMajor;
            return retVal;
        }
    }
}
