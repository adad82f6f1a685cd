/*
 * Shows the structure of one or more message event types as a tree and reports clicks on it to a
 * shared mediator. The EventTypeStructureView control owns the TreeView and a timer, and
 * vmEventTypeStructure builds the tree from XML produced by HL7Library and tracks the selected
 * structure path. RegisterMe must run first, because it creates the view model that the other
 * public methods forward to. A click on a tagged node starts the timer, and the tick calls
 * selectInEventTree once and then stops the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HL7MAPPING;

namespace CommonControls
{
	public class EventTypeStructureView : UserControl,IDragDrop
	{
		/// <summary>
		/// Created only in RegisterMe and null until then.
		/// </summary>
		private vmEventTypeStructure _View = null;
		private bool _DoubleClicked=false;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TreeView tvEventStructure;
		private System.Windows.Forms.Timer tmrMain;

		public EventTypeStructureView()
		{
			InitializeComponent();
		} //End of class constructor


		/// <summary>
		/// Passes the rule selection callback to the view model and hooks AfterSelect; _View must
		/// already exist, so call this after RegisterMe.
		/// </summary>
		public void InitForMapping(LoadRulesForEventTypeHandler pLoadRulesForEventTypeHandler,
                                   ClearRulesHandler pClearRulesHandler,SelectRulesInTheListHandler pSelectRulesInTheListHandler) 
		{ 
			_View.SelectRulesInTheListParent = pSelectRulesInTheListHandler;

			this.tvEventStructure.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvStruct_AfterSelect);
		} //End of 'InitForMapping' method


		public void Reset(bool NotTree = false)
		{
            _View.Reset(NotTree);
            // With NotTree false the current event type is also cleared, so a later Mapper-mode
            // LoadEventStructure for the same type cannot take its early return.
            if(!NotTree)
                _View.CurrentEventType = "";
		} //End of 'Reset' method


		public void RegisterMe(vmMediator mediator, MessageViewType viewType)
		{
			_View = new vmEventTypeStructure(mediator, viewType, tvEventStructure);
			mediator.EventTypeStructureView = _View;
            // Drag and drop onto the tree is enabled only in the Mapper view type.
            tvEventStructure.AllowDrop = (viewType == MessageViewType.Mapper);

		} //End of 'RegisterMe' emthod
		

		public bool SameTypeSelected(string EvType)
		{
			return (_View.SameTypeSelected(EvType));
		} //End of 'SameTypeSelected' method


		public void DoMyDragDrop(object data, DragDropEffects allowedEffects)
		{
			// DoDragDrop blocks until the drag ends; after that, a tagged selected node is
			// reported through the timer, and otherwise the view model's selection is reset.
			this.DoDragDrop(data,allowedEffects);
			if (tvEventStructure.SelectedNode.Tag != null) {
				this.tmrMain.Start();
			}
			else {
				_View.ResetSelection();
			}
		}//End of 'DoMyDragDrop' method


		private void tmrMain_Tick(object sender, EventArgs e)
		{
			_View.selectInEventTree();
			this.tmrMain.Stop();
		}//End of 'tmrMain_Tick' method


		private void tvEventStructure_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			_DoubleClicked=(e.Node.Tag!=null);
			if (e.Node.Tag != null) {
				// Selects the clicked node before the timer starts, so that selectInEventTree on
				// the tick reads this node and not the previous selection.
				tvEventStructure.SelectedNode = e.Node;
				this.tmrMain.Start();
			}
			else {
				_View.ResetSelection();
			}
		} //End of 'tvEventStructure_NodeMouseClick' event handler


		private void tvStruct_AfterSelect(object sender, TreeViewEventArgs e)
		{
			_View.FromExternalSelection = false;
			_DoubleClicked=false;
		}//End of 'tvStruct_AfterSelect' method


		public MessageNodeInfo AddRule(MsgRule rule)
		{
			return _View.AddRule(rule);
		}//End of 'AddRule' method


		public void DeleteAllRulesByTable(MsgRule rule,List<MsgRule> AllRules)
		{
			this._View.DeleteAllRulesByTable(rule,AllRules);
		}//End of 'DeleteAllRulesByTable' method


		public void DeleteRule(MsgRule rule)
		{
			_View.DeleteRule(rule);
		}//End of 'DeleteRule' method


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tvEventStructure = new System.Windows.Forms.TreeView();
			this.tmrMain = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// tvEventStructure
			// 
			this.tvEventStructure.BackColor = System.Drawing.Color.White;
			this.tvEventStructure.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tvEventStructure.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvEventStructure.FullRowSelect = true;
			this.tvEventStructure.HideSelection = false;
			this.tvEventStructure.HotTracking = true;
			this.tvEventStructure.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.tvEventStructure.Location = new System.Drawing.Point(0, 0);
			this.tvEventStructure.Margin = new System.Windows.Forms.Padding(0);
			this.tvEventStructure.Name = "tvEventStructure";
			this.tvEventStructure.ShowNodeToolTips = true;
			this.tvEventStructure.Size = new System.Drawing.Size(288, 150);
			this.tvEventStructure.TabIndex = 5;
			this.tvEventStructure.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvEventStructure_NodeMouseClick);
			// 
			// tmrMain
			// 
			this.tmrMain.Tick += new System.EventHandler(this.tmrMain_Tick);
			// 
			// EventTypeStructureView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tvEventStructure);
			this.Name = "EventTypeStructureView";
			this.Size = new System.Drawing.Size(288, 150);
			this.ResumeLayout(false);
		}
		#endregion
	}//End of class 'EventTypeStructureView'



	/// <summary>
	/// View model that fills the tree from event type structures, using fields inherited from
	/// vmTreeView such as _MsgVersion, the field and segment counters, and the node lists.
	/// </summary>
	public class vmEventTypeStructure : vmTreeView
	{
		private string _CurrentEventType="";
		private bool _IsIndependent=false;

		public string CurrentEventType { get => _CurrentEventType; set => _CurrentEventType = value; }
		public bool IsIndependent { get => _IsIndependent; set => _IsIndependent = value; }

		public vmEventTypeStructure(vmMediator mediator, MessageViewType viewType, TreeView MyTreeView) : base(mediator, viewType, MyTreeView) { }


		/// <summary>
		/// Returns false only when building the tree throws; an empty list or an empty _MsgVersion
		/// returns true without loading anything.
		/// </summary>
		public bool LoadEventStructure(List<string> EvTypes)
		{
            if (MessageViewType == MessageViewType.Mapper)
            {
                // In Mapper mode, an empty list or a list whose first type is already loaded
                // counts as done, so the same type is not rebuilt.
                if (EvTypes.Count == 0 || _CurrentEventType == EvTypes[0])
                    return true;
            }
			bool r = true;
			if (EvTypes != null && EvTypes.Count > 0 && _MsgVersion != "") {
				_CurrentEventType = EvTypes[0];
				OnLoadMessageStart();
                // The counters are reset once per call, not once per event type, so
                // _TotalFldNumEvent keeps counting across every type in the list.
                _CurFldNum = 1;
				_TotalFldNumEvent = 1;
				_CurSegNum = 0;

				try {
					var flavor = HL7Library.FlavorFactory.CreateFlavor(this._PathToFlavor, this._MsgVersion, this._SegmentSeparator);

					string xmlStr = string.Empty;

					System.Xml.XmlDocument xDoc = null;
					System.Windows.Forms.TreeNode MsgType = null;
					foreach (string str in EvTypes) {
						xmlStr = flavor.CreateMessage().WriteMessageStructureToXML(str);
						xDoc = new System.Xml.XmlDocument();
						xDoc.LoadXml(xmlStr);
						MsgType= new TreeNode(str);
                        // Only Mapper roots carry a MessageNodeInfo; other roots get an empty
                        // string tag, which selectInEventTree replaces with the node text.
                        if(MessageViewType == MessageViewType.Mapper)
						{
                            MessageNodeInfo messageNodeInfo = new MessageNodeInfo(0, 0, 0, "", "Message", str, "", "","" ,"" ,"" ,0,-1,-1,-1 ,str,"");
                            MsgType.Tag = messageNodeInfo;
						}
                        else
                        {
                            MsgType.Tag = "";
                        }
                        LoadNodeToEventTreeView(MsgType, xDoc.DocumentElement, "",str);

                        MSH_Fields_Patch(MsgType);
                        _MyTreeView.Nodes.Add(MsgType);
					}
					_MyTreeView.CollapseAll();

				} catch (Exception) {
					// Clearing CurrentEventType makes a later call retry instead of taking the
					// Mapper early return; OnLoadMessageEnd runs either way.
					r = false;
					_CurrentEventType = "";
				} finally {
					OnLoadMessageEnd();
				}
			}
			return r;
		} //End of 'LoadEventStructure' method


		/// <summary>
		/// Recursively turns XML children into tree nodes: an element with a type attribute becomes
		/// a numbered field leaf, and any other element becomes a container that is descended into;
		/// the elements read here must carry an IndexPath attribute.
		/// </summary>
		private void LoadNodeToEventTreeView(TreeNode parTreeViewNode, System.Xml.XmlNode parXMLNod, string XPath, string EventType)
		{
			TreeNode tr;
			MessageNodeInfo ObjToBeSaved;
			foreach (System.Xml.XmlNode nod in parXMLNod) {
				tr = new TreeNode();
				if (nod.Attributes["type"] != null)
				{
					string FieldType = nod.Attributes["type"].Value.ToString();
					// For example, with _CurFldNum 3, a field element X of type T is shown as "3.
					// X (T)"; its index path is the parent's IndexPath followed by its own, its
					// alias is the current XPath and its segment is the parent element's name.
					tr.Text = _CurFldNum.ToString() + ". " + nod.Name + " (" + FieldType + ")";
					ObjToBeSaved = new MessageNodeInfo(_TotalFldNumEvent, _CurFldNum, _CurSegNum, parXMLNod.Attributes["IndexPath"].Value + nod.Attributes["IndexPath"].Value,
						FieldType, nod.Name, XPath, nod.ParentNode.Name, "", "", "", _CurFldNum, -1, -1, -1, EventType,nod.InnerText);
					tr.Tag = ObjToBeSaved;
					_fieldNodes.Add(tr);
					_TotalFldNumEvent++;
					_CurFldNum++;
				}
				else
				{
					tr.Text = nod.Name;
					MessageNodeInfo ObjToBeSaved1 = new MessageNodeInfo();
					ObjToBeSaved1.IndexPathInEventStructure = nod.Attributes["IndexPath"].Value;
					tr.Tag = ObjToBeSaved1;
					// Restarting here numbers the fields under each container from 1.
					_CurFldNum = 1;
				}
				parTreeViewNode.Nodes.Add(tr);
				if (nod.Attributes["type"] == null) {
					string MyXPath = XPath;
					// Segments recognised by segParser are counted and kept in _segNodes but not
					// added to the path; other containers extend it, so fields under group H
					// inside group G get the alias "G/H".
					if (!segParser.IsSegmentInList(nod.Name))
						MyXPath += (MyXPath != "" ? "/" : "") + nod.Name;
					else {
						// Incremented before descending, so the first segment's fields get segment
						// number 1, while the segment node itself keeps 0.
						_CurSegNum++;
						_segNodes.Add(tr);
					}
					LoadNodeToEventTreeView(tr, nod, MyXPath, EventType);
				}
			}
		}//End of 'LoadNodeToEventTreeView' method


		/// <summary>
		/// Takes the structure path from the selected node's tag and passes the request to the
		/// mediator; it does nothing when no node is selected.
		/// </summary>
		public void selectInEventTree()
		{
			if (_MyTreeView.SelectedNode == null)
				return;
			if (_MyTreeView.SelectedNode.Tag is MessageNodeInfo)
			{
				var info = _MyTreeView.SelectedNode.Tag as MessageNodeInfo;
				this._SelectedEvStructurePath = info.IndexPathInEventStructure;
			}
			else 
			{
				// A tag that is not a MessageNodeInfo is used by its text; an empty one, as on
				// non-Mapper roots, falls back to the node text, which is the event type name.
				this._SelectedEvStructurePath = _MyTreeView.SelectedNode.Tag.ToString();
				if (this._SelectedEvStructurePath == "")
					this._SelectedEvStructurePath = _MyTreeView.SelectedNode.Text;
			}
			this._Mediator.ReceiveSelectionRequestFromEventTypeStructureView();
		}//End of 'selectInEventTree' method
	}//End of class 'vmEventTypeStructure'
}//End of namespace CommonControls
