using System;
using System.Management;
using System.Diagnostics;
using System.Reflection;
using RENRILIO.FENDABEX.Common;

namespace RENRILIO.FENDABEX.WMI
{
    /// <summary>
    /// Base class for accessing the WMI instances
    /// </summary>
    public class WmiBase
    {
        #region Properties
        System.OperatingSystem os;
        internal System.OperatingSystem OS
        {
            get { return os; }
            set { os = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Reads the version of the local operating system once, at construction. If the query
        /// returns several rows the last one wins; with no rows OS stays null. The platform is
        /// always recorded as Win32NT, and a version string that is not in a.b[.c[.d]] form makes
        /// new Version throw.
        /// </summary>
        internal WmiBase()
        {
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Version FROM Win32_OperatingSystem");
            using ManagementObjectCollection results = searcher.Get();
            foreach (ManagementObject os in results)
                using (os)
                    OS = new System.OperatingSystem(PlatformID.Win32NT, new Version((string)os["Version"]));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get the WMI namespace
        /// </summary>
        /// <param name="nsName">namespace name like root/cimv2</param>
        /// <returns>WMI Manageemnt Scope</returns>
        public ManagementScope GetWmiConnection(string nsName)
        {
            ManagementScope scope = null;
            Logging.LogCreate().Debug(string.Format("Connect with namespace '{0}'", nsName)); 
            // On failure the caller gets a plain Exception whose message is the method name, " : "
            // and the original message; the original exception is not attached. So this method
            // never returns null.
            try
            {
                scope = new ManagementScope(nsName, null);
                scope.Connect();
            }
            catch (Exception e)
            {
                scope = null;
                string errorMessage = (MethodBase.GetCurrentMethod().Name) + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Error in connecting with the namespace: Exception '{0}'", errorMessage));
                throw new Exception(errorMessage);
            }
            return scope;
        }

        /// <summary>
        /// Connects to the host and Get the WMI namespace
        /// </summary>
        /// <param name="hostName">host to connect to</param>
        /// <param name="nsName">namespace name like root/cimv2</param>
        /// <returns></returns>
        public ManagementScope GetWmiConnection(string hostName, string nsName)
        {
            ManagementScope scope = null;
            Logging.LogCreate().Debug(string.Format("Connect with host {0} and namespace {1}", hostName, nsName));
            try
            {
                // ConnectionOptions is left at its defaults, so the connection uses the caller's
                // own credentials.
                ConnectionOptions options = new ConnectionOptions();
                // For host "srv1" and namespace "root\cimv2" this gives "\\srv1\root\cimv2".
                string sNamespace = String.Concat("\\\\", hostName, "\\", nsName); //include the machine name in the namespace and create the scope
                scope = new ManagementScope(sNamespace, options);
                scope.Connect();
            }
            catch (Exception e)
            {
                scope = null;
                string errorMessage = (MethodBase.GetCurrentMethod().Name) + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Error in connecting with the namespace: Exception '{0}'", errorMessage));
                throw new Exception(errorMessage);
            }
            return scope;
        }

        /// <summary>
        /// Connects to the host and Get the WMI namespace
        /// </summary>
        /// <param name="hostName">host to connect to</param>
        /// <param name="nsName">namespace name like root/cimv2</param>
        /// <param name="user">user with which to connect</param>
        /// <param name="password">password to be used for connection</param>
        /// <returns></returns>
        public ManagementScope GetWmiConnection(string hostName, string nsName, string user, string password)
        {
            ManagementScope scope = null;
            // Unlike the other overloads, this one writes no log entries, on success or on error.
            try
            {
                ConnectionOptions options = new ConnectionOptions();
                options.Username = user;
                options.Password = password;
                string sNamespace = String.Concat("\\\\", hostName, "\\", nsName); //include the machine name in the namespace and create the scope
                scope = new ManagementScope(sNamespace, options);
                scope.Connect();
            }
            catch (Exception e)
            {
                scope = null;
                string errorMessage = (MethodBase.GetCurrentMethod().Name) + " : " + e.Message;
                throw new Exception(errorMessage);
            }
            return scope;
        }


        /// <summary>
        /// Get the WMI class object
        /// </summary>
        /// <param name="scope">namespace where the class object would be looked up into</param>
        /// <param name="mgtClassName">class name, which object is to be looked at</param>
        /// <returns>WMI management class object created with the parameters</returns>
        public ManagementObject GetManagementObject(ManagementScope scope, string mgtClassName)
        {
            ManagementObject mgtObject = null;
            Logging.LogCreate().Debug(string.Format("Get the instance for the class '{0}'", mgtClassName)); 
            try
            {
                // Every instance of the class is enumerated. Only the last one is kept, so with
                // several instances the result depends on enumeration order, and with none the
                // result is null.
                ManagementPath path = new ManagementPath(mgtClassName);
                using (ManagementClass mclass = (new ManagementClass(scope, path, null)))
                {
                    using (ManagementObjectCollection moc = mclass.GetInstances())
                    {
                        foreach (ManagementObject mo in moc)
                        {
                            mgtObject = mo; //last one is the one need be
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string errorMessage = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Problem in creating the instance of the class '{0}': Exception '{1}'", mgtClassName, errorMessage));
                throw new Exception(errorMessage);
            }
            return mgtObject;
        }

        /// <summary>
        /// get the separator to be used for quoting strings in WQL query
        /// </summary>
        /// <param name="text">text to be looked into to see if it already has quotes in it</param>
        /// <returns>" or ' depending on if text already has quotes in it</returns>
        public string GetSeparator(string text)
        {
            // Picks the quote that does not occur in the text, so that text can be quoted in WQL.
            // For example, "O'Brien" gives a double quote, so the query becomes Name = "O'Brien".
            // A null text throws.
            if (!text.Contains("'"))//user might enclose in ''
                return "'";
            else
                return "\"";
        }
        #endregion
    }
}
