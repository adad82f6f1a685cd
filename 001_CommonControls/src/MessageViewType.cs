using System.Windows.Forms;
using HL7MAPPING;
using HL7Library;
using HL7MSG;
using IHL7;

namespace CommonControls
{
    #region "public enums"

    /// <summary>
    /// Editor lets the user edit the text. Mapper makes the text box read-only and enables dragging
    /// from the tree. Sender and XML are other names of Editor.
    /// </summary>
    public enum MessageViewType
    {
        Mapper = 1,
        Editor = 0,
        Sender = Editor,
        XML = Editor
    }

    #endregion //"public enums"
}
