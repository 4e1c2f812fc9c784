/*
 * Gathers static helpers for a Windows setup tool: reading values from the local machine registry
 * hive, resolving a host's IP address by running ping, running an external program and judging it
 * by its exit code, and restarting or finding Windows services. DotNetInstallPath reads the .NET 4
 * folder from the registry, and RunRegAsm and RunInstallUtil join it with their tool name before
 * handing it to RunProcess. The cmd-file helpers treat a file in a var directory as a list of flag
 * lines. ReadCmdFile loads that file and DoesFlagExistInTextline matches a flag against its lines,
 * and the add and value-reading helpers build on those two, while removal reads and rewrites the
 * file itself. Most failures are logged and reported as false, null, an empty result or text
 * appended to a caller's StringBuilder rather than thrown.
 */
using System;
using System.IO;
using System.Net;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using RENRILIO.FENDABEX.Common;
using System.ServiceProcess;

namespace RENRILIO.FENDABEX.Common
{
    /// <remarks>
    ///     Utility class of miscellaneous functions
    /// </remarks>
    static internal class Utility
    {
        /// <summary>
        /// DotNetInstallPath checks the Client subkey first and falls back to this one.
        /// </summary>
        private const string DotNetFullKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        private const string DotNetClientKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Client";
        /// <summary>
        /// Install is compared with DotNetInstallState.INSTALLED, and InstallPath supplies the
        /// folder that the tool names are appended to.
        /// </summary>
        private const string Install = "Install";
        private const string InstallPath = "InstallPath";

        enum DotNetInstallState
        {
            /// <summary>
            /// Only the number 1 counts as installed; any other number, or a missing value turned
            /// into 0, does not.
            /// </summary>
            INSTALLED = 1
        }

        /// <summary>
        /// Returns null both when the subkey is absent and when the value name is absent under it,
        /// so callers must handle null; the using declarations dispose both keys on exit.
        /// </summary>
        internal static object GetLocalMachineRegValue(string path, string param)
        {
            object value = null;
            using RegistryKey machine = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "");
            using RegistryKey key = machine.OpenSubKey(path);
            if (key != null)
            {
                value = key.GetValue(param);
            }
            return value;
        }

        internal static bool GetIPAddress(string hostName, int ipType, out string ipaddress)
        {
            bool retVal = true;
            try
            {
                // An available parameter to get the IP Address from hostname.
                string parameter = "-" + ipType + " " + hostName;
                // Example: ipType 4 and host "srv01" run "ping -4 srv01".
                ProcessStartInfo startinfo = new ProcessStartInfo("ping", parameter);
                startinfo.RedirectStandardOutput = true;
                // Redirecting output requires UseShellExecute to be false; CreateNoWindow keeps
                // the console hidden.
                startinfo.UseShellExecute = false;
                startinfo.CreateNoWindow = true;
                using Process p = new Process();
                p.StartInfo = startinfo;
                p.Start();

                // Output is read to the end before WaitForExit, so ping cannot stall on a full
                // output pipe.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();

                // Unknown hosts are detected only by this exact English phrase in ping's text.
                if (!output.Contains("Ping request could not find host"))
                {
                    //Read the contents between the [ ], strip them and return the string; a numeric host has none.
                    int startIndex = output.IndexOf('[') + 1;
                    int endIndex = output.IndexOf(']');

                    IPAddress address;
                    ipaddress = startIndex > 0 && endIndex > startIndex ? output.Substring(startIndex, endIndex - startIndex) : IPAddress.TryParse(hostName, out address) ? hostName : "";
                    // Success means a non-empty address was extracted.
                    retVal = ipaddress.Length > 0;
                }
                else
                {
                    ipaddress = "";
                    retVal = false;
                }
            }
            catch (Exception e)
            {
                retVal = false;
                ipaddress = "";
                // Exceptions, such as ping failing to start, end as false with an empty address.
                Logging.LogCreate().Info(String.Format("Problem in getting the IP address of the server: Excepton- {0}", e.Message));
            }
            return retVal;
        }

        /// <summary>
        /// Runs exepath hidden with the given arguments, captures only standard output and returns
        /// true only when the exit code is 0.
        /// </summary>
        internal static bool RunProcess(string exepath, string arguments)
        {
            bool retVal = false;
            string message = string.Empty;
            try
            {
                using Process p = new Process();

                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Arguments = arguments;
                p.StartInfo.FileName = exepath;
                p.Start();
                // Reading before WaitForExit keeps the child from blocking on a full output pipe;
                // standard error is not captured.
                message = p.StandardOutput.ReadToEnd();

                p.WaitForExit();

                // Defensive; this shouldn't be possible.
                if (!p.HasExited)
                {
                    message = "Utility.RunProcess() failed to wait for process to exit before continuing";
                    Logging.LogCreate().Warn(message);
                }

                if (0 == p.ExitCode)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                    // A nonzero exit logs the captured output as the error detail.
                    Logging.LogCreate().Error("Execution of the command '" + exepath + "' with the argument of '" + arguments + "' failed with the following output: " + message);
                }
            }
            catch (Exception e)
            {
                retVal = false;
                // Covers start failures such as a missing executable; retVal stays false.
                message = "Unable to execute the command '" + exepath + "' with the argument of '" + arguments + "' due to the following error:\n" + e.Message;
                Logging.LogCreate().Error(message);
            }

            // Logged at Info on every path, whether message holds the output, the wait warning or
            // the exception text.
            Logging.LogCreate().Info(message);
            return retVal;

        }

        /// <summary>
        /// Returns InstallPath from the first of the Client and Full keys whose Install value is 1,
        /// or an empty string when neither is; the unboxing casts require Install to be stored as a
        /// number.
        /// </summary>
        internal static string DotNetInstallPath()
        {
            string path = "";
            // The ?? 0 turns a missing key or value into 0, which is not INSTALLED, so the Full
            // key is tried next.
            int installValue = (int)(GetLocalMachineRegValue(DotNetClientKey, Install) ?? 0);
            if (installValue == (int)DotNetInstallState.INSTALLED)
            {
                // The result can be null if InstallPath is absent even though Install is 1;
                // callers test it with IsNullOrEmpty.
                path = (string)GetLocalMachineRegValue(DotNetClientKey, InstallPath);
                return path;
            }

            installValue = (int)(GetLocalMachineRegValue(DotNetFullKey, Install) ?? 0);
            if (installValue == (int)DotNetInstallState.INSTALLED)
            {
                path = (string)GetLocalMachineRegValue(DotNetFullKey, InstallPath);
                return path;
            }
            return path;
        }


        /// <summary>
        /// Returns true only when the .NET folder is found and regasm.exe exits with 0; the
        /// arguments are passed through unchanged.
        /// </summary>
        internal static bool RunRegAsm(string arguments)
        {
            bool retVal = false;
            try
            {
                string dotNetInstallPath = DotNetInstallPath();
                if (!String.IsNullOrEmpty(dotNetInstallPath))
                {
                    // The tool name is appended with no separator, so the registry folder must end
                    // in a backslash for this path to be correct.
                    string exepath = dotNetInstallPath + @"regasm.exe";
                    if (RunProcess(exepath, arguments))
                    {
                        retVal = true;
                    }
                    else
                    {
                        Logging.LogCreate().Error(String.Format("Failed to Register the assembly '{0}'.", arguments));
                    }
                }
                else
                {
                    Logging.LogCreate().Error(String.Format("Failed to Register the assembly '{0}' because the a required .NET utility of '{1}' was not found.", arguments, @"regasm.exe"));
                }
            }
            catch (Exception e)
            {
                // Catches exceptions from the registry read, such as an Install value that is not
                // a number.
                Logging.LogCreate().Error(String.Format("Failed to Register the assembly, Windows returned the following error: {0} ", e.Message));
            }
            return retVal;
        }

        /// <summary>
        /// Remove every line containing the specified flag ("cmdFlag") from the cmd file ("cmdFile") in the specified directory ("varDir").  
        /// </summary>
        /// <param name="cmdFlag">Flag to remove</param>
        /// <param name="cmdFile">Name of the cmd file</param>
        /// <param name="varDir">Directory holding the cmd file</param>
        /// <returns>true - if successful
        ///          false - otherwise</returns>
        internal static bool RemoveFlagFromCmdFile(string cmdFlag, string cmdFile, string varDir)
        {
            bool retVal = true;
            // Both "C:\var" and "C:\var\" become "C:\var\" before cmdFile is appended; the same
            // rule holds in the other cmd-file helpers.
            if (!varDir.EndsWith("\\"))
            {
                varDir += "\\";
            }
            string path = varDir + cmdFile;

            try
            {
                // A missing file is only a warning, nothing is created, and the result is false.
                if (!System.IO.File.Exists(path))
                {
                    Logging.LogCreate().Warn(String.Format("Failed to remove the cmd flag '{0}' from the cmd file '{1}' because the file does not exist.", cmdFlag, cmdFile));
                    retVal = false;
                }
                else
                {
                    string[] lines = System.IO.File.ReadAllLines(path);

                    // Lines are kept unless they contain the flag as a case-insensitive substring
                    // or are blank. Example: lines "--a", "", "--Debug=on" with flag "--debug"
                    // leave only "--a"; "--debugx" would be dropped too.
                    List<string> inputLines = new List<string>();

                    // copy the cmd file to inputLines but skip the lines to remove.
                    foreach (string line in lines)
                    {
                        // skip lines that contain the flag and empty lines.
                        if (!line.ToLower().Contains(cmdFlag.ToLower()) && !(String.IsNullOrWhiteSpace(line)))
                        {
                            inputLines.Add(line);
                        }
                    }

                    // recreate the cmd file with pruned inputLines
                    System.IO.File.Delete(path);
                    // When nothing is left the file is not recreated, so removing the only flag
                    // leaves no file and a later call returns false.
                    if (inputLines.Count != 0)
                    {
                        // Append mode on the just-deleted path creates a new file holding only the
                        // kept lines.
                        using (StreamWriter sw = new StreamWriter(path, true))
                        {
                            foreach (string line in inputLines)
                            {
                                sw.WriteLine(line);
                            }
                            sw.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logging.LogCreate().Error(String.Format("Failed to remove the cmd flag '{0}' from the cmd file '{1}' : Exception - {2}", cmdFlag, cmdFile, e.Message));
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Stops and restarts the avamarhelper service.
        /// </summary>
        internal static bool RestartGarladexHelperService(string svcName, int timeoutInMilliseconds)
        {

            // timeoutInMilliseconds is one budget shared by the stop and the start: the start wait
            // gets whatever the stop did not use.
            bool retVal = true;
            try
            {
                using ServiceController mhSvc = new ServiceController(svcName);
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutInMilliseconds);

                // Both stay 0 when the service is already stopped, so the start then gets the
                // whole budget.
                int milliSec = 0;
                int stopStartMilliSec = 0;

                // Stop service
                if (mhSvc.Status != ServiceControllerStatus.Stopped)
                {
                    milliSec = Environment.TickCount;
                    // Stop service
                    mhSvc.Stop();
                    // WaitForStatus throws when the timeout passes, which goes to the catch and
                    // returns false without attempting the start.
                    mhSvc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                    // record the time after the service stopped.
                    stopStartMilliSec = Environment.TickCount;
                }

                // Calculate the time difference what was spent for stopping service 
                int total_timeoutInMilliseconds = timeoutInMilliseconds - (stopStartMilliSec - milliSec);
                // Example: a 30000 ms budget and a stop taking 12000 ms leave 18000 ms for the
                // start. A result of 0 or less leaves the service stopped and returns false.
                if (total_timeoutInMilliseconds > 0)
                {
                    // Calculate for waiting for restart service end
                    timeout = TimeSpan.FromMilliseconds(total_timeoutInMilliseconds);

                    // Start service using same time deduct.
                    mhSvc.Start();
                    // A start that does not reach Running in time throws and is reported through
                    // the catch.
                    mhSvc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
                else
                {
                    Logging.LogCreate().Error(String.Format("The attempt to restart the service '{0}' timed out.", svcName));
                    retVal = false;
                }
            }
            catch (Exception e)
            {
                Logging.LogCreate().Error(String.Format("The attempt to restart the service '{0}' timed out due to the following error '{1}'.", svcName, e.Message));
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Appends cmdFlag as its own line unless a non-comment line already contains it, and
        /// creates the file holding just the flag when it is absent. It returns true in all three
        /// cases and false only on an exception, whose message is also appended to errorString.
        /// </summary>
        internal static bool AddFlagToCmdFile(string cmdFlag, string cmdFile, string varDir, StringBuilder errorString, bool addOnNewLine = false)
        {
            bool retVal = false;
            if (!varDir.EndsWith("\\"))
            {
                varDir += "\\";
            }
            string path = varDir + cmdFile;
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    // A new file gets the flag and a newline; addOnNewLine has no effect here.
                    System.IO.File.WriteAllText(path, cmdFlag + Environment.NewLine);
                    retVal = true;
                    return retVal;
                }

                // The lines are read before the append writer opens, so the presence check sees
                // the file as it was.
                string[] allText = System.IO.File.ReadAllLines(path);
                using (StreamWriter sw = new StreamWriter(path, true))
                {
                    // The check is the non-strict, case-sensitive substring match, so flag "--fed"
                    // counts as present when "--federated" is there.
                    if ((null == allText) || (!DoesFlagExistInTextline(allText, cmdFlag)))
                    {
                        if (addOnNewLine)
                        {
                            // WriteLine of "\n" puts a blank line before the flag, so the flag
                            // cannot join a last line that lacks a newline.
                            sw.WriteLine("\n"); // newline to ensure we don't run into another flag
                        }
                        sw.WriteLine(cmdFlag);
                    }
                    sw.Close();
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                string message = String.Format("Failed to add the flag '" + cmdFlag + "' to the file '" + path + "' due to the following error: {0} ", e.Message);
                errorString.Append(message);
                Logging.LogCreate().Error(message);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the file's lines, or null in two cases. When the file is missing, the result is
        /// only logged at Info and errorString is untouched; when reading fails, the message is
        /// appended to errorString. Callers must test for null.
        /// </summary>
        private static string[] ReadCmdFile(string cmdFile, string varDir, StringBuilder errorString)
        {
            string[] allText = null;
            if (!varDir.EndsWith("\\"))
            {
                varDir += "\\";
            }
            string path = varDir + cmdFile;
            try
            {
                if (File.Exists(path))
                {
                    allText = System.IO.File.ReadAllLines(path);
                }
                else
                {
                    Logging.LogCreate().Info(String.Format("File '{0}' does not exist", path));
                }
            }
            catch (Exception e)
            {
                string message = String.Format("Failed to read ' from the file '" + path + "' due to the following error: {0} ", e.Message);
                errorString.Append(message);
                Logging.LogCreate().Error(message);
            }
            return allText;
        }

        /// <summary>
        /// Reads a flag written as "flag", "flag=true|on" or "flag=false|off" using the strict
        /// match. It returns true for a bare flag or true/on. It returns false for false/off, an
        /// absent flag, a missing file or an unrecognized value, and an unrecognized value is also
        /// appended to errorString.
        /// </summary>
        internal static bool GetBooleanValueFromCmdFile(string cmdFlag, string cmdFile, string varDir, StringBuilder errorString)
        {
            bool retVal = false;
            string line = String.Empty;
            string[] allText = ReadCmdFile(cmdFile, varDir, errorString);

            try
            {
                // The line must first contain the flag with exact case, and only then is the text
                // before '=' compared ignoring case. So "--X=on" is not found for "--x", and "--x
                // = on" fails because "--x " differs from "--x".
                if ((null != allText) && DoesFlagExistInTextline(allText, cmdFlag, ref line, true))
                {
                    if (line.Contains("="))
                    {
                        // Only the text between the first and second '=' is used, lower-cased and
                        // trimmed: "--x=On" yields "on".
                        string strValue = line.Split('=')[1].ToLower().Trim();

                        if (strValue == "true" || strValue == "on")
                        {
                            retVal = true;
                        }
                        else if (strValue == "false" || strValue == "off")
                        {
                            retVal = false;
                        }
                        else
                        {
                            string message = String.Format("Invalid boolean value '{0}' for '{1}' flag", strValue, cmdFlag);
                            Logging.LogCreate().Error(message);
                            errorString.Append(message);
                        }
                    }
                    else if (line.ToLower().Trim() == cmdFlag.ToLower().Trim())
                    {
                        // A bare line equal to the flag, ignoring case and outer spaces, means
                        // true.
                        retVal = true;
                    }
                    else
                    {

                        // Any other matched line is logged at Debug and leaves the result false.
                        Logging.LogCreate().Debug(String.Format("Detect similar flag '{0}', so ignore it", line));
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, and the result stays false.
                Logging.LogCreate().Error(String.Format("Excetion occurred: {0}", e.Message));
            }

            return retVal;
        }

        // multi proxy flag is in the format of multiproxy=proxyA,proxyB
        internal static List<string> GetMultiProxyFlagValueFromCmdFile(string cmdFlag, string cmdFile, string varDir, StringBuilder errorString)
        {
            string line = String.Empty;
            List<string> proxies = new List<string>();

            // error handling is performed by lower APIs
            string[] allText = ReadCmdFile(cmdFile, varDir, errorString);
            // Uses the non-strict match, so the first non-comment line containing the flag
            // anywhere is taken; a missing file or flag gives an empty list, not null.
            if ((null != allText) && DoesFlagExistInTextline(allText, cmdFlag, ref line))
            {
                if (line.Contains(cmdFlag))
                {
                    // Everything after the first '=' is the list; when '=' is absent or at
                    // position 0, no proxies are returned.
                    int index = line.IndexOf("=");
                    if (index > 0)
                    {
                        string proxylist = line.Substring(index + 1);
                        // Example: "--multiproxy=proxyA<x>, proxyB,," splits into "proxyA<x>" and
                        // " proxyB"; empty entries from doubled or trailing commas are dropped.
                        string[] proxieslist = proxylist.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string proxyentry in proxieslist)
                        {
                            // Text from '<' onward is cut and the rest is trimmed, so "proxyA<x>"
                            // becomes "proxyA" and " proxyB" becomes "proxyB".
                            if (proxyentry.Contains("<"))
                            {
                                int pos = proxyentry.IndexOf('<');
                                proxies.Add(proxyentry.Substring(0, pos).Trim());
                            }
                            else
                            {
                                proxies.Add(proxyentry.Trim());
                            }
                        }
                    }
                }
            }
            return proxies;
        }

        /// <summary>
        /// Takes a full file path rather than a directory and name, and returns false when the file
        /// is missing or unreadable; otherwise it returns the non-strict match result.
        /// </summary>
        internal static bool DoesFlagExistInCmdFile(string cmdPath, string flag)
        {
            bool retVal = false;
            try
            {
                if (System.IO.File.Exists(cmdPath))
                {
                    string[] allText = System.IO.File.ReadAllLines(cmdPath);
                    retVal = DoesFlagExistInTextline(allText, flag);
                }
            }
            catch (Exception e)
            {
                Logging.LogCreate().Error(String.Format("Unable to determine if the flag '" + flag + "' exists in the file '" + cmdPath +
                    "' due to the following error: {0} ", e.Message));
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Scans trimmed lines for one that contains flag with exact case and does not start with
        /// the comment character. Without strict, the first such line matches. With strict, the
        /// line must also equal the flag ignoring case, either as a whole or in the part before the
        /// first '='.
        /// </summary>
        internal static bool DoesFlagExistInTextline(string[] readText, string flag, ref string line, bool strict = false)
        {
            bool retVal = false;
            string text = string.Empty;
            try
            {
                foreach (string entry in readText)
                {
                    text = entry.Trim();
                    if (text.Contains(flag) && !text.StartsWith(ClusterConstants.cmdCommentCharacter))
                    {
                        // line receives each candidate before the strict test, so after a false
                        // result it holds the last line that contained the flag; passing null
                        // skips this.
                        if (null != line)
                        {
                            line = text;
                        }

                        // Strict example with flag "--vss": "--vss=on" and "--vss" match, while
                        // "--vss2=on" is a candidate that fails and the scan goes on.
                        if (strict != true ||
                            (((text.Contains("=")) && ((text.Split('='))[0].ToLower() == flag.ToLower())) ||
                             (!(text.Contains("=")) && (text.ToLower() == flag.ToLower()))))
                        {
                            retVal = true;
                            // The first match wins, so on true line holds exactly the matching
                            // text.
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A null readText, a null entry or a null flag throws inside the loop and ends
                // here as false.
                Logging.LogCreate().Error(String.Format("Unable to determine if the flag '" + flag + "' exists in the text '" + text +
                    "' due to the following error: {0} ", e.Message));
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Non-strict form that discards the matched line.
        /// </summary>
        internal static bool DoesFlagExistInTextline(string[] readText, string flag)
        {
            string line = string.Empty;
            return DoesFlagExistInTextline(readText, flag, ref line);
        }

        /// <summary>
        /// Same flow as RunRegAsm but runs InstallUtil.exe; true only when the folder is found and
        /// the tool exits with 0.
        /// </summary>
        internal static bool RunInstallUtil(string arguments)
        {
            bool retVal = false;
            try
            {
                string dotNetInstallPath = DotNetInstallPath();
                if (!String.IsNullOrEmpty(dotNetInstallPath))
                {
                    string exepath = dotNetInstallPath + @"InstallUtil.exe";
                    if (RunProcess(exepath, arguments))
                    {
                        retVal = true;
                    }
                    else
                    {
                        Logging.LogCreate().Error(String.Format("Failed to install the assembly '{0}'.", arguments));
                    }
                }
                else
                {
                    Logging.LogCreate().Error(String.Format("Failed to install the assembly '{0}' because the a required .NET utility of '{1}' was not found.", arguments, @"InstallUtil.exe"));
                }
            }
            catch (Exception e)
            {
                Logging.LogCreate().Error(String.Format("Failed to install the assembly '{0}', Windows returned the following error: {1}", arguments, e.Message));
            }
            return retVal;
        }

        /// <summary>
        /// Lists the services on nodeName and compares names ignoring case under the current
        /// culture. An unreachable node or any other error is logged and reads as false, the same
        /// as not found.
        /// </summary>
        internal static bool DoesServiceExist(string serviceName, string nodeName)
        {
            bool retVal = false;

            try
            {
                ServiceController[] services = ServiceController.GetServices(nodeName);

                foreach (ServiceController service in services)
                {
                    if (String.Equals(service.ServiceName, serviceName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logging.LogCreate().Error(String.Format("Failed to get running services on node '" + nodeName +
                    "'. Windows returned the following error: {0} ", e.Message));
            }
            return retVal;
        }
    }
}
