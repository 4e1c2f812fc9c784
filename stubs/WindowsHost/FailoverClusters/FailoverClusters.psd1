#
# Stand-in Windows host: not part of the product. Module manifest of the stand-in FailoverClusters module:
# its cmdlets are compiled into WindowsHost.dll (../FailoverClusters.cs) and act on the host state.
#
@{
    RootModule        = '../WindowsHost.dll'
    ModuleVersion     = '2.0.0.0'
    GUID              = '440c221a-e8dd-4c92-a744-a5a0a57aa61d'
    Author            = 'Stand-in Windows host'
    Description       = 'Stand-in for the Windows FailoverClusters module, acting on the host state named by WINDOWS_HOST_STATE.'
    PowerShellVersion = '7.0'
    CmdletsToExport   = @('Get-Cluster', 'Get-ClusterNode', 'Get-ClusterGroup', 'Get-ClusterResource', 'Get-ClusterNetwork',
                          'Add-ClusterGroup', 'Add-ClusterResource', 'Set-ClusterResourceDependency', 'Start-ClusterGroup',
                          'Remove-ClusterResource', 'Remove-ClusterGroup')
    FunctionsToExport = @()
    VariablesToExport = @()
    AliasesToExport   = @()
}
