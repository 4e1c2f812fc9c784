    /*
     * Prints command-line help for the Exchange plugin, picking the text in Execute from the
     * inherited operation value. ValidateArgs runs Parse and then ValidateArgsForDerived. Each
     * help override prints the shared heading or the inherited lines first, then appends Exchange
     * options through LoggingConsole.DisplayMsgWithFormat. Unlike the SQL and SharePoint help
     * classes in this folder, this one explains ConfigureProxy and adds it to the list of
     * supported operations. AddNode is refused with a logged error and an exception.
     */
    #region using
    using System;
    using RENRILIO.FENDABEX.ClusterConfig.Lib;
    using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;
    #endregion

    namespace RENRILIO.FENDABEX.ClusterConfig.Console
    {
        class HelpExchange : HelpBase
        {
            /// <summary>
            /// The base constructor already gets tempArgs, and args is then given the same array
            /// reference, so nothing is copied and later changes to the caller's array show
            /// through.
            /// </summary>
            internal HelpExchange(string[] tempArgs) : base(tempArgs)
            {
                args = tempArgs;
            }

            /// <summary>
            /// This override only forwards to base.Parse, so Exchange help parses its arguments
            /// exactly as the base class does.
            /// </summary>
            protected override void Parse()
            {
                base.Parse();
            }

            /// <summary>
            /// Parsing runs before the derived validation. Parse is virtual, so this call runs
            /// whatever override of Parse this class has.
            /// </summary>
            internal override void ValidateArgs()
            {
                Parse();
                ValidateArgsForDerived();
            }

            internal override void Execute()
            {
                // There is no default branch, so an operation value that matches no case prints
                // nothing and returns normally.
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
                   
                    case ConfigFlags.OpTypes.ConfigureProxy:
                        {
                            DisplayHelpForConfigureProxyOperation();
                            break;
                        }
                    
                    // AddNode has no Exchange help. The error is logged through Program.Logger
                    // before the throw, so the log and the InvalidOperationException carry the
                    // same message.
                    case ConfigFlags.OpTypes.AddNode:
                        {
                          
                            Program.Logger.Error(Resource1.Error_OperationNotValid);
                            throw new InvalidOperationException(Resource1.Error_OperationNotValid);
                        }
                    // An unknown operation gets the list of supported operations instead of an
                    // error.
                    case ConfigFlags.OpTypes.Unknown:
                        {
                            DisplayListOfSupportedOperations();
                            break;
                        }
                }
            }

            /// <summary>
            /// Prints the heading, then the inherited configure options, then four Exchange options
            /// with plain descriptions and ten whose descriptions pass through AddPrefixOptional.
            /// Labels are padded to 25 characters: a 10-character label gets 15 spaces before its
            /// description.
            /// </summary>
            protected override void DisplayHelpForConfigureOperation()
            {
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_List_Of_Options_Need + ":\n");
                base.DisplayHelpForConfigureOperation();

                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_DagClientIP_Arg,Resource1.Help_DagClientIP_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_UseSystemUser_Arg, Resource1.Help_UseSystemUser_Arg_Desc, 25);
                // The shared system and shared variable labels are the common ones, but here they
                // are paired with descriptions specific to Exchange.
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_SharedSys_Arg, Resource1.Help_SharedSys_Exchange_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_SharedVar_Arg, Resource1.Help_SharedVar_Exchange_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_AvBackupUser_Arg, AddPrefixOptional(Resource1.Help_AvBackupUser_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_AvUsrPasswd_Arg, AddPrefixOptional(Resource1.Help_AvUsrPasswd_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Ipversion_Arg, AddPrefixOptional(Resource1.Help_Ipversion_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_IpSubnetMask_Arg, AddPrefixOptional(Resource1.Help_IpSubnetMask_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_MCSPort_Arg, AddPrefixOptional(Resource1.Help_MCSPort_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_DagClient_Arg, AddPrefixOptional(Resource1.Help_DagClient_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_DagGroup_Arg, AddPrefixOptional(Resource1.Help_DagGroup_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_NetworkName_Arg, AddPrefixOptional(Resource1.Help_NetworkName_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Bring_Online_Arg, AddPrefixOptional(Resource1.Help_Bring_Online_Arg_Desc), 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Client_Domain_Arg, AddPrefixOptional(Resource1.Help_Client_Domain_Arg_Desc), 25);
            }

            /// <summary>
            /// No inherited lines are printed, so the proxy help is made up only of these four
            /// options. Only the last one has its description passed through AddPrefixOptional.
            /// </summary>
            protected override void DisplayHelpForConfigureProxyOperation()
            {
                LoggingConsole.DisplayMsgOnConsole(Resource1.Help_List_Of_Options_Need + ":\n");
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Plugin_Arg, Resource1.Help_Plugin_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Operation_Arg, Resource1.Help_Operation_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_ProxyNode_Arg, Resource1.Help_ProxyNode_Arg_Desc, 25);
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_Ipversion_Arg, AddPrefixOptional(Resource1.Help_Ipversion_Arg_Desc), 25);
                
            }
            /// <summary>
            /// The ConfigureProxy entry comes after the inherited list and uses a 20-character
            /// column, narrower than the 25 this class uses for option help.
            /// </summary>
            protected override void DisplayListOfSupportedOperations()
            {
                base.DisplayListOfSupportedOperations();
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_ConfigureProxy_String, Resource1.Help_ConfigureProxy_Desc, 20);
            }

            /// <summary>
            /// Extends the inherited remove help with the client option, using a remove-specific
            /// description rather than the one shown in configure help.
            /// </summary>
            protected override void DisplayHelpForRemoveOperation()
            {
                base.DisplayHelpForRemoveOperation();
                LoggingConsole.DisplayMsgWithFormat(Resource1.Help_DagClient_Arg, AddPrefixOptional(Resource1.Help_DagClient_Remove_Arg_Desc), 25);
            }
        }
    }
