# Excludes Hyper-V's virtual machine files and processes from Defender's scans.
Add-MpPreference -ExclusionExtension 'vhd', 'vhdx', 'avhd', 'avhdx', 'vhds', 'vhdpmem', 'iso', 'rct', 'mrt', 'vsv', 'bin', 'xml', 'vmcx', 'vmrs', 'vmgs'
Add-MpPreference -ExclusionProcess 'vmms.exe', 'vmwp.exe', 'vmsp.exe', 'vmcompute.exe'
