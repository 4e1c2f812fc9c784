/*
 * Restores Hyper-V virtual machines by running Hyper-V and failover-cluster cmdlets through one
 * PowerShell runspace: it stops, removes, imports and starts VMs, inspects and merges virtual
 * disks, prunes recovery snapshots, rewrites VM configuration XML for a redirected restore, and
 * adds VMs to or moves them within a cluster. HypervPSInterface must run first, because it opens
 * the runspace held in remoteRunSpace and imports the Hyper-V module that every other PowerShell
 * call builds its own pipeline on. Most methods pipe Get-VM by GUID into the target cmdlet, invoke
 * it, then read the pipeline's error stream, logging each record and returning false when any are
 * present; exceptions are caught and also give false. GetVM, GetVMbyGuid, AddVMToCluster and
 * GetClusterName go through ExecutePowerShellCommand instead, which joins the error records into
 * one string. The two XML methods edit files on disk directly and do not use the runspace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;

using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.WMI.Virtualization;
using RENRILIO.FENDABEX.WMI.MSCluster;
using System.Xml;
using System.IO;

namespace RENRILIO.FENDABEX.PowerShell.HypervProxy
{
    class HypervPSRestore
    {
        /// <summary>
        /// Runspace shared by every PowerShell method below. It is assigned only in
        /// HypervPSInterface, so until that runs, any CreatePipeline call on it throws a
        /// NullReferenceException, which most callers catch and turn into false.
        /// </summary>
        Runspace remoteRunSpace;

        /// <summary>
        /// Opens the shared runspace and loads the Hyper-V module into it, so that later pipelines
        /// can resolve Get-VM, Stop-VM and similar cmdlets. Calling it again replaces the field
        /// with a new runspace. Only exceptions make the result false, because the import
        /// pipeline's error stream is never read.
        /// </summary>
        public bool HypervPSInterface()
        {
            Logging.LogCreate().Debug(string.Format("Enter HypervPSInterface."));
            bool isSuccess = true;

            try
            {
                // With no arguments, RunspaceFactory creates a runspace in the current process
                // with the default host, not a connection to another machine; the target host is
                // instead passed as -ComputerName to each cmdlet.
                remoteRunSpace = RunspaceFactory.CreateRunspace();

                remoteRunSpace.Open();

                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    // Import-Module -Name Hyper-V runs once per runspace, and the imported cmdlets
                    // stay available to every later pipeline created on it.
                    Command importModuleCommand = new Command("Import-Module");
                    CommandParameter moduleNameParameter = new CommandParameter("Name", "Hyper-V");

                    Logging.LogCreate().Debug(string.Format("Calling Import-Module for 'Hyper-V' module."));
                    importModuleCommand.Parameters.Add(moduleNameParameter);
                    pipeLine.Commands.Add(importModuleCommand);
                    pipeLine.Invoke();
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in HypervPSInterface {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit HypervPSInterface."));
            return isSuccess;
        }

        /// <summary>
        /// Runs one prepared Command in a new pipeline and returns its output objects. It gathers
        /// every non-terminating error record into errorMsg. It has no try/catch, so an exception
        /// from CreatePipeline or Invoke, such as one caused by a null runspace, reaches the
        /// caller, and GetVM, GetVMbyGuid, AddVMToCluster and GetClusterName all catch it.
        /// </summary>
        public Collection<PSObject> ExecutePowerShellCommand(Command command, out string errorMsg)
        {
            Logging.LogCreate().Debug(string.Format("===> ExecutePowerShellCommand: {0}", command.CommandText));

            Collection<PSObject> results = null;
            errorMsg = string.Empty;

            using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
            {
                pipeLine.Commands.Add(command);
                // Output can be non-empty even when errors were written; callers decide which to
                // trust, and the ones here ignore the output once errorMsg is non-empty.
                results = pipeLine.Invoke();

                // Find out if any errors occurred
                Collection<object> errors = pipeLine.Error.ReadToEnd();
                // ReadToEnd drains the reader, so the records can be read only once per pipeline.
                if (errors.Count >= 1)
                {
                    foreach (object error in errors)
                    {
                        // Each record is prefixed with a space, so two errors "A" and "B" give " A
                        // B". Callers only test whether the string is empty and do not parse it.
                        errorMsg += " " + error.ToString();
                    }
                    Logging.LogCreate().Debug(string.Format("Failed to execute PowerShell:{0}. Returned error={1}", command.CommandText, errorMsg));
                }
            }

            Logging.LogCreate().Debug(string.Format("<=== ExecutePowerShellCommand"));

            return results;
        }

        /// <summary>
        /// Same as ExecutePowerShellCommand, but it takes a script text rather than a built
        /// Command, so the text is parsed as PowerShell and can contain pipes, variables or several
        /// statements.
        /// </summary>
        public Collection<PSObject> ExecutePowerShellCommandString(string command, out string errorMsg)
        {
            Logging.LogCreate().Debug(string.Format("===> ExecutePowerShellCommandString:{0}", command));

            Collection<PSObject> results = null;
            errorMsg = string.Empty;

            // The second argument of CreatePipeline is addToHistory, so the script text is also
            // recorded in the runspace's command history.
            using (Pipeline pipeLine = remoteRunSpace.CreatePipeline(command, true))
            {
                results = pipeLine.Invoke();

                // Find out if any errors occurred
                Collection<object> errors = pipeLine.Error.ReadToEnd();
                if (errors.Count >= 1)
                {
                    foreach (object error in errors)
                    {
                        errorMsg += " " + error.ToString();
                    }
                    Logging.LogCreate().Debug(string.Format("Failed to execute PowerShell. Returned error={0}", errorMsg));
                }
            }

            Logging.LogCreate().Debug(string.Format("<=== ExecutePowerShellCommandString"));

            return results;
        }

        /// <summary>
        /// Stops the VM with the given GUID on ComputerName in up to two attempts: first Get-VM |
        /// Stop-VM -Force, and if that writes any error, again with -TurnOff added. Errors from the
        /// first attempt are only logged; only errors from the second attempt, or an exception,
        /// make the result false.
        /// </summary>
        public bool StopVM(string ComputerName, HypervVm vm)
        {

            Logging.LogCreate().Debug(string.Format("Enter StopVM."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command GetVMcmd = new Command("Get-VM");
                    CommandParameter VMCmdId = new CommandParameter("Id", vm.VmGuidName.ToString());
                    CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                    Command cmd = new Command("Stop-VM");
                    // Created with the other parameters but attached to Stop-VM only for the
                    // retry, so the first attempt runs without it.
                    CommandParameter turnOffParam = new CommandParameter("TurnOff");
                    CommandParameter forceParam = new CommandParameter("Force");

                    // The log text matches what runs on the first attempt: no -TurnOff yet.
                    Logging.LogCreate().Info(string.Format("Calling Get-VM -Id {0} -ComputerName {1}| Stop-VM -Force.", vm.VmGuidName.ToString(), ComputerName));

                    GetVMcmd.Parameters.Add(VMCmdId);
                    GetVMcmd.Parameters.Add(VMCmdComputer);
                    cmd.Parameters.Add(forceParam);
                    // Adding the commands in this order pipes the VM object from Get-VM into
                    // Stop-VM, so Stop-VM acts only on the VM with that GUID.
                    pipeLine.Commands.Add(GetVMcmd);
                    pipeLine.Commands.Add(cmd);
                    pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        // The first attempt's errors are logged and then end this path; they do
                        // not change isSuccess, because the TurnOff retry below always follows.
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("Stop-VM failed with {0}.", errors[i].ToString()));
                        }
                        Logging.LogCreate().Info(string.Format("Use 'TurnOff' switch to force VM:{0} to be off.", vm.VmName.ToString()));
                        Logging.LogCreate().Info(string.Format("Calling Get-VM -Id {0} -ComputerName {1} | Stop-VM -Force -TurnOff ", vm.VmGuidName.ToString(), ComputerName));
                        // A pipeline cannot be invoked twice, so the retry needs a new one on the
                        // same runspace.
                        using (Pipeline pipeLine2 = remoteRunSpace.CreatePipeline())
                        {
                            // The same Command objects are reused, so Get-VM keeps its -Id and
                            // -ComputerName and Stop-VM keeps -Force; only -TurnOff is new. This
                            // line runs at most once per call, so the switch is never added twice.
                            cmd.Parameters.Add(turnOffParam);
                            pipeLine2.Commands.Add(GetVMcmd);
                            pipeLine2.Commands.Add(cmd);
                            pipeLine2.Invoke();
                            if (pipeLine2.Error.Count > 0)
                            {
                                // Only a failure of the TurnOff attempt reports the stop as
                                // failed.
                                isSuccess = false;
                                // Find out if any errors occurred
                                Collection<object> errors2 = pipeLine2.Error.ReadToEnd();
                                for (int i = 0; i < errors2.Count; i++)
                                {
                                    Logging.LogCreate().Error(string.Format("Stop-VM failed with {0}.", errors2[i].ToString()));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in StopVM {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit StopVM."));

            return isSuccess;
        }

        /// <summary>
        /// Disconnects every network adapter of the VM with the given GUID on ComputerName through
        /// Get-VM | Get-VMNetworkAdapter | Disconnect-VMNetworkAdapter. A VM with no adapters
        /// passes nothing to the last stage and returns true.
        /// </summary>
        public bool FixVMNetworkAdapter(string ComputerName, HypervVm vm)
        {

            Logging.LogCreate().Debug(string.Format("Enter FixVMNetworkAdapter."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command GetVMAdaptercmd = new Command("Get-VMNetworkAdapter");
                    Command cmd = new Command("Disconnect-VMNetworkAdapter");
                    Command GetVMcmd = new Command("Get-VM");
                    CommandParameter VMCmdId = new CommandParameter("Id", vm.VmGuidName.ToString());
                    CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);

                    Logging.LogCreate().Info(string.Format("Calling Get-VM -Id {0} -ComputerName {1}| Get-VMNetworkAdapter | Disconnect-VMNetworkAdapter", vm.VmGuidName.ToString(), ComputerName));


                    GetVMcmd.Parameters.Add(VMCmdId);
                    GetVMcmd.Parameters.Add(VMCmdComputer);
                    // Three stages: the VM object feeds Get-VMNetworkAdapter, and each adapter it
                    // emits feeds Disconnect-VMNetworkAdapter.
                    pipeLine.Commands.Add(GetVMcmd);
                    pipeLine.Commands.Add(GetVMAdaptercmd);
                    pipeLine.Commands.Add(cmd);
                    pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        // Any error record from any of the three stages, including Get-VM not
                        // finding the GUID, counts as failure.
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("FixVMNetworkAdapter failed with {0}.", errors[i].ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in FixVMNetworkAdapter {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit FixVMNetworkAdapter."));

            return isSuccess;

        }

        /// <summary>
        /// Starts a VM chosen by name instead of by GUID, so if several VMs on ComputerName share
        /// the name, Start-VM receives all of them.
        /// </summary>
        public bool StartVM(string ComputerName, string VMName)
        {

            Logging.LogCreate().Debug(string.Format("Enter StartVM."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmd = new Command("Start-VM");
                    CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                    CommandParameter VMCmdName = new CommandParameter("Name", VMName);

                    Logging.LogCreate().Info(string.Format("Calling Start-VM with ComputerName={0}, Name={1}.", ComputerName, VMName));


                    cmd.Parameters.Add(VMCmdComputer);
                    cmd.Parameters.Add(VMCmdName);
                    pipeLine.Commands.Add(cmd);
                    pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("Start-VM failed with {0}.", errors[i].ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in StartVM {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit StartVM."));

            return isSuccess;
        }

        /// <summary>
        /// Deletes the VM with the given GUID on ComputerName through Get-VM | Remove-VM -Force,
        /// retrying when errors are written. Example: attempts with cnt 0, 1 and 2 fail, each
        /// followed by a one-second sleep; the fourth attempt, at cnt 3, is judged, for 4
        /// invocations and 3 waits in all.
        /// </summary>
        public bool RemoveVM(string ComputerName, HypervVm Vm)
        {

            Logging.LogCreate().Debug(string.Format("===> RemoveVM."));
            bool isSuccess = true;
            int cnt = 0;

            // The loop exists only for the retry: every path except the retry's continue reaches
            // the break at its end, so an exception is logged and never retried.
            while (true)
            {
                try
                {
                    using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                    {
                        Command GetVMcmd = new Command("Get-VM");
                        CommandParameter VMCmdId = new CommandParameter("Id", Vm.VmGuidName.ToString());
                        CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                        Command cmd = new Command("Remove-VM");
                        CommandParameter forceParam = new CommandParameter("Force");

                        Logging.LogCreate().Info(string.Format("Calling Get-VM -Id {0} -ComputerName {1}| Remove-VM -Force.", Vm.VmGuidName.ToString(), ComputerName));

                        GetVMcmd.Parameters.Add(VMCmdId);
                        GetVMcmd.Parameters.Add(VMCmdComputer);
                        cmd.Parameters.Add(forceParam);
                        pipeLine.Commands.Add(GetVMcmd);
                        pipeLine.Commands.Add(cmd);
                        pipeLine.Invoke();

                        // Find out if any errors occurred
                        if (pipeLine.Error.Count > 0)
                        {

                            // Error records of a failed attempt that will be retried are neither
                            // read nor logged; only the last attempt's errors are examined.
                            if (cnt < 3)
                            {
                                Logging.LogCreate().Debug(string.Format("Remove-VM failed, will retry."));
                                System.Threading.Thread.Sleep(1000);
                                cnt++;
                                // continue leaves the using block, so this attempt's pipeline is
                                // disposed before the next one is created.
                                continue;
                            }
                            else
                            {
                                isSuccess = false;
                                Collection<object> errors = pipeLine.Error.ReadToEnd();
                                for (int i = 0; i < errors.Count; i++)
                                {
                                    string errStr = errors[i].ToString();
                                    Logging.LogCreate().Error(string.Format("Remove-VM failed with {0}.", errStr));
                                    // An error saying no VM could be found means nothing is left
                                    // to remove, so the removal counts as done. The match is on
                                    // English message text and is case-sensitive.
                                    if (errStr.Contains("unable to find a virtual machine with name"))
                                    {
                                        isSuccess = true;
                                        // Stops at the first not-found error, so any records after
                                        // it are not logged.
                                        break;
                                    }
                                }
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    Logging.LogCreate().Error(string.Format("Exception in RemoveVM {0}.", ex.Message));
                    isSuccess = false;
                }
                // Exits after a clean attempt, after the final judged attempt, or after an
                // exception.
                break;
            }

            Logging.LogCreate().Debug(string.Format("Exit RemoveVM. isSuccess={0}", isSuccess));

            return isSuccess;
        }

        /// <summary>
        /// Imports a VM on ComputerName from Path with Import-VM's default options. Success means
        /// only that no error record was written.
        /// </summary>
        public bool ImportVM(string ComputerName, string Path)
        {

            Logging.LogCreate().Debug(string.Format("Enter ImportVM."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmd = new Command("Import-VM");
                    CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                    CommandParameter VMCmdPath = new CommandParameter("Path", Path);

                    Logging.LogCreate().Info(string.Format("Calling Import-VM with ComputerName={0}, Path={1}.", ComputerName, Path));


                    cmd.Parameters.Add(VMCmdComputer);
                    cmd.Parameters.Add(VMCmdPath);
                    pipeLine.Commands.Add(cmd);
                    pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("Import-VM failed with {0}.", errors[i].ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in ImportVM {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit ImportVM."));

            return isSuccess;
        }

        /// <summary>
        /// Reads the state of a VM chosen by name. state stays the literal text "null" when Get-VM
        /// writes an error or returns no VM, and the second case still returns true, so a caller
        /// must check state as well as the result to know the VM exists.
        /// </summary>
        public bool GetVM(string ComputerName, string VMName, out string state)
        {
            bool isSuccess = true;
            state = "null";
            Logging.LogCreate().Debug(string.Format("Enter GetVM."));

            try
            {

                Command cmd = new Command("Get-VM");
                CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                CommandParameter VMCmdName = new CommandParameter("Name", VMName);

                Logging.LogCreate().Debug(string.Format("Calling Get-VM with ComputerName={0}, Name={1}.", ComputerName, VMName));


                cmd.Parameters.Add(VMCmdComputer);
                cmd.Parameters.Add(VMCmdName);

                string errorMsg = string.Empty;
                // Any exception from the helper, such as a null runspace, lands in the catch
                // below.
                Collection<PSObject> results = ExecutePowerShellCommand(cmd, out errorMsg);

                // A non-empty errorMsg means Get-VM wrote at least one error, usually because no
                // VM has that name; any objects it also returned are ignored.
                if (errorMsg != string.Empty)
                {
                    Logging.LogCreate().Debug(string.Format("Could not find a VM by name {0}.Error={1}", VMName, errorMsg));
                    isSuccess = false;
                }
                else
                {
                    // If several VMs share the name, each overwrites state, so the last one
                    // returned wins.
                    foreach (PSObject _VM in results)
                    {
                        // A result without a State property makes the indexer return null, so
                        // .Value throws a NullReferenceException that the catch turns into false.
                        state = _VM.Properties["State"].Value.ToString();
                        Logging.LogCreate().Info(string.Format("Get-VM: VM {0} has state '{1}'.", VMName, state));
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in GetVM {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit GetVM."));

            return isSuccess;
        }

        /// <summary>
        /// Lists the GUIDs of VMs on ComputerName that have at least one Recovery snapshot. VMlist
        /// is created before the try, so it is never null, even after an exception.
        /// </summary>
        public bool GetVMsWithRecoverySnapshots(string ComputerName, out List<string> VMlist)
        {

            Logging.LogCreate().Debug(string.Format("Enter GetVMsWithRecoverySnapshots"));
            VMlist = new List<string>();
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmdGetVMs = new Command("Get-VM");
                    CommandParameter cmdParaCompName = new CommandParameter("ComputerName", ComputerName);

                    Command cmdGetVMSnapshots = new Command("Get-VMSnapshot");
                    CommandParameter cmdSnapshotType = new CommandParameter("SnapShotType", "Recovery");

                    cmdGetVMs.Parameters.Add(cmdParaCompName);
                    cmdGetVMSnapshots.Parameters.Add(cmdSnapshotType);

                    // Every VM on the host is piped into Get-VMSnapshot -SnapShotType Recovery, so
                    // the output is snapshot objects, not VMs; VMName and VMId below are read from
                    // each snapshot.
                    pipeLine.Commands.Add(cmdGetVMs);
                    pipeLine.Commands.Add(cmdGetVMSnapshots);

                    Collection<PSObject> results = pipeLine.Invoke();
                    // Errors make the result false, but the snapshots that were returned are still
                    // collected, so a caller may receive a partial list together with false.
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Debug(string.Format("GetVMsWithRecoverySnapshots failed with {0}.", errors[i].ToString()));
                        }
                    }

                    foreach (PSObject _VM in results)
                    {
                        string vmName = _VM.Properties["VMName"].Value.ToString();
                        string guid = _VM.Properties["VMId"].Value.ToString();
                        // An empty VMId skips that snapshot with a warning, so the VM does not
                        // appear in the list.
                        if (guid.Length == 0)
                        {
                            Logging.LogCreate().Warn(string.Format("VM {0} returned empty GUID, hence will not remove recovery snapshot.", vmName));
                            continue;
                        }

                        // GUIDs are lower-cased so callers can compare them without regard to
                        // case. A VM with two recovery snapshots is added twice, because one entry
                        // is made per snapshot.
                        VMlist.Add(guid.ToLower());
                        Logging.LogCreate().Info(string.Format("VM {0}:{1} has recovery snapshots.", vmName, guid));
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in GetVMsWithRecoverySnapshots {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit GetVMsWithRecoverySnapshots"));

            return isSuccess;
        }

        /// <summary>
        /// Looks up a VM by GUID and reports its current state and name. Both outputs start empty
        /// and stay empty when Get-VM returns nothing, and that case still returns true; a
        /// non-empty error string from Get-VM returns false.
        /// </summary>
        public bool GetVMbyGuid(string ComputerName, string VmGuidName, out string state, out string currentVMName)
        {

            bool isSuccess = true;
            state = string.Empty;
            currentVMName = string.Empty;

            Logging.LogCreate().Debug(string.Format("===> GetVMbyGuid on Computer:{0} [{1}]", ComputerName, VmGuidName));

            try
            {
                Command cmd = new Command("Get-VM");
                CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                CommandParameter VMCmdId = new CommandParameter("Id", VmGuidName);

                cmd.Parameters.Add(VMCmdComputer);
                cmd.Parameters.Add(VMCmdId);

                Logging.LogCreate().Debug(string.Format("Calling Get-VM -ComputerName {0} -Id {1}.", ComputerName, VmGuidName));

                string errorMsg = string.Empty;
                Collection<PSObject> results = ExecutePowerShellCommand(cmd, out errorMsg);

                // Get-VM -Id for a GUID that does not exist writes an error record, which ends up
                // here as failure.
                if (errorMsg != string.Empty)
                {
                    Logging.LogCreate().Debug(string.Format("Failed to execute PowerShell Get-VM by Guid {0}.", VmGuidName));
                    isSuccess = false;
                }
                else
                {
                    // An -Id lookup matches at most one VM on a host, so this loop normally runs
                    // once; if more came back, the last one would win.
                    foreach (PSObject _VM in results)
                    {
                        state = _VM.Properties["State"].Value.ToString();
                        currentVMName = _VM.Properties["Name"].Value.ToString();
                        Logging.LogCreate().Info(string.Format("Get-VM: VM {0} has name '{1}' and state '{2}'.", VmGuidName, currentVMName, state));
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in GetVM {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("<=== GetVMbyGuid. isFound={0}", isSuccess));

            return isSuccess;
        }

        /// <summary>
        /// Merges the virtual disk at Path into DestinationPath with Merge-VHD on ComputerName.
        /// Success means only that no error record was written.
        /// </summary>
        public bool MergeVHD(string ComputerName, string Path, string DestinationPath)
        {

            Logging.LogCreate().Debug(string.Format("Enter MergeVHD."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmd = new Command("Merge-VHD");
                    CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                    CommandParameter VMCmdPath = new CommandParameter("Path", Path);
                    CommandParameter VMCmdDestinationPath = new CommandParameter("DestinationPath", DestinationPath);

                    Logging.LogCreate().Info(string.Format("Calling Merge-VHD with ComputerName={0}, Path={1}, DestinationPath={2}.", ComputerName, Path, DestinationPath));

                    cmd.Parameters.Add(VMCmdComputer);
                    cmd.Parameters.Add(VMCmdPath);
                    cmd.Parameters.Add(VMCmdDestinationPath);
                    pipeLine.Commands.Add(cmd);
                    pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("Merge-VHD failed with {0}.", errors[i].ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in MergeVHD {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit MergeVHD."));

            return isSuccess;
        }

        /// <summary>
        /// Finds the parent of a differencing disk with Get-VHD. parentVhd stays empty for any
        /// other disk type, while the result is still true, so an empty parent with true means the
        /// disk has no parent.
        /// </summary>
        public bool ParentVHD(string ComputerName, string childVhd, out string parentVhd)
        {

            Logging.LogCreate().Debug(string.Format("Enter ParentVHD."));
            // Starts false, unlike the other methods: the result becomes true only when Get-VHD
            // returns at least one disk object.
            bool isSuccess = false;
            parentVhd = string.Empty;

            try
            {
                Collection<PSObject> results;
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmd = new Command("Get-VHD");
                    CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                    CommandParameter VMCmdPath = new CommandParameter("Path", childVhd);

                    Logging.LogCreate().Info(string.Format("Calling Get-VHD with ComputerName={0}, Path={1}.", ComputerName, childVhd));

                    cmd.Parameters.Add(VMCmdComputer);
                    cmd.Parameters.Add(VMCmdPath);
                    pipeLine.Commands.Add(cmd);
                    results = pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("Get-VHD failed with {0}.", errors[i].ToString()));
                        }
                    }

                    // This loop runs after the error check, so any returned disk sets isSuccess
                    // back to true even when error records were also written.
                    foreach (PSObject _VHD in results)
                    {
                        string vhdType = _VHD.Properties["VhdType"].Value.ToString();
                        // VhdType is compared as text, case-sensitively, with "Differencing";
                        // Fixed and Dynamic disks leave parentVhd empty.
                        if (vhdType.Equals("Differencing"))
                        {
                            parentVhd = _VHD.Properties["ParentPath"].Value.ToString();
                            Logging.LogCreate().Info(string.Format("Get-VHD: child '{0}' has parent '{1}'.", childVhd, parentVhd));
                        }
                        isSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in ParentVHD {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit ParentVHD."));

            return isSuccess;
        }

        /// <summary>
        /// Points an existing disk slot of the named VM, chosen by controller number and location,
        /// at the file in Path with Set-VMHardDiskDrive. The integers are passed as integer
        /// parameter values, not as text.
        /// </summary>
        public bool SetVMHardDiskDrive(string ComputerName,  string VmName, string Path, int ControllerNumber, int ControllerLocation)
        {

            Logging.LogCreate().Debug(string.Format("Enter SetVMHardDiskDrive."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmd = new Command("Set-VMHardDiskDrive");
                    CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                    CommandParameter VMCmdName = new CommandParameter("VMName", VmName);
                    CommandParameter VMCmdPath = new CommandParameter("Path", Path);
                    CommandParameter VMCmdCNumber = new CommandParameter("ControllerNumber", ControllerNumber);
                    CommandParameter VMCmdCLocation = new CommandParameter("ControllerLocation", ControllerLocation);

                    Logging.LogCreate().Info(string.Format("Calling SetVMHardDiskDrive with --ComputerName {0} --VMName {1} --Path {2} --ControllerNumber {3} --ControllerLocation {4}.",
                        ComputerName, VmName, Path, ControllerNumber, ControllerLocation));

                    cmd.Parameters.Add(VMCmdComputer);
                    cmd.Parameters.Add(VMCmdName);
                    cmd.Parameters.Add(VMCmdPath);
                    cmd.Parameters.Add(VMCmdCNumber);
                    cmd.Parameters.Add(VMCmdCLocation);
                    pipeLine.Commands.Add(cmd);
                    pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("Set-VMHardDiskDrive failed with {0}.", errors[i].ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in Set-VMHardDiskDrive {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit Set-VMHardDiskDrive."));

            return isSuccess;
        }


        /// <summary>
        /// Lists the hard-disk drives attached to the VM with the given GUID. results holds
        /// whatever Invoke returned, even when errors were also written, and stays null only if an
        /// exception is thrown before Invoke completes.
        /// </summary>
        public bool GetVMHardDiskDrive(string ComputerName, HypervVm vm, out Collection<PSObject> results)
        {
            Logging.LogCreate().Debug(string.Format("Enter GetVMHardDiskDrive."));
            bool isSuccess = true;
            results = null;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmdGetVm = new Command("Get-VM");
                    CommandParameter paramVMGuid = new CommandParameter("Id", vm.VmGuidName.ToString());
                    CommandParameter VMCmdComputer = new CommandParameter("ComputerName", ComputerName);
                    Command cmd = new Command("Get-VMHardDiskDrive");

                    Logging.LogCreate().Info(string.Format("Calling Get-VM -ComputerName {0} -Id {1} | GetVMHardDiskDrive", ComputerName, vm.VmGuidName.ToString()));

                    cmdGetVm.Parameters.Add(paramVMGuid);
                    cmdGetVm.Parameters.Add(VMCmdComputer);
                    pipeLine.Commands.Add(cmdGetVm);
                    pipeLine.Commands.Add(cmd);
                    // Each returned PSObject is one drive; reading its properties is up to the
                    // caller.
                    results = pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("Get-VMHardDiskDrive failed with {0}.", errors[i].ToString()));
                        }
                    }

                }
            }
            catch(Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in Get-VMHardDiskDrive {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit Get-VMHardDiskDrive."));

            return isSuccess;
        }

        /// <summary>
        /// Empties the snapshot list in a VM configuration XML file: every &lt;snapshots&gt;
        /// element is replaced by one holding an empty list of size 0, and the file is saved in
        /// place. A file without the tag is saved unchanged, and a missing or malformed file
        /// returns false.
        /// </summary>
        public bool UpdateConfigXMLSnapshot(string ComputerName, string ConfigXmlFile)
        {

            Logging.LogCreate().Debug(string.Format("Enter UpdateConfigXMLSnapshot."));
            bool isSuccess = true;

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(ConfigXmlFile);

                // GetElementsByTagName returns a list that follows later changes to the document.
                // Because each replacement uses the same tag at the same position, the count and
                // indexing stay valid while the loop replaces elements.
                XmlNodeList snapshotsNodeList = xmlDocument.GetElementsByTagName("snapshots");

                for (int iCnt = 0; iCnt < snapshotsNodeList.Count; iCnt++)
                {
                    Logging.LogCreate().Info(string.Format("Snapshots element: {0}.", snapshotsNodeList[iCnt].InnerXml));

                    XmlElement newSnapshotsElement = xmlDocument.CreateElement("snapshots");
                    // The new content is a list whose size element is the integer 0.
                    newSnapshotsElement.InnerXml = "<list><size type=\"integer\">0</size></list>";

                    XmlNode parentNode = snapshotsNodeList[iCnt].ParentNode;
                    // ReplaceChild swaps the whole old element, and with it every snapshot entry
                    // it held.
                    parentNode.ReplaceChild(newSnapshotsElement, snapshotsNodeList[iCnt]);
                }

                // Nothing is written to disk until all replacements are done; an exception before
                // this line leaves the file unchanged.
                xmlDocument.Save(ConfigXmlFile);
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in UpdateConfigXMLSnapshot {0}.", ex.Message));
                isSuccess = false;
            }
            Logging.LogCreate().Debug(string.Format("Exit UpdateConfigXMLSnapshot."));
            return isSuccess;
        }

        /// <summary>
        /// Deletes every Recovery snapshot of the VM with the given GUID on ComputerName. If the VM
        /// has none, the middle stage emits nothing, Remove-VMSnapshot receives no input, and the
        /// result is true.
        /// </summary>
        public bool RemoveVMSnapshot(string ComputerName, string VmID)
        {
            Logging.LogCreate().Debug(string.Format("Enter RemoveVMSnapshot."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmdGetVM = new Command("Get-VM");
                    CommandParameter paraCompName = new CommandParameter("ComputerName", ComputerName);
                    CommandParameter cmdParaGuid = new CommandParameter("Id", VmID);

                    Command cmdGetVMSnapshot = new Command("Get-VMSnapshot");
                    CommandParameter snapshotType = new CommandParameter("SnapShotType", "Recovery");

                    Command cmdRemVMSnapshot = new Command("Remove-VMSnapshot");


                    Logging.LogCreate().Info(string.Format("Calling Get-VMSnapshot with ComputerName={0}, GUID={1}, SnapShotType=Recovery | Remove-VMSnapshot.", ComputerName, VmID));

                    cmdGetVM.Parameters.Add(paraCompName);
                    cmdGetVM.Parameters.Add(cmdParaGuid);
                    // Stage order is VM, then its recovery snapshots, then removal, so only that
                    // VM's Recovery snapshots reach Remove-VMSnapshot.
                    pipeLine.Commands.Add(cmdGetVM);

                    cmdGetVMSnapshot.Parameters.Add(snapshotType);
                    pipeLine.Commands.Add(cmdGetVMSnapshot);
                    pipeLine.Commands.Add(cmdRemVMSnapshot);

                    pipeLine.Invoke();
                    // A failure at any stage, including Get-VM not finding the GUID, is reported
                    // as one overall failure.
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;

                        // Find out if any errors occurred
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Error(string.Format("RemoveVMSnapshot failed with {0}.", errors[i].ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in RemoveVMSnapshot {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit RemoveVMSnapshot."));

            return isSuccess;
        }

        /// <summary>
        /// Rewrites the file paths inside a restored VM's XML so they point at the restore target
        /// rather than the original location. It edits the VM configuration file found through the
        /// "VM Configuration" mapping, then, when incremental aVHD files and restore maps both
        /// exist, every XML in the target Snapshots folder. Any exception stops the work, but a
        /// file already saved stays saved.
        /// </summary>
        public bool UpdateConfigXmlForVmRedirectedRestore(string computerName, HypervVm vm)
        {

            Logging.LogCreate().Debug(string.Format("Enter UpdateConfigXmlForVmRedirectedRestore."));
            bool isSuccess = true;

            try
            {
                string configXmlFile = string.Empty;
                // Only the first mapping whose type is "VM Configuration" is used, even if there
                // are more.
                foreach(VmElementMapping vmEle in vm.VmElementMappingList)
                {
                    if (vmEle.ElementType == "VM Configuration")
                    {
                        // Example: RestoreDestination "D:\R" and GUID "ABC" give "D:\R\Virtual
                        // Machines\ABC.xml".
                        configXmlFile = vmEle.RestoreDestination + "\\Virtual Machines\\" + vm.VmGuidName + ".xml";
                        break;
                    }
                }

                // With no configuration mapping, the VM XML is skipped, but the snapshot XML pass
                // below still runs.
                if (configXmlFile.Length > 0)
                {
                    // Update Virtual Machine xml
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(configXmlFile);


                    XmlNodeList pathnameNodeList = xmlDocument.GetElementsByTagName("pathname");

                    // A non-empty aVHD list selects renaming by file name; otherwise disk paths
                    // are remapped through the "Virtual Hard Disk" mappings in the else branch.
                    if (vm.VmIncrInfo.AvhdFileList.Count > 0)
                    {
                        for (int i = 0; i < pathnameNodeList.Count; i++)
                        {
                            // Find matched aVHD file
                            foreach (ChildVhdFile aVHD in vm.VmIncrInfo.AvhdFileList)
                            {
                                // Each disk path in the XML is compared with every aVHD file, so a
                                // later aVHD with the same file name overrides an earlier match.
                                string FilePath = aVHD.File;

                                // A path without a backslash makes index -1: FileName becomes the
                                // whole string, and Substring(0, -1) throws, which ends the method
                                // with false.
                                int index = FilePath.LastIndexOf('\\');
                                string FileName = FilePath.Substring(index + 1);
                                string FileDir = FilePath.Substring(0, index);

                                // The match uses InnerXml, but the write below uses InnerText; the
                                // two differ only when the path holds characters that XML escapes.
                                string Path = pathnameNodeList[i].InnerXml;

                                int index2 = Path.LastIndexOf('\\');
                                string FileName2 = Path.Substring(index2 + 1);

                                // Only the file name is compared, case-insensitively. Example:
                                // aVHD "E:\New\disk_1.avhd" and XML path "C:\Old\DISK_1.avhd"
                                // match, and the node becomes "E:\New\DISK_1.avhd", keeping the
                                // XML's spelling of the name.
                                if (FileName2.Equals(FileName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string newPath = FileDir + "\\" + FileName2;
                                    pathnameNodeList[i].InnerText = newPath;
                                }
                            }
                        }

                        // Saved-state files (memory and VSV) are moved under the target
                        // configuration directory, into a folder named after the VM GUID.
                        XmlNodeList savedstateNodeList = xmlDocument.GetElementsByTagName("savedstate");
                        for (int x = 0; x < savedstateNodeList.Count; x++)
                        {
                            // The inner foreach visits every savedstate element on each pass of
                            // the outer loop. Because the new path depends only on the file name,
                            // repeated passes write the same value.
                            foreach (XmlNode savedItems in savedstateNodeList)
                            {
                                XmlNodeList childNodes = savedItems.ChildNodes;
                                foreach (XmlNode itemNode in childNodes)
                                {
                                    if (itemNode.Name == "memlocation" || itemNode.Name == "vsvlocation")
                                    {
                                        string tmpFileName = itemNode.InnerText;
                                        int index = tmpFileName.LastIndexOf('\\');
                                        string FileName = tmpFileName.Substring(index + 1);

                                        // Example: TargetBaseConfigDirectory "F:\VMs", GUID "ABC"
                                        // and file "x.bin" give "F:\VMs\Virtual
                                        // Machines\ABC\x.bin".
                                        string newFilePath = vm.TargetBaseConfigDirectory + "\\Virtual Machines\\" + vm.VmGuidName + "\\" + FileName;
                                        itemNode.InnerText = newFilePath;
                                    }
                                }

                            }//End foreach
                        }//End for

                        // Every slp_data_root element is set to the target configuration
                        // directory.
                        XmlNodeList dataRootNodeList = xmlDocument.GetElementsByTagName("slp_data_root");
                        int dataRootNodeCount = dataRootNodeList.Count;
                        for (int i = 0; i < dataRootNodeCount; i++)
                        {
                            dataRootNodeList[i].InnerText = vm.TargetBaseConfigDirectory;
                        }//End for
                    }
                    else
                    {
                        // vhd and avhd must be restored to new right location
                        for (int i = 0; i < pathnameNodeList.Count; i++)
                        {
                            // Each disk path in the XML is compared with every mapping, but only
                            // "Virtual Hard Disk" mappings whose RestoreSource equals the full
                            // path, case-insensitively, rewrite it.
                            foreach (VmElementMapping vhdFile in vm.VmElementMappingList)
                            {
                                // The path is read again on each inner iteration, so after a
                                // rewrite, later mappings are compared with the new path rather
                                // than the original.
                                string pTmp = pathnameNodeList[i].InnerXml;
                                if (vhdFile.ElementType == "Virtual Hard Disk" && pTmp.Equals(vhdFile.RestoreSource, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string Path = vhdFile.RestoreSource;
                                    // Split always returns at least one element, so the last
                                    // element is the file name, or the whole string when there is
                                    // no backslash.
                                    string[] pathArray = Path.Split('\\');
                                    int pathArrayLen = pathArray.GetLength(0);
                                    if (pathArrayLen > 0)
                                    {
                                        string FileName = pathArray[pathArrayLen - 1];
                                        // Example: RestoreSource "C:\VMs\disk.vhd" and
                                        // RestoreDestination "E:\R" give "E:\R\disk.vhd".
                                        string newPath = vhdFile.RestoreDestination + "\\" + FileName;
                                        pathnameNodeList[i].InnerText = newPath;
                                    }
                                }
                            }//End foreach
                        }
                    }

                    // Save
                    xmlDocument.Save(configXmlFile);

                }//End if


                // The snapshot pass needs both aVHD files and restore maps. The Snapshots folder
                // must exist under the target directory, or EnumerateFiles throws and the method
                // returns false after the VM XML has already been saved.
                if (vm.VmIncrInfo.AvhdFileList.Count > 0  && vm.RestoreMapList.Count > 0)
                {
                    // Update all xml under 'Snapshot directory'
                    IEnumerable<string> snapshotXmlFiles = System.IO.Directory.EnumerateFiles(vm.TargetBaseConfigDirectory + "\\Snapshots", "*.xml");
                    // Only .xml files directly in the Snapshots folder are edited; subfolders are
                    // not searched.
                    foreach(string xmlFile in  snapshotXmlFiles)
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.Load(xmlFile);

                        XmlNodeList pathnameNodeList = xmlDocument.GetElementsByTagName("pathname");
                        int vhdNum = pathnameNodeList.Count;
                        for (int i = 0; i < vhdNum; i++)
                        {
                            string oldVhdOrAvhdLocation = pathnameNodeList[i].InnerText;
                            // Empty pathname elements are left as they are.
                            if (oldVhdOrAvhdLocation.Length > 0)
                            {
                                // (VHD Location = vm.RestoreMapList[].RestoreSource) => (New VHD Location = vm.RestoreMapList[].RestoreDestination)
                                foreach (RestoreMap rmap in vm.RestoreMapList)
                                {
                                    // Unlike the aVHD rename above, a match here needs the full
                                    // old path, and the node receives RestoreDestination as a
                                    // whole. Example: RestoreSource "C:\Old\a.avhd" and
                                    // RestoreDestination "E:\New\a.avhd" change exactly that path
                                    // to the new one.
                                    if (rmap.RestoreSource.Equals(oldVhdOrAvhdLocation, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        int index = oldVhdOrAvhdLocation.LastIndexOf('\\');
                                        string AvhdFileName = oldVhdOrAvhdLocation.Substring(index + 1);

                                        string newVhdOrAvhdLocation = rmap.RestoreDestination;
                                        pathnameNodeList[i].InnerText = newVhdOrAvhdLocation;
                                    }
                                }
                            }
                        }

                        // Save
                        xmlDocument.Save(xmlFile);
                    }

                }//End if

            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in UpdateConfigXmlForVmRedirectedRestore {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit UpdateConfigXmlForVmRedirectedRestore."));
            return isSuccess;
        }

        /// <summary>
        /// Makes the VM with the given GUID highly available under the given name with
        /// Add-VMToCluster, which runs with no computer name, against the cluster of the machine
        /// running the runspace. Any failure is checked against the cluster: if the VM already
        /// exists there, the call still returns true.
        /// </summary>
        public bool AddVMToCluster(string VMguid, string VMname)
        {

            Logging.LogCreate().Debug(string.Format("Enter AddVMToCluster."));
            bool isSuccess = true;
            Collection<PSObject> results;
            string groupName = null;

            try
            {
                Command cmd = new Command("Add-VMToCluster");
                CommandParameter VMCmdId = new CommandParameter("VMId", VMguid);
                CommandParameter VMCmdName = new CommandParameter("Name", VMname);

                Logging.LogCreate().Info(string.Format("Calling Add-VMToCluster with VMId={0} and Name={1}.", VMguid, VMname));


                cmd.Parameters.Add(VMCmdId);
                cmd.Parameters.Add(VMCmdName);

                string errorMsg = string.Empty;
                // groupName is filled from the results below but used only for logging.
                results = ExecutePowerShellCommand(cmd, out errorMsg);

                if (errorMsg != string.Empty)
                {
                    // Error records are raised as an exception so that they take the same catch
                    // path as a thrown error and get the same cluster-existence check.
                    throw new Exception(errorMsg);
                }

                // Each returned object is the cluster group created for the VM; its Name is
                // logged.
                foreach (PSObject _VM in results)
                {
                    groupName = _VM.Properties["Name"].Value.ToString();
                    Logging.LogCreate().Info(string.Format("Add-VMToCluster: Created Cluster Group '{0}' for VM '{1}'.", groupName, VMguid));
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Warn(string.Format("Exception in AddVMToCluster {0}.", ex.Message));

                // Need to know if VM is on cluster.
                ClusterDataProvider cluster = new ClusterDataProvider();
                // Runs outside the try, so an exception from this check is not caught here and
                // reaches the caller.
                bool isClusterVMExist = cluster.doesVMexistsOnCluster(VMguid);

                // A failure with the VM already on the cluster counts as success, so calling this
                // twice for the same VM is not reported as an error.
                if (!isClusterVMExist)
                {
                    isSuccess = false;
                }

            }

            Logging.LogCreate().Debug(string.Format("Exit AddVMToCluster."));

            return isSuccess;
        }

        /// <summary>
        /// Removes the VM's cluster group and its resources from the cluster with Get-ClusterGroup
        /// -VMId | Remove-VMFromCluster. Error records are only logged as warnings; only an
        /// exception makes the result false, so a VM that was never clustered still returns true.
        /// </summary>
        public bool RemoveVMFromCluster(string VMguid)
        {

            Logging.LogCreate().Debug(string.Format("===> RemoveVMFromCluster."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmdGetClusGrp = new Command("Get-ClusterGroup");
                    CommandParameter cmdParaVMguid = new CommandParameter("VMId", VMguid);

                    Command cmdRemVMClus = new Command("Remove-VMFromCluster");
                    // -RemoveResources also deletes the group's cluster resources, and -Force
                    // skips the confirmation prompt.
                    CommandParameter cmdParaRemResource = new CommandParameter("RemoveResources");
                    CommandParameter cmdForce = new CommandParameter("Force");

                    Logging.LogCreate().Info(string.Format("Calling Get-ClusterGroup with VMId={0} | Remove-VMFromCluster.", VMguid));

                    cmdGetClusGrp.Parameters.Add(cmdParaVMguid);
                    cmdRemVMClus.Parameters.Add(cmdParaRemResource);
                    cmdRemVMClus.Parameters.Add(cmdForce);
                    // The group found for the VM GUID is piped into the removal, so only that VM's
                    // group is removed.
                    pipeLine.Commands.Add(cmdGetClusGrp);
                    pipeLine.Commands.Add(cmdRemVMClus);
                    pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        // Find out if any errors occurred
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        // The errors are logged as warnings without changing isSuccess.
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Warn(string.Format("Remove-VMFromCluster failed with Error={0}.", errors[i].ToString()));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Warn(string.Format("Exception in RemoveVMFromCluster {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit RemoveVMFromCluster."));

            return isSuccess;
        }

        /// <summary>
        /// Moves the cluster group that owns the VM with the given GUID to nodeName. Unlike
        /// RemoveVMFromCluster, any error record here makes the result false.
        /// </summary>
        public bool MoveVMtoClusterNode(string nodeName, string VMguid)
        {

            Logging.LogCreate().Debug(string.Format("===> MoveVMtoClusterNode."));
            bool isSuccess = true;

            try
            {
                using (Pipeline pipeLine = remoteRunSpace.CreatePipeline())
                {
                    Command cmdGetClusGrp = new Command("Get-ClusterGroup");
                    CommandParameter cmdParaVMguid = new CommandParameter("VMId", VMguid);

                    Command cmdMoveClusGrp = new Command("Move-ClusterGroup");
                    CommandParameter cmdParaNode = new CommandParameter("Node", nodeName);

                    Logging.LogCreate().Info(string.Format("Calling Get-ClusterGroup with VMId={0} | Move-ClusterGroup with Node={1}", VMguid, nodeName));

                    cmdGetClusGrp.Parameters.Add(cmdParaVMguid);
                    cmdMoveClusGrp.Parameters.Add(cmdParaNode);
                    pipeLine.Commands.Add(cmdGetClusGrp);
                    pipeLine.Commands.Add(cmdMoveClusGrp);
                    // Get-ClusterGroup -VMId finds the group that owns the VM and pipes it into
                    // Move-ClusterGroup -Node.
                    pipeLine.Invoke();

                    // Find out if any errors occurred
                    if (pipeLine.Error.Count > 0)
                    {
                        isSuccess = false;
                        Collection<object> errors = pipeLine.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            Logging.LogCreate().Warn(string.Format("MoveVMtoClusterNode failed with Error={0}.", errors[i].ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Warn(string.Format("Exception in MoveVMtoClusterNode {0}.", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("Exit MoveVMtoClusterNode."));

            return isSuccess;
        }

        /// <summary>
        /// Finds the name of the cluster reached through hostName with Get-Cluster -Name.
        /// clusterName stays empty unless the call writes no error and returns at least one object.
        /// </summary>
        public bool GetClusterName(string hostName, out string clusterName)
        {
            bool isSuccess = false;
            clusterName = string.Empty;
            Logging.LogCreate().Debug(string.Format("===> GetClusterName."));

            try
            {
                string errorMsg = string.Empty;

                Command cmd = new Command("Get-Cluster");
                cmd.Parameters.Add(new CommandParameter("Name", hostName));
                Collection<PSObject> results = ExecutePowerShellCommand(cmd, out errorMsg);

                // A call that returns no cluster and writes no error takes the else branch and
                // logs an empty error text.
                if (string.IsNullOrEmpty(errorMsg) && results.Count > 0)
                {
                    // Only the first result is used, and its Name becomes the output.
                    clusterName = results[0].Properties["Name"].Value.ToString();
                    Logging.LogCreate().Debug(string.Format("clusterName: {0}", clusterName));
                    isSuccess = true;
                }
                else
                {
                    Logging.LogCreate().Error(string.Format("GetClusterName failed with {0}.", errorMsg));
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Exception in GetClusterName {0}", ex.Message));
                isSuccess = false;
            }

            Logging.LogCreate().Debug(string.Format("<=== GetClusterName."));

            return isSuccess;
        }

        /// <summary>
        /// Drains the given pipeline's error reader and logs each record at error level, prefixed
        /// with cmd. It must run after Invoke and before anything else reads the reader, because
        /// ReadToEnd empties it.
        /// </summary>
        private void LogPowerShellError(string cmd, Pipeline pipeLine)
        {
            Collection<object> errors = pipeLine.Error.ReadToEnd();
            for (int i = 0; i < errors.Count; i++)
            {
                Logging.LogCreate().Error(string.Format("{0} failed with {1}.", cmd, errors[i].ToString()));
            }
        }
    }
}
