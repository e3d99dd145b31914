/*
 * Two-part height input: a picker with three fixed alignment entries and a height box whose text
 * holds either a number, a formula or the ConnectHeightText marker. SetItems rebuilds the height
 * drop-down whenever the history or UseConnectHeight changes, so the marker is listed only while
 * it can be chosen. ConnectHeight and RouteHeight both read the height text, and the marker takes
 * priority and yields 0. Picker changes raise VerticalAlignmentChanged, and height changes raise
 * the control's own TextChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ValleLia.Math;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 経路の高さを入力するコンボボックス。高さの基準(上端、中心、下端)を選ぶボックスと、
	/// 高さの履歴と「接続高さ」から選べる高さのボックスを並べます。高さは計算式でも入力できます。
	/// </summary>
	[Designer(typeof(HeightComboBoxDesigner))]
	public class HeightComboBox : UserControl
	{
		/// <summary>
		/// 接続先の高さに合わせる項目の文字列。
		/// </summary>
		public const string ConnectHeightText = "接続高さ";

		/// <summary>
		/// 覚えておく履歴の数。
		/// </summary>
		private const int MaxHistories = 10;

		private readonly ComboBox alignmentBox;
		private readonly ComboBox heightBox;
		private readonly List<double> histories = new List<double>();
		private bool useConnectHeight;

		public HeightComboBox()
		{
			alignmentBox = new ComboBox { BoxOnly = true, Style = ValueBoxStyle.ListComboBox };
			alignmentBox.Items.AddRange(new object[] { "上端", "中心", "下端" });
			// Index 1 matches the DefaultValue(1) declared on VerticalAlignment.
			alignmentBox.SelectedIndex = 1;
			heightBox = new ComboBox { BoxOnly = true, Style = ValueBoxStyle.ComboBox };
			// Widths of 50 and 80 with a 2-pixel gap make up the 132 overall width; the anchors
			// let only the height box stretch when the control is resized.
			alignmentBox.SetBounds(0, 0, 50, 22);
			heightBox.SetBounds(52, 0, 80, 22);
			heightBox.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			Controls.Add(alignmentBox);
			Controls.Add(heightBox);
			Size = new Size(132, 22);
			alignmentBox.SelectedIndexChanged += (sender, e) => VerticalAlignmentChanged?.Invoke(this, EventArgs.Empty);
			// Height edits surface as this control's TextChanged, with this control as the sender.
			heightBox.ValueChanged += (sender, e) => OnTextChanged(EventArgs.Empty);
			SetItems();
		}

		/// <summary>
		/// 高さの基準が変わった時に発生します。
		/// </summary>
		public event EventHandler VerticalAlignmentChanged;

		/// <summary>
		/// 高さの基準。0 が上端、1 が中心、2 が下端です。
		/// </summary>
		[DefaultValue(1)]
		public int VerticalAlignment
		{
			get { return alignmentBox.SelectedIndex; }
			set { alignmentBox.SelectedIndex = value; }
		}

		/// <summary>
		/// 「接続高さ」を選べるかどうか。
		/// </summary>
		[DefaultValue(false)]
		public bool UseConnectHeight
		{
			get { return useConnectHeight; }
			set
			{
				useConnectHeight = value;
				if (!value && ConnectHeight) heightBox.Value = "0";
				SetItems();
			}
		}

		/// <summary>
		/// 「接続高さ」が選ばれているかどうか。選べない時は常に false です。
		/// </summary>
		[Browsable(false)]
		public bool ConnectHeight
		{
			get { return useConnectHeight && heightBox.Value == ConnectHeightText; }
			set
			{
				// Asking for the marker while it cannot be chosen changes nothing.
				if (value && useConnectHeight) heightBox.Value = ConnectHeightText;
				else if (!value && ConnectHeight) heightBox.Value = "0";
			}
		}

		/// <summary>
		/// 経路の高さ。計算式なら計算した値、「接続高さ」なら 0 です。設定すると「接続高さ」は外れます。
		/// </summary>
		[Browsable(false)]
		public double RouteHeight
		{
			get { return ConnectHeight ? 0.0 : StringConvert.Calculate(heightBox.Value); }
			// The invariant culture writes a point as the decimal separator, the same form
			// SetItems uses for the history entries.
			set { heightBox.Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// 経路の高さとして入力された文字列。計算式の場合もあります。
		/// </summary>
		[Browsable(false)]
		public string RouteHeightText
		{
			get { return heightBox.Value; }
			set { heightBox.Value = value; }
		}

		/// <summary>
		/// 高さの履歴を古い順に返します。
		/// </summary>
		public double[] GetHistories()
		{
			return histories.ToArray();
		}

		/// <summary>
		/// 高さの履歴を古い順の配列で置き換えます。多すぎる時は古いものを捨てます。
		/// </summary>
		public void SetHistories(double[] heights)
		{
			histories.Clear();
			// Going through AddHistory merges duplicates and applies the cap, so [100, 200, 100]
			// becomes [200, 100]; the drop-down is rebuilt once per height.
			foreach (double height in heights) AddHistory(height);
		}

		/// <summary>
		/// 高さを一番新しい履歴にします。同じ高さがあればそれを動かし、多すぎる時は一番古いものを捨てます。
		/// </summary>
		public void AddHistory(double height)
		{
			// Remove deletes the first equal value; every insertion passes through here, so there
			// is at most one and the list keeps no duplicates.
			histories.Remove(height);
			histories.Add(height);
			if (histories.Count > MaxHistories) histories.RemoveRange(0, histories.Count - MaxHistories);
			SetItems();
		}

		/// <summary>
		/// ドロップダウンの項目は「接続高さ」(選べる時)と、高い順の履歴です。
		/// </summary>
		private void SetItems()
		{
			heightBox.Items.Clear();
			if (useConnectHeight) heightBox.Items.Add(ConnectHeightText);
			List<double> sorted = new List<double>(histories);
			sorted.Sort();
			sorted.Reverse();
			foreach (double height in sorted) heightBox.Items.Add(height.ToString(CultureInfo.InvariantCulture));
		}
	}
}
