/*
 * Holds one row's displayed value, tag, check state, disabled flag and the internal selection flag
 * used by multi-select mode. CheckedListBox reads and writes these fields directly.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class CheckedListBoxItem
	{
		// Description :    コンストラクタ
		public CheckedListBoxItem(object value, CheckState state, bool disabled)
		{
			Value = value;
			CheckState = state;
			Disabled = disabled;
		}

		public CheckedListBoxItem(object value, System.Windows.Forms.CheckState state)
		{
			Value = value;
			CheckState = state;
		}

		public CheckedListBoxItem(object value)
		{
			Value = value;
			CheckState = CheckState.Unchecked;
		}

		public CheckedListBoxItem()
		{
		}

		public object Value;
		public object Tag;
		public CheckState CheckState;
		public bool Disabled;
		internal bool Selected;
	}
}
