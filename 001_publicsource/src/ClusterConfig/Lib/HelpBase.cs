    /*
     * Prints the console's help text. Execute shows the general help: the intro, the usage and the
     * list of plugins. ValidateArgs parses the command line and then accepts only --help, --plugin
     * and --operation. The protected Display methods are the per-operation parts that a plugin's
     * help can call or override. Configure, view and remove print the options they share, while
     * add-node and configure-proxy throw unless a derived help overrides them.
     */
    #region using
    using System;
    using RENRILIO.FENDABEX.ClusterConfig.Console;
    using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;
    #endregion

    namespace RENRILIO.FENDABEX.ClusterConfig.Lib
    {
        /// <summary>
        /// The general help of the console, and the parts of each plugin's help that all plugins share.
        /// </summary>
        internal class HelpBase : CmdBase
        {
            private const string optionalPrefix = "(Optional) ";

            internal HelpBase(string[] tempArgs)
                : base(tempArgs)
            {
                args = tempArgs;
            }

            internal override void ValidateArgs()
            {
                // Parse must run first: it refills runflags, which the next check reads. Parse
                // already throws on unknown names, on empty values and on bad operation or plugin
                // values. For example "--help --version" passes Parse, since both may be empty,
                // but fails in ValidateArgsForDerived.
                Parse();
                ValidateArgsForDerived();
            }

            internal override void Execute()
            {
                Program.Logger.Info("Help is requested.");
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_Intro_Cluster_Console + "\n");
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_Usage + "\n");
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_List_Of_Available_Plugins + ":\n");
                // Every plugin row passes the same 25, so the rows are formatted alike. The
                // operation list uses 20 instead.
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_SQL_Str, Resource1.Help_SQL_Str_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_SQLAlwayson_Str, Resource1.Help_Alwayson_Str_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Sharepoint_Str, Resource1.Help_Sharepoint_Str_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Sharepoint_Alwayson_Str, Resource1.Help_Sharepoint_Alwayson_Str_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_ExchangeDag_Str, Resource1.Help_ExchangeDag_Str_Desc, 25);
                // An empty line separates the plugin list from the hint on how to get one plugin's
                // help.
                LoggingConsole.DisplayMsgOnConsole(string.Empty);
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_Description_For_Specific_Plugin);
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_Command_For_Specifc_Plugin);
            }

            /// <summary>
            /// Help takes no flags but --help, --plugin and --operation.
            /// </summary>
            protected void ValidateArgsForDerived()
            {
                // The check stops at the first flag outside the three allowed ones, so one stray
                // flag fails the whole command. --plugin and --operation are accepted so that a
                // plugin's help can print the help of one operation.
                foreach (BaseFlag flag in runflags.list)
                {
                    if (flag.FlagName != ConfigFlags.ArgType.Help && flag.FlagName != ConfigFlags.ArgType.Plugin &&
                        flag.FlagName != ConfigFlags.ArgType.Operation)
                    {
                        Program.Logger.Error(Resource1.Error_InvalidCombinationArgs);
                        throw new ArgumentException(Resource1.Error_InvalidCombinationArgs);
                    }
                }
            }

            protected virtual void DisplayListOfSupportedOperations()
            {
                // Only configure, remove and view are listed here. Add-node and configure-proxy
                // have no rows in this shared list.
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_List_Of_Available_Operations + ":\n");
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Configure_String, Resource1.Help_Configure_Desc, 20);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Remove_String, Resource1.Help_Remove_Desc, 20);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_View_String, Resource1.Help_View_Desc, 20);
                LoggingConsole.DisplayMsgOnConsole(string.Format("\n{0}\n{1}", Resource1.Help_Description_For_Specific_Operation, Resource1.Help_Command_For_Specific_Operation));
            }

            /// <summary>
            /// The options every configure operation needs; the plugin's help adds its own after them.
            /// </summary>
            protected virtual void DisplayHelpForConfigureOperation()
            {
                // Unlike the view and remove helps, no heading line is printed before these
                // options.
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Plugin_Arg, Resource1.Help_Plugin_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Operation_Arg, Resource1.Help_Operation_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_MCSAddr_Arg, Resource1.Help_MCSAddr_Arg_Desc, 25);
            }

            protected virtual void DisplayHelpForViewOperation()
            {
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_List_Of_Options_Need + ":\n");
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Plugin_Arg, Resource1.Help_Plugin_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Operation_Arg, Resource1.Help_Operation_Arg_Desc, 25);
            }

            protected virtual void DisplayHelpForRemoveOperation()
            {
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_List_Of_Options_Need + ":\n");
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Plugin_Arg, Resource1.Help_Plugin_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Operation_Arg, Resource1.Help_Operation_Arg_Desc, 25);
            }

            protected virtual void DisplayHelpForAddnodeOperation()
            {
                // Add-node has no shared help. A help that does not override this method ends in
                // an InvalidOperationException instead of printing text.
                throw new InvalidOperationException(Resource1.Error_OperationNotValid);
            }

            protected virtual void DisplayHelpForConfigureProxyOperation()
            {
                // As with add-node, configure-proxy help exists only in helps that override this
                // method.
                throw new InvalidOperationException(Resource1.Error_OperationNotValid);
            }

            /// <summary>
            /// Marks an option's description as optional.
            /// </summary>
            protected string AddPrefixOptional(string description)
            {
                // The prefix ends in a space, so AddPrefixOptional("Port") gives "(Optional)
                // Port".
                return optionalPrefix + description;
            }
        }
    }
