/*
 * Provides a combo box whose fixed list of mark names, such as Arrow or Wave, is drawn as symbols
 * by ControlPaint.DrawOmitMarkItem, with Reverse passed through to the drawing.
 * SelectedOmitMarkName converts between a name and SelectedIndex. A companion designer hides the
 * inherited ValueBox properties and events that this box sets itself or doesn't use.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ValleLia.Forms.Controls
{

	/// <summary>
	/// 省略符コンボボックスのデザイナ
	/// </summary>
	public class OmitMarkComboBoxDesigner : ValueBoxDesigner
	{
		/// <summary>
		/// フィルタリング事後処理。
		/// </summary>
		/// <param name="properties">プロパティを含んでいる IDictionary。</param>
		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);
			// Removing these names from the dictionary hides them from the designer's property
			// grid; base filtering runs first, so these removals apply to its result.
			properties.Remove("SelectedOmitMarkName");
			properties.Remove("LabelText");
			properties.Remove("HeadlineWidth");
			properties.Remove("EmptyText");
			properties.Remove("SubTexts");
			properties.Remove("DropDownStyle");
			properties.Remove("AutoUpdateDropDownWidth");
			properties.Remove("FormattingEnabled");
			properties.Remove("Style");
			properties.Remove("TextAlign");
			properties.Remove("Value");
			properties.Remove("Text");
			properties.Remove("ValueType");
			properties.Remove("FormatString");
			properties.Remove("EmptyValueDispleyText");
			properties.Remove("EmptyValueDispleyGrayText");
			properties.Remove("SelectedIndex");
			properties.Remove("OwnerDropDown");
			properties.Remove("Items");
			properties.Remove("DispleyTexts");
			properties.Remove("SuffixTexts");
			properties.Remove("ItemHeight");
			properties.Remove("OwnerDrawItem");

		}

		/// <summary>
		/// フィルタリング事後処理。
		/// </summary>
		/// <param name="events">イベントを含んでいる IDictionary。</param>
		protected override void PostFilterEvents(IDictionary events)
		{
			base.PostFilterEvents(events);
			// Hides these inherited events from the designer in the same way, after the base
			// filtering.
			events.Remove("ValueChanged");
			events.Remove("DropDown");
			events.Remove("DropDownClosed");
			events.Remove("NextItem");
			events.Remove("PrevItem");
			events.Remove("MeasureItem");
			events.Remove("DrawItem");
			events.Remove("CalculateOpening");
			events.Remove("CalculateClosed");
			events.Remove("TextChanged");
		}

	}

	/// <summary>
	/// 省略符コンボボックス。
	/// </summary>
	[Designer(typeof(OmitMarkComboBoxDesigner))]
	public class OmitMarkComboBox : ValueBox
	{

		private System.ComponentModel.Container components = null;

		private bool reverse;

		//コンストラクタ
		public OmitMarkComboBox()
		{
			// The list is filled here, so Items holds the ten names from construction on; a
			// failing step disposes the control before rethrowing.
			try
			{
				this.BoxOnly = true;
				this.Style = ValueBoxStyle.ListComboBox;
				this.Size = new System.Drawing.Size(120, 20);
				this.Items.AddRange(new object[] {
					"Arrow",
					"Triangle",
					"FillTriangle",
					"HalfArrow",
					"ReverseHalfArrow",
					"HalfTriangle",
					"ReverseHalfTriangle",
					"Wave",
					"FillCircle",
					"Nothing"});
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 破棄
		/// </summary>
		/// <param name="dispose"></param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool dispose)
		{
			// Owned components are released only on explicit disposal; the finally block makes
			// sure the base control is still disposed if that step throws.
			if (dispose)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// 記号表示の反転を取得または設定。
		/// </summary>
		[Category("common"),
		DefaultValue(false),
		Browsable(true),
		Description("記号表示の反転を設定します")]
		public bool Reverse
		{
			get { return this.reverse; }
			set { this.reverse = value; }
		}

		/// <summary>
		/// 省略記号アイテムのテキスト。
		/// </summary>
		public string SelectedOmitMarkName
		{
			get
			{
				// An index outside the list, including -1 for no selection, gives an empty string.
				int index = this.SelectedIndex;
				if (index >= 0 && index < this.Items.Count)
				{
					return this.Items[index].ToString();
				}
				return string.Empty;
			}
			set
			{
				// Matches by ToString text and takes the first hit; a name not in the list sets
				// SelectedIndex to -1.
				int index = -1;
				for (int i = 0; i < this.Items.Count; i++)
				{
					if (this.Items[i].ToString() == value)
					{
						index = i;
						break;
					}
				}
				this.SelectedIndex = index;
			}
		}

		//測定
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			// Every listed item is measured with ItemWidth 0.
			if (e.Index >= 0 && e.Index < this.Items.Count)
			{
 				e.ItemWidth = 0;
			}
		}

		//描画
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Out-of-range indices, such as -1 when nothing is selected, get only the background.
			if (e.Index >= 0 && e.Index < this.Items.Count)
			{
				// テキスト取得
				string text = this.Items[e.Index].ToString();

				// 色などの初期化
				Color backColor = e.BackColor;
				Color foreColor = e.ForeColor;
				Rectangle rect = e.Bounds;

				// 描画
				ControlPaint.DrawOmitMarkItem(e.Graphics, text, this.Reverse, (int)e.Font.Height, rect, foreColor, backColor);
			}
			else
			{
				// 背景を描画
				e.DrawBackground();
			}

			// The focus rectangle is drawn when the state has the ComboBoxEdit flag, that is, for
			// the box's edit portion.
			if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
			{
				// フォーカスを描画
				e.DrawFocusRectangle();
			}
		}
	}
}
