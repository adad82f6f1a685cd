/*
 * Builds outbound HL7 messages from database rows and manages the outbound queue. The constructor
 * loads the database service, the default mapping rules from XML, a default message structure
 * (flavor) for the configured version, and the per-partner rule list. Create picks either the
 * partner's own rules and flavor or the defaults, and fills a message template with
 * HL7Rules.BuildMessage starting at a queue row's start value. It then reads the result into the
 * message and stores the response type the rules expect, which WaitForAlternativeResponse returns.
 * The queue methods read, fan out, update and check the configured queue table through DBService.
 * MapAckIfNeed and ProcessAlternativeResponse map replies back into the database.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using DAL;
using HL7Library;
using HL7MAPPING;
using HL7MSG;
using IHL7;

namespace HL7Service
{
    public class MappingMessageCreator : IMessageCreator
    {
        protected HL7Rules _DefaultRules;
        protected HL7AdditionalRulesList _AdditionalRules;
        ConfigurationHandler config;
        IFlavor _DefaultFlv;
        string _flavourLocation;

        bool _DayBeforeMonth;
        String connStr;
        string provName;

        /// <summary>
        /// LoadTables is passed on to DBService.LoadCurrentDBService. Every setup failure is
        /// rethrown as an ApplicationException holding this constructor's prefix and the inner
        /// message.
        /// </summary>
        public MappingMessageCreator(System.Configuration.Configuration conf, bool LoadTables = true)
        {
            try
            {
                _DayBeforeMonth = false;
                System.Globalization.CultureInfo cult = System.Threading.Thread.CurrentThread.CurrentCulture;
                _DayBeforeMonth = (cult.DateTimeFormat.ShortDatePattern.ToUpper().Contains("D/M"));
                config = new ConfigurationHandler(conf);
                connStr = config.ConnectionString;
                provName = conf.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName;
                DBService.LoadCurrentDBService(connStr, provName, LoadTables);
                string strErr = "";
                _DefaultRules = new HL7Rules(connStr);
                string XMLPath = HL7AdditionalRulesList.BuildXMLPath(config.MappingXMLName);
                // Rule loading reports problems through strErr rather than by throwing, so an
                // empty string is the success test.
                _DefaultRules.ReloadRulesFromXML(XMLPath, ref strErr);
                if (strErr != "")
                    throw new ApplicationException("ReloadRulesFromXML method failed: " + strErr);

                // Flavor definitions are looked up in the executable's folder, derived from the
                // first command-line argument as in BuildXMLPath.
                _flavourLocation = System.Environment.GetCommandLineArgs()[0];
                _flavourLocation = _flavourLocation.Remove(_flavourLocation.LastIndexOf("\\") + 1);
                _DefaultFlv = FlavorFactory.CreateFlavor(_flavourLocation, config.MessagesVersion, config.SegmentSeparator);
                _AdditionalRules = new HL7AdditionalRulesList(config, connStr);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("MappingMessageCreator constructor failed: " + ex.Message);
            }
        }
        public string GetFlavourLocation()
        {
            return _flavourLocation;
        }
        public string GetMessageVersion()
        {
            return config.MessagesVersion;
        }
        /// <summary>
        /// Holds the Response of the rules used by the last Create that got past BuildMessage; it
        /// starts empty and is overwritten on each such call.
        /// </summary>
        string _WaitForResponseOfType = "";

        private string BuildXMLPath(string XMLPath)
        {
            System.IO.FileInfo finf = new System.IO.FileInfo(XMLPath);
            if (!finf.Exists)
            {
                string CommandFileString = System.Environment.GetCommandLineArgs()[0];
                XMLPath = CommandFileString.Remove(CommandFileString.LastIndexOf("\\") + 1) + finf.Name;
            }
            else XMLPath = finf.FullName;
            return XMLPath;
        }
        /// <summary>
        /// Maps an incoming acknowledgement into the database when the rules that built the
        /// outgoing message define ACK mapping. It acts only if ruls is an HL7Rules with a
        /// non-empty ACKMappingEvent. That event must either equal the ack's type with carets
        /// removed or contain XXX. For example, ACKA01 matches type ACK^A01, and ACKXXX matches
        /// every ack.
        /// </summary>
        public void MapAckIfNeed(object ruls, IMessage ack, string ackMsgText)
        {
            if (ruls is HL7Rules)
            {
                HL7Rules rl = ruls as HL7Rules;
                if (rl.ACKMappingEvent != "")
                {
                    if (ack.GetMessageType().Replace("^", "") == rl.ACKMappingEvent
                        || rl.ACKMappingEvent.Contains("XXX"))
                    {
                        string strErr = "";
                        // A fresh HL7Rules gets only the ACK mapping rules and their tables, so
                        // the outgoing rule set is left unchanged.
                        HL7Rules ackRules = new HL7Rules(this.config.ConnectionString);

                        foreach (MsgRule mr in rl.ACKMappingRules)
                        {
                            ackRules.AddTable(mr.TableName);
                            ackRules.Rules.Add(mr);
                        }

                        if (!ackRules.ProceedMessage(ack.WriteXML(), false, ackMsgText,
                            rl.ACKMappingEvent, this.config.SegmentSeparator, false, ref strErr))
                            throw new ApplicationException(strErr);
                    }
                }
            }
        }
        /// <summary>
        /// messRuls hands back the HL7Rules used, typed as object, so the caller can later pass it
        /// to MapAckIfNeed. StartTable and StartField are taken in, but building starts from
        /// StartValue and the rules' own start point.
        /// </summary>
        public IMessage Create(string EventType, string StartTable, string StartField,
            long StartValue, string MessageControlID, string RemoteAppName, string RemoteAppFacility,
            out object messRuls)
        {
            string CreateMessStructErr = "";
            string CreateMessDataErr = "";

            IHL7.IMessage ret = null;
            messRuls = null;

            try
            {
                // Each guard reports which part of the constructor's state is missing instead of
                // failing later on a null reference.
                if (config == null)
                    throw new ApplicationException("Configuration object is null");
                if (_DefaultFlv == null)
                    throw new ApplicationException("Default message structure object is null");
                if (_DefaultRules == null)
                    throw new ApplicationException("Default rules object is null");
                if (_AdditionalRules == null)
                    throw new ApplicationException("Additional rules object is null");

                // Carets are removed from the event type, so ADT^A01 becomes ADTA01, the form used
                // for rule lookup and in error messages.
                string et = EventType.Replace("^", "");

                // by default
                IFlavor msgFlv = _DefaultFlv;
                HL7Rules ruls = _DefaultRules;
                String messVer = config.MessagesVersion;

                bool UseDefault = false;
                // There are three outcomes. An entry means the partner's own rules apply. Null
                // with UseDefault true keeps the defaults set above. Null with UseDefault false
                // refuses the message.
                HL7AdditionalRulesListEntry res = _AdditionalRules.GetRuleForMessageProcessing(RemoteAppName,
                    RemoteAppFacility, RulesDirection.Outbound, et, out UseDefault);
                if (res != null)
                {
                    // then additional rules is defined
                    if (!res.AdditionalRule.Enabled)
                        throw new ApplicationException("Additional outbound mapping defined but disabled for message type " + et);

                    ruls = res.AdditionalRule;

                    if (ruls == null)
                        throw new ApplicationException("Additional rules is defined but null for: " +
                            RemoteAppName + "," + et);
                    // A partner with its own rules also gets its own message version, and a flavor
                    // for it is created on each call.
                    messVer = config.GetFlavourForMessageProcessing(RemoteAppName, RemoteAppFacility);

                    try
                    {
                        msgFlv = FlavorFactory.CreateFlavor(_flavourLocation, messVer, config.SegmentSeparator);
                    }
                    catch (Exception ffex)
                    {
                        throw new ApplicationException("Can not create additional message structure: " + ffex.Message);
                    }
                }
                else
                {
                    if (!UseDefault)
                        throw new ApplicationException("Outbound message can not be proceeded: " + et);
                }


                // The header values are: encoding characters ^~\&, local application and facility,
                // the partner as receiver, the security setting, the original event type with
                // carets, the control ID and the chosen version. The remaining arguments are
                // passed as empty strings.
                ExecuteConfiguration executeConfig = new ExecuteConfiguration(
                     "^~\\&",
                    config.ApplicationName,
                    config.Facility,
                    RemoteAppName,
                    RemoteAppFacility,
                    config.BasicSecurity.ToString(),
                    EventType,
                    MessageControlID,
                    "",
                    messVer,
                    "", ""
                    );


                if (msgFlv == null)
                    throw new ApplicationException("Message structure can not be created: " + et);
                try
                {
                    ret = msgFlv.CreateMessage();
                }
                catch (Exception ex0)
                {
                    throw new ApplicationException(" Message can not be created: " + et + ", " + ex0.Message);
                }


                messRuls = ruls;
                ruls.ReadRulesFromLoadedXML(RulesDirection.Outbound, et);
                // The chosen rules must have a non-empty rule list for Outbound and this event,
                // must be enabled and must name a start table. Any gap stops creation with the
                // rules file path in the message.
                if (ruls.Rules == null || ruls.Rules.Count == 0 || ruls.Enabled == false)
                    throw new ApplicationException(" Outbound mapping not defined or disabled for ev.type " +
                        et + " in rules file " + ruls.PathToXMLs);

                if (ruls.StartTable == string.Empty)
                    throw new ApplicationException(" Start point is not defined for ev.type " + et + " in rules file " + ruls.PathToXMLs);


                string messStruct = "";
                try
                {
                    // The empty message's structure is written as XML and passed to BuildMessage
                    // as the template it fills.
                    messStruct = ret.WriteMessageStructureToXML(et);
                }
                catch (Exception ex1)
                {
                    throw new ApplicationException(" Can not write message structure to XML for ev.type " + et + ": " + ex1.Message);
                }
                // BuildMessage starts from StartValue and returns the built message text in
                // CreateMessStructErr, which ret.Read then parses; CreateMessDataErr carries its
                // error text on failure.
                if (!ruls.BuildMessage(StartValue, 
                    messStruct, config.SegmentSeparator, ref CreateMessStructErr, 
                    executeConfig, ref CreateMessDataErr))
                    throw new ApplicationException(" Message building from DB failed: "+CreateMessDataErr);

                _WaitForResponseOfType = ruls.Response;

                try
                {
                    ret.Read(CreateMessStructErr);
                }
                catch (Exception ex2)
                {
                    throw new ApplicationException(" Can not read message from DB output: " + ex2.Message);
                }



            }
            catch (Exception ex)
            {
                // All failures leave as one ApplicationException with a common prefix, so callers
                // handle a single exception type.
                throw new ApplicationException(" Error on creating output message: " + ex.Message);
            }

            return ret;
        }


        /// <summary>
        /// Throws if DBService finds no queue table (a null result) or if IsQueueTableValid rejects
        /// its structure.
        /// </summary>
        public void CheckQueueTable()
        {
            string queueTable = config.QueueTableName;
            DataTable rslt = DBService.IfQueueTableExists(connStr, provName, queueTable);
            if (rslt == null)
            {
                throw new ApplicationException(queueTable + " table doesn't exist!");
            }
            if (!DBService.IsQueueTableValid(rslt))
            {
                throw new ApplicationException(queueTable + " table structure is not valid!");
            }
        }

        /// <summary>
        /// Reads the queue through DBService using MaximumRetries and RetryFrequency from
        /// configuration; a null table gives an empty list. Each column falls back to a default, so
        /// a missing or unconvertible value does not drop the row. Status falls back to 5 cast to
        /// MessageStatus, and both dates fall back to the current time.
        /// </summary>
        public List<QueueRow> GetMessagesQueue()
        {
            List<QueueRow> rslt = new List<QueueRow>();
            DataTable dt = DBService.GetMessagesQueue(config.QueueTableName, config.MaximumRetries, config.RetryFrequency);
            if (dt != null)
            {
                QueueRow qRow = null;
                foreach (DataRow dr in dt.Rows)
                {
                    qRow = new QueueRow();
                    qRow.Id = GetLongDataRowValue(dr, "que_id", 0);
                    qRow.Start_value = GetLongDataRowValue(dr, "que_start_value", 0);
                    qRow.Event_type = GetStringDataRowValue(dr, "que_event_type", "");
                    qRow.Start_table = GetStringDataRowValue(dr, "que_start_table", "");
                    qRow.Start_field = GetStringDataRowValue(dr, "que_start_field", "");
                    qRow.Data_type = GetStringDataRowValue(dr, "que_data_type", "");
                    qRow.Last_error_message = GetStringDataRowValue(dr, "que_last_error_message", "");
                    qRow.Status = (MessageStatus)GetIntDataRowValue(dr, "que_status", 5);
                    qRow.Last_error_code = GetIntDataRowValue(dr, "que_last_error_code", 0);
                    qRow.Retry_count = GetIntDataRowValue(dr, "que_retry_count", 0);
                    qRow.Creation_date = GetDateTimeDataRowValue(dr, "que_creation_date", DateTime.Now);
                    qRow.Update_date = GetDateTimeDataRowValue(dr, "que_update_date", DateTime.Now);
                    qRow.Application_name = GetStringDataRowValue(dr, "que_app_name", "");
                    qRow.Application_facility = GetStringDataRowValue(dr, "que_app_facility", "");
                    rslt.Add(qRow);
                }
            }
            return rslt;
        }

        /// <summary>
        /// Each getter catches any lookup or conversion error and returns the default. A DBNull
        /// becomes an empty string here, while the numeric and date getters throw on it and return
        /// their default.
        /// </summary>
        private string GetStringDataRowValue(DataRow dr, string FieldName, string DefaultValue)
        {
            try { return dr[FieldName].ToString().Trim(); }
            catch (Exception) { return DefaultValue; }

        }
        private long GetLongDataRowValue(DataRow dr, string FieldName, long DefaultValue)
        {
            try { return Convert.ToInt64(dr[FieldName]); }
            catch (Exception) { return DefaultValue; }

        }
        private int GetIntDataRowValue(DataRow dr, string FieldName, int DefaultValue)
        {
            try { return Convert.ToInt32(dr[FieldName]); }
            catch (Exception) { return DefaultValue; }

        }
        private DateTime GetDateTimeDataRowValue(DataRow dr, string FieldName, DateTime DefaultValue)
        {
            try { return Convert.ToDateTime(dr[FieldName]); }
            catch (Exception) { return DefaultValue; }

        }

        /// <summary>
        /// Sends an alternative response message through a new inbound MappingMessageProcessor,
        /// built from the initial configuration on each call, for the queue row's partner. Any
        /// error is logged with code 18 and reported as Error; otherwise the result is Sent.
        /// </summary>
        public IHL7.MessageStatus ProcessAlternativeResponse(IMessage ack, QueueRow row, string msgStr)
        {
            try
            {
                MappingMessageProcessor mmi = new MappingMessageProcessor(config.InitialConfig, false);
                mmi.Process(ack, row.Application_name, row.Application_facility, msgStr);
            }
            catch (Exception ex)
            {
                Logger.Error("", ex, 18);
                return MessageStatus.Error;
            }
            return MessageStatus.Sent;
        }
        public void UpdateQueueRow(QueueRow rowToUpdate)
        {
            DBService.UpdateQueueRow(config.QueueTableName, rowToUpdate);
        }

        /// <summary>
        /// Rows with a blank target name or facility are inserted once for each remote application
        /// that is both active and set to send, and DeleteQueueRow is called for the original row
        /// after each insert. For example, a blank-target row with two sending partners yields two
        /// targeted rows.
        /// </summary>
        public List<QueueRow> MultipleQueueForRemoteApplicationsList(List<QueueRow> queue)
        {
            string tableName = config.QueueTableName;
            // multiple if not defined target remote app
            foreach (QueueRow row in queue)
            {
                if (row.Application_name == "" || row.Application_facility == "")
                {
                    foreach (RemoteApplicationElement rapp in config.Remote_Applications_List)
                    {
                        if (rapp.IsActive && rapp.Send)
                        {
                            DBService.InsertQueueRow(tableName, row, rapp.RemoteApplicationName, rapp.RemoteApplicationFacility);
                            DBService.DeleteQueueRow(tableName, row.Id);
                        }
                    }
                }
            }

            // The result is a fresh read from the table, not the input list, and Sort uses
            // QueueRow's own ordering.
            List<QueueRow> rslt = GetMessagesQueue();
            rslt.Sort();
            return rslt;
        }

        public string WaitForAlternativeResponse()
        {
            return _WaitForResponseOfType;

        }
    }
}
