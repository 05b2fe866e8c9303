# A fixed page file of a quarter of the memory, as Exchange asks.
$cs = Get-CimInstance Win32_ComputerSystem
Set-CimInstance -InputObject $cs -Property @{ AutomaticManagedPagefile = $false }
$size = [uint32]($cs.TotalPhysicalMemory / 4MB)
$pagefile = Get-CimInstance Win32_PageFileSetting
if ($pagefile -eq $null) { $pagefile = New-CimInstance -ClassName Win32_PageFileSetting -Property @{ Name = "$env:SystemDrive\pagefile.sys" } }
Set-CimInstance -InputObject $pagefile -Property @{ InitialSize = $size; MaximumSize = $size }
