using System.Management;

namespace RENRILIO.FENDABEX.WMI.MSCluster
{
    enum ClusterStorageType
    {
        Unknown = -1,
        CSV = 0,
        Failover = 1,
        SMB = 2,
        CSV_SMB = 3,
    }
}
