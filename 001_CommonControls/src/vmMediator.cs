/*
 * Coordinates three linked views of one message (a text view, a message-structure tree and an
 * event-type tree) together with the enclosing MessageView. Loading pushes the flavor path,
 * version and segment separator into each view before the text is parsed. The structure view's
 * result then decides whether the event tree is rebuilt and validity reported. A selection made in
 * any one view is relayed to the others through the ReceiveSelectionRequest methods, using the
 * numbers or paths the source view exposes. TextView is never null-checked, so it must be set
 * before any call.
 */
using System;
using HL7MAPPING;
using System.Collections.Generic;
using HL7Library;
using IHL7;

namespace CommonControls
{
    public class vmMediator
    {
		/// <summary>
		/// The enclosing view receives validity results, edit state and rule resets. It stays null
		/// after the parameterless constructor, and only LoadMessage checks it before use.
		/// </summary>
		private MessageView _EnvelopeView;
		public vmMediator(MessageView fromMessageView)
		{
			_EnvelopeView = fromMessageView;
		}

		public vmMediator()
		{

		}

		public bool IsVisible
		{
			get { return _EnvelopeView.Visible; }
		}
		public string CurrentEventType
		{
			// Reads through MessageStructureView, so that view must be set.
			get { return this.MessageStructureView.CurrentEventType; }
		}
		public vmMessageText TextView
		{ get; set; }
		public vmMessageStructure MessageStructureView
		{ get; set; }
		public vmEventTypeStructure EventTypeStructureView
		{ get; set; }

		public void InitDefinitions(string PathToFlavor, string MsgVersion, string SegmentSeparator)
		{
			// TextView is required here; the two structure views are optional and skipped when
			// null.
			TextView.InitDefinitions(PathToFlavor, MsgVersion, SegmentSeparator);
			if (MessageStructureView != null)
				MessageStructureView.InitDefinitions(PathToFlavor, MsgVersion, SegmentSeparator);
			if (EventTypeStructureView != null)
				EventTypeStructureView.InitDefinitions(PathToFlavor, MsgVersion, SegmentSeparator);
		}

		public void SetCurrentMsgVersion(string MsgVersion, string SegmentSeparator)
		{
			// Unlike InitDefinitions, this calls all three views with no null checks.
			TextView.SetCurrentMsgVersion(MsgVersion, SegmentSeparator);
			MessageStructureView.SetCurrentMsgVersion(MsgVersion, SegmentSeparator);
			EventTypeStructureView.SetCurrentMsgVersion(MsgVersion, SegmentSeparator);
		}
		
		public void ResetSelection()
		{
			TextView.ResetTextSelection();
		}
		public void ResetRules()
		{
			_EnvelopeView.ResetRules();
		}

		public void LoadMessage(string MessageText, string PathToFlavor, string MsgVersion, 
			string SegmentSeparator, bool ReloadStructure = true, bool FromSelection = false)
		{
			InitDefinitions(PathToFlavor, MsgVersion, SegmentSeparator);
			TextView.LoadMessage(MessageText);
			if (MessageStructureView != null)
			{
				// The structure view parses the text and returns a validity string. The exact text
				// "Same message" ends the load early, leaving the event tree and the shown
				// validity unchanged.
				string MsgValidity = MessageStructureView.LoadMessage(MessageText);
				if(MsgValidity == "Same message")
					return;

				// The event tree is rebuilt from the parsed event types only when a rebuild is
				// requested and the tree is not independent.
				if (ReloadStructure && EventTypeStructureView != null && EventTypeStructureView.IsIndependent == false)
					EventTypeStructureView.LoadEventStructure(MessageStructureView.EventTypes);
				// The first parsed event type is proposed as the selection, or an empty string
				// when none was found.
				string selectedEvent = MessageStructureView.EventTypes.Count> 0 ? MessageStructureView.EventTypes[0]:"";

				if (_EnvelopeView != null)
					_EnvelopeView.ShowMessageValidity(MsgValidity, selectedEvent, FromSelection);
			}
		}

		/// <summary>
		/// This method loads the event-structure tree for the given event type.
		/// </summary>
		public bool LoadEventType(string EventType)
		{
			List<string> evTypes = new List<string>();
			evTypes.Add(EventType);

			// Wraps the single type in a one-item list because the event view loads from a list,
			// and returns its success flag as is.
			return EventTypeStructureView.LoadEventStructure(evTypes);
		}

		/// <summary>
		/// This method loads the message-structure tree with the current message.
		/// </summary>
		public void LoadTree()
		{
			// Reparses whatever the text view currently holds and always rebuilds the event tree,
			// reporting validity with no selected event. Unlike LoadMessage, it has no early
			// return for an unchanged message.
			string MsgValidity = MessageStructureView.LoadMessage(TextView.CurrentText);
			EventTypeStructureView.LoadEventStructure(MessageStructureView.EventTypes);
			_EnvelopeView.ShowMessageValidity(MsgValidity, "", false);
		}       
		public void SelectRulesInTheList(MsgRule rule)
		{
			MessageStructureView.SelectRulesInTheList(rule);
			EventTypeStructureView.SelectRulesInTheList(rule);
		}
		/// <summary>
		/// This method is called when the text box does the selection on its own,
		/// so the structure views synchronize with its selection.
		/// </summary>
		public void ReceiveSelectionRequestFromTextView()
		{
			// The message tree selects first, so its SelectedEventStructurePath already reflects
			// the new text selection when the event tree reads it.
			if (MessageStructureView != null)
				MessageStructureView.SelectByNumbers(TextView.SelectedSegmentNumber, TextView.SelectedComponentNumber);
			if (EventTypeStructureView != null)
				EventTypeStructureView.SelectByPath(MessageStructureView.SelectedEventStructurePath);
		}
		/// <summary>
		/// This method is called when a node on the message-structure view is clicked.
		/// </summary>
		public void ReceiveSelectionRequestFromMessageStructureView(SelectionType type, bool UpdateInEventTree)
		{
			if (UpdateInEventTree)
				EventTypeStructureView.SelectByPath(MessageStructureView.SelectedEventStructurePath);
			switch (type)
			{
				case SelectionType.FieldSeparator:
					TextView.SelectFieldSeparator();
					break;
				case SelectionType.Field:
					TextView.FindComponentInTextBox(MessageStructureView.SelectedSegmentNumber,
						MessageStructureView.SelectedComponentNumber);
					break;
				case SelectionType.Segment:
					// A segment selection carries one number as text, so "4" becomes segment 4.
					TextView.FindSegmentInTextBox(Convert.ToInt32(MessageStructureView.SelectedSegmentsInAlias));
					break;
				case SelectionType.EntireMessage:
				case SelectionType.Alias:
					// Alias and whole-message selections carry a comma list; for example, "1,2,5"
					// becomes "1", "2" and "5" for the text view.
					string[] sss = MessageStructureView.SelectedSegmentsInAlias.Split(',');
					TextView.FindAliasInTextBox(sss);
					break;
				default: break;
			}
		}
		/// <summary>
		/// This method is called when an event type is clicked in the EventTypeStructureView,
		/// and it tells the Message View to select coordinated nodes in itself.
		/// </summary>
		public void ReceiveSelectionRequestFromEventTypeStructureView()
		{
			MessageStructureView.SelectByPath(EventTypeStructureView.SelectedEventStructurePath);
		}

		public void SetEdited(bool IsEdited)
		{
			_EnvelopeView.Edited = IsEdited;
		}

		public void SetMessageText(string NewText)
		{
			TextView.SetMessageText(NewText);
		}

		public void StartNewMessage()
		{
			TextView.StartNewMessage();
			// Both trees are reset with false after the text view starts a new message.
			MessageStructureView.Reset(false);
			EventTypeStructureView.Reset(false);
		}
    }
}
