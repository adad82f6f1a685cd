REM Creates the built-in MSSQL database RZ_DICOM_HL7; the configuration program runs a copy of this file with its server name filled in below.
sqlcmd -S [ServerName] -E -i "RZ_DICOM_HL7_CreateDB_Script.sql"
