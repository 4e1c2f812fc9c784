/*
 * Shared helpers for a cluster configuration wizard. They check strings, search a log file for
 * text inside a time window, and add, find and remove flags in plain-text command files. They also
 * find the agent's install directory in the registry, on this machine or on a remote node, and
 * they read from a table of names, flags, limits and messages. Command files hold one flag per
 * line, and lines starting with '#' are comments. AddFlagToCmdFile and RemoveFlagFromCmdFile both
 * use DoesFlagExistInTextline in strict mode to decide whether a line sets a flag.
 * ParseLogfileForText takes a byte offset by reference, so a caller can start a later search where
 * the operation's start time was first seen.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Principal;

namespace RENRILIO.FENDABEX.Common
{
    #region Helper Classes
    /// <summary>
    /// Holds only static helpers and keeps no state, so its methods can be called in any order.
    /// </summary>
    internal class Helpers
    {
        // Prevent instantiation
        internal Helpers() { }

        /// <summary>
        /// Checks if a string is null, unitialzed, or a commonly used 'no data available' string.
        /// The use of this function is to take several uninitialized string values and group
        /// them together in order to gain compile error checking. (i.e. in the case of using 'null'
        /// or using string.empty, thw compiler can warn youabout unasigned local variables)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        internal static bool IsStringUninitialized(string str)
        {
            bool isUninitialized = false;

            // Whitespace-only text counts as uninitialized. So does an exact, case-sensitive match
            // with any of the four placeholder strings; "<None available>" with a capital N would
            // not match and returns false.
            if ((string.IsNullOrEmpty(str)) || (string.IsNullOrWhiteSpace(str)) ||
                (str == ClusterConstants.NotAvailableStringConst) || (str == ClusterConstants.NotInstalledStringConst) ||
                (str == ClusterConstants.NoneAvailableStringConst) || (str == ClusterConstants.NoneSelectedStringConst))
            {
                isUninitialized = true;
            }

            return isUninitialized;
        }

        internal static string ConvertStringArrayToString(string[] stringArray)
        {
            StringBuilder names = new StringBuilder();

            // A null array throws here. An empty array skips the loop and returns an empty string.
            int length = stringArray.GetLength(0);
            for (int nameCounter = 0; nameCounter < length; nameCounter++)
            {
                // The separator follows every element except the last, so {"a", "b", "c"} becomes
                // "a, b, c". A null element adds nothing of its own but still gets its separator
                // unless it is last.
                if (nameCounter < length - 1)
                    names.Append(stringArray[nameCounter] + ", ");
                else
                    names.Append(stringArray[nameCounter]);
            }

            return names.ToString();
        }

        internal static bool IsUserAdmin()
        {
            // The role check uses the identity of the running process, not a named user.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Supplies the wording for log messages, such as the closing debug line of
        /// ParseLogfileForText.
        /// </summary>
        internal static string BoolToSuccessString(bool statusCode)
        {
            const string SUCCESSFUL = "successful";
            const string UNSUCCESSFUL = "unsuccessful";
            return statusCode ? SUCCESSFUL : UNSUCCESSFUL;
        }

        /// <summary>
        /// Attempts to find the given string in the file at the given path. It extracts the date
        /// on each line and only searches the lines in the range between the operation start and
        /// end time (Note: Every line should have a date as the first
        /// ClusterConstants.LogFileDateTimeFormat.length characters of the text). The search
        /// returns true if the text is found, and false if the text is not found or an error occurs.
        /// </summary>
        /// <param name="logfilePath"></param>
        /// <param name="operationStartTime"></param>
        /// <param name="operationEndTime"></param>
        /// <param name="entryText"></param>
        /// <param name="startTimePosition"></param>
        /// <returns></returns>
        internal static bool ParseLogfileForText(string logfilePath, DateTime operationStartTime, DateTime operationEndTime, string entryText, ref long startTimePosition)
        {
            // startTimePosition works in both directions. A value inside the file sets where
            // reading starts, and a caller passing 0 gets back the byte offset of the first line
            // stamped exactly at operationStartTime, so a later call can skip the earlier part of
            // the log.
            bool isFound = false;
            const bool obtainDateOnly = true;

            try
            {
                if (!File.Exists(logfilePath))
                {
                    // A missing file is logged at Info level and counts as not found, not as an
                    // error.
                    Logging.LogCreate().Info("Failed to find the following text '" + entryText + "' in the file '" + logfilePath + "' because we could not find the specified file.");
                    isFound = false;
                }
                else
                {
                    string fileLine = String.Empty;
                    DateTimeFormatInfo providerInfo;
                    DateTime result;
                    Int64 lineDateTimeTicks = 0;
                    // Start, end and line times are compared as raw ticks, so their DateTimeKind
                    // plays no part.
                    Int64 dateTimeStartTicks = operationStartTime.Ticks;
                    Int64 dateTimeEndTicks = operationEndTime.Ticks;
                    int numCharInDatetimeFormat = 0;
                    if (obtainDateOnly)
                    {
                        /* Note: This code is preserved because ParseExact() can require this. Until then, use Parse and
                        only parse out a substring of "yyyy/MM/dd HH:mm:ss" that is valid. This causes a warning since
                        the strings may or may not be exact, but it is a tradeoff for now. */
                        providerInfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat;
                        // The culture is adjusted here, but the parse below calls DateTime.Parse
                        // without it, so line timestamps are read with the current thread culture.
                        providerInfo.DateSeparator = "-";
                        providerInfo.ShortDatePattern = ClusterConstants.LogFileDateTimeFormat;
                        operationStartTime.ToString("d", providerInfo);
                        // With the format "yyyy/MM/dd HH:mm:ss" this is 19, the number of leading
                        // characters taken from each line as its timestamp.
                        numCharInDatetimeFormat = ClusterConstants.LogFileDateTimeFormat.Length;
                    }
                    using (FileStream fs = File.Open(logfilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader read = new StreamReader(fs))
                    {
                        // An offset below 0 or at or past the end of the file is ignored, and
                        // reading starts at the beginning.
                        fs.Position = (startTimePosition >= 0 && startTimePosition < fs.Length) ? startTimePosition : fs.Position;
                        long linePosition = fs.Position;
                        while (!read.EndOfStream)
                        {
                            // The reader buffers ahead of the stream, so the start of each line is counted from the bytes read
                            long lineStartPosition = linePosition;
                            fileLine = read.ReadLine();
                            // Each line's byte size is rebuilt from its text plus
                            // Environment.NewLine in the reader's encoding. For ASCII text ending
                            // in CRLF, a 30-character line moves the offset on by 32.
                            linePosition += read.CurrentEncoding.GetByteCount(fileLine + Environment.NewLine);
                            fileLine = fileLine.Trim();
                            lineDateTimeTicks = 0;
                            if (obtainDateOnly)
                            {
                                // A trimmed line of 19 characters or fewer can hold at most a
                                // timestamp and no message, so it is skipped. Blank lines are
                                // skipped the same way.
                                if (fileLine.Length <= numCharInDatetimeFormat)
                                {
                                    continue;
                                }
                                string dateTime = fileLine.Substring(0, numCharInDatetimeFormat);
                                try
                                {
                                    result = DateTime.Parse(dateTime);
                                    lineDateTimeTicks = result.Ticks;
                                    // The offset is recorded only while startTimePosition is 0 and
                                    // only on an exact tick match. Log stamps have whole seconds,
                                    // so a start time with a fractional second never matches. A
                                    // later match replaces the recorded offset only if the first
                                    // match was at offset 0.
                                    if (dateTimeStartTicks == lineDateTimeTicks && startTimePosition == 0)
                                        startTimePosition = lineStartPosition;
                                }
                                catch (Exception)
                                {
                                    // ignore lines that we cannot parse since there may be any sort of information in the log file.
                                    continue;
                                }
                            }

                            // Both bounds are inclusive. The text test is a case-sensitive
                            // substring search on the trimmed line, and the loop stops at the
                            // first hit.
                            if (!obtainDateOnly || (dateTimeStartTicks <= lineDateTimeTicks && dateTimeEndTicks >= lineDateTimeTicks))
                            {
                                if (fileLine.Contains(entryText))
                                {
                                    isFound = true;
                                    Logging.LogCreate().Info("Found the following text '" + entryText + "' in the file '" + logfilePath + "'.");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exceptionError)
            {
                // Any I/O or parsing failure outside the per-line parse is logged as a warning and
                // reported as not found. The return value therefore cannot tell an error apart
                // from an absent entry.
                Logging.LogCreate().Warn(string.Format("Failed to find the following text '" + entryText + "' in the file '" + logfilePath + "' due to the following error: {0} ", exceptionError.Message));
                isFound = false;
            }

            // Logged on every path, including a missing file and a caught exception.
            Logging.LogCreate().Debug("The attempt to find '" + entryText + "' with a date between '" + operationStartTime.ToString() + "' and '" + operationEndTime.ToString() + "' in the file '" + logfilePath + "' was " + BoolToSuccessString(isFound));
            return isFound;
        }

        internal static bool DoesFlagExistInCmdFile(string cmdPath, string flag)
        {
            bool isFlagFound = false;
            try
            {
                // A missing file returns false without logging. Only read failures are logged.
                if (File.Exists(cmdPath))
                {
                    string[] fileLines = File.ReadAllLines(cmdPath);
                    // Uses non-strict matching, so any uncommented line containing flag as a
                    // substring counts.
                    isFlagFound = DoesFlagExistInTextline(fileLines, flag);
                }
            }
            catch (Exception exceptionError)
            {
                Logging.LogCreate().Error(string.Format("Unable to determine if the flag '" + flag + "' exists in the file '" + cmdPath + "' due to the following error: {0} ", exceptionError.Message));
                isFlagFound = false;
            }

            return isFlagFound;
        }

        /// <summary>
        /// Scans the lines in order and stops at the first match. After trimming, a line qualifies
        /// only if it contains flag (case-sensitive) and does not start with '#'. In non-strict
        /// mode that is enough, so flag "--proxy" matches "--proxy-for-dag". In strict mode, the
        /// text before the first '=', or the whole line if it has no '=', must equal flag ignoring
        /// case. So "--proxy=1" matches but "--proxy-for-dag" does not.
        /// </summary>
        internal static bool DoesFlagExistInTextline(string[] readText, string flag, ref string line, bool strict = false)
        {
            bool isFlagFound = false;
            string transformedLine = string.Empty;
            try
            {
                foreach (var textLine in readText)
                {
                    transformedLine = textLine.Trim();
                    if (transformedLine.Contains(flag) && !transformedLine.StartsWith(ClusterConstants.cmdCommentCharacter))
                    {
                        // When line is not null, it receives each candidate line that contains the
                        // flag, even one that strict mode then rejects. It ends up holding the
                        // last candidate examined.
                        if (line != null)
                        {
                            line = transformedLine;
                        }

                        if (strict)
                        {
                            if (((transformedLine.Contains("=") && transformedLine.Split('=')[0].ToLower() == flag.ToLower())
                                || (!transformedLine.Contains("=") && transformedLine.ToLower() == flag.ToLower())))
                            {
                                isFlagFound = true;
                                break;
                            }
                        }
                        else
                        {
                            isFlagFound = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception exceptionError)
            {
                // A null flag or a null element in readText makes Contains or Trim throw. The
                // failure is logged and reported as not found.
                Logging.LogCreate().Error(string.Format("Unable to determine if the flag '" + flag + "' exists in the text '" + transformedLine + "' due to the following error: {0} ", exceptionError.Message));
                isFlagFound = false;
            }

            return isFlagFound;
        }

        internal static bool DoesFlagExistInTextline(string[] readText, string flag)
        {
            string result = string.Empty;
            // Passes a non-null placeholder for line, so the captured line is discarded, and
            // matching is non-strict.
            return DoesFlagExistInTextline(readText, flag, ref result);
        }

        internal static bool AddFlagToCmdFile(string cmdFlag, string cmdFile, string varDir, StringBuilder errorString, bool addOnNewLine = false)
        {
            bool success = false;

            // A trailing backslash is added, so "C:\var" and "C:\var\" both give
            // "C:\var\avagent.cmd" for cmdFile "avagent.cmd".
            if (!varDir.EndsWith("\\"))
            {
                varDir += "\\";
            }
            string cmdFilePath = varDir + cmdFile;

            try
            {
                if (!File.Exists(cmdFilePath))
                {
                    // A new file simply receives the flag followed by a line break.
                    File.WriteAllText(cmdFilePath, cmdFlag + Environment.NewLine);
                    success = true;
                }
                else
                {
                    // The whole file is read before the append writer opens, so the duplicate
                    // check sees the contents as they were before this call writes anything.
                    string[] fileLines = File.ReadAllLines(cmdFilePath);

                    using (StreamWriter sw = new StreamWriter(cmdFilePath, true))
                    {
                        string flagLine = string.Empty;
                        // The check is strict, so a file holding only "--proxy-for-dag" still gets
                        // "--proxy" appended. When the flag is already present nothing is written,
                        // yet success is still true.
                        if (fileLines == null || !DoesFlagExistInTextline(fileLines, cmdFlag, ref flagLine, true))
                        {
                            if (addOnNewLine)
                            {
                                // WriteLine("\n") writes a bare line feed and then a line
                                // terminator, which leaves an empty line before the flag.
                                sw.WriteLine("\n");
                            }
                            sw.WriteLine(cmdFlag);
                        }
                        sw.Close();
                        success = true;
                    }
                }
            }
            catch (Exception exceptionError)
            {
                string message = string.Format("Failed to add the flag '" + cmdFlag + "' to the file '" + cmdFilePath + "' due to the following error: {0} ", exceptionError.Message);
                // The message goes both to the caller's errorString and to the log, so errorString
                // must not be null when a failure occurs.
                errorString.Append(message);
                Logging.LogCreate().Error(message);
                success = false;
            }

            return success;
        }

        internal static bool RemoveFlagFromCmdFile(string cmdFlag, string cmdFile, string varDir)
        {
            // Starts true, so an existing file with no matching line still reports success. It is
            // rewritten unchanged except that blank lines are dropped.
            bool success = true;

            if (!varDir.EndsWith("\\"))
            {
                varDir += "\\";
            }
            string cmdFilePath = varDir + cmdFile;

            try
            {
                if (!File.Exists(cmdFilePath))
                {
                    Logging.LogCreate().Warn(string.Format("Failed to remove the cmd flag '{0}' from the cmd file '{1}' because the file does not exist.", cmdFlag, cmdFile));
                    success = false;
                }
                else
                {
                    // Read all the lines in the cmd file and copy only those that do not set the specified cmd flag
                    string[] fileLines = File.ReadAllLines(cmdFilePath);
                    List<string> newFileContents = new List<string>();
                    string flagLine = string.Empty;
                    foreach (string line in fileLines)
                    {
                        // Both the line and the flag are lowercased before the strict check, so
                        // removal ignores case: "--Proxy=1" is removed for flag "--proxy". Blank
                        // and whitespace-only lines are dropped too. Comment lines are kept even
                        // if they mention the flag.
                        if (!DoesFlagExistInTextline(new string[] { line.ToLower() }, cmdFlag.ToLower(), ref flagLine, true) && !string.IsNullOrWhiteSpace(line))
                        {
                            newFileContents.Add(line);
                        }
                    }

                    // delete then recreate cmd file with lines (other than the specified cmd flag)
                    File.Delete(cmdFilePath);
                    // If no lines remain, the file stays deleted rather than being recreated
                    // empty.
                    if (newFileContents.Count > 0)
                    {
                        using (StreamWriter sw = new StreamWriter(cmdFilePath, true))
                        {
                            foreach (string line in newFileContents)
                            {
                                sw.WriteLine(line);
                            }
                            sw.Close();
                        }
                    }
                }
            }
            catch (Exception exceptionError)
            {
                Logging.LogCreate().Error(string.Format("Failed to remove the cmd flag '{0}' from the cmd file '{1}' : Exception - {2}", cmdFlag, cmdFile, exceptionError.Message));
                success = false;
            }

            return success;
        }
    }

    /// <summary>
    /// Finds the agent's install directory from the ImagePath value of its Windows service entry.
    /// It tries the avbackupKey service first and avClientAgentKey second, on this machine or on a
    /// named remote node.
    /// </summary>
    internal class GarladexInfo
    {

        /// <summary>
        /// Returns true only if the found directory is fully qualified and exists, but instDir may
        /// still be set when it returns false. If both service keys are missing, a non-empty
        /// instDir passed in is kept unchanged. If instDir ends up empty, defaultBinDir is used
        /// instead.
        /// </summary>
        internal bool GetGarladexInstallDirectory(ref string instDir)
        {
            bool success = true;
            try
            {
                // Registry.LocalMachine turns into its name, giving a full path such as
                // HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\avbackup. GetValue returns
                // null when that key is missing, and the "" default when the key exists without an
                // ImagePath value.
                object regVal = Registry.GetValue((Registry.LocalMachine) + ClusterConstants.servicesSubKey + ClusterConstants.avbackupKey,
                    ClusterConstants.avImagePath, "");

                if (regVal == null)
                {
                    regVal = Registry.GetValue((Registry.LocalMachine) + ClusterConstants.servicesSubKey + ClusterConstants.avClientAgentKey,
                            ClusterConstants.avImagePath, "");
                    if (regVal == null)
                    {
                        success = false;
                    }
                }

                if (success)
                {
                    // An empty ImagePath gives an empty instDir here, which fails the check below
                    // and then falls back to the default directory.
                    instDir = regVal.ToString();
                    int avagentIndex = instDir.IndexOf(ClusterConstants.avAgentExeName);
                    if (avagentIndex != -1)
                    {
                        // The path is cut just before the executable name. For a quoted value such
                        // as "C:\Program Files\avs\bin\avagent.exe" --service, the opening quote
                        // is skipped and the result is C:\Program Files\avs\bin\ with its trailing
                        // backslash. If the name is absent, the whole value is kept.
                        if (instDir[0] == '"')
                        {
                            instDir = instDir.Substring(1, avagentIndex - 1);
                        }
                        else
                        {
                            instDir = instDir.Substring(0, avagentIndex);
                        }
                    }

                    if (!Path.IsPathFullyQualified(instDir) || !(Directory.Exists(instDir)))
                    {
                        success = false;
                    }
                }
            }
            catch
            {
                // Any registry or path failure clears instDir so the fallback below applies, which
                // also discards a value the caller supplied.
                instDir = string.Empty;
                success = false;

                // Could not find registry key/value, so the default directory is used below
                Logging.LogCreate().Warn("Encountered an error while trying to determine location of install Garladex client");
            }

            if (string.IsNullOrEmpty(instDir))
            {
                instDir = ClusterConstants.defaultBinDir;
                string message = string.Format("Unable to determine location of install Garladex client - will use the default of '" + instDir + "'");
                Logging.LogCreate().Warn(message);
                // ignore errors since we have values at this point, even if it is the wrong directory. Otherwise, the calling code would not be able to use the user specified directory
            }
            return success;
        }

        internal static bool GetInstallPathForRemoteNode(string nodeName, ref string installPath)
        {
            installPath = string.Empty;
            bool success = false;

            // Exceptions from opening or reading the remote registry, including the null that
            // GetValue returns for a key without ImagePath, are not caught here and reach the
            // caller.
            RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, nodeName);
            // OpenSubKey takes a path relative to the hive, so servicesKey has no leading
            // backslash.
            RegistryKey remoteKey = baseKey.OpenSubKey(ClusterConstants.servicesKey + ClusterConstants.avbackupKey);
            if (remoteKey == null)
            {
                remoteKey = baseKey.OpenSubKey(ClusterConstants.servicesKey + ClusterConstants.avClientAgentKey);

                if (remoteKey == null)
                {
                    baseKey.Dispose();
                    // If both service keys are missing, the method returns false with installPath
                    // left empty.
                    return success;
                }
            }

            installPath = remoteKey.GetValue(ClusterConstants.avImagePath).ToString();
            remoteKey.Dispose();
            baseKey.Dispose();

            if (installPath != string.Empty)
            {
                success = true;
                // Cut before the executable name exactly as in the local lookup.
                int avagentIndex = installPath.IndexOf(ClusterConstants.avAgentExeName);
                if (avagentIndex != -1)
                {
                    if (installPath[0] == '"')
                    {
                        installPath = installPath.Substring(1, avagentIndex - 1);
                    }
                    else
                    {
                        installPath = installPath.Substring(0, avagentIndex);
                    }
                }

                // Check to see if the install directory string obtained before the fs is correct
                if (!Path.IsPathFullyQualified(installPath) || !(Directory.Exists("\\\\" + nodeName + "\\" + installPath.Replace(':', '$'))))
                {
                    // The check above reaches the node through its drive share, so C:\Program
                    // Files\avs\bin\ on node N is tested as \\N\C$\Program Files\avs\bin\. Failing
                    // it only clears success; the path is still adjusted below.
                    success = false;
                }

                // Steps up from the bin directory to the install root. GetParent on C:\Program
                // Files\avs\bin\ drops the trailing separator and returns C:\Program
                // Files\avs\bin, whose Parent is C:\Program Files\avs. A path without the trailing
                // backslash would end one level higher.
                DirectoryInfo dirInfo = Directory.GetParent(installPath);
                if (dirInfo.Parent == null)
                {
                    Logging.LogCreate().Warn(ErrorMsg.Error_No_Parent_Dir);
                    success = false;
                }
                else
                {
                    // This runs even when success is already false, so the adjusted path is
                    // returned either way.
                    installPath = dirInfo.Parent.FullName;
                }
            }
            return success;
        }
    }

    /// <summary>
    /// Most entries are mutable static fields rather than const, so a change made anywhere is seen
    /// by every caller.
    /// </summary>
    internal static class ClusterConstants
    {
        internal static string ClusterServiceName = "ClusSvc";

        // Name of the plugin support dll
        internal static string supportDllName = "av_cluster_config_support.dll";

        // Application Info
        internal static string AppShortName = "Garladex";
        internal static string AppFullName = "RENRILIO Garladex";
        /// <summary>
        /// Holds one placeholder, {0}, for string.Format.
        /// </summary>
        internal static string Application_Name = "{0} Cluster Configuration Wizard";

        // Cluster Info
        internal static string baseClientNameStr = "{0} for";
        internal const string avtarExeName = "avtar.exe";
        internal const string avAgentExeName = "avagent.exe";
        /// <summary>
        /// Fallback for the local install-directory lookup. It ends with a backslash, like the
        /// paths cut from ImagePath.
        /// </summary>
        internal const string defaultBinDir = @"C:\Program Files\avs\bin\";
        internal const string varSubDir = @"\var\";
        internal const string binSubDir = @"\bin\";
        internal const string No_Change_Tracking_Data = "0xC03A0030";
        internal const string Change_Tracking_Disabled = "0xC03A002A";

       // icasc option values 
        internal static string Default_Cluster_Group_Name = "{0} backup cluster client for {1}" ;
        /// <summary>
        /// Holds one placeholder, {0}, for string.Format; Default_Cluster_Group_Name above takes
        /// two.
        /// </summary>
        internal static string Default_Backup_Agent_Name = "Av-{0}";
        internal static string pluginNamePrefix = "RENRILIO Garladex Backup Plug-in for ";
        internal static string hypervPluginName = "Hyper-V VSS";
        internal static string winClusterSvcName = "WinClusterSvc";
        internal static string winClusterSvcDisplayName = "RENRILIO Garladex Plug-in Service for Windows";
        internal static string baseClientName = "RENRILIO Garladex for Windows";
        internal static string BackupPlugInName = "RENRILIO Garladex Backup Plug-in";
        internal static string clusterServiceDisplayNamePrefix = "RENRILIO Garladex Backup Agent for ";
        internal static string clusterServiceDescriptionPrefix = "RENRILIO Garladex Highly Available Agent for ";
        internal static string clusterServiceNamePrefix = "Garladex Backup Agent for ";
        internal static string clusterServiceNamePrefixOld = "AvAgent ";
        internal static string clusterServiceResourcePrefix = "RENRILIO Garladex Backup Agent resource for ";
        internal static string oldClusterServiceResourcePrefix = "Backup Agent Service for";
        internal static string ServiceDescription = "{0} {1} backup agent for {2}";
        internal static string Console_Description = "{0} Backup Plug-in for {1}";
        internal static string Failover_FileSystem_Product_Name = "{0} Cluster Failover File Server";
        internal static string Failover_FileSystem_Client_Name = "Windows Cluster Client";
        internal static string SQL_Product_Name = "{0} SQL";
        internal static string SQL_Client_Name = "SQL Cluster Client";
        internal static string SharePoint_Product_Name = "{0} SharePoint";
        internal static string SharePoint_Client_Name = "SharePoint Cluster Client";
        internal static string SharePoint_Alwayson_Product_Name = "{0} SharePoint Alwayson";
        internal static string SharePoint_Alwayson_Client_Name = "SharePoint AlwaysOn Cluster Client";
        internal static string SQLAlwaysOn_Client_Name = "SQL AlwaysOn Cluster Client";
        internal static string Proxy_File_Server_Product_Name = "{0} Cluster Proxy File Server client";
        internal static string Proxy_File_Server_Client_Name = "Windows Proxy Cluster Client";
        internal static string Cluster_Proxy_Terminology = "proxy cluster";
        internal static string SQLAlwaysOn_Product_Name = "{0} SQL AlwaysOn";
        internal static string ExchangeDAG_Product_Name = "{0} Exchange DAG";
        internal static string ExchangeDAG_Client_Name = "Exchange DAG Client";
        internal static string Cluster_DAG_Terminology = "DAG";
        internal static string Cluster = "Cluster";

        //regex for FQDN
        internal static string regexFQDN = "^(([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\\-]*[a-zA-Z0-9])\\.)*([A-Za-z0-9]|[A-Za-z0-9][A-Za-z0-9\\-]*[A-Za-z0-9])$";

        //storage names
        internal static string availableStorage = "Available Storage";
        internal static string clusterGroup = "Cluster Group";

        // File extensions
        internal static string exeExtension = ".exe";
        internal static string cmdExtension = ".cmd";
        internal static string pinExtension = ".pin";
        internal static string logExtension = ".log";
        internal static string vmrsExtension = ".VMRS";
        internal static string vmcxExtension = ".vmcx";

        internal static string cidFile = "cid.bin";
        /// <summary>
        /// A shared mutable list, so adding or removing a name changes it for every user of this
        /// class.
        /// </summary>
        internal static List<string> certFiles = new List<string>
            { "avclient.csr", "cer.pem", "chain.pem", "federated.key", "key.pem" };
        internal static string hypervPlugin = "hypervvss";
        internal static string winclusterfsPlugin = "winclusterfs";

        // avagent/avagmgr command line flags
        internal static string proxyFlag = "--proxy";
        internal static string federatedFlag = "--federated";
	    internal static string proxyForDAGflag = "--proxy-for-dag";
	    internal static string browseCSVflag = "--browse-csv-only";
	    internal static string browseSMBList = "--browse-smb-shares-list";
	    internal static string storageType = "--federated-type=";
	    internal static string disableGuiFlag = "--disablegui=";
        internal static string browseFlag = "--browse-only";
        internal static string serviceParameter = "--service";
        internal static string mcsAddressParameter = "--mcsaddr=";
        internal static string logfileParameter = "--logfile=";
        internal static string netBindParameter = "--netbind=";
        internal static string dpnDomainParameter = "--dpndomain=";
        internal static string varDirParameter = "--vardir=";
        internal static string sysDirParameter = "--sysdir=";
        internal static string pinIncludeParameter = "--pin_include=";
        internal static string hostNameParameter = "--hostname=";
        internal static string mcsPortParameter = "--mcsport=";
        internal static string agentLocalPortParameter = "--agentlocalport=";
        internal static string disableNonLocalPortParameter = "--disable_nonlocal_listenport=";
        internal static string clusterNodeFlag = "--clusternode=";
        internal static string ipAddrFamily = "--addr-family=";
        internal static string multiProxyFlag = "--multi-proxy=";
        internal static string changeCSVownershipFlag = "--change-csv-ownership";
        /// <summary>
        /// Lines whose trimmed text starts with this are treated as comments by
        /// DoesFlagExistInTextline and never match a flag.
        /// </summary>
        internal static string cmdCommentCharacter = "#";
        internal static string iplistParameter = "--iplist=";
        internal static string targetRCTServerFlag = "--target-rct-server=";

        // ClusterConfigWizard flags
        internal static string clusterConfigWizardNoCleanupFlag = "--no_cleanup";

        // avagent server name
        internal static string avagentServiceName = "avbackup";

        // cmd files
        internal static string avtarCmdFile = "avtar.cmd";
        internal static string avagentCmdFile = "avagent.cmd";
        internal static string hypervCmdFileName = "avhypervvss.cmd";
        internal static string multiCmdFileSeparator = ",";

        // log files
        internal static string avtarLogFile = "avtar.log";
        internal static string avagentLogFile = "avagent.log";
        internal static string hypervLogFileName = "avhypervvss.log";

        // timeout values
        internal static int avagentStartTimeout = 2000;
        internal static int winClusterSvcRestartTimeout = 3000;

        // IP types
        internal static string ipAddress = "IP Address";
        internal static string ipv6Address = "IPv6 Address";

        // default values
        internal static string DefaultGarladexServerPort = "28001";
        internal static string DefaultGarladexLocalPort = "28003";
        internal static string DefaultGarladexClientDomain = @"/clients";

        internal static int Max_Cluster_Group_Network_Name_Length = 100;

        /// <summary>
        /// These three name the service key names and the value read by both install-directory
        /// lookups; avbackupKey is tried before avClientAgentKey.
        /// </summary>
        internal static string avbackupKey = "avbackup";
        internal static string avClientAgentKey = "Garladex Client Agent";
        internal static string avImagePath = "ImagePath";

        /// <summary>
        /// Has a leading backslash because it is appended to the hive name for Registry.GetValue,
        /// while servicesKey omits it for OpenSubKey.
        /// </summary>
        internal static string servicesSubKey = @"\SYSTEM\CurrentControlSet\Services\";
        internal static string servicesKey = "SYSTEM\\CurrentControlSet\\Services\\";

        // Cluster Group statuses
        internal static string Cluster_Status_OK = "OK";

        // Validate Configuration constants
        internal static int Max_Cluster_Name_Length = 63;
        internal static int Max_Cluster_Group_Name_Length = 63;
        internal static int Max_Agent_Name_Length = 15;
        internal static int Max_Agent_FQDN_Length = 63;
        internal static int Max_Server_Name_Length = 15;
        internal static int Max_Server_FQDN_Length = 255;
        internal static int Max_Domain_Length = 255;
        internal static int Min_Port_Number = 1024;
        internal static int Max_Port_Number = 49151;
        internal static int Max_Var_Dir_Length = 255;
        internal static int Min_Subnet_Prefix_Length = 0;
        internal static int Max_Subnet_Prefix_Length = 128;
        internal static double VM_Version_8 = 8.0;

        /// <summary>
        /// These four are the placeholders IsStringUninitialized treats as no value, matched
        /// exactly and case-sensitively.
        /// </summary>
        internal static string NoneAvailableStringConst = "<none available>";
        internal static string NoneSelectedStringConst = "<none selected>";
        internal static string NotAvailableStringConst = "<not available>";
        internal static string NotInstalledStringConst = "<not installed>";
        internal static string VM_Version_8Plus = ">= 8.0";
        internal static string VM_Version_8Minus = "< 8.0";

        /// <summary>
        /// Numeric Win32 error code of the same name.
        /// </summary>
        internal static int ERROR_SERVICE_MARKED_FOR_DELETE = 1072;

        // Parsing log file
        internal static string LogFileDateTimeFormat = @"yyyy/MM/dd HH:mm:ss";

        // avagent error register bad CID message
        internal static string AvagentClientNotRegisteredAsCIDErrorCode = "MCS#103";
        // avagent error needs re-registration
        internal static string AvagentReregisterErrorCode = "MCS#110";
        // avagent error wrong domain
        internal static string AvagentInvalidDomainErrorCode = "MCS#112";
        // avagent error mcs and gsan local mismatch problem
        internal static string AvagentMcsAndGsanErrorCode = "MCS#114";
        // avagent error client exists in another domain
        internal static string AvagentClientExistsInAnotherDomainErrorCode = "MCS#115";

        internal static string ClusterStorage = "clusterstorage";

        internal static string SystemAccountName = "LocalSystem";
        
        #region VMN Constants

        // Service Messages
        internal static string clusterStateError = "Cluster service '{0}' is not Online. Its state is '{1}'.";

        // Exception Messages
        internal static string getStartUpParameterFailed  = "Value of {0} parameter could not be retrieved from private property, because of error: '{1}'";

        // Other Constants
        internal static string vmCollType = "VMCollectionType";

        #endregion VMN Constants
    }

    #endregion
}
