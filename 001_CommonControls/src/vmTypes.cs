/*
 * Declares a drag-and-drop callback contract plus enums for selection kind and selection source.
 */
using System;
using System.Windows.Forms;

namespace CommonControls
{
	public interface IDragDrop
	{
		void DoMyDragDrop(Object data, DragDropEffects allowedEffects);
	}

	public enum SelectionType { EntireMessage, Alias, Segment, Field, FieldSeparator }
	public enum SelectionSource { Structure = 1, DB = 2, Rules = 3, DBRight = 4 };

}
