/*
 * Drop-down list that draws its own items at a fixed 20-pixel height, taking each item's text and
 * in-use shading from an optional callback and its brushes from HL7UIDefinitions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
	public class HL7ComboBox:ComboBox
	{
		/// <summary>
		/// Returns the text to draw for the item at index and reports through out flags whether
		/// that item is in use and enabled.
		/// </summary>
		public delegate string GetItemValues(int index,out bool IsInUse, out bool IsEnabled);
		private GetItemValues _GetItemValuesHandler = null;
		public  GetItemValues GetItemValuesHandler
		{
			get { return (_GetItemValuesHandler); }
			set { _GetItemValuesHandler = value; }
		}


		private System.ComponentModel.IContainer components;

		public HL7ComboBox()
		{
			InitializeComponent();
		} //End of 'HL7ComboBox' constructor


		private void HL7ComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// A negative index means there is no item to draw, for example when the list is empty.
			if (e.Index < 0)
				return;

			// The highlight appears only on the focused item while the list is open, so the closed
			// box draws its item on the normal background.
			System.Boolean isSelected = (DroppedDown && (e.State & System.Windows.Forms.DrawItemState.Focus) == System.Windows.Forms.DrawItemState.Focus);
			System.Drawing.Rectangle rect = new Rectangle(0, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);

			string itemValue = this.Items[e.Index].ToString();
			bool bIsInUse = false;
			bool bIsEnabled = true;
			// With no handler, the item's own ToString text is drawn and the in-use flag stays
			// false, which gives a white background.
			if (_GetItemValuesHandler!= null)
				itemValue= _GetItemValuesHandler(e.Index, out bIsInUse, out bIsEnabled);

			System.Drawing.Brush BackBrush;
			if (isSelected==false)
				BackBrush = bIsInUse ? HL7UIDefinitions.InUseBrush : Brushes.White;
			else
				BackBrush=HL7UIDefinitions.FocusedBrush;

			e.Graphics.FillRectangle(BackBrush, rect);


			StringFormat gdiStringFormat=HL7UIDefinitions.GDIStringFormat;
			e.Graphics.DrawString(itemValue, this.Font, Brushes.Black, new RectangleF(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height),gdiStringFormat);
		} //End of method 'HL7ComboBox_DrawItem'


		private void HL7ComboBox_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			// With OwnerDrawVariable the height is asked for per item, and every item gets 20
			// pixels.
			e.ItemHeight = 20;			
		} //End of method 'HL7ComboBox_MeasureItem'


		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// HL7ComboBox
			// 
			DrawMode = DrawMode.OwnerDrawVariable;
			DropDownStyle = ComboBoxStyle.DropDownList;
			this.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.ForeColor = Color.White;
			this.Size = new Size(121, 21);
			DrawItem += HL7ComboBox_DrawItem;
			MeasureItem += HL7ComboBox_MeasureItem;
			this.ResumeLayout(false);
		}
		#endregion
	}//End of class 'HL7ComboBox'
}//End of namespace 'CommonControls'
