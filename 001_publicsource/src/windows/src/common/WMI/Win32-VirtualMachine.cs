using System.Management;

namespace RENRILIO.FENDABEX.WMI.Virtualization
{
    public enum HypervRCTExtentsStatus
    {
        Unknown = 0,
        Extents_success = 1,
        Extents_failed = 2,
    };

    public enum HypervWmiVmState
    {
        Enabled = 2,//Running
        Disabled = 3,//Off
        Paused = 32768, //Paused
        Suspended = 32769, //Saved
        Starting = 32770, //Starting
        Snapshotting = 32771, //Taking Snapshot
        Saving = 32773, //Saving
        Stopping = 32774, //Stopping
        Pausing = 32776, //Pausing
        Resuming= 32777  //Resuming
    };

    public enum HypervVmCheckpointConsistencyLevel
    {
        vm_unknown_consistent = 0,   //Unknown
        vm_application_consistent = 1,   //Application Consistent
        vm_crash_consistent = 2,   //Crash Consistent
    };

    public enum HypervVmCheckpointStatus
    {
        Unknown_chkpoint = 0,
        Passed_chkpoint = 1,
        Failed_chkpoint = 2,
    };

    public enum HypervVmState
    {
        Unknown = 0,
        Online = 1,
        Offline = 2,
        Failed = 3,
        PartialOnline = 4,
        Pending = 5,
        Paused = 6,
        Suspended =7,
    };
}
