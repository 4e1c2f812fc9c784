using System.Management;
using System.Management.Instrumentation;
using RENRILIO.FENDABEX.WMI;
using RENRILIO.FENDABEX.WMI.MSCluster;
using System.Security.Principal;

namespace RENRILIO.FENDABEX.FileServer
{
    public enum FileServerType
    {
        Unknown = -1,
        ScaleOutFileServer = 114,
        FileServer = 100
    }
}
