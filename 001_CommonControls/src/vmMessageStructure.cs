/*
 * Turns HL7 message text into tree nodes and turns tree selections into mediator requests.
 * LoadMessage splits the text, parses each message through the flavor, writes it as XML and walks
 * that XML with LoadNodeToTreeView. That walk numbers fields and segments with inherited counters
 * and records the nodes in _segNodes and _fieldNodes. Each segment's number is appended to the
 * tags of its ancestors, and these comma lists later decide in selectInMessageTree whether a
 * selection is a segment, an alias group or the whole message. SelectByNumbers and SelectByPath go
 * the other way, from numbers or a path to a node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using HL7Library;
using IHL7;
using HL7MSG;

namespace CommonControls
{
	public class vmMessageStructure : vmTreeView
	{
		#region Members

		private ArrayList _msgNames = new ArrayList();

		private List<string> EvTypes;

		#endregion

		#region Properties

		public ArrayList MsgNames { get { return _msgNames; } set { _msgNames = value; } }

		/// <summary>
		/// Null until the first LoadMessage, then each distinct event type of the loaded messages,
		/// without '^'.
		/// </summary>
		public List<string> EventTypes { get { return EvTypes; } }

		public string CurrentMessageText { get { return _CurrentMessageText; } set { _CurrentMessageText = value; } }

		public string CurrentEventType { get { return _CurrentEventType; } }

		#endregion

		private string _CurrentMessageText = "";

		private string _CurrentEventType = "";

		public vmMessageStructure(vmMediator mediator, MessageViewType viewType, TreeView MyTreeView) : base(mediator, viewType, MyTreeView)
		{
		}

		public override void SelectByPath(string PathToNode)
		{
			base.SelectByPath(PathToNode);
			if (_MyTreeView.SelectedNode != null)
			{
				// Once the base class has found the node, selectInMessageTree is called with
				// false; with no node the mediator's selection is cleared.
				selectInMessageTree(false);
			}
			else
			{
				_Mediator.ResetSelection();
			}
		}

		#region --- Load message in the structure view

		/// <summary>
		/// The function parses the message and builds the tree view
		/// </summary>
		public override string LoadMessage(string MessageText)
		{
            // In the Mapper view, identical text is not reloaded. The text is stored before
            // parsing, so a text that failed to load is also skipped on the next try.
            if ((this.MessageViewType == MessageViewType.Mapper) && (_CurrentMessageText == MessageText))
            {
                return "Same message";
            }
			_CurrentMessageText = MessageText;
			string res = "";
			OnLoadMessageStart();
			IMessage curIMessage = null;
			string CurEventSeparatorType = string.Empty;
			EvTypes = new List<string>();
			try
			{
				// The counters are reset once per call, not per message, so segment and total
				// field numbers keep counting across several messages in one text.
				_CurFldNum = 1;
				_CurSegNum = 0;
				_TotalFldNumEvent = 1;
				XmlDocument xd = new XmlDocument();
				IFlavor flavor = FlavorFactory.CreateFlavor(_PathToFlavor, _MsgVersion, _SegmentSeparator);
				string tmp = string.Empty;
				string sReceivedMsg = string.Empty;
				string[] msgs = HL7MSG.XMessage.FixMessageTextFromGUIOrFile(MessageText, _SegmentSeparator);
				// sReceivedMsg joins the split messages for the comparison after the loop; the
				// Mapper view keeps only the first, matching the parse loop below.
				foreach (string msg in msgs)
				{
					sReceivedMsg += msg;
					if (this.MessageViewType == MessageViewType.Mapper) break;
				}
				string sParsedMsg = string.Empty;
				string finalMsg = string.Empty;
				TreeNode tn = null;
				foreach (string msg in msgs)
				{
					curIMessage = flavor.CreateMessage();
					tmp = ParseMessageIterationPass(ref curIMessage, msg);
					// "Reload" makes the mediator show the received text again, first emptied and
					// then set, and marked unedited; the finally block still ends the load.
					if (tmp == "Reload")
					{
						_Mediator.SetMessageText("");
						_Mediator.SetMessageText(FixMessageTextToGUI(sReceivedMsg));
						_Mediator.SetEdited(false);
						return "";
					}
					
					sParsedMsg += tmp;
					// A tree is built only when parsing returned the message unchanged; otherwise
					// the difference surfaces in the comparison after the loop.
					if (tmp == msg)
					{
						finalMsg = curIMessage.WriteXML();
						try
						{
							xd.LoadXml(finalMsg);
						}
						catch (Exception ex)
						{
							res = ex.Message;
							throw;
						}
						CurEventSeparatorType = curIMessage.GetMessageType();
						// An ACK type absent from MsgNames is shown as "ACK^XXX". The root text
						// drops '^', so "ADT^A01" becomes "ADTA01".
						if (CurEventSeparatorType.Contains("ACK") && !_msgNames.Contains(CurEventSeparatorType)) CurEventSeparatorType = "ACK^XXX";
						tn = new TreeNode(CurEventSeparatorType.Replace("^", ""));
						if (MessageViewType == MessageViewType.Mapper)
						{
							MessageNodeInfo Mnode = new MessageNodeInfo(0, 0, 0, "", "Message", tn.Text, "", "", "", "", "", 0, -1, -1, -1, tn.Text, "");
							tn.Tag = Mnode;
						}
						else
							tn.Tag = "";
						if (xd != null)
						{
							LoadNodeToTreeView(tn, xd.DocumentElement, "", CurEventSeparatorType);
							MSH_Fields_Patch(tn);
							_MyTreeView.Nodes.Add(tn);
							CurEventSeparatorType = CurEventSeparatorType.Replace("^", "");
							_CurrentEventType = CurEventSeparatorType;
							if (!EvTypes.Contains(CurEventSeparatorType))
								EvTypes.Add(CurEventSeparatorType);
						}
					}
					if (MessageViewType == MessageViewType.Mapper) break;
				}
				// When parsing changed any message, the mediator receives the parsed text instead,
				// and the tree is neither collapsed nor reported valid.
				if (sParsedMsg != sReceivedMsg)
				{
					_Mediator.SetMessageText("");
					_Mediator.SetMessageText(FixMessageTextToGUI(sParsedMsg));
					return "";
				}
				else
				{
					_MyTreeView.CollapseAll();
					res = "Message is valid";
				}
			}
			catch (Exception ex)
			{
				// Empty input gives an empty result rather than an error; an exception with no
				// message text gives a generic one.
				if (MessageText.Trim() == String.Empty)
				{
					res = string.Empty;
				}
				else if (ex.Message == "HL7ImExa (E): ")
				{
					res = "Message is invalid";
				}
				else
				{
					res = ex.Message != "" ? ex.Message : "Message structure is not valid";
				}
			}
			finally
			{
				OnLoadMessageEnd();
			}
			return res;
		}

		/// <summary>
		/// The function calls the parser if needed and calls recursively to itself
		/// for create all queue of segments of the message
		/// </summary>
		private void LoadNodeToTreeView(TreeNode parTreeViewNode, XmlNode parXMLNod, string XPath, string EvType)
		{
			TreeNode tn;
			string innertype = "";
			MessageNodeInfo MessNode;
			foreach (XmlNode xNode in parXMLNod)
			{
				tn = new TreeNode();
				tn.Tag = "";
				// An element whose inner XML holds no '<' has only text and becomes a field; any
				// other element is a segment or group.
				if (!xNode.InnerXml.Contains("<"))
				{
					innertype = "";
					if (xNode.Attributes["type"] != null)
						innertype = xNode.Attributes["type"].Value.ToString();
					tn.Text = _CurFldNum + ". " + xNode.Name + " (" + innertype + ")";
					if (xNode.InnerText != "")
						tn.ToolTipText = ConvertFromXMLFormat(xNode.InnerText);
					else
						tn.ToolTipText = "No value";
					MessNode = new MessageNodeInfo(
						_TotalFldNumEvent,
						_CurFldNum,
						_CurSegNum,
						xNode.Attributes["IndexPath"].Value,
						innertype,
						xNode.Name,
						XPath,
						xNode.ParentNode.Name,
						"", "", "",
						_CurFldNum,
						-1, -1, -1,
						EvType,
						xNode.InnerText);
					tn.Tag = MessNode;
					_fieldNodes.Add(tn);
					_CurFldNum++;
					_TotalFldNumEvent++;
				}
				else
				{
					tn.Text = xNode.Name;
					MessageNodeInfo MyMessageNodeInfo = new MessageNodeInfo();
					// SegmentIndex is the number the next segment will get, which is this node's
					// own number when it is a segment, since _CurSegNum is raised below.
					MyMessageNodeInfo.SegmentIndex = _CurSegNum + 1;
					MyMessageNodeInfo.IndexPathInEventStructure = xNode.Attributes["IndexPath"].Value;
					tn.Tag = MyMessageNodeInfo;
					// _CurFldNum restarts at 1 for every composite element and is not restored
					// after its children are read.
					_CurFldNum = 1;
				}
				parTreeViewNode.Nodes.Add(tn);

				if (xNode.InnerXml.Contains("<"))
				{
					string XPathNew = XPath;
					// Only non-segment elements extend the path, so fields of a PID segment inside
					// a group PATIENT carry XPath "PATIENT".
					if (!segParser.IsSegmentInList(xNode.Name))
					{
						XPathNew = XPathNew + (XPathNew != "" ? "/" : "") + xNode.Name;
					}
					else
					{
						_CurSegNum++;
						LoadSegmentToAllHisAliases(parTreeViewNode);
						// The node is added after the increment, so segment number n sits at index
						// n-1.
						_segNodes.Add(tn);
					}
					LoadNodeToTreeView(tn, xNode, XPathNew, EvType);
				}
			}
		}

		private void LoadSegmentToAllHisAliases(TreeNode parTreeViewNode)
		{
			// Walks from the parent up to the root, appending "n," to each ancestor: to
			// SegmentsInAlias on a MessageNodeInfo tag, otherwise to the string tag itself. With
			// three segments directly under a root tagged "", the root's tag ends as "1,2,3,". The
			// segment node itself gets nothing.
			MessageNodeInfo tvmi = parTreeViewNode.Tag as MessageNodeInfo;
			if (tvmi != null)
			{
				tvmi.SegmentsInAlias = tvmi.SegmentsInAlias + _CurSegNum.ToString() + ",";
			}
			else
			{
				parTreeViewNode.Tag = parTreeViewNode.Tag.ToString() + _CurSegNum.ToString() + ",";
			}
			if (parTreeViewNode.Parent != null)
			{
				LoadSegmentToAllHisAliases(parTreeViewNode.Parent);
			}
		}
		#endregion

		#region Select in message tree

		/// <summary>
		/// This function is called from the message tree when we select something in the message tree
		/// </summary>
		public void selectInMessageTree(bool UpdateInEventTreww)
		{
			if(_MyTreeView.SelectedNode == null)
			{
				return;
			}
			if (_MyTreeView.SelectedNode.Tag is MessageNodeInfo)
			{
				#region --- Selection in the message structure
				MessageNodeInfo tvmi = _MyTreeView.SelectedNode.Tag as MessageNodeInfo;

				#region --- Selection by field

				// A non-null FieldType means a field; a null one is handled as a segment or group.
				if (tvmi.FieldType != null)
				{
					_SelectedSegmentNumber = tvmi.SegmentIndex;
					_SelectedComponentNumber = tvmi.FielldIndex;
					_SelectedEvStructurePath = tvmi.IndexPathInEventStructure;
					_Mediator.ReceiveSelectionRequestFromMessageStructureView(SelectionType.Field, UpdateInEventTreww);
				}
					#endregion
				else
				{
					#region --- Selection by segment
					_SelectedEvStructurePath = tvmi.IndexPathInEventStructure;
					// A comma means segment numbers were recorded under this node, so it is sent
					// as an alias; otherwise its single SegmentIndex is sent.
					if (tvmi.SegmentsInAlias != null && tvmi.SegmentsInAlias.Contains(","))
					{
						_SelectedSegmentsInAlias = tvmi.SegmentsInAlias;
						_Mediator.ReceiveSelectionRequestFromMessageStructureView(SelectionType.Alias, UpdateInEventTreww);
					}
					else
					{
						_SelectedSegmentsInAlias = tvmi.SegmentIndex.ToString();
						_Mediator.ReceiveSelectionRequestFromMessageStructureView(SelectionType.Segment, UpdateInEventTreww);
					}
					#endregion
				}
				#endregion
			}
			else
			{
				#region --- Selection of entire or inner elemnt
				// Among string tags only "FieldSeparator" and comma lists send a request; any
				// other string just overwrites the stored path.
				_SelectedEvStructurePath = _MyTreeView.SelectedNode.Tag.ToString();
				if (_SelectedEvStructurePath == "FieldSeparator")
				{
					_Mediator.ReceiveSelectionRequestFromMessageStructureView(SelectionType.FieldSeparator, UpdateInEventTreww);
				}
				else if (_SelectedEvStructurePath.Contains(","))
				{
					_SelectedSegmentsInAlias = _SelectedEvStructurePath;
					_SelectedEvStructurePath = _MyTreeView.SelectedNode.Text;
					_Mediator.ReceiveSelectionRequestFromMessageStructureView(SelectionType.EntireMessage, UpdateInEventTreww);
				}
				#endregion
			}
		}

		/// <summary>
		/// The function select the node inside the structure tree by numbers of segment and field
		/// </summary>
		public void SelectByNumbers(int SegmentNum, int ComponentNum)
		{
			// SegmentNum is a zero-based index into _segNodes; outside that range nothing changes.
			if (SegmentNum >= 0 && SegmentNum < _segNodes.Count)
			{
					// ComponentNum 0 selects the segment itself and returns before the stored path
					// is updated.
					if (ComponentNum == 0)
					{
						_MyTreeView.SelectedNode = _segNodes[SegmentNum];
						return;
					}
					else
					{
						for (int i = 0; i < _segNodes[SegmentNum].Nodes.Count; i++)
						{
							if (i == (ComponentNum - 1))
							{
								if (_segNodes[SegmentNum].Text == "MSH")
								{
									// MSH children are shifted by one, so ComponentNum 3 picks
									// child index 3; when that index does not exist the loop ends
									// with no new selection.
									if ((i + 1) >= _segNodes[SegmentNum].Nodes.Count) continue;
									_MyTreeView.SelectedNode = _segNodes[SegmentNum].Nodes[i + 1];
								}
								else
								{
									_MyTreeView.SelectedNode = _segNodes[SegmentNum].Nodes[i];
								}
								break;
							}
						}
					}
				// When nothing matched, the previous selection stays and its path is read again; a
				// node with a string tag gives no path.
				if (_MyTreeView.SelectedNode != null && _MyTreeView.SelectedNode.Tag is MessageNodeInfo)
					_SelectedEvStructurePath = (_MyTreeView.SelectedNode.Tag as MessageNodeInfo).IndexPathInEventStructure;
				else
					_SelectedEvStructurePath = "";
			}
		}
		#endregion
	}

}
