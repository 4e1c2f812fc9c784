/*
 * Declares ReturnValues, five result codes named for directory and permission checks.
 */
using System.Management;
using System.ServiceProcess;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Net.Sockets;

using RENRILIO.FENDABEX.WMI;
using RENRILIO.FENDABEX.WMI.MSCluster;
using RENRILIO.FENDABEX.WMI.Virtualization;

using ADAccounts = System.DirectoryServices.AccountManagement;

using System.Xml.Serialization;

namespace RENRILIO.FENDABEX.Common
{
    /// <summary>
    /// The members are numbered implicitly 0 to 4 in their declared order, so defaultReturn is 0.
    /// </summary>
    public enum ReturnValues
    {
        defaultReturn,
        directoryExist,
        permissionCheckSuccess,
        permissionCheckFailed,
        nodePermissionFailed
    };
   
 
}
