/*
 * The version of the running operating system as the system itself reports it (RtlGetVersion),
 * which, unlike Environment.OSVersion, is not capped for programs without a compatibility manifest.
 */
using System;
using System.Runtime.InteropServices;

namespace Fusion.Utils
{
    internal static class VersionHelper
    {
        internal static Version GetOperatingSystemVersion()
        {
            // RtlGetVersion reads dwOSVersionInfoSize to learn which structure layout it was
            // given, so the size must be set before the call.
            var info = new Win32.OSVERSIONINFOEX { dwOSVersionInfoSize = Marshal.SizeOf(typeof(Win32.OSVERSIONINFOEX)) };
            try
            {
                // Zero is STATUS_SUCCESS; any other status falls through to the
                // Environment.OSVersion fallback below.
                if (Win32.RtlGetVersion(ref info) == 0)
                {
                    return new Version(info.dwMajorVersion, info.dwMinorVersion, info.dwBuildNumber);
                }
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
            // Reached when the native call reports failure or when ntdll.dll or its export cannot
            // be found.
            return Environment.OSVersion.Version;
        }

        private static class Win32
        {
            /// <summary>
            /// CharSet.Unicode marshals szCSDVersion as 128 UTF-16 characters, matching the wide
            /// structure that RtlGetVersion fills; the field order must match the native layout.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct OSVERSIONINFOEX
            {
                public int dwOSVersionInfoSize;
                public int dwMajorVersion;
                public int dwMinorVersion;
                public int dwBuildNumber;
                public int dwPlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string szCSDVersion;
                public ushort wServicePackMajor;
                public ushort wServicePackMinor;
                public ushort wSuiteMask;
                public byte wProductType;
                public byte wReserved;
            }

            [DllImport("ntdll.dll")]
            public static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);
        }
    }
}
