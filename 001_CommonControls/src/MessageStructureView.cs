/*
 * Hosts the message structure tree and forwards its selections through a vmMessageStructure view
 * model created in RegisterMe, so RegisterMe must run before InitForMapping or any other member
 * that uses _View. Clicks, finished drags and externally driven selections do not act at once.
 * They start tmrMain, and its Tick handler runs the view model's selectInMessageTree and then
 * clears FromExternalSelection. The rule members at the end only pass their arguments on to the
 * view model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using HL7Library;
using IHL7;
using HL7MSG;

namespace CommonControls
{
	public partial class MessageStructureView : UserControl, IDragDrop
	{
		private vmMessageStructure _View;

		private bool _DoubleClicked;

		public MessageStructureView()
		{
			InitializeComponent();
		}

		public void InitForMapping(
			LoadRulesForEventTypeHandler pLoadRulesForEventTypeHandler,
								ClearRulesHandler pClearRulesHandler,
								SelectRulesInTheListHandler pSelectRulesInTheListHandler, System.Collections.ArrayList msgNames)
		{
			_View.SelectRulesInTheListParent = pSelectRulesInTheListHandler;
			// Rule-list syncing on AfterSelect is wired only here, so only a control set up for
			// mapping reports its selections to the rule list.
			tvStruct.AfterSelect += new TreeViewEventHandler(tvStruct_AfterSelect);
			_View.MsgNames = msgNames;
		}

		public void RegisterMe(vmMediator mediator, MessageViewType viewType)
		{
			_View = new vmMessageStructure(mediator, viewType, tvStruct);
			mediator.MessageStructureView = _View;
			// Dropping onto the tree is allowed only in the Mapper view.
			tvStruct.AllowDrop = viewType == MessageViewType.Mapper;
		}

		public void DoMyDragDrop(object data, DragDropEffects allowedEffects)
		{
			// DoDragDrop returns only once the drag operation ends, so the follow-up selection
			// runs after the drop.
			DoDragDrop(data, allowedEffects);
			if (tvStruct.SelectedNode.Tag != null)
			{
				tmrMain.Start();
			}
			else
			{
				_View.ResetSelection();
			}
		}

		public void StartNewMessage()
		{
			// Clearing the stored text means the next LoadMessage of the same text is not
			// short-circuited as "Same message".
			_View.CurrentMessageText = "";
			tvStruct.Nodes.Clear();
		}

		public void Reset(bool NotTree = false)
		{
			_View.CurrentMessageText = "";
			_View.Reset(NotTree);
		}

		#region Event handlers

		/// <summary>
		/// Clicks on field - by this we can select particilar field even name is equal in different paths
		/// </summary>
		private void tvStruct_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			_DoubleClicked = e.Node.Tag != null;
			if (e.Node.Tag != null)
			{
				tvStruct.SelectedNode = e.Node;
				tmrMain.Start();
			}
			else
			{
				_View.ResetSelection();
			}

		}

		#endregion

		private void tvStruct_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (!_View.FromExternalSelection && tvStruct.SelectedNode.Tag != null)
			{
				// A string tag yields null here through the as cast.
				_View.ParentSelectRulesInTheList(tvStruct.SelectedNode.Tag as MessageNodeInfo);
			}
			else if (_View.FromExternalSelection)
			{
				tmrMain.Start();
			}
			
			_DoubleClicked = false;
		}

		private void tmrMain_Tick(object sender, EventArgs e)
		{
			// Passes false when the selection came from outside, and the flag is cleared only
			// after this call.
			_View.selectInMessageTree(!_View.FromExternalSelection);
			tmrMain.Stop();
			_View.FromExternalSelection = false;
		}

		#region --- interface implementation

		public void AddRule(HL7MAPPING.MsgRule rule)
		{
			_View.AddRule(rule);
		}

		public void DeleteAllRulesByTable(HL7MAPPING.MsgRule rule, List<HL7MAPPING.MsgRule> AllRules)
		{
			_View.DeleteAllRulesByTable(rule, AllRules);
		}

		public void DeleteRule(HL7MAPPING.MsgRule rule)
		{
			_View.DeleteRule(rule);
		}

		public bool SameTypeSelected(string EvType)
		{
			return _View.SameTypeSelected(EvType);
		}

		#endregion
	}

}
