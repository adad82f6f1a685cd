-- Creates the built-in MSSQL database RZ_DICOM_HL7 with the tables of 002_DAL/DicomServer.sql
-- (the built-in SQLite schema) in the form MSSQLDBService reads and writes them.
-- Run by installDB.bat with sqlcmd.

IF DB_ID(N'RZ_DICOM_HL7') IS NULL
CREATE DATABASE [RZ_DICOM_HL7];
GO

USE [RZ_DICOM_HL7];
GO

SET ANSI_NULLS ON;
SET QUOTED_IDENTIFIER ON;
GO

-- Queue of outbound messages, as MSSQLDBService.GetRepairQueueTableText writes it.
CREATE TABLE [dbo].[HL7_QUEUE](
[que_id] [int] IDENTITY(1,1) NOT NULL,
[que_status] [int] NOT NULL,
[que_creation_date] [datetime] NULL CONSTRAINT [DF_HL7_QUEUE_que_creation_date] DEFAULT (getdate()),
[que_event_type] [nchar](10) NULL,
[que_start_table] [nvarchar](100) NULL,
[que_start_field] [nvarchar](100) NULL,
[que_start_value] [int] NULL,
[que_update_date] [datetime] NULL,
[que_data_type] [nchar](10) NULL,
[que_retry_count] [int] NULL CONSTRAINT [DF_HL7_QUEUE_que_retry_count] DEFAULT ((0)),
[que_last_error_code] [int] NULL,
[que_last_error_message] [nvarchar](400) NULL,
[que_app_name] [nvarchar](100) NULL,
[que_app_facility] [nvarchar](100) NULL,
CONSTRAINT [PK_HL7_QUEUE] PRIMARY KEY CLUSTERED ([que_id] ASC)
);
GO

CREATE TABLE [dbo].[CONFIGURATION](
[Key] [varchar](100) NOT NULL PRIMARY KEY,
[Value] [varchar](400) NULL,
[Description] [varchar](400) NULL
);
GO

INSERT INTO [dbo].[CONFIGURATION] ([Key], [Value], [Description]) VALUES ('root_dir', '', 'Root folder of the stored DICOM files');
GO

CREATE TABLE [dbo].[TRANSFER_SYNTAX_GROUP](
[id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
[name] [varchar](100) NOT NULL
);
GO

CREATE TABLE [dbo].[DICOM_APPLICATIONS](
[id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
[alias] [varchar](100) NULL,
[ae_title] [varchar](16) NOT NULL,
[host] [varchar](100) NULL,
[port] [int] NULL,
[dcm_profile] [varchar](100) NULL
);
GO

-- Stored DICOM files: read by the DICOM mapper (TablesToScan defaults).
CREATE TABLE [dbo].[DICOM_FILES](
[file_id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
[mapping_state] [int] NOT NULL DEFAULT ((0)),
[rel_path] [varchar](400) NULL,
[patient_name] [varchar](200) NULL,
[patient_id] [varchar](64) NULL,
[study_id] [varchar](16) NULL,
[study_date_time] [datetime] NULL,
[accession_number] [varchar](16) NULL,
[study_instance_uid] [varchar](64) NULL,
[modality] [varchar](16) NULL,
[series_number] [int] NULL,
[series_instance_uid] [varchar](64) NULL,
[instance_number] [int] NULL,
[sop_class_uid] [varchar](64) NULL,
[sop_instance_uid] [varchar](64) NULL,
[transfer_syntax_uid] [varchar](64) NULL
);
GO

-- Scheduled procedure steps.
CREATE TABLE [dbo].[SCHED_PROC_STEP](
[id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
[modality] [varchar](16) NULL,
[scheduled_station_ae_title] [varchar](16) NULL,
[start_date_time] [datetime] NULL,
[end_date_time] [datetime] NULL,
[perf_phys_name] [varchar](200) NULL,
[req_proc_id] [varchar](16) NULL,
[sched_proc_step_desc] [varchar](200) NULL,
[sched_proc_step_id] [varchar](16) NULL
);
GO

-- Patients and visits filled by the built-in mapping of an inbound ADT^A01.
CREATE TABLE [dbo].[ADT_PATIENT](
[patient_uid] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
[patient_id] [varchar](64) NULL,
[family_name] [varchar](100) NULL,
[given_name] [varchar](100) NULL,
[birth_date] [datetime] NULL,
[sex] [varchar](1) NULL,
[message_text] [text] NULL
);
GO

CREATE TABLE [dbo].[ADT_VISIT](
[visit_uid] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
[patient_uid] [int] NOT NULL REFERENCES [dbo].[ADT_PATIENT]([patient_uid]),
[patient_class] [varchar](1) NULL,
[assigned_location] [varchar](80) NULL,
[attending_doctor] [varchar](250) NULL
);
GO

-- Queues an outbound ADT^A01 (status 2 = ready) for each new patient, in the form
-- MSSQLDBService.GetCreateTriggerText writes.
CREATE TRIGGER [dbo].[ADT_PATIENT_ADTA01]
ON [dbo].[ADT_PATIENT]
AFTER INSERT
AS
BEGIN
SET NOCOUNT ON;
INSERT INTO [dbo].[HL7_QUEUE]
([que_status]
,[que_creation_date]
,[que_event_type]
,[que_start_table]
,[que_start_field]
,[que_start_value]
,[que_update_date]
,[que_data_type]
,[que_retry_count]
,[que_last_error_code]
,[que_last_error_message]
,[que_app_name]
,[que_app_facility])
SELECT
2
,GETDATE()
,'ADTA01'
,'ADT_PATIENT'
,'patient_uid'
,[patient_uid]
,GETDATE()
,'0'
,0
,0
,''
,''
,''
FROM inserted;
END
GO
