REM Creates the built-in MSSQL database RZ_DICOM_HL7; the configuration program fills in its server name below before running this file.
sqlcmd -S [ServerName] -E -i "RZ_DICOM_HL7_CreateDB_Script.sql"
