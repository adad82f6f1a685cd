/*
 * Sends queued outbound messages and records the outcome of each one in its queue row. The worker
 * polls the message creator for rows, which are expanded for the remote application list, and
 * processes them in order. Each row is first marked Processing and turned into a message. The
 * message is then either written to the outgoing hot folder or sent over MLP, and the ACK, when
 * the remote application expects one, is mapped to a queue status. With LeaveConnectionOpened,
 * consecutive rows for the same remote application share one TCP connection; otherwise SendMessage
 * opens and closes one for each row. A row still in Processing when an exception reaches
 * ProcessQueue is recorded as SentError, and the rest of that batch is abandoned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Threading;
using System.Net.Sockets;

using DAL;
using IHL7;

namespace HL7MSG
{
	public class OutboundThread : ThreadBase
	{
		/// <summary>
		/// Supplies the queue rows, builds messages from them, stores row updates and handles
		/// alternative responses.
		/// </summary>
		private IMessageCreator _messageCreator;

		/// <summary>
		/// Created only when the worker starts in outgoing hot-folder mode, and used only in that
		/// mode.
		/// </summary>
		private OutgoingHotFolderHandler outHotFolder;

		/// <summary>
		/// Built once per thread, from the creator's version and type file, and converts messages
		/// to XML for remote applications marked IsXMLV2.
		/// </summary>
		private XMessage _XMessage;

		#region " Constructor "

		/// <summary>
		/// Initializes a new instance of the <see cref="OutboundThread"/> class.
		/// </summary>
		/// <param name="messCreator">The mess creator.</param>
		/// <param name="config">The config.</param>
		public OutboundThread(IMessageCreator messCreator, Configuration config)
			: base("Outbound", config)
		{
			_messageCreator = messCreator;
			_config = config;
			ConfigurationHandler alConfig = new ConfigurationHandler(config);
			_XMessage = new XMessage(ConfigurationHandler.flavourLocation, _messageCreator.GetMessageVersion(),
				System.IO.Path.Combine(_messageCreator.GetFlavourLocation(), "hl7types.xml"), alConfig.SegmentSeparator);
		}

		#endregion " Constructor "

		/// <summary>
		/// Sends one message and returns the parsed ACK. It returns null when the remote
		/// application does not expect an ACK. With a null conn it opens, and always closes, its
		/// own TcpClient; a shared conn is used but never closed here.
		/// </summary>
		private IMessage SendMessage(IMessage msg, ConfigurationHandler config, QueueRow row, IClientConnection conn, out string msgAckStr)
		{
			msgAckStr = "";
			byte[] messageBufferPrefix = null;
			this.CheckAndGetPrefixSuffix(ref messageBufferPrefix, config.MLPEnvelopePrefix);

			byte[] messageBufferSufix = null;
			this.CheckAndGetPrefixSuffix(ref messageBufferSufix, config.MLPEnvelopeSuffix);

			int index = -1;
			// An unknown remote application throws before any connection is opened.
			RemoteApplicationElement remEl = config.FindRemoteApplicationByNameAndFacility(row.Application_name, row.Application_facility, out index);
			string queueIdPart = "; Queue id = " + row.Id.ToString();
			if (remEl == null)
				throw new Exception("Remote application not found in config: " + row.Application_name + queueIdPart);
			TcpClient client = null;

			if (conn == null)
			{
				client = new TcpClient();
				try
				{
                    // A port text that is not numeric fails in Convert.ToInt32 and is reported
                    // through the generic "error occurred while connecting" branch.
                    client.Connect(remEl.RemoteApplicationHostName, Convert.ToInt32(remEl.RemoteApplicationPort));
				}
				catch (ArgumentNullException ex)
				{
					// Each connect failure is rethrown with the queue id added, so the log points
					// to the row.
					throw new ArgumentNullException(ex.ParamName, ex.ParamName + " is not between MinPort and MaxPort.: " + ex.Message.ToString() + queueIdPart);
				}
				catch (ArgumentOutOfRangeException ex)
				{
					throw new ArgumentOutOfRangeException(ex.ParamName, ex.ParamName + " is out of range: " + ex.Message.ToString() + queueIdPart);
				}
				catch (ObjectDisposedException ex)
				{
					throw new ObjectDisposedException(ex.ObjectName, ex.ObjectName + "  has been closed: " + ex.Message.ToString() + queueIdPart);
				}
				catch (Exception ex)
				{
					throw new Exception("An error occurred while connecting: " + ex.Message.ToString() + queueIdPart);
				}
			}			

			try
			{				
				IClientConnection connection = null;
				if (conn == null)
				{
					connection = new MLPClientConnecion(client);
					if (connection == null)
						throw new Exception("MLPClientConnecion was not created");
				}
				else
					connection = conn;

				// XML remote applications receive the message's XML text instead of the message
				// itself.
				if (remEl.IsXMLV2)
				{
					connection.SendRequest(_XMessage.HL7XMLV2(msg).OuterXml, messageBufferPrefix, messageBufferSufix, config.MaxMessageLength);
				}
				else
					connection.SendRequest(msg, messageBufferPrefix, messageBufferSufix, config.MaxMessageLength);

				IMessage retMsg = null;
				// Only the remote application's own setting decides whether to wait for a reply
				// here.
				bool sendRes = remEl.ReceiveAcknowledge;
				if (sendRes)
				{
					retMsg = connection.ReadResponse(config, messageBufferPrefix, messageBufferSufix, out msgAckStr);
					if (retMsg == null)
					{
						// Field 10 of the first segment is put into the error text to identify
						// which message went unanswered.
						msg.ReadFirstSegm();
						string eventType = msg.ReadFieldValue(10);
						throw new ApplicationException("No ACK was recieved in response to outbound message: " + eventType + queueIdPart);
					}
				}
				return retMsg;
			}
			catch (Exception ex)
			{
				// Closing and pausing apply only to a connection opened here. The rethrow keeps
				// only the message text.
				if (conn == null)
				{
					if (client != null)
					{
						client.Client.Disconnect(false);
						client.Close();
					}
					// To give slow listeners a chance to process requests. Waits for _interconnectionPause milliseconds.
					if (config.InterconnectionPause > 0)
					{
						Thread.Sleep(config.InterconnectionPause);
					}
				}
				throw new Exception("Error on sending message: " + ex.Message);
			}
			finally
			{
				// Runs after success and failure alike, so a connection opened here never outlives
				// the call. The pause also applies when a shared connection was used.
				if (conn == null)
				{
					if (client.Client != null)
					{
						client.Client.Disconnect(false);
						client.Close();
					}
				}
				// To give slow listeners a chance to process requests. Waits for _interconnectionPause milliseconds.
				if (config.InterconnectionPause > 0)
				{
					Thread.Sleep(config.InterconnectionPause);
				}
			}
		}

		/// <summary>
		/// Acks the to queue status.
		/// </summary>
		/// <param name="ack">The ack.</param>
		/// <returns></returns>
		private MessageStatus Ack2QueueStatus(IMessage ack, ConfigurationHandler config, QueueRow row, string msgStr, RemoteApplicationElement remEl)
		{
			// Maps a reply to a queue status. A null ACK gives Sent when no ACK is expected and
			// SentError when one is. With an alternative response type configured, the reply's
			// type without "^" must match it, so "ACK^A01" is compared as "ACKA01", and the
			// creator then decides the status. Otherwise the first MSA segment decides: field 1
			// equal to "AA" gives Sent, and any other code gives SentError. A reply with no MSA is
			// logged and gives SentError.
			bool receiveAck = config.ReceiveAcknowledge;
			if (remEl != null)
			{
				receiveAck = remEl.ReceiveAcknowledge;
			}
			if (ack == null)
			{
				if (receiveAck)
				{
					Logger.Warning("No ACK recieved for last outbound message while the configuration is set to recieve ACK; Queue id = " + row.Id.ToString(), 15);
					return MessageStatus.SentError;
				}
				return MessageStatus.Sent;
			}
			string receivedMessType = ack.GetMessageType();
			//--- check for alternative responces
			string alternativeRespMesssageType = _messageCreator.WaitForAlternativeResponse();
			if (alternativeRespMesssageType != "")
			{
				if (alternativeRespMesssageType != receivedMessType.Replace("^", ""))
				{
					Logger.Error("Invalid response " + receivedMessType +
						" message was received for outbound message " + row.Event_type + "; Queue id = " + row.Id.ToString(), null, 16);
					return MessageStatus.SentError;
				}
			}
			if (alternativeRespMesssageType == "")
			{
				string msha = ack.ReadFirstSegm();
				while (msha != "")
				{
					if (msha == "MSA")
					{
						string msa_value = ack.ReadFieldValue(1);
						if (msa_value == "AA")
							return MessageStatus.Sent;
						return MessageStatus.SentError;
					}
					msha = ack.ReadNextSegment();
				}
				Logger.Error("MSA segment not found in response; Queue id = " + row.Id.ToString(), null, 17);
			}
			else
			{
				return _messageCreator.ProcessAlternativeResponse(ack, row, msgStr);
			}
			return MessageStatus.SentError;
		}

		/// <summary>
		/// Updates the queue.
		/// </summary>
		/// <param name="ack">The ack.</param>
		/// <param name="queueRow">The queue row.</param>
		private void UpdateQueue(IMessage ack, QueueRow row, ConfigurationHandler config, string msgStr, RemoteApplicationElement remEl)
		{
			// Retry_count goes up on every recorded outcome, successful or not.
			try
			{
				row.Update_date = DateTime.Now;
				row.Status = Ack2QueueStatus(ack, config, row, msgStr, remEl);
				row.Last_error_code = 0;
				row.Last_error_message = "TBD";
				row.Retry_count++;
				_messageCreator.UpdateQueueRow(row);
			}
			catch (Exception ex)
			{
				// Not recorded: the row stays under way, so ProcessQueue marks it SentError.
				row.Status = MessageStatus.Processing;
				throw new Exception("Error updating QueueStatus: " + ex.ToString() + "; Queue id = " + row.Id.ToString());
			}
		}

		/// <summary>
		/// Updates the queue.
		/// </summary>
		/// <param name="msgStatus">The message status.</param>
		/// <param name="row">The row.</param>
		private void UpdateQueue(MessageStatus msgStatus, QueueRow row, ConfigurationHandler config)
		{
			// Records the result of a hot-folder save; only SentError gets an error text.
			try
			{
				row.Update_date = DateTime.Now;
				row.Status = msgStatus;
				row.Last_error_code = 0;
				row.Last_error_message = (msgStatus == MessageStatus.SentError ? "Failed to save message in the hot-folder" : "");
				row.Retry_count++;
				_messageCreator.UpdateQueueRow(row);
			}
			catch (Exception ex)
			{
				// Not recorded: the row stays under way, so ProcessQueue marks it SentError.
				row.Status = MessageStatus.Processing;
				throw new Exception("Error updating QueueStatus: " + ex.ToString() + "; Queue id = " + row.Id.ToString());
			}
		}

		/// <summary>
		/// Sets the processing state.
		/// </summary>
		/// <param name="row">The row.</param>
		private void SetProcessingState(QueueRow row)
		{
			// Status is set in memory before the store call, so even if storing fails, the catch
			// in ProcessQueue sees Processing and records SentError.
			try
			{
				row.Update_date = DateTime.Now;
				row.Status = MessageStatus.Processing;
				_messageCreator.UpdateQueueRow(row);
			}
			catch (Exception ex)
			{
				throw new Exception("Error setting processing state: " + ex.ToString() + "; Queue id = " + row.Id.ToString());
			}
		}

		/// <summary>
		/// Processes the queue.
		/// </summary>
		/// <param name="queue">The queue.</param>
		private void ProcessQueue(List<QueueRow> queue, ConfigurationHandler config)
		{
			// Rows are handled in list order. With a shared connection, rows A, A, B connect to A
			// once, reuse that connection for the second row, then close it and connect to B.
			string prevApplicationName = "";
			string prevApplicationFacility = "";
			TcpClient client = null;
			IClientConnection connection = null;

			foreach (QueueRow row in queue)
			{
				#region Leave connection opened

				RemoteApplicationElement remEl = null;
				// Work in queue for one remote application in one connection, reconnect on application change
				if (!config.IsOutgoingHotFolder && config.LeaveConnectionOpened &&
					(row.Application_name != prevApplicationName || row.Application_facility != prevApplicationFacility))
				{
					// The previous remote application's connection is closed, with the configured
					// pause, before the next one opens.
					if (connection != null)
					{
						if (client != null)
						{
							client.Client.Disconnect(false);
							client.Close();
						}
						// To give slow listeners a chance to process requests. Waits for _interconnectionPause milliseconds.
						if (config.InterconnectionPause > 0)
						{
							Thread.Sleep(config.InterconnectionPause);
						}
					}
					int index = -1;
					remEl = config.FindRemoteApplicationByNameAndFacility(row.Application_name, row.Application_facility, out index);
					string queueIdPart = "; Queue id = " + row.Id.ToString();
					// This lookup lies outside the row's try block, so an unknown remote
					// application ends the batch without marking the row.
					if (remEl == null)
						throw new Exception("Remote application not found in config: " + row.Application_name + queueIdPart);
					try
					{
						client = new TcpClient();
						client.Connect(remEl.RemoteApplicationHostName, Convert.ToInt32(remEl.RemoteApplicationPort));
					}
					catch (ArgumentNullException ex)
					{
						throw new ArgumentNullException(ex.ParamName, ex.ParamName + " is not between MinPort and MaxPort.: " + ex.Message.ToString() + queueIdPart);
					}
					catch (ArgumentOutOfRangeException ex)
					{
						throw new ArgumentOutOfRangeException(ex.ParamName, ex.ParamName + " is out of range: " + ex.Message.ToString() + queueIdPart);
					}
					catch (ObjectDisposedException ex)
					{
						throw new ObjectDisposedException(ex.ObjectName, ex.ObjectName + "  has been closed: " + ex.Message.ToString() + queueIdPart);
					}
					catch (Exception ex)
					{
						throw new Exception("An error occurred while connecting: " + ex.Message.ToString() + queueIdPart);
					}
					try
					{
						// If wrapping fails, the new client is closed before the rethrow, so no
						// socket is left open.
						connection = new MLPClientConnecion(client);
					}
					catch (Exception ex)
					{
						if (client != null)
						{
							client.Client.Disconnect(false);
							client.Close();
						}
						throw new Exception("An error occurred while creating MLPClientConnecion: " + ex.Message.ToString());
					}
					prevApplicationName = row.Application_name;
					prevApplicationFacility = row.Application_facility;
				}

				#endregion Leave connection opened

				try
				{
					// Must come first: the Processing status is what the catch block uses to tell
					// an unrecorded row from one already recorded.
					SetProcessingState(row);

					// check for alternative responses
					object altMessRoluesTable = null;

					// create a message
					IMessage msg = _messageCreator.Create(row.Event_type, row.Start_table, row.Start_field, row.Start_value,
						row.Id.ToString(), row.Application_name, row.Application_facility, out altMessRoluesTable);

					IMessage retMessage = null;
					int index = -1;
					// The row's remote application: its output folder, or its own ACK setting, which
					// SendMessage reads too, judges the answer.
					remEl = config.FindRemoteApplicationByNameAndFacility(row.Application_name, row.Application_facility, out index);

					// In hot-folder mode, the remote application's trimmed OutputFolder is passed
					// when set, else an empty string.
					if (config.IsOutgoingHotFolder)
					{
						string dir4Outgoing = "";
						if (remEl != null && remEl.OutputFolder.Trim() != "")
							dir4Outgoing = remEl.OutputFolder.Trim();

						MessageStatus autputFileStatus = outHotFolder.SaveMessage(msg, config.IsXMLV2, dir4Outgoing);
						UpdateQueue(autputFileStatus, row, config);
					}
					else
					{
						string msgAckStr = "";
						// send the message
						retMessage = SendMessage(msg, config, row, connection, out msgAckStr);

						//--- check for alternative responces
						if (altMessRoluesTable != null)
						{
							// The ACK mapping runs before UpdateQueue, so it happens before the
							// row's status is written.
							_messageCreator.MapAckIfNeed(altMessRoluesTable, retMessage, msgAckStr);
						}

						// update the queue status
						UpdateQueue(retMessage, row, config, msgAckStr, remEl);

						if (config.LogFullText)
						{
							// A logging failure here is swallowed by the catch below, because the
							// row is no longer in Processing, and the loop moves on.
							LogFullText(msg, retMessage, remEl);
						}
					}
				}
				catch (Exception ex)
				{
					// Only a row still in Processing is recorded and rethrown, which ends the
					// batch; the next poll picks up the remaining rows.
					if (row.Status == MessageStatus.Processing)
					{
						// close the MLP connection so that another attempt can be made
						row.Update_date = DateTime.Now;
						row.Status = MessageStatus.SentError;
						row.Retry_count++;
						row.Last_error_code = 0;
						row.Last_error_message = ex.Message;

						_messageCreator.UpdateQueueRow(row);
						if (!config.IsOutgoingHotFolder)
						{
							if (connection != null && client != null)
							{
								client.Client.Disconnect(false);
								client.Close();
							}
						}
						throw new Exception("Error on creating and sending message: " + ex.Message);
					}
				}
			}
			// Closes the last shared connection after a batch that completes.
			if (!config.IsOutgoingHotFolder)
			{
				if (connection != null && client != null)
				{
					client.Client.Disconnect(false);
					client.Close();
				}
			}
		}

		/// <summary>
		/// Logs the full text.
		/// </summary>
		/// <param name="MsgIn">The mess in.</param>
		/// <param name="Ack">The ack.</param>
		private void LogFullText(IMessage msgIn, IMessage ack, RemoteApplicationElement remEl)
		{
			// Logs the sent message as XML, built with the configured maximum length, followed by
			// the ACK. The entry is cut to 3000 characters.
			try
			{
				ConfigurationHandler config = new ConfigurationHandler(_config);
				XMessage xmsg = new XMessage(msgIn, config.MaxMessageLength, config.SegmentSeparator);

				StringBuilder builder = new StringBuilder();
				if (remEl != null)
				{
					builder.Append("Message Sent. " + remEl.RemoteApplicationHostName + ":" + remEl.RemoteApplicationPort + " " + msgIn.GetMessageType()
						+ " Message: ");
				}
				else
				{
					builder.Append("Message Sent. " + msgIn.GetMessageType() + " Message: ");
				}
				builder.Append(xmsg.ToString());
				builder.Append(" Ack: ");
				builder.Append(ack != null ? ack.ToString() : "");

				string logStr = builder.ToString();
				if (logStr.Length > 3000)
					logStr = logStr.Substring(0, 3000);
				Logger.Information(logStr, 5);
			}
			catch (Exception ex)
			{
				throw new Exception("Error on trying to write full log: " + ex.Message);
			}
		}

		#region " Inherited Methods "

		/// <summary>
		/// The configuration snapshot and hot-folder handler are made once per start; a ResetConfig
		/// needs a restart to reach this loop.
		/// </summary>
		protected override void ServiceWorkerMethod()
		{
			ConfigurationHandler config = new ConfigurationHandler(_config);
			if (config.IsOutgoingHotFolder)
			{
				outHotFolder = new OutgoingHotFolderHandler(config);
			}
			while (!ThreadBase.isStopped)
			{
				try
				{
					List<QueueRow> queue = _messageCreator.GetMessagesQueue();
					queue = _messageCreator.MultipleQueueForRemoteApplicationsList(queue);
					// A non-empty batch is followed at once by the next poll. Only an empty queue
					// sleeps OutPollSeconds; for example, 30 gives 30000 ms.
					if (queue.Count > 0)
					{
						ProcessQueue(queue, config);
					}
					else
					{
						System.Threading.Thread.Sleep(config.OutPollSeconds * 1000);
					}
				}
				catch (ThreadAbortException ex)
				{
					// The runtime rethrows a ThreadAbortException at the end of its catch block,
					// which ends this method.
					Logger.Information(_ThreadName + ": Aborting. " + ex.Message, 22);
					_WorkerThread.Abort();
					Stop();
				}
				catch (LicenseViolation ex)
				{
					Logger.Error("", ex, 1);
					_WorkerThread.Abort();
					Stop();
				}
				catch (Exception ex)
				{
					// Other failures, including a rethrown row error, are logged, and polling
					// continues.
					Logger.Error(_ThreadName + ": ", ex, 33);
				}
			}
		}
		#endregion " Inherited Methods "
	}
}
