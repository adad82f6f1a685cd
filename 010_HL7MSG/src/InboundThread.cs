/*
 * Receives inbound HL7 messages, either from a TCP listener or from a hot folder, and answers each
 * one with an acknowledgement. The worker method prepares its folders and builds a server from the
 * current configuration. It then polls for connections and hands each one to ServiceRequest.
 * ServiceRequest reads one message at a time, logs and optionally saves it, and can check its
 * sender and receiver against the configured remote applications. It passes the message to the
 * message processor and sends an ACK, an alternative response, or an error or reject ACK chosen by
 * err_type. The stop flag is static in ThreadBase, so every ThreadBase instance shares it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Text;
using System.Diagnostics;

using IHL7;

namespace HL7MSG
{
    /// <summary>
    /// Worker thread for the receiving side; Start in ThreadBase runs ServiceWorkerMethod on its
    /// own thread.
    /// </summary>
    public class InboundThread : ThreadBase
    {
        /// <summary>
        /// Gets every message that is parsed and passes the security check, and can supply raw
        /// response bytes that replace the built ACK.
        /// </summary>
        private IMessageProcessor _messageProcessor;

        /// <summary>
        /// Set to true once the folders are prepared, before the server starts listening. Set back
        /// to false on a thread abort, on a license violation, or on a failure that escapes the
        /// main loop.
        /// </summary>
        private bool _IsStarted;

        /// <summary>
        /// Gets a value indicating whether the inbound thread successfully initialized and is listening for incoming messages.
        /// </summary>
        /// <value><c>true</c> if this instance is started; otherwise, <c>false</c>.</value>
        public bool IsStarted
        {
            get { return _IsStarted; }
        }

        /// <summary>
        /// Reset to zero each time the worker method starts. It is appended to the timestamp in
        /// saved file names, so two messages saved in the same second get distinct names.
        /// </summary>
        private int _ReceivedCounter;

        #region " Constructor "

        /// <summary>
        /// Initializes a new instance of the <see cref="InboundThread"/> class.
        /// </summary>
        /// <param name="messProcessor">The mess processor.</param>
        /// <param name="config">The config.</param>
        public InboundThread(IMessageProcessor messProcessor, Configuration config)
            : base("Inbound", config)
        {
            _messageProcessor = messProcessor;
            _config = config;
        }

        #endregion " Constractor "

        /// <summary>
        /// The values mirror the integer cases that ValidateSourceAndTarget switches on;
        /// ValidateBoth (3) is the bitwise union of 1 and 2.
        /// </summary>
        enum BasicSecurityEnum
        {
            None = 0,
            ValidateSending = 1,
            ValidateRecieving = 2,
            ValidateBoth = 3
        }

        /// <summary>
        /// Called after each read, again on a null read, and in the failure handler only when the
        /// read itself failed, so a message that fails after being read is logged and saved once.
        /// </summary>
        private void LogAndSaveFullMessage(ConfigurationHandler config, IServerConnection connection, string msgStr)
        {
            // LogFullText cuts the text to 4000 characters before logging.
            if (config.LogFullText)
            {
                this.LogFullText(msgStr, connection);
            }
            // Saving is skipped without notice if the folder does not exist at call time, and the
            // counter does not advance in that case.
            if (config.SaveMessages && Directory.Exists(config.PathToSaveFiles))
            {
                _ReceivedCounter++;
                // For the third saved message, the name looks like "yyyyMMdd_HHmmss_3.hl7" with
                // the current local time filled in.
                string MsgFileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + _ReceivedCounter.ToString() + ".hl7";
                File.WriteAllText(Path.Combine(config.PathToSaveFiles, MsgFileName), msgStr);
            }
        }

        /// <summary>
        /// Serves one connection until it disconnects. The configuration snapshot and envelope
        /// bytes are built once here, so a ResetConfig takes effect only from the next connection.
        /// </summary>
        private void ServiceRequest(IServerConnection connection)
        {
            bool isTestMessage = false;

            ConfigurationHandler config = new ConfigurationHandler(_config);

            byte[] messageBufferPrefix = null;
            // Turns a space-separated hex string into the frame bytes; for example "0A 1F" gives
            // {0x0A, 0x1F}. A malformed token throws, and that ends the whole connection before
            // any message is read.
            this.CheckAndGetPrefixSuffix(ref messageBufferPrefix, config.MLPEnvelopePrefix);

            byte[] messageBufferSufix = null;
            this.CheckAndGetPrefixSuffix(ref messageBufferSufix, config.MLPEnvelopeSuffix);

            IMessage msgIn = null;
            IMessage msgOut = null;
            string inFacility = string.Empty;
            string inApplicationName = string.Empty;

            string msgStr = "";
            bool msgSaved = false;
            // Default error kind. Each message resets it before reading; it is changed only just
            // before a security or processor failure is thrown.
            AckBuilder.ErrorType err_type = AckBuilder.ErrorType.MessageParseFailed;
            while (connection.IsConnected())
            {
                // Polls instead of blocking: with no bytes waiting, it sleeps 200 ms and checks
                // the connection again.
                if (connection.Available == 0)
                {
                    Thread.Sleep(200);
                    continue;
                }
                try
                {
                    // Per-message state is cleared so that the catch block never acts on the
                    // previous message's ACK or saved flag.
                    err_type = AckBuilder.ErrorType.MessageParseFailed;
                    msgOut = null;
                    msgIn = null;
                    msgSaved = false;
                    try
                    {
                        // Besides the parsed message, the out values give the sender name and
                        // facility used for the remote application lookup, the test flag passed on
                        // to SendResponse, and the raw text used for logging.
                        msgIn = connection.ReadRequest(config, messageBufferPrefix, messageBufferSufix, out inApplicationName, out inFacility, out isTestMessage, out msgStr);
                        this.LogAndSaveFullMessage(config, connection, msgStr);
                        // Tells the catch block that this message has already been logged and
                        // saved.
                        msgSaved = true;
                    }
                    catch (ReadMessageException ex)
                    {
                        // Keeps whatever partial message the reader built, so the error ACK can
                        // still be built against it. err_type stays MessageParseFailed, which
                        // leads to an AE reply.
                        msgIn = ex.Msg;
                        throw new ApplicationException("Message Parse Failed. In connection.ReadRequest", ex);
                    }

                    // A null message gets no processing and no ACK; the loop just waits for more
                    // data.
                    if (msgIn == null)
                    {
                        this.LogAndSaveFullMessage(config, connection, msgStr);
                        continue;
                    }
                    int BasicSecurity = config.BasicSecurity;
                    // A setting of 0 skips the check. Values 1 to 3 choose what must match, and
                    // any other positive value always fails.
                    if (BasicSecurity > 0 && !ValidateSourceAndTarget(msgIn, config, BasicSecurity))
                    {
                        Logger.Warning("Message failed basic security test. Message text is: " + msgIn.ToString(), 7);
                        // Set before the throw so the catch block answers with an AR reject
                        // instead of an AE.
                        err_type = AckBuilder.ErrorType.BasicSecurityCheckFailed;
                        throw new ApplicationException("Message failed basic security test");
                    }

                    try
                    {
                        _messageProcessor.Process(msgIn, inApplicationName, inFacility, msgStr);
                    }
                    catch (Exception exc)
                    {
                        // Any processor failure is reported as MessageTypeNotSupported, which
                        // gives an AE "Mapping failed" reply. Only the message text is carried
                        // over, so the original inner exception and stack are not logged.
                        err_type = AckBuilder.ErrorType.MessageTypeNotSupported;
                        throw new ApplicationException(exc.Message);
                    }

                    int index = -1;
                    // A matching remote application's own SendAcknowledge setting overrides the
                    // global one.
                    RemoteApplicationElement remEl = config.FindRemoteApplicationByNameAndFacility(inApplicationName, inFacility, out index);
                    bool SendAcknowledge = config.SendAcknowledge;
                    if (remEl != null)
                    {
                        SendAcknowledge = remEl.SendAcknowledge;
                    }
                    if (SendAcknowledge)
                    {
                        // When the processor supplies response bytes, they are sent as they are
                        // and msgOut stays null, so LogACK below logs nothing.
                        byte[] altResponse = _messageProcessor.GetAlternativeResponseMessage(isTestMessage);
                        if (altResponse != null)
                        {
                            connection.SendResponse(altResponse, messageBufferPrefix, messageBufferSufix, config.MaxMessageLength);
                        }
                        else
                        {
                            // With AppAck, BuildAcknowledge calls BuildAckMessage, which ignores
                            // err_type and the description.
                            msgOut = this.BuildAcknowledge(msgIn, err_type, "", AckBuilder.AckCode.AppAck);
                            connection.SendResponse(msgOut, messageBufferPrefix, messageBufferSufix, config.MaxMessageLength, isTestMessage);
                        }
                        if (config.LogFullText)
                        {
                            this.LogACK(msgOut, connection);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Adds the inner message when there is one. A parse failure whose inner text
                    // is X reads "Message Parse Failed. In connection.ReadRequest, Inner
                    // exception: <<<X>>>".
                    string ExceptionText = ex.Message;
                    if (ex.InnerException != null)
                    {
                        ExceptionText += ", Inner exception: <<<" + ex.InnerException.Message + ">>>";
                    }
                    // Logs and saves here only when the read never completed, so the same message
                    // is not recorded twice.
                    if (!msgSaved)
                        this.LogAndSaveFullMessage(config, connection, msgStr);
                    Logger.Error(_ThreadName + ": ", ex, 34);
                    int index = -1;
                    // Uses the name and facility from the last ReadRequest call to decide whether
                    // an error ACK is sent at all.
                    RemoteApplicationElement remEl = config.FindRemoteApplicationByNameAndFacility(inApplicationName, inFacility, out index);
                    bool SendAcknowledge = config.SendAcknowledge;
                    if (remEl != null)
                    {
                        SendAcknowledge = remEl.SendAcknowledge;
                    }
                    if (SendAcknowledge)
                    {

                        // Parse and mapping failures give AE; a security failure gives AR. An
                        // exception thrown after a successful ACK send still carries
                        // MessageParseFailed, since err_type was reset for the message.
                        switch (err_type)
                        {
                            case AckBuilder.ErrorType.MessageParseFailed:/// AppError
                                msgOut = this.BuildAcknowledge(msgIn, err_type, "Failed to parse incoming messsage buffer, " + ExceptionText, AckBuilder.AckCode.AppError);
                                break;
                            case AckBuilder.ErrorType.MessageTypeNotSupported:/// AppError
                                msgOut = this.BuildAcknowledge(msgIn, err_type, "Mapping failed. " + ExceptionText, AckBuilder.AckCode.AppError);
                                break;
                            case AckBuilder.ErrorType.BasicSecurityCheckFailed:/// AppReject
                                msgOut = this.BuildAcknowledge(msgIn, err_type, "Application Reject Error. The message is not supported. " + ExceptionText, AckBuilder.AckCode.AppReject);
                                break;
                        }
                        // If no ACK was built, nothing is sent, and the loop goes on with the same
                        // connection.
                        if (msgOut != null && connection != null)
                        {
                            connection.SendResponse(msgOut, messageBufferPrefix, messageBufferSufix, config.MaxMessageLength, isTestMessage);
                            if (config.LogFullText)
                            {
                                this.LogACK(msgOut, connection);
                            }
                        }
                    }
                }
            }
        }

        #region Log Full Text

        /// <summary>
        /// Logs the full text.
        /// </summary>
        /// <param name="MessText">The mess text.</param>
        private void LogFullText(String MessText, IServerConnection connection)
        {
            // The heading names the hot folder path in hot-folder mode, else the remote endpoint
            // when socket info exists, else neither. Logger.Write cuts the whole entry again at
            // 5000 characters.
            ConfigurationHandler config = new ConfigurationHandler(_config);
            StringBuilder sbFullMessBuilder = new StringBuilder();
            if (config.IsIncomingHotFolder)
            {
                sbFullMessBuilder.Append("Message processed in " + config.IncomingHotFolderPath + ":" + Environment.NewLine);
            }
            else if (connection != null && connection.SocketInfo != null)
            {
                sbFullMessBuilder.Append("Message recieved from " + connection.SocketInfo.RemoteEndPoint.ToString() + Environment.NewLine);
            }
            else
            {
                sbFullMessBuilder.Append("Message recieved" + Environment.NewLine);
            }

            // A message of 5000 characters is logged as its first 4000, after the heading line.
            string fullText = MessText;

            // limit the fullText string to 4000 characters
            if (fullText.Length > 4000)
            {
                fullText = fullText.Substring(0, 4000);
            }
            sbFullMessBuilder.Append(fullText);
            Logger.Information(sbFullMessBuilder.ToString(), 5);
        }

        /// <summary>
        /// Logs the ACK.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="connection">The connection.</param>
        private void LogACK(IMessage ack, IServerConnection connection)
        {
            // A null ACK occurs when an alternative response was sent in place of a built ACK.
            if (ack == null)
            {
                return;
            }
            if (connection != null && connection.SocketInfo != null)
            {
                Logger.Information("Ack sent to " + connection.SocketInfo.RemoteEndPoint.ToString() + Environment.NewLine + ack.ToString(), 43);
            }
            else
            {
                Logger.Information("Ack sent" + Environment.NewLine + ack.ToString(), 43);
            }
        }

        #endregion Log Full Text

        /// <summary>
        /// Removes every occurrence of ex from str; for example, ("a-b-c", "-") gives "abc".
        /// </summary>
        public static string ExcludeFromString(string str, string ex)
        {
            return str.Replace(ex, "");
        }

        /// <summary>
        /// Runs on the worker thread. It prepares the folders, then builds and runs the server
        /// until the stop flag is set or a fatal exception ends it.
        /// </summary>
        protected override void ServiceWorkerMethod()
        {
            // Element 0 of the command line is the executable path. Cutting after its last
            // backslash keeps the folder, so "C:\app\svc.exe" leads to "C:\app\InvalidInput". With
            // no backslash, LastIndexOf gives -1 and Remove(0) leaves "", so a relative
            // "InvalidInput" is used.
            string exeFolder = Environment.GetCommandLineArgs()[0];
            string tmpFolder = Path.Combine(exeFolder.Remove(exeFolder.LastIndexOf("\\") + 1), "InvalidInput");
            if (!Directory.Exists(tmpFolder))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(tmpFolder);
                }
                catch (Exception ex)
                {
                    // A folder that cannot be created is only logged; the thread still starts.
                    Logger.Error("Invalid input storage folder can not be created.", ex, 35);
                }
            }
            _ReceivedCounter = 0;
            // Checks the save folder once at start. LogAndSaveFullMessage tests again on each
            // write, so a missing folder only disables saving.
            ConfigurationHandler config = new ConfigurationHandler(_config);
            if (config.SaveMessages)
            {
                string savePath = config.PathToSaveFiles;
                if (!Directory.Exists(savePath))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(savePath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Invalid folder '" + savePath + "' to save incoming messages.", ex, 35);
                    }
                }
            }
            _IsStarted = true;
            IServer server = null;
            try
            {
                // The inner loop ends only when the stop flag is set, and that also ends this
                // loop, so the server is built once per start.
                while (!ThreadBase.isStopped)
                {
                    ConfigurationHandler config_1 = new ConfigurationHandler(_config);
                    string ListenerString = "Listener port: " + config_1.ListenerPort.ToString();
                    if (config_1.IsIncomingHotFolder)
                    {
                        // Hot-folder mode reads messages from files through FileServer instead of
                        // opening a TCP port.
                        server = new FileServer(config_1.IncomingHotFolderPath, config_1.IncomingHotFolderFilter, ConfigurationHandler.flavourLocation, config_1.MessagesVersion, config_1.SegmentSeparator);
                        ListenerString = "Hot folder: " + config_1.IncomingHotFolderPath.ToString();
                    }
                    else
                    {
                        server = new NetworkServer("localhost", config_1.ListenerPort);
                    }
                    // Timeouts are applied before listening starts.
                    server.StartListening(config_1.SendTimeout, config_1.ReceiveTimeout);
                    Logger.Information("Inbound thread started. " + ListenerString, 23);
                    while (!ThreadBase.isStopped)
                    {
                        try
                        {
                            // The using block disposes each connection once ServiceRequest
                            // returns, which happens when the peer disconnects. A null connection
                            // means nothing is pending yet, so it waits 100 ms and polls again.
                            using (IServerConnection connection = server.WaitForConnection())
                            {
                                if (connection == null)
                                {
                                    Thread.Sleep(100);
                                    continue;
                                }
                                ServiceRequest(connection);
                            }
                        }
                        catch (ThreadAbortException ex)
                        {
                            Logger.Information(_ThreadName + ": Aborting. " + ex.Message, 22);
                            _IsStarted = false;
                            _WorkerThread.Abort();
                            Stop();
                        }
                        catch (LicenseViolation ex)
                        {
                            Logger.Error("", ex, 1);
                            _IsStarted = false;
                            _WorkerThread.Abort();
                            Stop();
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is logged, and the loop waits for the next
                            // connection.
                            Logger.Error(_ThreadName + ": ", ex, 33);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                _IsStarted = false;
                Stop();
            }
            catch (Exception ex)
            {
                _IsStarted = false;
                Logger.Error("An error occured in InboundThread main loop: ", ex, 22);
                Stop();
            }
            finally
            {
                // Runs on every exit path, including an abort, so the port or hot folder is
                // released.
                if (server != null)
                    server.StopListening();
            }
        }

        /// <summary>
        /// Gets the ACK builder.
        /// </summary>
        /// <returns></returns>
        private AckBuilder GetAckBuilder()
        {
            // Builds from a fresh configuration snapshot on each call, so ACK identity fields
            // follow the latest ResetConfig.
            ConfigurationHandler config = new ConfigurationHandler(_config);
            return new AckBuilder(config.MessagesVersion, config.SegmentSeparator)
            {
                Facility = config.Facility,
                ApplicationName = config.ApplicationName,
                GetSendingFromIncomingMessage = config.GetSendingFromIncomingMessage
            };
        }

        /// <summary>
        /// AA builds a plain ACK that ignores the error kind and description. AE builds an error
        /// ACK. AR and any unknown code build a reject.
        /// </summary>
        private IMessage BuildAcknowledge(IMessage msg, AckBuilder.ErrorType errorType, string errDescription, AckBuilder.AckCode ackCode)
        {
            AckBuilder m_ackBuilder = this.GetAckBuilder();
            IMessage retMsg = null;
            switch (ackCode)
            {
                case AckBuilder.AckCode.AppAck: /// AA
                    retMsg = m_ackBuilder.BuildAckMessage(msg);
                    break;
                case AckBuilder.AckCode.AppError: /// AE
                    retMsg = m_ackBuilder.BuildErrorMessage(msg, errorType, errDescription);
                    break;
                case AckBuilder.AckCode.AppReject: /// AR
                default:
                    retMsg = m_ackBuilder.BuildRejectMessage(msg, errorType, errDescription);
                    break;
            }
            return retMsg;
        }

        /// <summary>
        /// Reads fields 3 to 6 of the first segment as sending application, sending facility,
        /// receiving application and receiving facility. It succeeds as soon as one active,
        /// receiving remote application satisfies the mode. Mode 1 needs that entry to match the
        /// sender, mode 2 needs this program's own name and facility to match the receiver, and
        /// mode 3 needs both on the same entry. If no remote application is active and receiving,
        /// every mode returns false, even mode 2, which does not use the entry's fields.
        /// </summary>
        private bool ValidateSourceAndTarget(IMessage inMsg, ConfigurationHandler config, int basicSecurity)
        {
            inMsg.ReadFirstSegm();
            string sendingApp = inMsg.ReadFieldValue(3);
            string sendingFac = inMsg.ReadFieldValue(4);
            string receivingApp = inMsg.ReadFieldValue(5);
            string receivingFac = inMsg.ReadFieldValue(6);

            bool res = false;
            foreach (RemoteApplicationElement e in config.Remote_Applications_List)
            {
                if (e.IsActive && e.Receive)
                {
                    switch (basicSecurity)
                    {
                        case 1:
                            if (e.RemoteApplicationName == sendingApp && e.RemoteApplicationFacility == sendingFac)
                                res = true;
                            break;
                        case 2:
                            if (config.ApplicationName == receivingApp && config.Facility == receivingFac)
                                res = true;
                            break;
                        case 3:
                            if (e.RemoteApplicationName == sendingApp && e.RemoteApplicationFacility == sendingFac
                                    && config.ApplicationName == receivingApp && config.Facility == receivingFac)
                                res = true;
                            break;
                        default:
                            // Reached only for a value outside 1 to 3, and only when an active
                            // receiving entry exists.
                            return false;
                    }
                    if (res)
                        break;
                }
            }
            return res;
        }

    }
}
