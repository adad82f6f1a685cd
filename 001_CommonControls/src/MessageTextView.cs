using System;
using System.Windows.Forms;

namespace CommonControls
{
	/// <summary>
	/// Text pane of MessageView: a multiline text box. The work is done by vmMessageText, which
	/// RegisterMe creates and hands to the mediator as its text view.
	/// </summary>
	public class MessageTextView : UserControl
	{
		private vmMessageText _View = null;
		private System.Windows.Forms.TextBox txtMessage;

		public MessageTextView()
		{
			InitializeComponent();
		} //End of class constructor

		/// <summary>
		/// Text that is only whitespace counts as empty.
		/// </summary>
		public bool Empty
		{
			get { return txtMessage.Text.Trim() == ""; }
		}

		/// <summary>
		/// Must run before the other members, which all use _View.
		/// </summary>
		public void RegisterMe(vmMediator mediator, MessageViewType viewType)
		{
			_View = new vmMessageText(mediator, viewType, txtMessage);
			mediator.TextView = _View;
		} //End of 'RegisterMe' method

		public void Reset()
		{
			_View.StartNewMessage();
		}

		public void ResetSelection()
		{
			_View.ResetTextSelection();
		}

		/// <summary>
		/// Returns null when the text box has no text.
		/// </summary>
		public string GetMessageText()
		{
			return txtMessage.Text == "" ? null : txtMessage.Text;
		}

		public string[] GetAllMessagesText()
		{
			return _View.GetAllMessagesText();
		}

		public void PlaceTextToMessageBySegmentComponent(int SegNum, int ComNum, string Value)
		{
			_View.PlaceTextToMessageBySegmentComponent(SegNum, ComNum, Value);
		}

		public string GetSelectedMessageText(int SelIdx)
		{
			return _View.GetSelectedMessageText(SelIdx);
		}

		public string GetComponentText(int SegNum, int ComNum)
		{
			return _View.GetComponentText(SegNum, ComNum);
		}

		public void SetActiveControl()
		{
			this.ActiveControl = txtMessage;
		}

		/// <summary>
		/// A click or a key moves the caret; the field under it is then selected in the trees.
		/// </summary>
		private void txtMessage_Click(object sender, EventArgs e)
		{
			_View.HandleCursor();
		}

		private void txtMessage_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				return;
			}
			_View.HandleCursor();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtMessage
			// 
			this.txtMessage.BackColor = System.Drawing.Color.White;
			this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtMessage.HideSelection = false;
			this.txtMessage.Location = new System.Drawing.Point(0, 0);
			this.txtMessage.Margin = new System.Windows.Forms.Padding(0);
			this.txtMessage.MaxLength = 1000000;
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtMessage.Size = new System.Drawing.Size(419, 276);
			this.txtMessage.TabIndex = 0;
			this.txtMessage.WordWrap = false;
			this.txtMessage.Click += new System.EventHandler(this.txtMessage_Click);
			this.txtMessage.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtMessage_KeyUp);
			// 
			// MessageTextView
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.txtMessage);
			this.Name = "MessageTextView";
			this.Size = new System.Drawing.Size(419, 276);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	} //End of class 'MessageTextView'
} //End of namespace 'CommonControls'
