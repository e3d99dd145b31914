/*
 * Turns the flat button into a radio button. A click sets Checked, and the check-change handler
 * then clears Checked on every other FlatRadioButton under the same parent before raising
 * CheckedChanged. It also maps FlatStyle and a left-alignment flag onto the base button's own
 * settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// フラットボタンのラジオボタン。クリックするとチェックされ、同じ親の他のラジオボタンのチェックが外れます。
	/// </summary>
	[Designer(typeof(FlatButtonDesigner))]
	[DefaultEvent("CheckedChanged")]
	public class FlatRadioButton : FlatButton
	{
		/// <summary>
		/// チェックの状態が変わった時に発生します。
		/// </summary>
		public event EventHandler CheckedChanged;

		/// <summary>
		/// ボタンのテキスト。ButtonText と同じです。
		/// </summary>
		public override string Text
		{
			get { return ButtonText; }
			// The value goes to both the Control text and ButtonText, but reading returns only
			// ButtonText.
			set { base.Text = value; ButtonText = value; }
		}

		/// <summary>
		/// Flat の時だけ平らな外観にします。
		/// </summary>
		[DefaultValue(FlatStyle.Flat)]
		public new FlatStyle FlatStyle
		{
			// The base setting is a plain flag, so any style other than Flat reads back as
			// Standard.
			get { return base.FlatStyle ? FlatStyle.Flat : FlatStyle.Standard; }
			set { base.FlatStyle = value == FlatStyle.Flat; }
		}

		/// <summary>
		/// テキストを左に寄せるかどうか。
		/// </summary>
		[DefaultValue(false)]
		public bool TextAlignmentedLeft
		{
			get { return TextHorizontalAlignment == TextAlignment.Near; }
			set { TextHorizontalAlignment = value ? TextAlignment.Near : TextAlignment.Auto; }
		}

		protected override void OnButtonClick(EventArgs e)
		{
			// Checked is set before the click is passed on, so ButtonClick handlers see the new
			// state.
			Checked = true;
			base.OnButtonClick(e);
		}

		protected override void OnCheckedChange(EventArgs e)
		{
			if (Checked && Parent != null)
			{
				// Only FlatRadioButton children of the same parent are unchecked, so buttons in
				// different containers form separate groups.
				foreach (Control control in Parent.Controls)
				{
					FlatRadioButton other = control as FlatRadioButton;
					if (other != null && other != this) other.Checked = false;
				}
			}
			base.OnCheckedChange(e);
			CheckedChanged?.Invoke(this, e);
		}
	}
}
