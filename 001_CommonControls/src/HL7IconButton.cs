using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
	/// <summary>
	/// Flat button with the shared look. It keeps the BackColor it is given, which callers may read
	/// back as a state (for example an unsaved change).
	/// </summary>
	public class HL7IconButton : Button
	{
		public HL7IconButton()
		{
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderSize = 0;
			BackColor = HL7UIDefinitions.ButtomEnabledBackColor;
			Cursor = Cursors.Hand;
			Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
		} //End of 'HL7IconButton' constructor
	} //End of class 'HL7IconButton'
} //End of namespace 'CommonControls'
