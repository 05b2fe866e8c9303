# Decrypts every BitLocker volume; writes the progress as whole percentages, one per line.
Get-BitLockerVolume | Where-Object { $_.VolumeStatus -ne 'FullyDecrypted' } | Disable-BitLocker | Out-Null
do {
    $volumes = @(Get-BitLockerVolume | Where-Object { $_.VolumeStatus -ne 'FullyDecrypted' })
    $encrypted = 0
    if ($volumes.Count -gt 0) { $encrypted = ($volumes | Measure-Object -Property EncryptionPercentage -Average).Average }
    Write-Output ([int](100 - $encrypted))
    if ($volumes.Count -gt 0) { Start-Sleep -Seconds 5 }
} while ($volumes.Count -gt 0)
