/*
 * A combo-box-style control that holds one RGB value as a uint, paints it in its box, and opens a
 * palette drop-down form to change it. Each drop-down creates a new palette form and seeds it from
 * this control's settings. The form reports the pick through its Selected event, which feeds the
 * SelectedColor setter; that setter repaints and raises SelectedColorChanged. An empty state,
 * separate from any color, paints only the background, and a selected value of 0 is painted with
 * ZeroColor and ZeroColorText.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;


namespace ValleLia.Forms.Controls
{
	/// <summary> RGB値を選択するのに適したコンボボックスです。</summary>
	
	[Designer(typeof(RGBColorComboBoxDesigner))]
	public class RGBColorComboBox : ValueBox
	{

		private bool enabledZeroColor;
		private uint zeroColor;
		private string zeroText;
		private string recentKey;
		/// <summary>
		/// True while nothing is selected; when painting and when seeding the palette it takes
		/// precedence over selectedColor.
		/// </summary>
		private bool selectedEmpty;
		private uint selectedColor;

		#region "イベント"

		[Category("2.値")]
		[Browsable(true)]
		[Description("選択されている色が変更された場合に発生します。")]
		public event EventHandler SelectedColorChanged;

		#endregion

		public RGBColorComboBox()
			: base()
		{
			try
			{

				BoxOnly = true;

				this.Style = ValueBoxStyle.ListComboBox;

				this.Size = new Size(120, 20);

				this.enabledZeroColor = true;
				this.zeroText = "色なし";
				
				this.recentKey = "";

			}
			catch
			{
				// Disposes the partly built control before rethrowing the constructor's exception.
				this.Dispose(true);
				throw;
			}
		}

		#region "プロパティ"

		[Category("4.値")]
		[Browsable(true)]
		[Description("ゼロ色を表示。")]
		[DefaultValue(true)]
		public bool EnabledZeroColor
		{
			get { return enabledZeroColor; }
			set { enabledZeroColor = value; }
		}

		[Category("4.値")]
		[Browsable(true)]
		[Description("ゼロ色の文字列")]
		[DefaultValue("色なし"), Localizable(true)]
		public string ZeroColorText
		{
			get { return zeroText; }
			set { zeroText = value; }
		}

		[Category("4.値")]
		[Browsable(true)]
		[Description("ゼロ色の色")]
		[DefaultValue(0)]
		public uint ZeroColor
		{
			get { return zeroColor; }
			set { zeroColor = value; }
		}

		[Category("4.値")]
		[Browsable(true)]
		[Description("最近使った色のキー")]
		[DefaultValue("")]
		public string RecentKey
		{
			get { return recentKey; }
			set { recentKey = value; }
		}

		[Category("4.値")]
		[Browsable(true)]
		[Description("選択されている色")]
		public uint SelectedColor
		{
			get { return selectedColor; }
			set
			{
				// Leaving the empty state counts as a change even when the value equals the stored
				// one, so picking the same color after SelectedEmpty was set still repaints and
				// raises the event.
				if (selectedEmpty || selectedColor != value)
				{

					this.selectedEmpty = false;

					this.selectedColor = value;

					this.Invalidate();

					OnSelectedColorChanged(EventArgs.Empty);
				}
			}
		}

		[Category("4.値")]
		[Browsable(true)]
		[Description("未選択状態にします。")]
		[DefaultValue(false)]
		public bool SelectedEmpty
		{
			get { return selectedEmpty; }
			set
			{

				// Unlike SelectedColor, setting this raises no SelectedColorChanged, and
				// selectedColor keeps its old value underneath.
				this.selectedEmpty = value;

				this.Invalidate();
			}
		}

		[Category("2.スタイル")]
		[Browsable(true)]
		[Description("Boxのみスタイルに取得または設定します。")]
		[DefaultValue(true)]
		public new bool BoxOnly
		{
			get
			{
				return base.BoxOnly;
			}
			set
			{
				base.BoxOnly = value;
			}
		}

		#endregion

		#region "オーバーライドされたメソッド"

		protected override void OnDropDown(EventArgs e)
		{

			DropDownFormRGBColorPalette f = new DropDownFormRGBColorPalette();
			
			f.RecentKey = this.recentKey;
			
			// While empty, the palette's SelectedColor is left at whatever the new form starts
			// with.
			if (!this.selectedEmpty)
			{
				f.SelectedColor = this.selectedColor;
			}
			
			f.EnabledZeroColor = this.enabledZeroColor;
			
			f.ZeroColor = zeroColor;
			
			f.ZeroColorText = this.zeroText;

			Rectangle boundsControl;

			// The palette receives this control's client area in screen coordinates so it can
			// place itself next to the box.
			boundsControl = RectangleToScreen(ClientRectangle);

			f.CalcBounds(boundsControl);

			f.Selected += new DropDownFormRGBColorPaletteSelectedEventHandler(DropDownRGBColorPalette_Selected);

			f.Show(this);

		}

		/// <summary>
		/// Overridden with empty bodies, so these base hooks do nothing for this control.
		/// </summary>
		protected override void OnNextItem(EventArgs e)
		{

		}
		protected override void OnPrevItem(EventArgs e)
		{

		}
		protected override void OnDrawItem(DrawItemEventArgs e)
		{

			if (this.selectedEmpty)
			{

				ControlPaint.FillRectangle(e.Graphics, e.Bounds, e.BackColor);

			}
			else
			{
				// Zero is the zero color: a selectedColor of 0 draws the ZeroColor swatch labelled
				// with zeroText rather than a plain color item.
				if (this.selectedColor != 0)
				{

					ControlPaint.DrawRGBColorItem(e.Graphics, this.selectedColor, e.Font, e.Bounds, e.ForeColor, e.BackColor);

				}
				else
				{

					ControlPaint.DrawRGBColorItem(e.Graphics, this.zeroColor, this.zeroText, e.Font, e.Bounds, e.ForeColor, e.BackColor);

				}
			}

			if ((e.State & DrawItemState.Focus) != 0)
			{
				e.DrawFocusRectangle();
			}
		}


		#endregion

		#region "イベントレイズメソッド"

		protected virtual void OnSelectedColorChanged(EventArgs e)
		{
			if (SelectedColorChanged != null)
			{
				SelectedColorChanged(this, e);
			}
		}

		#endregion

		#region "その他のメソッド"

		void DropDownRGBColorPalette_Selected(uint color)
		{

			this.SelectedColor = color;

		}

		#endregion


	}
}
