    #region using
    using System;
    using System.Collections.Generic;
    using RENRILIO.FENDABEX.ClusterConfig.Console;
    using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;
    #endregion

    namespace RENRILIO.FENDABEX.ClusterConfig.Lib
    {
        /// <summary>
        /// The command-line flags of the console (--name=value) and the values they take.
        /// </summary>
        internal class ConfigFlags
        {
            /// <summary>
            /// Option names; each member's name is the option's name on the command line.
            /// </summary>
            internal enum ArgType
            {
                /// <summary>
                /// Parse matches these names case-insensitively. Enum.TryParse also accepts a
                /// numeric name and maps it to the member with that value, so reordering the
                /// members changes what such input means.
                /// </summary>
                Help, Version, Operation, Plugin, MCSAddr, MCSPort, VarDir, SysDir, AonGrpName, ClusterService,
                SharedVolume, BringOnline, ClientDomain, IPVersion, UseSystemUser, AvBackupUser, AvUsrPasswd,
                DagClientIP, NetworkName, IpSubnetMask, DagClient, DagGroup, ProxyNode, Unknown
            }

            /// <summary>
            /// Values of --plugin; the names are those of PlugIn.PlugInTypes.
            /// </summary>
            internal enum PluginTypes
            {
                /// <summary>
                /// Enum.TryParse accepts these numbers as well as the names, so --plugin=7 selects
                /// SharePoint. --plugin=-1 parses to Unknown and is rejected.
                /// </summary>
                Unknown = -1,
                ExchangeDAG = 3,
                SQLAlwaysOn = 4,
                SQL = 5,
                SharePoint = 7,
                SharePointAlwaysOn = 10
            }

            /// <summary>
            /// Values of --operation.
            /// </summary>
            internal enum OpTypes { Unknown = -1, Configure, Remove, View, AddNode, ConfigureProxy }

            /// <summary>
            /// Values of --ipversion.
            /// </summary>
            internal enum IPtype { IPv4, IPv6 }

            /// <summary>
            /// The flags given on the command line, in their order.
            /// </summary>
            internal List<BaseFlag> list = new List<BaseFlag>();

            /// <summary>
            /// Returns the flag of the given name, or null when it was not given.
            /// </summary>
            internal BaseFlag SearchArg(ArgType argType)
            {
                // Find returns the first match, so when a flag is repeated, the first one given
                // wins.
                return list.Find(flag => flag.FlagName == argType);
            }
        }

        /// <summary>
        /// One command-line flag: its name and its value as typed (the case is kept).
        /// </summary>
        internal class BaseFlag
        {
            internal ConfigFlags.ArgType FlagName { get; private set; }
            internal string FlagValue { get; set; }

            internal BaseFlag(ConfigFlags.ArgType flagName, string flagValue)
            {
                FlagName = flagName;
                FlagValue = flagValue;
            }
        }

        /// <summary>
        /// Base class of every command of the console: parses the command line into flags and
        /// checks that the operation's mandatory flags are given.
        /// </summary>
        internal class CmdBase
        {
            #region variables
            protected string[] args;
            protected ConfigFlags runflags = new ConfigFlags();
            protected ConfigFlags.OpTypes operation = ConfigFlags.OpTypes.Unknown;
            protected ConfigFlags.PluginTypes plugin = ConfigFlags.PluginTypes.Unknown;
            /// <summary>
            /// Filled by the derived command before it calls FindMissingArgs.
            /// </summary>
            protected List<ConfigFlags.ArgType> reqArgs = new List<ConfigFlags.ArgType>();
            #endregion

            internal CmdBase(string[] tempArgs)
            {
                args = tempArgs;
            }

            #region methods
            internal virtual void ValidateArgs()
            {
                Parse();
            }

            internal virtual void Execute()
            {
            }

            /// <summary>
            /// Reads the command line into runflags and sets the operation and plugin.
            /// </summary>
            protected virtual void Parse()
            {
                Program.Logger.Debug("==>CmdBase::Parse()");
                Program.Logger.Info(Resource1.Console_Info_Validate_Args);
                // Reset so that a second Parse does not keep flags from an earlier one.
                runflags = new ConfigFlags();

                foreach (string arg in args)
                {
                    // Any number of leading dashes is removed, so -x, --x and x are read the same.
                    // The split is at the first '=', so "--mcsaddr=a=b" gives the name mcsaddr and
                    // the value a=b.
                    string name = arg.TrimStart(new char[] { '-' });
                    string value = string.Empty;
                    int equalPos = name.IndexOf('=');
                    if (equalPos != -1)
                    {
                        value = name.Substring(equalPos + 1);
                        name = name.Substring(0, equalPos);
                    }

                    ConfigFlags.ArgType argType;
                    if (!Enum.TryParse<ConfigFlags.ArgType>(name, true, out argType) || argType == ConfigFlags.ArgType.Unknown)
                    {
                        Program.Logger.Error(string.Format("Arguement: '{0}' is not part of Enum: ConfigFlags.ArgType", name));
                        throw new ArgumentException(Resource1.Error_InvalidArguement + " : " + name);
                    }
                    // Only Help and Version may be given without a value; "--vardir=" is rejected
                    // just like "--vardir".
                    if (string.IsNullOrEmpty(value) && argType != ConfigFlags.ArgType.Help && argType != ConfigFlags.ArgType.Version)
                    {
                        string tmpErr = string.Format(Resource1.Error_CannotBeEmpty, name);
                        Program.Logger.Error(tmpErr);
                        throw new ArgumentException(tmpErr);
                    }
                    runflags.list.Add(new BaseFlag(argType, value));
                }

                BaseFlag bf = runflags.SearchArg(ConfigFlags.ArgType.Operation);
                // When --operation is absent, operation stays Unknown and no error is raised here.
                if (bf != null && (!Enum.TryParse<ConfigFlags.OpTypes>(bf.FlagValue, true, out operation) || operation == ConfigFlags.OpTypes.Unknown))
                {
                    string tmpErr = string.Format(Resource1.Invalid_Value_For_Arg, bf.FlagValue, ConfigFlags.ArgType.Operation.ToString());
                    Program.Logger.Error(tmpErr);
                    throw new ArgumentException(tmpErr);
                }

                bf = runflags.SearchArg(ConfigFlags.ArgType.Plugin);
                if (bf != null && (!Enum.TryParse<ConfigFlags.PluginTypes>(bf.FlagValue, true, out plugin) || plugin == ConfigFlags.PluginTypes.Unknown))
                {
                    Program.Logger.Error(Resource1.Error_PluginIsInvalid);
                    throw new ArgumentException(Resource1.Error_PluginIsInvalid);
                }
                Program.Logger.Debug("<==CmdBase::Parse()");
            }

            /// <summary>
            /// Throws when one of the operation's mandatory flags (reqArgs) is missing.
            /// </summary>
            protected void FindMissingArgs()
            {
                List<string> missingArgs = new List<string>();
                foreach (ConfigFlags.ArgType argType in reqArgs)
                {
                    if (runflags.SearchArg(argType) == null)
                    {
                        // Names are printed in lower case with two dashes, for example --vardir.
                        // Parse ignores case, so they can be typed exactly as shown.
                        missingArgs.Add("--" + argType.ToString().ToLower());
                    }
                }

                // All missing flags are reported together in one error, not one at a time.
                if (missingArgs.Count > 0)
                {
                    string tmpErr = string.Format(Resource1.Error_MissingArguements, string.Join(", ", missingArgs));
                    Program.Logger.Error(tmpErr);
                    throw new ArgumentException(tmpErr);
                }
            }
            #endregion
        }
    }
