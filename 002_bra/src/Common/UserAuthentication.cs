using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RENRILIO.FENDABEX.Common
{
    /// <summary>
    /// Prompts for an account, proves its password with a network logon, sets it as a service's
    /// logon account on one or more nodes, and grants it SeServiceLogonRight there through LSA.
    /// </summary>
    static internal class UserAuthentication
    {
        /// <summary>
        /// Access masks for LsaOpenPolicy. Only POLICY_ALL_ACCESS is used in this class.
        /// </summary>
        private enum Access
        {
            POLICY_READ = 0x00020006,
            POLICY_ALL_ACCESS = 0x000F0FFF,
            POLICY_EXECUTE = 0X00020801,
            POLICY_WRITE = 0X000207F8
        }

        /// <remarks>
        ///     Enumerators for the type of account a SID identifies
        /// </remarks>
        public enum SidNameUse
        {
            /// <summary>
            /// Starts at 1 and runs in sequence so that it lines up with the native SID_NAME_USE
            /// values. Reordering would misread LSA_TRANSLATED_SID2.Use.
            /// </summary>
            User = 1,
            Group,
            Domain,
            Alias,
            KnownGroup,
            DeletedAccount,
            Invalid,
            Unknown,
            Computer
        }

        /// <summary>
        ///     This structure is filled in and passed to the CredUIPromptForWindowsCredentials func
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct CredUiInfo
        {
            /// <summary>
            /// cbSize must hold the marshaled size of this struct before the prompt is called.
            /// </summary>
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        /// <summary>
        ///     The LSA_OBJECT_ATTRIBUTE structure is initialized to zero or NULL cause we don't specify additional attributes.
        /// </summary>
        public struct LSA_OBJECT_ATTRIBUTES
        {
            /// <summary>
            /// Length must be set to the marshaled struct size. The remaining fields stay zero
            /// because no extra attributes are given.
            /// </summary>
            internal int Length;
            internal IntPtr RootDirectory;
            internal IntPtr ObjectName;
            internal int Attributes;
            internal IntPtr SecurityDescriptor;
            internal IntPtr SecurityQualityOfService;
        }

        /// <remarks>
        ///     The LSA_UNICODE_STRING structures are counted, Unicode strings. The Buffer field is a pointer to a Unicode string, 
        ///     and Length is the length of that string in bytes.
        /// </remarks>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LSA_UNICODE_STRING
        {
            public UInt16 Length;
            public UInt16 MaximumLength;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Buffer;
        }

        /// <remarks>
        ///      In order to query the account database or to change information about accounts we need a LSA_TRANSLATED_SID2 structure.
        /// </remarks>
        public struct LSA_TRANSLATED_SID2
        {
            /// <summary>
            /// Field order and widths must follow the native LSA_TRANSLATED_SID2 layout, because
            /// PtrToStructure reads it straight from LSA memory.
            /// </summary>
            public SidNameUse Use;
            public IntPtr Sid;
            public int DomainIndex;
            public uint Flags;
        }


        /// <remarks>
        ///     Function to display Win2K and above Credential dialog
        /// </remarks>
        [DllImport("credui.dll", CharSet = CharSet.Auto)]
        private static extern int CredUIPromptForWindowsCredentials(ref CredUiInfo uiInfo,
                                                                    int authError,
                                                                    ref uint authPackage,
                                                                    IntPtr InAuthBuffer,
                                                                    uint InAuthBufferSize,
                                                                    out IntPtr refOutAuthBuffer,
                                                                    out uint refOutAuthBufferSize,
                                                                    ref bool fSave,
                                                                    int flags);

        /// <remarks>
        ///     Function to unpack the credential structures returned by CredUI
        /// </remarks>
        [DllImport("credui.dll", CharSet = CharSet.Auto)]
        private static extern bool CredUnPackAuthenticationBuffer(int dwFlags,
                                                                    IntPtr pAuthBuffer,
                                                                    uint cbAuthBuffer,
                                                                    StringBuilder pszUserName,
                                                                    ref int pcchMaxUserName,
                                                                    StringBuilder pszDomainName,
                                                                    ref int pcchMaxDomainame,
                                                                    StringBuilder pszPassword,
                                                                    ref int pcchMaxPassword);

        /// <remarks>
        /// Function to frees a block of task memory previously allocated through a call to CoTaskMemAlloc or CoTaskMemRealloc.
        /// </remarks>
        /// <param name="ptr">void* pointer to the memory block that is to be freed.If the parameter is NULL, the function simply returns.</param>
        [DllImport("ole32.dll")]
        public static extern void CoTaskMemFree(IntPtr ptr);

        /// <remarks>
        /// Function to attempt to log a user on to the local computer
        /// </remarks>
        /// <param name="lpszUsername">Username of user</param>
        /// <param name="lpszDomain"> Domain name</param>
        /// <param name="lpszPassword"> password of user</param>
        /// <param name="dwLogonType">Type of logon operation to perform</param>
        /// <param name="dwLogonProvider">Logon provider</param>
        /// <param name="phToken">Value of the handle to the token for the logged-on user</param>
        [DllImport("advapi32.dll")]
        private static extern bool LogonUser(
                                        string lpszUsername,
                                        string lpszDomain,
                                        string lpszPassword,
                                        int dwLogonType,
                                        int dwLogonProvider,
                                        out IntPtr phToken
            );

        /// <summary>
        /// LsaAddAccountRights is an Local Security Authority function defined in ADVAPI32.DLL, which will add privileges to the named account.
        /// </summary>
        /// <param name="PolicyHandle">The @IntPtrValue of the LSA policy</param>
        /// <param name="pSID">The IntPtr set to null or pointing to an sid structure for the user</param>
        /// <param name="UserRights">Pointer to an array of LSA_UNICODE_STRING structures that specifies one or more privileges to be assigned to one account.</param>
        /// <param name="CountOfRights">Count of privileges.</param>
        [DllImport("advapi32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint LsaAddAccountRights(
                                    IntPtr PolicyHandle,
                                    IntPtr pSID,
                                    LSA_UNICODE_STRING[] UserRights,
                                    int CountOfRights);


        /// <summary>
        /// LsaLookupNames2 translates a number of account names to SIDs.
        /// This function returns an error if zero accounts are specified or if one of more accounts are not successfully translated.
        /// If an error is returned, both array arguments are freed and this function stores NULL pointers into all   elements of @ReferencedDomains and @Sids.
        /// </summary>
        /// <param name="PolicyHandle">The Handle of the LSA policy.</param>
        /// <param name="Flags">No flags currently defined so specify 0.</param>
        /// <param name="Count">Number of accounts to be translated.</param>
        /// <param name="Names">Pointer to an array of LSA_UNICODE_STRING structures which contains an array of names to be translated.</param>
        /// <param name="ReferencedDomains">When you have finished then subsequently return the referenced domains using the LsaFreeMemory function.</param>
        /// <param name="Sids">When you have finished then free the sIDs using the LsaFreeMemory function. </param>
        [DllImport("advapi32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int LsaLookupNames2(
                                        IntPtr PolicyHandle,
                                        uint Flags,
                                        uint Count,
                                        LSA_UNICODE_STRING[] Names,
                                        ref IntPtr ReferencedDomains,
                                        ref IntPtr Sids
            );

        /// <summary>
        /// LsaOpenPolicy is an Local Security Authority function defined in ADVAPI32.DLL, which will open an Policy object and returns a POLICY_HANDLE
        /// </summary>
        /// <param name="SystemName">	
        /// A pointer to an LSA_UNICODE_STRING structure that specifies the system where the policy should be opened. 
        /// To open the policy on the local system, set the Buffer field of the LSA_UNICODE_STRING structure to NULL.
        /// </param>
        /// <param name="ObjectAttributes">A pointer to an LSA_OBJECT_ATTRIBUTES structure that specifies additional attributes for the Policy object.</param>
        /// <param name="AccessMask">Specifies the access requested for the policy object. The following access types are defined</param>
        /// <param name="PolicyHandle">When you have finished with it, pass the @IntPtrValue returned in this parameter to the  LsaClose function.</param>
        [DllImport("advapi32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint LsaOpenPolicy(
                                        LSA_UNICODE_STRING[] SystemName,
                                        ref LSA_OBJECT_ATTRIBUTES ObjectAttributes,
                                        int AccessMask,
                                        out IntPtr PolicyHandle
            );


        /// <summary>
        /// LsaClose is an Local Security Authority function defined in ADVAPI32.DLL
        /// </summary>
        /// <param name="PolicyHandle">The Value of the LSA policy handle to be closed.</param>
        [DllImport("advapi32")]
        internal static extern int LsaClose(IntPtr PolicyHandle);


        /// <summary>
        /// LsaFreeMemory is an Local Security Authority function defined in ADVAPI32.DLL
        /// </summary>
        /// <param name="Buffer">Pointer to any block of memory allocated by the LSA to free.</param>
        [DllImport("advapi32")]
        internal static extern int LsaFreeMemory(IntPtr Buffer);

        /// <summary>
        /// Releases the token handle that LogonUser returns.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private extern static Boolean CloseHandle(IntPtr handle);

        /// <summary>
        ///     Function which Validates credentials
        /// </summary>
        /// <param name="nodename">Name of the node</param>
        /// <param name="svcname">Name of the service</param>
        /// <returns>true - if successful
        ///          false - otherwise</returns>
        internal static bool ValidateUser(string nodename, string svcname)
        {
            // Stays false on cancel, failed unpack, failed logon or an exception. It becomes true
            // only when both the credential change and the privilege grant succeed.
            bool retval = false;

            // Sizes are in characters and passed by ref, so the unpack call can rewrite each one.
            // Each buffer therefore gets its own variable.
            int inBufferSize = 100;
            int inDomainBufferSize = inBufferSize;
            int inPasswordBufferSize = inBufferSize;

            StringBuilder inUserNameBuffer = new StringBuilder(inBufferSize);
            StringBuilder inPasswordBuffer = new StringBuilder(inBufferSize);
            StringBuilder inDomainBuffer = new StringBuilder(inBufferSize);

            CredUiInfo credUIInfo = new CredUiInfo();

            // The caption names the node, so the user knows which machine the account is for.
            credUIInfo.pszCaptionText = "Please enter the credentials for " + nodename;
            credUIInfo.pszMessageText = "";
            // Marshal.SizeOf gives the fixed native size, whatever the string contents are.
            credUIInfo.cbSize = Marshal.SizeOf(credUIInfo);

            uint authPackage = 0;

            // Starts as zero so that the finally block can free it even when the prompt is
            // cancelled or throws before filling it.
            IntPtr outCredBuffer = new IntPtr();
            uint outCredSize;
            bool save = false;

            try
            {
                int credUIReturn = CredUIPromptForWindowsCredentials(ref credUIInfo,
                                                                         0,
                                                                         ref authPackage,
                                                                         IntPtr.Zero,
                                                                         0,
                                                                         out outCredBuffer,
                                                                         out outCredSize,
                                                                         ref save,
                                                                         0x10);
                // Zero means credentials were submitted. Any other result skips all work, logs
                // nothing and returns false.
                if (credUIReturn == 0)
                {
                    if (CredUnPackAuthenticationBuffer(1,
                                                           outCredBuffer,
                                                           outCredSize,
                                                           inUserNameBuffer,
                                                           ref inBufferSize,
                                                           inDomainBuffer,
                                                           ref inDomainBufferSize,
                                                           inPasswordBuffer,
                                                           ref inPasswordBufferSize))
                    {
                        string username = inUserNameBuffer.ToString();
                        string domain = inDomainBuffer.ToString();

                        // The user field may carry "DOM\svc". Splitting at the first backslash
                        // gives domain "DOM" and user "svc". Without a backslash, the domain from
                        // the unpack call is kept.
                        if (username.Contains("\\"))
                        {
                            int pos = username.IndexOf("\\");
                            domain = username.Substring(0, pos);
                            username = username.Substring(pos + 1, username.Length - pos - 1);
                        }

                        IntPtr token;
                        // The logon only proves the password. On success the token is used for
                        // nothing except being closed after the credential change.
                        bool loggedOn = LogonUser(
                                                username, // user name
                                                domain, // domain name
                                                inPasswordBuffer.ToString(), // password
                                                3, // logon type - LOGON32_LOGON_NETWORK
                                                0, // logon provider - LOGON32_PROVIDER_DEFAULT
                                                out token); // receives token handle on success

                        if (loggedOn == true)
                        {
                            // obtain user name in the form of domain\username
                            username = domain + "\\" + username;

                            // change service credentials
                            RENRILIO.FENDABEX.WMI.CIMv2.Cimv2DataProvider objProvider = new RENRILIO.FENDABEX.WMI.CIMv2.Cimv2DataProvider();
                            // The token is closed in finally so that it is released even if the
                            // WMI call throws.
                            try
                            {
                                retval = objProvider.ChangeServiceCredentials(nodename,
                                                                      svcname,
                                                                      username,
                                                                      inPasswordBuffer.ToString());
                            }
                            finally
                            {
                                CloseHandle(token);
                            }

                            // AddPrivileges must stay on the left of && so that the grant runs
                            // even when the credential change failed. retval ends true only if
                            // both succeeded.
                            if ((retval = AddPrivileges(nodename, username, "SeServiceLogonRight") && retval) != true)
                            {
                                Logging.LogCreate().Error(String.Format("Failed to assign privilege to user {0} ", username));
                            }
                        }
                        else
                        {
                            Logging.LogCreate().Error(String.Format("Failed to authenticate user {0} ", username));
                        }
                    }
                    else
                    {
                        Logging.LogCreate().Error(String.Format("Failed to perform authenticate operation"));
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(String.Format("Failed to authenticate user on node {0} : Windows returned the following error {1}", nodename, ex.Message));
            }
            finally
            {
                // The builders are emptied on every path, including cancel and exceptions.
                inPasswordBuffer.Clear();
                inUserNameBuffer.Clear();
                inDomainBuffer.Clear();

                // Frees the buffer the prompt allocated. A zero pointer is accepted here.
                CoTaskMemFree(outCredBuffer);
            }

            return retval;
        }


        /// <summary>
        ///     Function which Validates credentials
        /// </summary>
        /// <param name="nodes">List of nodes</param>
        /// <param name="svcname">Name of the service</param>
        /// <returns>true - if successful
        ///          false - otherwise</returns>
        internal static bool ValidateUser(string[] nodes, string svcname)
        {
            // Same prompt, unpack and logon as the single-node overload. The one set of
            // credentials is applied to every node in array order.
            bool retval = false;

            int inBufferSize = 100;
            int inDomainBufferSize = inBufferSize;
            int inPasswordBufferSize = inBufferSize;

            StringBuilder inUserNameBuffer = new StringBuilder(inBufferSize);
            StringBuilder inPasswordBuffer = new StringBuilder(inBufferSize);
            StringBuilder inDomainBuffer = new StringBuilder(inBufferSize);

            CredUiInfo credUIInfo = new CredUiInfo();

            credUIInfo.pszCaptionText = "Please enter the credentials for Backup User";
            credUIInfo.pszMessageText = "";
            credUIInfo.cbSize = Marshal.SizeOf(credUIInfo);

            uint authPackage = 0;

            IntPtr outCredBuffer = new IntPtr();
            uint outCredSize;
            bool save = false;

            try
            {
                int credUIReturn = CredUIPromptForWindowsCredentials(ref credUIInfo,
                                                                         0,
                                                                         ref authPackage,
                                                                         IntPtr.Zero,
                                                                         0,
                                                                         out outCredBuffer,
                                                                         out outCredSize,
                                                                         ref save,
                                                                         0x10);

                if (credUIReturn == 0)
                {
                    if (CredUnPackAuthenticationBuffer(1,
                                                           outCredBuffer,
                                                           outCredSize,
                                                           inUserNameBuffer,
                                                           ref inBufferSize,
                                                           inDomainBuffer,
                                                           ref inDomainBufferSize,
                                                           inPasswordBuffer,
                                                           ref inPasswordBufferSize))
                    {
                        string username = inUserNameBuffer.ToString();
                        string domain = inDomainBuffer.ToString();

                        if (username.Contains("\\"))
                        {
                            int pos = username.IndexOf("\\");
                            domain = username.Substring(0, pos);
                            username = username.Substring(pos + 1, username.Length - pos - 1);
                        }
                        IntPtr token;

                        bool loggedOn = LogonUser(
                                                username, // user name
                                                domain, // domain name
                                                inPasswordBuffer.ToString(), // password
                                                3, // logon type - LOGON32_LOGON_NETWORK
                                                0, // logon provider - LOGON32_PROVIDER_DEFAULT
                                                out token); // receives token handle on success
                        if (loggedOn == true)
                        {
                            // obtain user name in the form of domain\username
                            username = domain + "\\" + username;
                            // Starts true, so an empty node array touches nothing and returns true
                            // after a successful logon.
                            bool allNodesChanged = true;
                            try
                            {
                                foreach (string nodename in nodes)
                                {
                                    // change service credentials
                                    RENRILIO.FENDABEX.WMI.CIMv2.Cimv2DataProvider objProvider = new RENRILIO.FENDABEX.WMI.CIMv2.Cimv2DataProvider();
                                    // The WMI call stays on the left of && so that every node is
                                    // tried even after an earlier node failed.
                                    allNodesChanged = objProvider.ChangeServiceCredentials(nodename,
                                                                              svcname,
                                                                              username,
                                                                              inPasswordBuffer.ToString()) && allNodesChanged;
                                    // The grant is tried on each node whether or not that node's
                                    // credential change worked. Either failure makes the result
                                    // false.
                                    if (UserAuthentication.AddPrivileges(nodename, username, "SeServiceLogonRight") != true)
                                    {
                                        allNodesChanged = false;
                                        Logging.LogCreate().Error(String.Format("Failed to assign privilege to user {0} on node {1} ", username, nodename));
                                    }
                                }
                                // Reached only if no node threw. An exception stops the loop,
                                // leaves later nodes unchanged and returns false.
                                retval = allNodesChanged;
                            }
                            finally
                            {
                                // Runs even when a node throws, so the token is always released
                                // after a successful logon.
                                CloseHandle(token);
                            }
                        }
                        else
                        {
                            Logging.LogCreate().Error(String.Format("Failed to authenticate user {0} ", username));
                        }
                    }
                    else
                    {
                        Logging.LogCreate().Error(String.Format("Failed to authenticate Backup User"));
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(String.Format("Failed to authenticate user on the nodes : Windows returned the following error {0}", ex.Message));
            }
            finally
            {
                inPasswordBuffer.Clear();
                inUserNameBuffer.Clear();
                inDomainBuffer.Clear();

                CoTaskMemFree(outCredBuffer);
            }
            return retval;
        }

        /// <summary>
        ///     Add privileges security rights to specified account on given node
        /// </summary>
        /// <param name="systemname">Name of the node on which operations to be performed</param>
        /// <param name="account">Name of the account on which privilege to be added</param>
        /// <param name="privilege"> Privilege name</param>
        /// <returns> true - if successful 
        ///           false - otherwise</returns>
        internal static bool AddPrivileges(string systemname, string account, string privilege)
        {
            // Returns true only when the policy opens, the SID resolves and the right is added.
            bool retval = false;
            IntPtr lsaHandle = IntPtr.Zero;
            LSA_OBJECT_ATTRIBUTES objectAttributes;

            objectAttributes.RootDirectory = IntPtr.Zero;
            objectAttributes.ObjectName = IntPtr.Zero;
            objectAttributes.Attributes = 0;
            objectAttributes.SecurityDescriptor = IntPtr.Zero;
            objectAttributes.SecurityQualityOfService = IntPtr.Zero;
            // Length must hold the struct size. The other fields are zeroed above because no extra
            // attributes are given.
            objectAttributes.Length = Marshal.SizeOf(typeof(LSA_OBJECT_ATTRIBUTES));

            lsaHandle = IntPtr.Zero;

            LSA_UNICODE_STRING[] _system = null;

            // A null node name returns false without opening any policy.
            if (systemname != null)
            {
                _system = new LSA_UNICODE_STRING[1];
                _system[0] = InitLsaString(systemname);
                // A status of 0 means success. Any other value leaves lsaHandle unused and returns
                // false.
                uint ntsResult = LsaOpenPolicy(_system, ref objectAttributes, ((int)Access.POLICY_ALL_ACCESS), out lsaHandle);
                if (ntsResult == 0)
                {
                    // The name is resolved through the target node's policy, so it is looked up as
                    // that node sees it.
                    IntPtr tSid = GetSIDInformation(account, lsaHandle);
                    if (tSid != IntPtr.Zero)
                    {
                        LSA_UNICODE_STRING[] _privileges = new LSA_UNICODE_STRING[1];
                        _privileges[0] = InitLsaString(privilege);
                        // A single right is passed, so the count is 1, matching the array length.
                        ntsResult = LsaAddAccountRights(lsaHandle, tSid, _privileges, 1);
                        if (ntsResult == 0)
                        {
                            retval = true;
                        }
                        else
                        {
                            Logging.LogCreate().Error("Failed to assign privilege to the specified account name");
                        }
                    }
                    else
                    {
                        Logging.LogCreate().Error("Failed to get Security identifier for specified account name");
                    }

                }
                else
                {
                    Logging.LogCreate().Error("Failed to open an handle for the Policy  object");
                }
            }
            else
            {
                Logging.LogCreate().Error("Invalid User name ");
            }
            return retval;
        }

        /// <summary>
        ///     Gets security identifier(SID) information for the specified user name
        /// </summary>
        /// <param name="account"> name of the account for which SID is to be obtained</param>
        /// <param name="lsaHandle"> Lsa handle</param>
        /// <returns>Security identifier for the account</returns>
        internal static IntPtr GetSIDInformation(string account, IntPtr lsaHandle)
        {
            LSA_UNICODE_STRING[] _accountStr = new LSA_UNICODE_STRING[1];
            LSA_TRANSLATED_SID2 _LsaSid;
            IntPtr sidPtr = IntPtr.Zero;
            IntPtr referencedDomainsPtr = IntPtr.Zero;

            _accountStr[0] = InitLsaString(account);
            _LsaSid.Sid = IntPtr.Zero;

            // Only one name is translated and no flags are set. A non-zero status gives a zero
            // pointer, which the caller treats as failure.
            int ret = LsaLookupNames2(lsaHandle, 0, 1, _accountStr, ref referencedDomainsPtr, ref sidPtr);
            if (ret != 0)
            {
                Logging.LogCreate().Error("LsaLookupNAmes returned non zero val = " + ret.ToString());
                return IntPtr.Zero;
            }

            // With a count of 1, only the first LSA_TRANSLATED_SID2 entry is read. The returned
            // Sid points into the LSA-allocated block behind sidPtr, so that block must stay alive
            // while the SID is used.
            _LsaSid = (LSA_TRANSLATED_SID2)Marshal.PtrToStructure(sidPtr, typeof(LSA_TRANSLATED_SID2));

            // Only the referenced-domains list is released here.
            LsaFreeMemory(referencedDomainsPtr);
            return _LsaSid.Sid;
        }

        /// <summary>
        /// Initialies Unicode Strings.
        /// </summary>
        /// <param name="s"> Name which requires initialization</param>
        /// <returns> returns object of type LSA_UNICODE_STRING</returns>
        internal static LSA_UNICODE_STRING InitLsaString(string s)
        {
            LSA_UNICODE_STRING lus;
            lus = new LSA_UNICODE_STRING();
            lus.Buffer = s;
            // Both counts are in bytes. For "svc", Length is 6 and MaximumLength is 8, leaving
            // room for a terminator. Being 16-bit, they hold strings of up to 32766 characters. A
            // null s throws.
            lus.Length = (UInt16)(s.Length * sizeof(char));
            lus.MaximumLength = (UInt16)(lus.Length + sizeof(char));
            return lus;
        }
    }
}
