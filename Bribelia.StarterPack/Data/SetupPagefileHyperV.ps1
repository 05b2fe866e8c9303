# A fixed page file of 4 GB for a Hyper-V host, whose memory goes to its virtual machines.
$cs = Get-CimInstance Win32_ComputerSystem
Set-CimInstance -InputObject $cs -Property @{ AutomaticManagedPagefile = $false }
$size = 4096
$pagefile = Get-CimInstance Win32_PageFileSetting
if ($pagefile -eq $null) { $pagefile = New-CimInstance -ClassName Win32_PageFileSetting -Property @{ Name = "$env:SystemDrive\pagefile.sys" } }
Set-CimInstance -InputObject $pagefile -Property @{ InitialSize = $size; MaximumSize = $size }
