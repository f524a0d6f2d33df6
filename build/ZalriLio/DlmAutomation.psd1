# Manifest of the DLM Automation PowerShell module (part 001): the ZalriLio library beside it is
# the root module. The older names (New-DatabaseConnection, ...) are cmdlet classes of their own,
# so they are exported with the cmdlets.
@{
    RootModule = 'ZalriLio.dll'
    ModuleVersion = '1.0.0'
    GUID = 'c0683a61-8936-424d-ab12-2829103ea22a'
    Description = 'DLM Automation: validate, test, document, package, release and sync SQL Server databases.'
    PowerShellVersion = '7.6'
    CompatiblePSEditions = @('Core')
    CmdletsToExport = @(
        'New-DlmDatabaseConnection', 'Test-DlmDatabaseConnection',
        'Invoke-DlmDatabaseSchemaValidation', 'New-DlmManualDatabaseSchemaValidation',
        'Invoke-DlmDatabaseTests', 'Export-DlmDatabaseTestResults', 'New-DlmDatabaseDocumentation',
        'New-DlmDatabasePackage', 'Export-DlmDatabasePackage', 'Import-DlmDatabasePackage', 'Publish-DlmDatabasePackage',
        'New-DlmDatabaseRelease', 'Export-DlmDatabaseRelease', 'Import-DlmDatabaseRelease', 'Use-DlmDatabaseRelease',
        'Sync-DlmDatabaseSchema', 'Register-DlmSerialNumber', 'Unregister-DlmSerialNumber',
        'New-DatabaseConnection', 'Test-DatabaseConnection', 'New-DatabaseRelease', 'Export-DatabaseRelease',
        'Import-DatabaseRelease', 'Use-DatabaseRelease', 'Register-ZalrilioDlmSerialNumber'
    )
    FunctionsToExport = @()
    VariablesToExport = @()
    AliasesToExport = @()
}
