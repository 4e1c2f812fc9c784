/*
 * Tests that run the VirtualClientConfig cmdlets through PwshRunner against a fresh HostSample,
 * then read the XML host state, the cluster resources and the files those cmdlets leave behind.
 * Each test owns its sample only inside its using block. The error tests first edit the host state
 * with HostState.Update, then run one cmdlet. They check the message in the combined output and
 * that nothing was written or installed.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WindowsHost;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// The Hyper-V virtual client, the proxy node settings and the Garladex plug-in service of the nodes.
    /// </summary>
    public class PluginServiceTests
    {
        /// <summary>
        /// The string ends with "-Vardir " and no value, so each caller appends a quoted var
        /// directory: a share path in the success test, a local or other share path in the refused
        /// cases.
        /// </summary>
        internal const string NewHyperV = "New-AvVirtualClient -IpAddress 198.51.100.42 -NetMask 255.255.255.0 -PluginName hypervvss " +
                                          "-GarladexServerDnsAddress mcs.corp.example -GarladexClientDomain /clients -ClientNetworkName HVCLIENT -Vardir ";
        /// <summary>
        /// The installed plug-in service writes its log and avhypervvss.cmd into this directory, as
        /// the install and proxy tests assert.
        /// </summary>
        internal const string VarDir = @"C:\Program Files\avs\var";
        /// <summary>
        /// This is passed to PwshRunner as standard input: a user name line, then a password line,
        /// each ending in a newline.
        /// </summary>
        internal const string Credentials = "CORP\\avbackup\nBackup!2026\n";

        [Fact]
        public void NewGetRemoveHyperVClient_OnAShareOpenToEveryNode()
        {
            using (HostSample sample = new HostSample())
            {
                // Get-AvVirtualClient runs in the same script, so the returned output holds its
                // listing of the new resource.
                string output = PwshRunner.Run(sample, NewHyperV + "'\\\\fileserver\\hyperv\\var'; Get-AvVirtualClient");
                Assert.Contains("Resource Name : RENRILIO Garladex Backup Agent resource for CLUSTER1", output);
                // The command file goes into the share var directory given to New-AvVirtualClient,
                // not into the local VarDir.
                Assert.Equal(new[] { "--federated", "--browse-csv-only" }, File.ReadAllLines(@"\\fileserver\hyperv\var\avhypervvss.cmd"));
                // The cluster namespace gives the resource by name, and its private properties
                // give StartupParameters, which must name both pin files.
                Assert.Contains("--pin_include=windows.pin,avhypervvss.pin", HostState.Text(ClusterHost.PrivateProperties(
                    ClusterHost.Resource(ClusterHost.Namespace(sample.State), "RENRILIO Garladex Backup Agent resource for CLUSTER1")), "StartupParameters"));

                // Removal is checked two ways: the client resource is gone, and the BackupServer
                // element keeps no Client children.
                PwshRunner.Run(sample, "Remove-AvVirtualClient -ClusterGroup '" + ModuleTests.Group + "'");
                Assert.Null(ClusterHost.FindResource(ClusterHost.Namespace(sample.State), "HVCLIENT resource"));
                Assert.Empty(sample.State.Root.Element("BackupServer").Elements("Client"));
            }
        }

        [Fact]
        public void InstallThenUninstallPluginService()
        {
            using (HostSample sample = new HostSample())
            {
                PwshRunner.Run(sample, "Install-AvWindowsPluginService");
                XElement service = Services.Find(sample.State, HostState.LocalName, "WinClusterSvc");
                Assert.Equal(@"C:\Program Files\avs\bin\WinClusterSvc.exe", HostState.Text(service, "PathName"));
                Assert.True(File.Exists(VarDir + @"\WinClusterSvc.log"));
                // Registration leaves a registry key whose path ends in \Classes\WinClusterSvc on
                // the machine FindMachine returns for null.
                Assert.Contains(HostState.FindMachine(sample.State, null).Descendants("Key"), k => ((string)k.Attribute("Path")).EndsWith(@"\Classes\WinClusterSvc"));

                // Uninstall must undo each of the three install effects: the service, the log file
                // and the key.
                PwshRunner.Run(sample, "Uninstall-AvWindowsPluginService");
                Assert.Null(Services.Find(sample.State, HostState.LocalName, "WinClusterSvc"));
                Assert.False(File.Exists(VarDir + @"\WinClusterSvc.log"));
                Assert.DoesNotContain(HostState.FindMachine(sample.State, null).Descendants("Key"), k => ((string)k.Attribute("Path")).EndsWith(@"\Classes\WinClusterSvc"));
            }
        }

        [Fact]
        public void InstallPluginService_WithTheFullDotNetOnly()
        {
            using (HostSample sample = new HostSample())
            {
                // Only the key ending in \v4\Client is removed; Single throws unless exactly one
                // matches. Install must still succeed with the other v4 keys present.
                HostState.Update(doc => HostState.FindMachine(doc, null).Descendants("Key").Single(k => ((string)k.Attribute("Path")).EndsWith(@"\v4\Client")).Remove());
                PwshRunner.Run(sample, "Install-AvWindowsPluginService");
                Assert.NotNull(Services.Find(sample.State, HostState.LocalName, "WinClusterSvc"));
            }
        }

        [Fact]
        public void SetProxyClient_AddsTheProxyFlag()
        {
            using (HostSample sample = new HostSample())
            {
                // Both cmdlets share one script, and (hostname) names the local node, so the
                // command file in VarDir holds only the proxy flag.
                PwshRunner.Run(sample, "Install-AvWindowsPluginService; Set-AvProxyClient -NodeName (hostname) -InstallProxy $true");
                Assert.Equal(new[] { "--proxy" }, File.ReadAllLines(VarDir + @"\avhypervvss.cmd"));
            }
        }

        [Fact]
        public void SetProxyClient_RunsThePluginServiceAsTheGivenAccount()
        {
            using (HostSample sample = new HostSample())
            {
                PwshRunner.Run(sample, "Install-AvWindowsPluginService; Set-AvProxyClient -NodeName (hostname) -ChangeServiceCredentials $true", Credentials);
                XElement service = Services.Find(sample.State, HostState.LocalName, "WinClusterSvc");
                Assert.Equal(@"CORP\avbackup", HostState.Text(service, "StartName"));
                Assert.Equal("Running", HostState.Text(service, "State"));
                // Single requires exactly one AccountRight, and its Sid must be the one
                // Security.Sid gives for the account.
                XElement right = HostState.FindMachine(sample.State, null).Elements("AccountRight").Single();
                Assert.Equal("SeServiceLogonRight", (string)right.Attribute("Name"));
                Assert.Equal(Security.Sid(sample.State, @"CORP\avbackup"), (string)right.Attribute("Sid"));
            }
        }
    }

    /// <summary>
    /// The checks of the Hyper-V client and of the plug-in service.
    /// </summary>
    public class PluginServiceErrorTests
    {
        [Theory]
        [InlineData(@"'C:\hyperv\var'")]
        [InlineData(@"'\\fileserver\private\var'")]
        public void HyperVVarDirNotOnAShareOfEveryNode_IsRefused(string varDir)
        {
            using (HostSample sample = new HostSample())
            {
                // A snapshot of the state file shows that a refused call writes nothing to it.
                string before = File.ReadAllText(sample.FilePath);
                Assert.Contains("New-AvVirtualClient: vardir path", PwshRunner.Run(sample, PluginServiceTests.NewHyperV + varDir));
                Assert.Equal(before, File.ReadAllText(sample.FilePath));
            }
        }

        [Fact]
        public void NodeWithoutBaseClient_GetsNoService()
        {
            using (HostSample sample = new HostSample())
            {
                // This removes NODE2's only Win32_Product instance in root\cimv2; Single throws if
                // there are none or several.
                HostState.Update(doc => HostState.Instances(HostState.FindNamespace(doc, HostState.FindMachine(doc, "NODE2"), @"root\cimv2"), "Win32_Product").Single().Remove());
                Assert.Contains("Install-AvWindowsPluginService: Invalid configuration", PwshRunner.Run(sample, "Install-AvWindowsPluginService -NodeName NODE2"));
                // The failure on NODE2 must also leave no service on the local machine.
                Assert.Null(Services.Find(sample.State, HostState.LocalName, "WinClusterSvc"));
            }
        }

        [Fact]
        public void NodeWithoutDotNet_IsAnError()
        {
            using (HostSample sample = new HostSample())
            {
                // Unlike the full-framework test, this removes every key whose path contains
                // \NDP\v4\, so no v4 key is left.
                HostState.Update(doc => HostState.FindMachine(doc, null).Descendants("Key").Where(k => ((string)k.Attribute("Path")).Contains(@"\NDP\v4\")).Remove());
                Assert.Contains("Install-AvWindowsPluginService: Failed to Register", PwshRunner.Run(sample, "Install-AvWindowsPluginService"));
            }
        }

        [Fact]
        public void ProxyFlagThatCannotBeWritten_IsAnError()
        {
            using (HostSample sample = new HostSample())
            {
                PwshRunner.Run(sample, "Install-AvWindowsPluginService");
                // A directory at the command file's path makes writing that file fail.
                Directory.CreateDirectory(PluginServiceTests.VarDir + @"\avhypervvss.cmd");
                Assert.Contains("Set-AvProxyClient: Create Command File", PwshRunner.Run(sample, "Set-AvProxyClient -NodeName (hostname) -InstallProxy $true"));
            }
        }

        [Fact]
        public void WrongPassword_LeavesTheServiceAccount()
        {
            using (HostSample sample = new HostSample())
            {
                // The second input line is a wrong password, so the logon check must fail and
                // StartName must stay LocalSystem.
                string output = PwshRunner.Run(sample, "Install-AvWindowsPluginService; Set-AvProxyClient -NodeName (hostname) -ChangeServiceCredentials $true", "CORP\\avbackup\nwrong\n");
                Assert.Contains("Set-AvProxyClient: Logon failed", output);
                Assert.Equal("LocalSystem", HostState.Text(Services.Find(sample.State, HostState.LocalName, "WinClusterSvc"), "StartName"));
            }
        }
    }
}
