using System;
using System.Reflection;
using System.Collections.Generic;
using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;

namespace RENRILIO.FENDABEX.ClusterConfig.Console
{
    class VersionBase : CmdBase
    {
        #region Constructor
        internal VersionBase(string[] tempArgs) : base(tempArgs)
        {
            args = tempArgs;
        }
        #endregion

        #region Methods
        internal override void Execute()
        {
            ShowVersion();
        }

        /// <summary>
        /// Method to show version
        /// </summary>
        private void ShowVersion()
        {
            Program.Logger.Info("Version info is requested.");
            LoggingConsole.DisplayMsgOnConsole(Resource1.Application_Name + "  [Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString()+ "]");
            LoggingConsole.DisplayMsgOnConsole("RENRILIO Corp. Copyright (c) 2017. All Rights Reserved.");
        }

        protected override void Parse()
        {
            base.Parse();
        }

        internal override void ValidateArgs()
        {
            // Parsing comes before the loop, which reads runflags.list.
            Parse();
            List<ConfigFlags.ArgType> errorFlags = new List<ConfigFlags.ArgType>();

            // A list holding only Version flags, or no flags at all, passes; any other flag
            // alongside Version causes the throw below.
            foreach (var flag in runflags.list)
            {
                if (flag.FlagName != ConfigFlags.ArgType.Version)
                    errorFlags.Add(flag.FlagName);
            }
            if (errorFlags.Count > 0)
            {
                Program.Logger.Error(Resource1.Error_InvalidCombinationArgs);
                throw new ArgumentException(Resource1.Error_InvalidCombinationArgs);
            }
        }
        #endregion
    }
}
