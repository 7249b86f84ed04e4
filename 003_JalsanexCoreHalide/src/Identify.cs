using System.Runtime.InteropServices;

namespace Jalsanex.Core.Halide;

/// <summary>
/// Facts about the machine the code runs on.
/// </summary>
public static class Identify
{
    /// <summary>
    /// "Windows", "Linux", "OSX" or "FreeBSD"; "Unknown" for any other system.
    /// </summary>
    public static string GetOsPlatformName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return "Windows";
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            return "Linux";
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return "OSX";
        }

        return RuntimeInformation.IsOSPlatform(OSPlatform.FreeBSD) ? "FreeBSD" : "Unknown";
    }
}
