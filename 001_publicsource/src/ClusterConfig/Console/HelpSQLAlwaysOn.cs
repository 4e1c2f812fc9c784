    /*
     * Prints help shaped like HelpSQL, but its configure and remove help centre on the Aongrpname
     * option instead of the cluster service name. Execute picks the text from the inherited
     * operation value. ValidateArgs runs Parse and then ValidateArgsForDerived. ConfigureProxy
     * prints nothing, and AddNode is refused with a logged InvalidOperationException. View help
     * and the operation list are inherited unchanged.
     */
    #region using
    using System;
    using RENRILIO.FENDABEX.ClusterConfig.Lib;
    using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;
    #endregion
    namespace RENRILIO.FENDABEX.ClusterConfig.Console
    {
        class HelpSQLAlwaysOn : HelpBase
        {
            /// <summary>
            /// args gets the same array reference already passed to the base constructor, so no
            /// copy is made.
            /// </summary>
            internal HelpSQLAlwaysOn(string[] tempArgs)
                : base(tempArgs)
            {
                args = tempArgs;
            }
            internal override void Execute()
            {
                // With no default branch, an unmatched operation value returns silently.
                switch (operation)
                {
                    case ConfigFlags.OpTypes.Configure:
                        {
                            DisplayHelpForConfigureOperation();
                            break;
                        }
                    case ConfigFlags.OpTypes.Remove:
                        {
                            DisplayHelpForRemoveOperation();
                            break;
                        }
                    case ConfigFlags.OpTypes.View:
                        {
                            DisplayHelpForViewOperation();
                            break;
                        }
                    // Logs the error and then throws, so the caller gets the exception and the log
                    // keeps the same message.
                    case ConfigFlags.OpTypes.AddNode:
                        {
                            Program.Logger.Error(Resource1.Error_OperationNotValid);
                            throw new InvalidOperationException(Resource1.Error_OperationNotValid);
                        }
                    case ConfigFlags.OpTypes.Unknown:
                        {
                            DisplayListOfSupportedOperations();
                            break;
                        }
                    // Proxy configuration has no help here: the branch prints nothing.
                    case ConfigFlags.OpTypes.ConfigureProxy:
                        {
                            break;
                        }
                }
            }

            /// <summary>
            /// Only forwards to base.Parse.
            /// </summary>
            protected override void Parse()
            {
                base.Parse();
            }

            /// <summary>
            /// Parse runs first and the derived validation second. Both are inherited except this
            /// Parse override, which forwards.
            /// </summary>
            internal override void ValidateArgs()
            {
                Parse();
                ValidateArgsForDerived();
            }

            protected override void DisplayListOfSupportedOperations()
            {
                base.DisplayListOfSupportedOperations();
            }

            /// <summary>
            /// Shared variable and Aongrpname are printed with plain descriptions, then five
            /// options go through AddPrefixOptional. Here shared system is among the wrapped ones,
            /// while HelpSQL prints it with a plain description.
            /// </summary>
            protected override void DisplayHelpForConfigureOperation()
            {

                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_List_Of_Options_Need + ":\n");
                base.DisplayHelpForConfigureOperation();
                // Uses the general shared variable description, not the SQL-specific one that
                // HelpSQL prints.
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_SharedVar_Arg, Resource1.Help_SharedVar_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Aongrpname_arg, Resource1.Help_Aongrpname_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Ipversion_Arg, AddPrefixOptional(Resource1.Help_Ipversion_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_MCSPort_Arg, AddPrefixOptional(Resource1.Help_MCSPort_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_SharedSys_Arg, AddPrefixOptional(Resource1.Help_SharedSys_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Bring_Online_Arg, AddPrefixOptional(Resource1.Help_Bring_Online_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Client_Domain_Arg, AddPrefixOptional(Resource1.Help_Client_Domain_Arg_Desc), 25);
               
               
            }

            protected override void DisplayHelpForViewOperation()
            {
                base.DisplayHelpForViewOperation();
            }

            /// <summary>
            /// Appends the Aongrpname label with its unconfigure description, passed through
            /// AddPrefixOptional.
            /// </summary>
            protected override void DisplayHelpForRemoveOperation()
            {
                base.DisplayHelpForRemoveOperation();
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Aongrpname_arg, AddPrefixOptional(Resource1.Help_Aongrpname_Arg_Desc_Unconfigure), 25);
              
            }

            /// <summary>
            /// Throws without logging. Only a direct call reaches this method, because Execute
            /// handles AddNode itself.
            /// </summary>
            protected override void DisplayHelpForAddnodeOperation()
            {
                throw new InvalidOperationException(Resource1.Error_OperationNotValid);
            }

        }
    }
