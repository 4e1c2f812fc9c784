/*
 * Names the file server kinds by number, with Unknown as -1 for unrecognized ones.
 */
using RENRILIO.FENDABEX.WMI.MSCluster;
using RENRILIO.FENDABEX.Common;


namespace RENRILIO.FENDABEX.FileServer
{
    public enum FileServerType
    {
        Unknown = -1,
        ScaleOutFileServer = 114,   //ScaleOutFileServer
        FileServer = 100    //FileServer
    }
}
