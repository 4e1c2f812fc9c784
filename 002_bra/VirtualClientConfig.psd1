#
# Module manifest of VirtualClientConfig: the cmdlets that configure RENRILIO Garladex virtual clients
# and the Garladex plug-in service on the nodes of a failover cluster.
#
@{
    RootModule        = 'VirtualClientConfig.dll'
    ModuleVersion     = '19.10.0'
    GUID              = '6f1c2a4e-8d3b-4e7a-9c2f-5b0d1e3a7c41'
    Author            = 'RENRILIO'
    CompanyName       = 'RENRILIO'
    Copyright         = 'RENRILIO Corp. All Rights Reserved.'
    Description       = 'Configures RENRILIO Garladex virtual clients on a Windows failover cluster.'
    PowerShellVersion = '7.0'
    CmdletsToExport   = @('New-AvVirtualClient', 'Get-AvVirtualClient', 'Set-AvVirtualClient', 'Remove-AvVirtualClient',
                          'Set-AvProxyClient', 'Install-AvWindowsPluginService', 'Uninstall-AvWindowsPluginService')
    FunctionsToExport = @()
    VariablesToExport = @()
    AliasesToExport   = @()
}
