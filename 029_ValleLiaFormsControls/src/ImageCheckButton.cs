/*
 * Adds a checked state that each click toggles, and a second set of images used while checked,
 * falling back to the base images where one is missing.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 画像だけで描くチェックボタン。クリックでチェックが切り替わり、チェックの有無で別の画像を使います。
	/// </summary>
	[DefaultEvent("CheckChanged")]
	public class ImageCheckButton : ImageButton
	{
		private bool isChecked;
		private Image imageDown;

		/// <summary>
		/// チェックが切り替わった時に発生します。
		/// </summary>
		public event EventHandler CheckChanged;

		/// <summary>
		/// チェックされているかどうか。
		/// </summary>
		[DefaultValue(false)]
		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value) return;
				isChecked = value;
				Invalidate();
				CheckChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// チェックされていない時に押された画像。
		/// </summary>
		[DefaultValue(null)]
		public Image ImageDown
		{
			get { return imageDown; }
			set { imageDown = value; Invalidate(); }
		}

		[DefaultValue(null)]
		public Image ImageCheckUp { get; set; }

		[DefaultValue(null)]
		public Image ImageCheckHover { get; set; }

		[DefaultValue(null)]
		public Image ImageCheckDown { get; set; }

		protected override Image GetImage(out Rectangle bounds)
		{
			bounds = ClientRectangle;
			// While pressed, a missing down image for the current state leaves the choice to the
			// base, which may then use ImageDowns and their area.
			if (pressedIndex >= 0) return (isChecked ? ImageCheckDown : imageDown) ?? base.GetImage(out bounds);
			if (!isChecked) return base.GetImage(out bounds);
			Image hover = ImageCheckHover;
			// Hover is taken from the cursor position here, since the base hover flag is private.
			return hover != null && ClientRectangle.Contains(PointToClient(MousePosition)) ? hover : ImageCheckUp;
		}

		protected override void OnButtonClick(EventArgs e)
		{
			// Toggling first means CheckChanged fires before ButtonClick.
			Checked = !Checked;
			base.OnButtonClick(e);
		}
	}
}
