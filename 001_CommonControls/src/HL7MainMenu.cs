using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
	/// <summary>
	/// Main menu strip with the shared look: dark background and white items.
	/// </summary>
	public class HL7MainMenu : MenuStrip
	{
		public HL7MainMenu()
		{
			BackColor = Color.FromArgb(9, 40, 68);
			ForeColor = Color.White;
			Font = new Font("Arial", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			RenderMode = ToolStripRenderMode.System;
		} //End of 'HL7MainMenu' constructor
	} //End of class 'HL7MainMenu'
} //End of namespace 'CommonControls'
