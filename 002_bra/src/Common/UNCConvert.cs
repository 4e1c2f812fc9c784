using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace RENRILIO.FENDABEX.Common
{
    /// <summary>
    /// Brings a var dir location to UNC form (\\server\share\...) and tells how its server is named.
    /// </summary>
    class UNCConvert
    {
        #region Dll Imports
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private extern static int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);
        #endregion

        /// <summary>
        /// Returns the path in UNC form and sets the format of its server part: an IPv4 address, an FQDN, a
        /// short name, or badFormat when the path is not a share of a well-formed server name.
        /// </summary>
        /// <param name="path">UNC path of the var dir, or its path on a mapped drive</param>
        /// <param name="formatCheck">the format of the path's server part</param>
        /// <returns>the path in UNC form</returns>
        public string convertToUNC(string path, ref UNCFormatCheck formatCheck)
        {
            // Start at badFormat so that every early return and every unmatched branch reports it.
            // Only the branches below raise it.
            formatCheck = UNCFormatCheck.badFormat;
            // A drive-letter path is resolved through its mapped connection. With Z: mapped to
            // "\\srv\share\", "Z:\var\d" becomes "\\srv\share\var\d". The trailing backslash is
            // trimmed so that it is not doubled.
            if (!string.IsNullOrEmpty(path) && path.Length > 1 && path[1] == ':')
            {
                StringBuilder remoteName = new StringBuilder(260);
                int length = remoteName.Capacity;
                if (WNetGetConnection(path.Substring(0, 2), remoteName, ref length) == 0)
                {
                    path = remoteName.ToString().TrimEnd('\\') + path.Substring(2);
                }
            }
            // If the drive is not mapped, or the lookup fails, the original path reaches this
            // check unchanged and is rejected.
            if (string.IsNullOrEmpty(path) || !path.StartsWith("\\\\"))
            {
                Logging.LogCreate().Error(string.Format("The path '{0}' is not a network share.", path));
                return path;
            }

            string[] parts = path.Substring(2).Split('\\');
            string server = parts[0];
            IPAddress address;
            if (parts.Length < 2 || string.IsNullOrEmpty(parts[1]))
            {
                Logging.LogCreate().Error(string.Format("The path '{0}' names no share.", path));
            }
            else if (IPAddress.TryParse(server, out address))
            {
                // An IPv6 literal parses but still counts as badFormat. Only IPv4 is accepted.
                formatCheck = address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? UNCFormatCheck.IPFormat : UNCFormatCheck.badFormat;
            }
            else if (Regex.IsMatch(server, ClusterConstants.regexFQDN))
            {
                // A name that matches the regex counts as an FQDN if it has a dot, and as a short
                // name if it has none.
                formatCheck = server.Contains(".") ? UNCFormatCheck.FQDNFormat : UNCFormatCheck.defaultFormat;
            }
            Logging.LogCreate().Debug(string.Format("UNC path '{0}' has the server format '{1}'.", path, formatCheck));
            return path;
        }
    }
}
