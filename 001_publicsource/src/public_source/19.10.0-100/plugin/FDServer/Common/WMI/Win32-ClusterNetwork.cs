using System.Management;

namespace RENRILIO.FENDABEX.WMI.MSCluster
{
    enum ClusterNetworkState
    {
        Unknown = -1,
        Unavailable = 0,
        Down = 1,
        Partitioned = 2,
        Up = 3,
    }

    enum ClusterNetworkRole
    {
        ClusterNetwrokRoleNone = 0,
        ClusterNetwrokRoleInternalUse = 1,
        ClusterNetworkRoleClientAccess = 2,
        ClusterNetworkRoleInternalAndClient = 3
    }
}
