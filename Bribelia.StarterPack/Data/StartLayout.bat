@echo off
rem An empty start layout, without tiles, for every new user profile.
set LAYOUT=%SystemDrive%\Users\Default\AppData\Local\Microsoft\Windows\Shell\LayoutModification.xml
> "%LAYOUT%" echo ^<LayoutModificationTemplate xmlns="http://schemas.microsoft.com/Start/2014/LayoutModification" xmlns:defaultlayout="http://schemas.microsoft.com/Start/2014/FullDefaultLayout" xmlns:start="http://schemas.microsoft.com/Start/2014/StartLayout" Version="1"^>
>> "%LAYOUT%" echo ^<DefaultLayoutOverride^>^<StartLayoutCollection^>^<defaultlayout:StartLayout GroupCellWidth="6" /^>^</StartLayoutCollection^>^</DefaultLayoutOverride^>
>> "%LAYOUT%" echo ^</LayoutModificationTemplate^>
