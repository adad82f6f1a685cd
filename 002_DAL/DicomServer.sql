-- Schema of the built-in SQLite database DicomServer.db; the DAL build runs it with sqlite3.
-- Plain statements in order; parts that add tables append them at the end under a comment line.

-- Queue of outbound messages, as SQLiteDBService.GetRepairQueueTableText writes it.
CREATE TABLE HL7_QUEUE(
que_id INTEGER PRIMARY KEY AUTOINCREMENT,
que_status INTEGER NOT NULL,
que_creation_date datetime  NULL  default (datetime('now','localtime')),
que_event_type char(10) NULL,
que_start_table varchar(100) NULL,
que_start_field varchar(100) NULL,
que_start_value int(11) NULL,
que_update_date datetime NULL,
que_data_type char(10) NULL,
que_retry_count INTEGER DEFAULT  0,
que_last_error_code  int DEFAULT NULL,
que_last_error_message varchar(400) DEFAULT NULL,
que_app_name varchar(100) DEFAULT NULL,
que_app_facility varchar(100) DEFAULT NULL);

CREATE TABLE CONFIGURATION(
Key varchar(100) NOT NULL PRIMARY KEY,
Value varchar(400) NULL,
Description varchar(400) NULL);
INSERT INTO CONFIGURATION (Key, Value, Description) VALUES ('root_dir', '', 'Root folder of the stored DICOM files');

CREATE TABLE TRANSFER_SYNTAX_GROUP(
id INTEGER PRIMARY KEY AUTOINCREMENT,
name varchar(100) NOT NULL);

CREATE TABLE DICOM_APPLICATIONS(
id INTEGER PRIMARY KEY AUTOINCREMENT,
alias varchar(100) NULL,
ae_title varchar(16) NOT NULL,
host varchar(100) NULL,
port INTEGER NULL,
dcm_profile varchar(100) NULL);

-- Stored DICOM files: read by the DICOM mapper (TablesToScan defaults) and the CMOVE views.
CREATE TABLE DICOM_FILES(
file_id INTEGER PRIMARY KEY AUTOINCREMENT,
mapping_state INTEGER NOT NULL DEFAULT 0,
rel_path varchar(400) NULL,
patient_name varchar(200) NULL,
patient_id varchar(64) NULL,
study_id varchar(16) NULL,
study_date_time datetime NULL,
accession_number varchar(16) NULL,
study_instance_uid varchar(64) NULL,
modality varchar(16) NULL,
series_number INTEGER NULL,
series_instance_uid varchar(64) NULL,
instance_number INTEGER NULL,
sop_class_uid varchar(64) NULL,
sop_instance_uid varchar(64) NULL,
transfer_syntax_uid varchar(64) NULL);

-- Scheduled procedure steps: read by the CFIND view.
CREATE TABLE SCHED_PROC_STEP(
id INTEGER PRIMARY KEY AUTOINCREMENT,
modality varchar(16) NULL,
scheduled_station_ae_title varchar(16) NULL,
start_date_time datetime NULL,
end_date_time datetime NULL,
perf_phys_name varchar(200) NULL,
req_proc_id varchar(16) NULL,
sched_proc_step_desc varchar(200) NULL,
sched_proc_step_id varchar(16) NULL);

-- HL7MAPPING
-- The built-in mapping file (built_in_mapping.HL7KIT) maps an inbound ADT^A01 into a patient row
-- and its visit rows (the visit's patient_uid is the patient's new identity) and builds the
-- outbound ADT^A01 from them. The trigger queues that outbound message for each new patient, in
-- the form SQLiteDBService.GetCreateTriggerText writes.
CREATE TABLE ADT_PATIENT(
patient_uid INTEGER PRIMARY KEY AUTOINCREMENT,
patient_id varchar(64) NULL,
family_name varchar(100) NULL,
given_name varchar(100) NULL,
birth_date datetime NULL,
sex varchar(1) NULL,
message_text text NULL);

CREATE TABLE ADT_VISIT(
visit_uid INTEGER PRIMARY KEY AUTOINCREMENT,
patient_uid INTEGER NOT NULL REFERENCES ADT_PATIENT(patient_uid),
patient_class varchar(1) NULL,
assigned_location varchar(80) NULL,
attending_doctor varchar(250) NULL);

CREATE TRIGGER ADT_PATIENT_ADTA01
AFTER INSERT
ON ADT_PATIENT
BEGIN
INSERT INTO HL7_QUEUE
(que_status
,que_creation_date
,que_event_type
,que_start_table
,que_start_field
,que_start_value
,que_update_date
,que_data_type
,que_retry_count
,que_last_error_code
,que_last_error_message
,que_app_name
,que_app_facility)
VALUES
(2
,datetime('now','localtime')
,'ADTA01'
,'ADT_PATIENT'
,'patient_uid'
,NEW.patient_uid
,datetime('now','localtime')
,'0'
,0
,0
,''
,''
,'');
END;
