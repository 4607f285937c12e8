/*
 * Identifies the handheld device the program runs on, in three layers that each cache their answer
 * in a static field: the OS version read through GetVersionEx, the platform family derived from
 * that version, and the product model matched from name strings. On the WM family the name comes
 * from SystemParametersInfo; on the CE family it comes from the OrigName and then the DeviceModel
 * values under the Ident key of HKEY_LOCAL_MACHINE. Calling GetTalvavelProductID or
 * GetTalvavelProductName runs the whole chain in order (product, then platform, then extended
 * version), so no setup call is needed first. GetVGAType stands apart and reads only the primary
 * screen size, on every call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices; 
using Microsoft.Win32;

using System.Drawing;
using System.Windows.Forms;

namespace Helper
{
    /// <summary>
    /// Broad OS family, derived only from EPlatformExID by _GetPlatformID; UnKnow (0) also serves
    /// as the "not yet computed" marker in the _PlatformID cache.
    /// </summary>
    public enum EPlatformID
    {
        UnKnow = 0,
        CE = 1,
        WM = 2  
    }

    /// <summary>
    /// Each non-zero value corresponds to a major.minor version pair, and for 5.2 a build range,
    /// chosen in _GetPlatformExID; UnKnow is both the no-match result and the empty-cache marker.
    /// </summary>
    public enum EPlatformExID
    {
        UnKnow = 0,
        CE_5_0 = 1,
        CE_6_0 = 2,
        CE_7_0 = 3,
        WM_6_1 = 4,
        WM_6_5 = 5
    }

    /// <summary>
    /// GetTalvavelProductName returns the member name through ToString, so renaming a member
    /// changes the string callers receive; several spellings of a device name can map to the same
    /// member, for example three strings each give HummingBird.
    /// </summary>
    public enum ETalvavelProductID
    {
        UnKnow = 0,
        CPT9500CE = 1,
        CPT9400CE = 2,
        CPT9600CE = 3,
        CPT9300CE = 4,  
        CP30 = 5,
        CP50 = 6,
        CP60WM = 7,
        CP60CE = 8,
        HummingBird = 9,  //CPT9200
        CP55 = 10,
        Taurus = 11,
    }

    /// <summary>
    /// Only exact pixel sizes match, in either orientation; any other resolution is UnKnow.
    /// </summary>
    public enum EVGA_Type
    {
        UnKnow = 0,
        QVGA = 1,
        VGA = 2,
    }

    //----------------------------------------------------
    // Description: Platform Helper.
    //----------------------------------------------------
    public class PlatformInfoHelper
    {

        private class Core
        {
            /// <summary>
            /// Field order and types must match the native version structure; versionString is
            /// marshalled inline as a fixed 128-character buffer, which is part of the size
            /// reported by Marshal.SizeOf.
            /// </summary>
            public struct OSVersionInfo
            {
                public Int32 OSVersionInfoSize;
                public Int32 majorVersion;
                public Int32 minorVersion;
                public Int32 buildNumber;
                public Int32 platformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string versionString;
            }

            
            /// <summary>
            /// Fills osinfo in place; _GetPlatformExID reads only the major, minor and build
            /// numbers from it.
            /// </summary>
            [DllImport("coredll.dll")]
            public static extern bool GetVersionEx(ref OSVersionInfo osinfo);

            /// <summary>
            /// Writes the requested text into lpvParam; GetWMPlatformName passes 200 both as
            /// uiParam and as the StringBuilder capacity, so the two numbers should change
            /// together.
            /// </summary>
            [DllImport("coredll.dll")]
            public static extern int SystemParametersInfo(int uiAction, int uiParam,
               StringBuilder lpvParam, int fWinIni);

            /// <summary>
            /// Action code passed to SystemParametersInfo to ask for the platform name string.
            /// </summary>
            public const int SPI_GETPLATFORMNAME = 260;
        }

        /// <summary>
        /// No initializer is needed because the default value 0 is ETalvavelProductID.UnKnow, which
        /// marks the cache as empty.
        /// </summary>
        static private ETalvavelProductID _TalvavelProductIDEnum;

        /// <summary>
        /// Not cached, so a rotation or screen change is seen on the next call. Example: a 640x480
        /// landscape screen matches the second test and gives VGA, while 800x480 matches neither
        /// test and gives UnKnow.
        /// </summary>
        public static EVGA_Type GetVGAType()
        {
            #region Code...

            int iScreenWidth, iScreenHeight;

            iScreenWidth = Screen.PrimaryScreen.Bounds.Width;
            iScreenHeight = Screen.PrimaryScreen.Bounds.Height;

            if ((iScreenWidth == 240 && iScreenHeight == 320) ||
                (iScreenWidth == 320 && iScreenHeight == 240))
            {
                return EVGA_Type.QVGA;
            }

            if ((iScreenWidth == 480 && iScreenHeight == 640) ||
                (iScreenWidth == 640 && iScreenHeight == 480))
            {
                return EVGA_Type.VGA;
            }

            return EVGA_Type.UnKnow;

            #endregion       
        }

        /// <summary>
        /// Both caches start at UnKnow; once a detector returns anything else, that value is kept
        /// for the rest of the process.
        /// </summary>
        static private EPlatformID _PlatformID = EPlatformID.UnKnow;
        static private EPlatformExID _PlatformExID = EPlatformExID.UnKnow;
        
        /// <summary>
        /// Lazy cache: an UnKnow result is indistinguishable from an empty cache, so on an
        /// unrecognised OS every call repeats the detection, including the native version call.
        /// </summary>
        public static EPlatformID GetPlatformID()
        {
            if (_PlatformID == EPlatformID.UnKnow)
            {
                _PlatformID = _GetPlatformID();
            }

            return _PlatformID;
        }

        /// <summary>
        /// Same lazy pattern as GetPlatformID; this is the only path that ends in the GetVersionEx
        /// call.
        /// </summary>
        public static EPlatformExID GetPlatformExID()
        {
            if (_PlatformExID == EPlatformExID.UnKnow)
            {
                _PlatformExID = _GetPlatformExID();
            }

            return _PlatformExID;
        }

        /// <summary>
        /// The first call drives the full detection chain down through GetPlatformID and
        /// GetPlatformExID.
        /// </summary>
        public static ETalvavelProductID GetTalvavelProductID()
        {
            if (_TalvavelProductIDEnum == ETalvavelProductID.UnKnow)
            {
                _TalvavelProductIDEnum = _GetTalvavelProductID();
            }

            return _TalvavelProductIDEnum;
        }

        /// <summary>
        /// Yields the enum member name, for example "CP60WM", or "UnKnow" when no model matched.
        /// </summary>
        public  static String GetTalvavelProductName()
        {
            ETalvavelProductID pid = GetTalvavelProductID();

            return pid.ToString();
        }

        /// <summary>
        /// Never queries the OS itself. Trace: version 6.0 gives CE_6_0 in _GetPlatformExID, which
        /// the first case group maps to CE.
        /// </summary>
        private static EPlatformID _GetPlatformID()
        {
            EPlatformExID exVerID = GetPlatformExID();

            switch (exVerID)
            {
                case EPlatformExID.CE_5_0:
                case EPlatformExID.CE_6_0:
                case EPlatformExID.CE_7_0:
                    return EPlatformID.CE;

                case EPlatformExID.WM_6_1:
                case EPlatformExID.WM_6_5:
                    return EPlatformID.WM;

                default:
                    return EPlatformID.UnKnow;
            }
        }

        private static EPlatformExID _GetPlatformExID()
        {
            Core.OSVersionInfo osinfo = new Core.OSVersionInfo();
            // The size field is set before the call because GetVersionEx uses it to know how large
            // the structure is.
            osinfo.OSVersionInfoSize = Marshal.SizeOf(typeof(Core.OSVersionInfo));
            Core.GetVersionEx(ref osinfo);

            int iMajorVersion = osinfo.majorVersion;
            int iMinorVersion = osinfo.minorVersion;

            // Windows Mobile 6.1 and 6.5 both report a CE 5.2 kernel, so 5.2 is split by build
            // number: WM 6.5 builds start at 21000. 5.0 is plain CE 5.0. Any other pair, such as
            // 5.1 from Windows Mobile 5.0, yields UnKnow.
            switch (iMajorVersion)
            {
                case 5:
                    if (iMinorVersion == 0) return EPlatformExID.CE_5_0;
                    if (iMinorVersion == 2 && osinfo.buildNumber < 21000) return EPlatformExID.WM_6_1;
                    if (iMinorVersion == 2) return EPlatformExID.WM_6_5;

                    break;

                // Any 6.x other than 6.0 falls out of the switch and yields UnKnow; the same holds
                // for 7.x and for majors not listed.
                case 6:
                    if (iMinorVersion == 0) return EPlatformExID.CE_6_0;

                    break;

                case 7:
                    if (iMinorVersion == 0) return EPlatformExID.CE_7_0;

                    break;
            }


            return EPlatformExID.UnKnow;
        }

        //------------------------------------------------------------------
        // Check Device Platform.
        //------------------------------------------------------------------
        private static ETalvavelProductID _GetTalvavelProductID()
        {
            // An unknown platform returns immediately, so none of the name lookups run and no
            // registry or SystemParametersInfo access happens.
            EPlatformID platform_id = GetPlatformID();

            if (platform_id == EPlatformID.UnKnow)
            {
                return ETalvavelProductID.UnKnow;
            }

            String sPlatform_name = null;

            //------------------------------------------------------------------------------
            // CP30/50/60WM family
            //------------------------------------------------------------------------------
            if (platform_id == EPlatformID.WM)
            {
                // On WM a null or empty name returns UnKnow at once; the CE registry lookups are
                // never tried as a fallback.
                sPlatform_name = GetWMPlatformName();

                if (sPlatform_name == null || sPlatform_name.Length == 0)
                {
                    return ETalvavelProductID.UnKnow;
                }
                else
                {
                    // Only surrounding whitespace is removed; the comparisons are exact and
                    // case-sensitive, so "CP60 " becomes CP60WM but "cp60" matches nothing and
                    // ends in UnKnow.
                    sPlatform_name = sPlatform_name.Trim();

                  if (sPlatform_name.Equals("CP30"))
                    {
                        return ETalvavelProductID.CP30;
                    }

                    if (sPlatform_name.Equals("CP50"))
                    {
                        return ETalvavelProductID.CP50;
                    }

                    if (sPlatform_name.Equals("CP60"))
                    {
                        return ETalvavelProductID.CP60WM;
                    }

                    if (sPlatform_name.Equals("CP60WM"))
                    {
                        return ETalvavelProductID.CP60WM;
                    }

                    // ZOOM3 is a third name that maps to CP60WM.
                    if (sPlatform_name.Equals("ZOOM3"))
                    {
                        return ETalvavelProductID.CP60WM;
                    }
                    //--------------------------------------------------
                    // 9200
                    //--------------------------------------------------
                    if (sPlatform_name.Equals("HummingBird") |
                        sPlatform_name.Equals("9200") |
                        sPlatform_name.Equals("CPT9200"))
                    {
                        return ETalvavelProductID.HummingBird;
                    }
                    //--------------------------------------------------
                    // 9700
                    //--------------------------------------------------
                    if (sPlatform_name.Equals("9700") |
                        sPlatform_name.Equals("Taurus") |
                       sPlatform_name.Equals("CPT9700"))
                    {
                        return ETalvavelProductID.Taurus;
                    }
                    //-------------------------------------------------
                    // CP55
                    //-------------------------------------------------
                    if (sPlatform_name.Equals("CP55") |
                        sPlatform_name.Equals("SDP4430"))
                    {
                        return ETalvavelProductID.CP55;
                    }
                }
            }


            //----------------------------------------------
            // CPT CE family
            //----------------------------------------------
            if (platform_id == EPlatformID.CE)
            {
                // OrigName is tested before DeviceModel and the first match wins, so a device
                // whose OrigName is "CP60" is CP60CE whatever its DeviceModel says. These names
                // are not trimmed, unlike the WM branch.
                String sOrig_name = GetCEOrigName();

                // GetCEOrigName falls back to "Unknow" rather than null, so Equals can be called
                // without a null check.
                if (sOrig_name.Equals("CP55") |
                    sOrig_name.Equals("SDP4430"))
                {
                    return ETalvavelProductID.CP55;
                }

                if (sOrig_name.Equals("Taurus"))
                {
                    return ETalvavelProductID.Taurus;
                }
                //----------------------------------------------------------
                // CP60CE
                //----------------------------------------------------------
                if (sOrig_name.Equals("CP60") || sOrig_name.Equals("CP60CE"))
                {
                    return ETalvavelProductID.CP60CE;
                }
                //----------------------------------------------------------
                // 9700
                //----------------------------------------------------------
                if (sOrig_name.Equals("9700") |
                    sOrig_name.Equals("Taurus") |
                    sOrig_name.Equals("CPT9700"))
                {
                    return ETalvavelProductID.Taurus;
                }

                //-------------------------------------------------
                // get device_model
                //-------------------------------------------------
                sPlatform_name = GetCEDeviceModel();

                // DeviceModel is only consulted when OrigName matched none of the names above;
                // each model is accepted with or without the CE suffix.
                if (sPlatform_name.Equals("CPT9400CE") |
                    sPlatform_name.Equals("CPT9400"))
                {
                    return ETalvavelProductID.CPT9400CE;
                }

                if (sPlatform_name.Equals("CPT9300CE") |
                    sPlatform_name.Equals("CPT9300"))
                {
                    return ETalvavelProductID.CPT9300CE;
                }

                if (sPlatform_name.Equals("CPT9600CE") |
                    sPlatform_name.Equals("CPT9600"))
                {
                    return ETalvavelProductID.CPT9600CE;
                }

                if (sPlatform_name.Equals("CP60CE"))
                {
                    return ETalvavelProductID.CP60CE;
                }

                if (sPlatform_name.Equals("CP60"))
                {
                    return ETalvavelProductID.CP60CE;
                }

                if (sPlatform_name.Equals("9700") |
                    sPlatform_name.Equals("Taurus") |
                    sPlatform_name.Equals("CPT9700"))
                {
                    return ETalvavelProductID.Taurus;
                }



            }

            // Reached when the platform is known but no name in its branch matched.
            return ETalvavelProductID.UnKnow;
        }


        /// <summary>
        /// Reads the DeviceModel value of the Ident key. If the key is absent, OpenSubKey yields
        /// null and GetValue throws, which the empty catch absorbs; a missing value makes
        /// Convert.ToString return an empty string. Either way the result is "Unknow", never null.
        /// </summary>
        private static String GetCEDeviceModel()
        {
            String device_name = "Unknow";

            // Open the key...
            RegistryKey key = Registry.LocalMachine;

            try
            {
                key = key.OpenSubKey("Ident");


                //-------------------------
                // MUST NOT ERROR...
                //-------------------------
                String tmp = Convert.ToString(key.GetValue("DeviceModel"));

                if (tmp != null && tmp.Length > 0)
                {
                    device_name = tmp;
                }


            }
            catch
            {
            }

            // key is null here when Ident was absent, so Close is only called on a key that
            // exists.
            if (key != null)
            {
                key.Close();
            }

            return device_name;

        }

        /// <summary>
        /// Identical logic to GetCEDeviceModel but reads the OrigName value, with the same "Unknow"
        /// fallback on a missing key or value.
        /// </summary>
        private static String GetCEOrigName()
        {
            String device_name = "Unknow";

            // Open the key...
            RegistryKey key = Registry.LocalMachine;

            try
            {
                key = key.OpenSubKey("Ident");


                //-------------------------
                // MUST NOT ERROR...
                //-------------------------
                String tmp = Convert.ToString(key.GetValue("OrigName"));

                if (tmp != null && tmp.Length > 0)
                {
                    device_name = tmp;
                }


            }
            catch
            {
            }

            if (key != null)
            {
                key.Close();
            }

            return device_name;
        }


        /// <summary>
        /// The return value of SystemParametersInfo is not checked; if nothing is written, the
        /// buffer stays empty and the caller treats the empty string as UnKnow.
        /// </summary>
        private static String GetWMPlatformName()
        {
            StringBuilder dName = new StringBuilder(200);

            Core.SystemParametersInfo(Core.SPI_GETPLATFORMNAME, 200, dName, 0);

            if (dName == null)
            {
                return null;
            }
            else
            {
                return dName.ToString();
            }

        }
    }
}
