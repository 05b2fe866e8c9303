# Stops and disables services that a server does not need.
foreach ($name in 'MapsBroker', 'lfsvc', 'XblAuthManager', 'XblGameSave') {
    Get-Service -Name $name -ErrorAction SilentlyContinue | Stop-Service -PassThru | Set-Service -StartupType Disabled
}
