CREATE TABLE IF NOT EXISTS SVC_QUEUE(
que_id int NOT NULL AUTO_INCREMENT,
que_status int NOT NULL,
que_creation_date datetime NULL DEFAULT NOW(),
que_event_type char(10) NULL,
que_start_table varchar(100) NULL,
que_start_field varchar(100) NULL,
que_start_value int(11) NULL,
que_update_date datetime NULL,
que_data_type char(10) NULL,
que_retry_count int DEFAULT 0,
que_last_error_code int DEFAULT NULL,
que_last_error_message varchar(400) DEFAULT NULL,
que_app_name varchar(100) DEFAULT NULL,
que_app_facility varchar(100) DEFAULT NULL,
PRIMARY KEY (que_id));
CREATE TABLE IF NOT EXISTS ADT_PATIENT(
patient_uid int NOT NULL AUTO_INCREMENT PRIMARY KEY,
patient_id varchar(64) NULL,
family_name varchar(100) NULL,
given_name varchar(100) NULL,
birth_date datetime NULL,
sex varchar(1) NULL,
message_text text NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS ADT_VISIT(
visit_uid int NOT NULL AUTO_INCREMENT PRIMARY KEY,
patient_uid int NOT NULL,
patient_class varchar(1) NULL,
assigned_location varchar(80) NULL,
attending_doctor varchar(250) NULL,
FOREIGN KEY (patient_uid) REFERENCES ADT_PATIENT(patient_uid)) ENGINE=InnoDB;
DROP TRIGGER IF EXISTS SVC_ADT_PATIENT_ADTA01;
CREATE TRIGGER SVC_ADT_PATIENT_ADTA01 AFTER INSERT ON ADT_PATIENT FOR EACH ROW
INSERT INTO SVC_QUEUE (que_status, que_creation_date, que_event_type, que_start_table, que_start_field, que_start_value, que_update_date, que_data_type, que_retry_count, que_last_error_code, que_last_error_message, que_app_name, que_app_facility)
VALUES (2, NOW(), 'ADTA01', 'ADT_PATIENT', 'patient_uid', NEW.patient_uid, NOW(), '0', 0, 0, '', '', '');
