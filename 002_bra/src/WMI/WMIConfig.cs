using System.Management;
using System.Threading;
using System.Security;

using RENRILIO.FENDABEX.WMI.MSCluster;

namespace RENRILIO.FENDABEX.WMI
{
    /// <summary>
    /// Return code for the calling the WMI Win32_Service class methods.
    /// </summary>
    public enum ReturnCode
    {
        //Success is defined based on that the WMI method if invoked in an asynchronous or synchronous 
        //fashion. All return code begins with 0 are successfully invoked, As exception below the 
        //code 4096.  

        /// <summary>
        /// The WMI method is successfully invoked in a synchronous way.  Applies to when invokeMethodSync (true)
        /// option is chosen.  Otherwise see code Started(4096).
        /// </summary>
        Completed = 0,  

        /// <summary>
        /// The WMI method is successfully invoked in an asynchronous way.  Applies to when invokeMethodSync (false)
        /// option is chose. Otherwise See code Completed (0).
        /// </summary>
        Started = 4096, 

        /// <summary>
        /// Indicates General failure
        /// </summary>
        Failed = 32768, 

        /// <summary>
        /// Access denied
        /// </summary>
        AccessDenied = 32769, 

        /// <summary>
        /// Service is not supported on the OS
        /// </summary>
        NotSupported = 32770, 

        /// <summary>
        /// The Agent is unknown
        /// </summary>
        Unknown = 32771, 

        /// <summary>
        /// Not used.  Will be deprecated
        /// </summary>
        Timeout = 32772, 

        /// <summary>
        /// Invalid parameter
        /// </summary>
        InvalidParameter = 32773, 

        /// <summary>
        /// Indictaes system is in use
        /// </summary>
        SystemInUse = 32774, 

        /// <summary>
        /// Service is in an invalid state.
        /// </summary>
        InvalidState = 32775, 

        /// <summary>
        /// The data type is invalid
        /// </summary>
        IncorrectDataType = 32776, 

        /// <summary>
        /// Indicates the service is not available
        /// </summary>
        SystemNotAvailable = 32777, 

        /// <summary>
        /// Indicates the system is out of memory
        /// </summary>
        OutOfMemory = 32778
    }

    /// <summary>
    /// ShowAll is 0, so an unset VmBrowseType is ShowAll.
    /// </summary>
    public enum VmBrowseType
    {
        ShowAll = 0,
        ShowSMB = 1,
        ShowCSV = 2
    }
   
}
