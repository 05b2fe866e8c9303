@echo off
rem Passwords of local accounts no longer expire.
net accounts /maxpwage:unlimited
