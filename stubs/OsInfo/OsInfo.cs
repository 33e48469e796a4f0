// STAND-IN for the OsInfo library (not served by NuGet): only the members GalviRiaCLI calls,
// an OS version enum and the comparison of an OperatingSystem against it.
using System;

namespace OsInfo
{
    /// <summary>Windows releases in order; the numbers are the kernel versions (major * 10 + minor).</summary>
    public enum OsVersion
    {
        WindowsXP = 51,
        WindowsVista = 60,
        Windows7 = 61,
        Windows8 = 62,
        WindowsBlue = 63,
        Windows10 = 100
    }
}

namespace OsInfo.Extensions
{
    public static class OperatingSystemExtensions
    {
        /// <summary>True when os is Windows at version or later; a non-Windows platform never is.</summary>
        public static bool IsGreaterThanOrEqualTo(this OperatingSystem os, OsVersion version)
        {
            if (os.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            return os.Version.Major * 10 + os.Version.Minor >= (int)version;
        }
    }
}
