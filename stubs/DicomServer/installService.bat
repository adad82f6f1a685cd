@echo off
rem STAND-IN for the installer batch file of the DICOM server (the "Storage DICOM Service"), another
rem program that is not in this tree. The configuration program writes the full path of the
rem server below and runs this file with cmd /k; nothing is installed.
echo DicomServer.exe is not part of this installation: the DICOM server was not installed.
