@echo off
rem Stand-in update patch served by VenueServer: it installs nothing.
echo This stand-in update has nothing to install.
