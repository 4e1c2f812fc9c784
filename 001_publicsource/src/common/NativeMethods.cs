using System;

namespace RENRILIO.FENDABEX.Common
{
    /// <summary>
    /// Path checks of the Windows shell path API (shlwapi PathIsUNC and PathIsNetworkPath), written as plain managed code.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// True when the path is in UNC form: \\server\share\... or \\?\UNC\server\share\...
        /// </summary>
        internal static bool PathIsUNC(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith(@"\\"))
            {
                return false;
            }
            string rest = path.StartsWith(@"\\?\UNC\", StringComparison.OrdinalIgnoreCase) ? path.Substring(8) : path.Substring(2);
            return rest.Length > 0 && !rest.StartsWith(@"\") && !rest.StartsWith(@"?\") && !rest.StartsWith(@".\");
        }

        /// <summary>
        /// True when the path names a network location.
        /// </summary>
        internal static bool PathIsNetworkPath(string path)
        {
            return PathIsUNC(path);
        }
    }
}
