/*
 * Runs a console tool that stops at once when given no arguments, then holds a named system mutex
 * so only one copy runs at a time. While holding it, the tool sets up logging and reads optional
 * debug switches from a command file into static fields. It then scans the arguments for the
 * operation kind and plugin, and builds a matching command object whose ValidateArgs and Execute
 * are called in that order. Logging must be set up first because GetOperationDetails and
 * ParseCmdFile both write to the static Logger. Caught errors are shown on the console, the log is
 * closed and the exit code is 0, while success returns 1.
 */
namespace RENRILIO.FENDABEX.ClusterConfig.Console
{
    using System;
    using System.Linq;
    using System.IO;
    using System.Threading;
    using System.Reflection;

    using RENRILIO.FENDABEX.Common;
    using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;

    class Program
    {
        #region Class Variables

        /// <summary>
        /// Shared logger assigned by InitLogging and null until then, so every method that writes
        /// to it has to run after InitLogging.
        /// </summary>
        internal static Logging Logger = null;

        #endregion Class Variables

        #region Private Members

        /// <summary>
        /// Name of the system-wide mutex that Main uses to detect another running instance.
        /// </summary>
        private static string AppMutexGUID = "{10fac02b-cc72-4fa2-b874-d037f3816bf7}";

        #endregion Private Members

        #region Class variables - DEBUG ONLY
        /// <summary>
        /// Set to true by ParseCmdFile when the command file has a line exactly equal to
        /// "--no_cleanup", and otherwise left false.
        /// </summary>
        internal static bool DONT_PERFORM_CLEANUP = false;

        /// <summary>
        /// Filled by ParseCmdFile from a "--avagent_registration_timeout=" line, and left at 0 when
        /// no such line exists or its value is not an integer.
        /// </summary>
        internal static int avagentRegistrationTimeout = 0;

        #endregion Class variables - DEBUG ONLY

        #region Class methods

        /// <summary>
        /// Main entry  point for the Cluster Configuration Console Tool.
        /// Program.Cs controls the logging and does validation of input params given 
        /// by the user.
        /// </summary>
        /// <param name="args">Input paramters given by the user</param>
        /// <returns>1 on success, 0 on failure</returns>
        internal static int Main(string[] args)
        {
            LoggingConsole.DisplayMsgOnConsole(string.Empty);

            // This check runs before the mutex and logging are set up, so a call with no arguments
            // exits with 0 and leaves no log behind.
            if (args.Length == 0)
            {
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, Resource1.Error_NoCommandLineArgsSpecified);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Error_UseMsgHelp);
                return 0;
            }

            bool bNewInstance = false;
            // Passing true requests initial ownership, and bNewInstance comes back false when the
            // named mutex already exists, meaning another instance is running. The using block
            // disposes the handle on every return path.
            using (Mutex mutex = new Mutex(true, AppMutexGUID, out bNewInstance))
            {
                if (!bNewInstance)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR,
                        "Only one instance of "+ Resource1.Cluster_Configration_Tool + " can run at a time.");
                    return 0;
                }

                try
                {
                    // Initiate Logging. 
                    InitLogging();
                    // Runs after InitLogging because it logs a missing var directory, and before
                    // the command object is built, so the debug switches are already set when
                    // Execute runs.
                    ParseCmdFile();

                    // Read input msg
                    CmdBase cmdBaseObj = GetCmdObject(args);

                    // validate msg contents
                    cmdBaseObj.ValidateArgs();
                    // All chks have passed. Call execute method
                    cmdBaseObj.Execute();
                    // Only the success path reaches this point, so the log is closed here before
                    // returning 1.
                    Logger.CloseLogging();

                    return 1;
                }
                catch (ArgumentException ae)
                {
                    // Argument and invalid-operation errors are treated as usage mistakes, so a
                    // pointer to the help text follows the message.
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, ae.Message);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Error_UseMsgHelp);
                    Logger.CloseLogging();
                }
                catch (InvalidOperationException ie)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, ie.Message); 
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Error_UseMsgHelp);
                    Logger.CloseLogging();
                }
                catch (Exception e)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, e.Message);
                    // Unexpected exceptions get no usage hint, and their stack trace goes to the
                    // debug log only.
                    Logger.Debug(e.StackTrace);
                    Logger.CloseLogging();
                }
            }

            // Reached only after one of the catch blocks has run.
            return 0;
        }

        /// <summary>
        /// Depending on the input params, creates appropriate command object
        /// </summary>
        /// <param name="args"> string[] - input params provided by the user</param>
        /// <returns>CmdBase - object of the derived class which isto processed for the user given input</returns>
        private static CmdBase GetCmdObject(string[] args)
        {
            // Both values start at Unknown and change only when a matching argument is found. With
            // no help or version argument, opType stays Unknown and falls into the default
            // workflow branch below.
            ConfigFlags.ArgType opType = ConfigFlags.ArgType.Unknown;
            ConfigFlags.PluginTypes plugin = ConfigFlags.PluginTypes.Unknown;
            GetOperationDetails(args, ref opType, ref plugin);
            CmdBase cmdBaseObj = null;

            switch (opType)
            {
                case ConfigFlags.ArgType.Help:
                    // Help with a missing or unrecognized plugin falls back to HelpBase, so
                    // "--help" on its own still works.
                    switch (plugin)
                    {
                        case ConfigFlags.PluginTypes.SQLAlwaysOn:
                            cmdBaseObj = new HelpSQLAlwaysOn(args);
                            break;
                        case ConfigFlags.PluginTypes.SharePointAlwaysOn:
                            cmdBaseObj = new HelpSharePointAlwayson(args);
                            break;
                        case ConfigFlags.PluginTypes.SQL:
                            cmdBaseObj = new HelpSQL(args);
                            break;
                        case ConfigFlags.PluginTypes.SharePoint:
                            cmdBaseObj = new HelpSharePoint(args);
                            break;
                        case ConfigFlags.PluginTypes.ExchangeDAG:
                            cmdBaseObj = new HelpExchange(args);
                            break;
                        default:
                            cmdBaseObj = new HelpBase(args);
                            break;
                    }
                    break;

                case ConfigFlags.ArgType.Version:
                    // The plugin is ignored for a version request.
                    cmdBaseObj = new VersionBase(args);
                    break;

                default:
                    // Instantiate the correct argument object
                    switch (plugin)
                    {
                        // These three plugin kinds share the same workflow class.
                        case ConfigFlags.PluginTypes.SQLAlwaysOn:
                        case ConfigFlags.PluginTypes.SQL:
                        case ConfigFlags.PluginTypes.SharePointAlwaysOn:
                            cmdBaseObj = new WorkFlowSQL(args);
                            break;

                        case ConfigFlags.PluginTypes.SharePoint:
                            cmdBaseObj = new WorkFlowSharePoint(args);
                            break;
                        
                        case ConfigFlags.PluginTypes.ExchangeDAG:
                            cmdBaseObj = new WorkFlowFederated(args);
                            break;

                        default:
                            // A request that is neither help nor version fails here when no valid
                            // plugin was given, and Main reports it as a usage error.
                            throw new ArgumentException(Resource1.Error_PluginNameNotSpecified); 
                    }
                    break;
            }
            return cmdBaseObj;
        }

        /// <summary>
        /// Determines the type of operation specified by the user.
        /// </summary>
        /// <param name="args">input arguements provided by the user.</param>
        /// <param name="cmdArg">output value : to contain the type of operation which is to be performed.</param>
        /// <param name="plugin">output value : to contain the name of plugin agent to be configured in case of clustered deployments.</param>
        private static void GetOperationDetails(string[] args, ref ConfigFlags.ArgType cmdArg, ref ConfigFlags.PluginTypes plugin)
        {
            Logger.Debug("==>Program::GetOperationDetails()");

            // Each argument is parsed on its own, so a later plugin argument overwrites an earlier
            // one. When both help and version appear, the last of them sets cmdArg.
            for (int i = 0; i < args.Length; i++)
            {
                ConfigFlags.ArgType cmd = ConfigFlags.ArgType.Unknown;
                string cmdArgValue = string.Empty;
                string cmdValue = string.Empty;

                int equalPos = 0;
                cmdValue = args[i];
                // Any number of leading dashes is stripped, so "-help", "--help" and "help" are
                // read the same way.
                cmdValue = cmdValue.TrimStart(new char[] { '-' });

                equalPos = cmdValue.IndexOf('=');
                // Rejects arguments made only of dashes, and names that start with '=' once the
                // dashes are removed, such as "--=sql".
                if ((string.IsNullOrEmpty(cmdValue)) || (equalPos == 0))
                {
                    string tmpErr = string.Format("Input '{0}' is not a valid value", args[i]);
                    Logger.Error(tmpErr);
                    throw new ArgumentException(tmpErr);
                }

                if (equalPos != -1)
                {
                    // A trailing '=', as in "--plugin=", leaves cmdArgValue empty. The plugin
                    // parse below then fails on the empty string and throws.
                    if (equalPos + 1 < cmdValue.Length)
                    {                        
                        cmdArgValue = cmdValue.Substring(equalPos + 1, cmdValue.Length - (equalPos + 1)).ToLower();
                    }
                    // The name and value are lowercased only when an '=' is present; the enum
                    // parsing below ignores case either way.
                    cmdValue = cmdValue.Substring(0, equalPos).ToLower();
                }

                // Rejects a name or value spelled "unknown", the text of the sentinel members that
                // both enums start out as.
                if (cmdValue.Equals("unknown") || cmdArgValue.Equals("unknown"))
                {
                    string tmpErr = string.Format("Input '{0}' is not a valid value", args[i]);
                    Logger.Error(tmpErr);
                    throw new ArgumentException(tmpErr);
                }

                Logger.Debug(string.Format("After parsing, Arguement: '{0}', Arguement value: '{1}'", cmdValue, cmdArgValue));

                // Names are matched to ArgType members without regard to case. For example,
                // "--Plugin=SQL" becomes name "plugin" and value "sql", which parses to
                // ArgType.Plugin.
                if (!Enum.TryParse<ConfigFlags.ArgType>(cmdValue, true, out cmd))
                {
                    Logger.Error(string.Format("Arguement: '{0}' is not part of Enum: ConfigFlags.ArgType", cmdValue));
                    throw new ArgumentException(string.Format(Resource1.Error_InvalidArguement + " : " + cmdValue));
                }

                if (cmdArgValue != string.Empty)
                {
                    // Help and Version take no value, so an argument such as "--help=sql" throws
                    // here.
                    if (cmd == ConfigFlags.ArgType.Help || cmd == ConfigFlags.ArgType.Version)
                    {
                        string tmpErr = string.Format(Resource1.Error_RvalueCannotBeEmpty, cmdValue);
                        Logger.Error(tmpErr);
                        throw new ArgumentException(tmpErr);
                    }
                }

                switch (cmd)
                {
                    // The operation is recognized but its value is not kept, because each command
                    // object receives the full argument array.
                    case ConfigFlags.ArgType.Operation:
                        // no need to record this option
                        break;

                    case ConfigFlags.ArgType.Help:
                        cmdArg = ConfigFlags.ArgType.Help;
                        break;

                    case ConfigFlags.ArgType.Plugin:
                        // Continuing the example, "sql" parses without regard to case to
                        // PluginTypes.SQL. Any value that names no member throws.
                        if(!Enum.TryParse<ConfigFlags.PluginTypes>(cmdArgValue, true, out plugin))
                        {
                            string tmpErr = string.Format("Value: '{0}' is not a valid value for {1}", cmdArgValue, cmd.ToString());
                            Logger.Error(tmpErr);
                            throw new ArgumentException(tmpErr);
                        }
                        break;

                    case ConfigFlags.ArgType.Version:
                        cmdArg = ConfigFlags.ArgType.Version;
                        break;
                }
            }

            Logger.Debug("<==Program::GetOperationDetails()");
        }

        /// <summary>
        /// Initiates logger file
        /// </summary>
        private static void InitLogging()
        {
            Logger = Common.Logging.LogCreate();

            // A logger that fails to initialize only produces a console warning, and the tool
            // keeps running with whatever LogCreate returned.
            if (!Common.Logging.IsLoggerValid())
            {
                string logError = Common.Logging.GetLoggerErrorMsg();
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.WARN, string.Format(Resource1.Error_UnableToCreateFile + logError));
            }
            else
            {
                Logger.Info("Initializing the " +  Resource1.Application_Name + "...");
            }
        }

        private static void ParseCmdFile()
        {
            string executablePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // The var directory is found relative to the executable's folder, one level up; for
            // example, a tool in "...\bin" reads from "...\bin\..\var\".
            string varDir = executablePath + "\\..\\var\\";
            if (!(Directory.Exists(varDir)))
            {
                Logger.Error(Resource1.Error_NoVarDirectory);
                // no var dir to read from
                return;
            }

            string cmdFile = varDir + "av_cluster_config_console.cmd";

            // A missing command file is not an error, and both debug switches keep their defaults.
            if (File.Exists(cmdFile))
            {
                try
                {
                    using (StreamReader readers = new StreamReader(cmdFile))
                    {
                        while (!(readers.EndOfStream))
                        {
                            string readLine = readers.ReadLine();

                            // check --no_cleanup
                            if (readLine.Equals("--no_cleanup"))
                            {
                                DONT_PERFORM_CLEANUP = true;
                            }
                            else // check --avagent_registration_timeout=
                            {
                                if (readLine.StartsWith("--avagent_registration_timeout="))
                                {
                                    int timeout;
                                    // For example, "--avagent_registration_timeout= 30" splits
                                    // into the name and " 30", which trims and parses to 30. A
                                    // non-numeric value leaves the previous setting in place, and
                                    // a later valid line overrides an earlier one.
                                    string[] strList = readLine.Trim().Split(new char[] { '=' });
                                    if (strList.Length > 1 && int.TryParse(strList[1].Trim(), out timeout))
                                    {
                                        avagentRegistrationTimeout = timeout;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A read failure only warns, and any switches read before the failure stay
                    // set.
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.WARN,
                        string.Format(Resource1.Error_UnableToReadFile + "  \"av_cluster_config_console.cmd\""));
                }
            }
        }
        #endregion
    }
}
