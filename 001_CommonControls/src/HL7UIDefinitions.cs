/*
 * Shared static brushes, colours and a string format that keep the custom controls consistent; the
 * fields are public and writable, so a change here reaches every control that reads them
 * afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
	public class HL7UIDefinitions
	{
		public static SolidBrush FormBackBrush = new SolidBrush(Color.FromArgb(236, 236, 236));

		/// <summary>
		/// These brushes paint the same values as InUseColor and SelectedColor; the combo box uses
		/// them for in-use and focused items.
		/// </summary>
		public static SolidBrush InUseBrush = new SolidBrush(Color.FromArgb(235, 241, 245));
		public static SolidBrush FocusedBrush = new SolidBrush(Color.FromArgb(213, 218, 223));
		public static StringFormat GDIStringFormat =
			new StringFormat(StringFormatFlags.NoWrap);

		public static Color ButtomEnabledBackColor = Color.FromArgb(212, 212, 212);
		public static Color FormBackColor = Color.FromArgb(236, 236, 236);
		public static Color SelectedColor = Color.FromArgb(213, 218, 223);
		public static Color InUseColor = Color.FromArgb(235, 241, 245);
		public static Color CaptionBackground = Color.FromArgb(80, 115, 142);
		public static Color AltBackground = Color.FromArgb(246, 246, 246);
		public static Color MessageValid = Color.FromArgb(73, 155, 49);
		public static Color MessageInvalid = Color.FromArgb(204, 47, 47);
		public static Color WarningBackground = Color.FromArgb(227, 30, 57);
		public static Color ChangedBackground = Color.FromArgb(214, 222, 255);
		public static Color ChangedMenuColor = Color.Yellow;

		public HL7UIDefinitions()
		{
		}//End of class constructor
	}//End of class 'HL7UIDefinitions'
}//End of namespace 'CommonControls'
