using System.Runtime.InteropServices;

namespace RENRILIO.FENDABEX.Common
{
    /// <summary>
    /// Path checks of the Windows shell path API (shlwapi.dll).
    /// </summary>
    internal static class NativeMethods
    {
        #region Dll Imports
        /// <summary>
        /// True when the path is in UNC form: \\server\share\... or \\?\UNC\server\share\...
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "PathIsUNCW", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal extern static bool PathIsUNC([MarshalAs(UnmanagedType.LPWStr)] string path);

        /// <summary>
        /// True when the path names a network location: a UNC path or a path on a mapped network drive.
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "PathIsNetworkPathW", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal extern static bool PathIsNetworkPath([MarshalAs(UnmanagedType.LPWStr)] string path);
        #endregion
    }
}
