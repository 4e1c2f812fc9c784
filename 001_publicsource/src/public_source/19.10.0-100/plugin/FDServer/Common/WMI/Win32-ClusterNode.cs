using System.Management;

namespace RENRILIO.FENDABEX.WMI.MSCluster
{
    enum ClusterNodeState
    {
        Unknown = -1,
        Up = 0,
        Down = 1,
        Paused = 2,
        Joining = 3
    }
}
