/*
 * Declares Hyper-V value sets: VM states, checkpoint consistency levels and outcomes, the numeric
 * VM states reported through WMI, and the result of an RCT extents query. Only names and numbers
 * are defined here, with no logic.
 */
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Security.Principal;

using System.Xml.Serialization;

using RENRILIO.FENDABEX.WMI.MSCluster;
using RENRILIO.FENDABEX.FileServer;

namespace RENRILIO.FENDABEX.WMI.Virtualization
{
    /// <summary>
    /// Hyper-V VM States as defined in Microsoft.Systemcenter.Hyperv2012.Monitoring.mp
    /// </summary>
    public enum HypervVmState
    {
        /// <summary>
        /// Unknown is 0, so an unassigned HypervVmState reads as Unknown.
        /// </summary>
        Unknown = 0,
        Online = 1,
        Offline = 2,
        Failed = 3,
        PartialOnline = 4,
        Pending = 5,
        Paused = 6,
        Suspended = 7
    }

    /// <summary>
    /// Hyper-V Vm consistency levels
    /// </summary>
    public enum HypervVmCheckpointConsistencyLevel
    {
        /// <summary>
        /// The first member is 0, so an unassigned level reads as vm_unknown_consistent.
        /// </summary>
        vm_unknown_consistent = 0,	vm_application_consistent = 1,
        vm_crash_consistent = 2
    }
    /// <summary>
    /// Hyper-V Checkpoint status
    /// </summary>
    public enum HypervVmCheckpointStatus : int
    {
        Unknown_chkpoint = 0, 
        Passed_chkpoint = 1,                
        Failed_chkpoint = 2
    }
    /// <summary>
    /// Hyper-V VM states in WMI
    /// </summary>
    public enum HypervWmiVmState
    {
        /// <summary>
        /// No member is 0, so an unassigned HypervWmiVmState matches none of these names.
        /// </summary>
        Enabled = 2,
        Disabled = 3,
        Paused = 32768,
        Suspended = 32769,
        Starting = 32770,
        Snapshotting = 32771,
        Saving = 32773,
        Stopping = 32774,
        Pausing = 32776,
        Resuming = 32777
    }
    public enum HypervRCTExtentsStatus : int
    {
        /// <summary>
        /// Unknown is 0, so an unassigned status reads as Unknown rather than success or failure.
        /// </summary>
        Unknown = 0,        
        Extents_success = 1,
        Extents_failed = 2
    }
}
