/*
 * Extends the second context panel with an optional top row for pipe routes: a destination list, a
 * plan-mode bend-shape button and a refrigerant pipe size button. The constructor adds the row
 * only when at least one of these applies. It pushes the base controls down one row, then places
 * the buttons from the right edge leftwards so the list takes whatever width is left. Each
 * control's own event is re-raised as a panel event with this panel as sender, and
 * SelectedDestinationValue and GetFlatButtonPath let the command read the current choices.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 配管（配管、圧縮空気、ケーブル配管）作図のコンテキストパネルです。
	/// PipingCreateContextPanel2 のパネルに、送り先（帳票送信先）の選択と冷媒サイズの設定ボタンの行を上に加えます。
	/// </summary>
	public class PipingCreateContextPanel1 : PipingCreateContextPanel2
	{
		/// <summary>選択値の区切り：送り先名|パス|形状タイプ|高さ（PipingCreate.ChangeDestinationFromContext が読みます）</summary>
		private const char ValueSeparator = '|';

		/// <summary>
		/// Null unless destinations were given, which is why SelectedDestinationValue tests it
		/// first.
		/// </summary>
		private ComboBox destinationComboBox;

		/// <summary>
		/// Created only when the panel's parts subset is a refrigerant pipe.
		/// </summary>
		private FlatButton refrigerantPipeSizeButton;

		/// <summary>平面図で配管の曲がり（エルボまたはキャップ）を選ぶ形状ボタンです。</summary>
		private FlatButton typeFlatButton;

		/// <summary>形状ボタンの形状のパスです。</summary>
		private string flatButtonPath = string.Empty;

		/// <summary>平面図の形状ボタン（SetFlatButton）がクリックされたとき</summary>
		public event EventHandler ButtonClicked;

		/// <summary>送り先の選択候補が変わったとき</summary>
		public event EventHandler DestinationHilightChanged;

		/// <summary>送り先が確定したとき</summary>
		public event EventHandler DestinationSelectedChanged;

		/// <summary>冷媒サイズの設定ボタンがクリックされたとき</summary>
		public event EventHandler RefrigerantPipeSizeflatButtonClick;

		/// <summary>
		/// The base panel is always built with timing false.
		/// </summary>
		public PipingCreateContextPanel1(PipingCreatePanel panel, PipingCreateSettingPanel settingPanel, PipingCreateConditionPanel conditionPanel, PipingCreateUpDnPanel updnPanel, PipingCreateAngleSettingPanel angleSettingPanel, PipingCreateInsulationAndFlowPanel insulationAndFlowPanel, LayerPanel layerPanel, DestinationSettings destination, int pipeKind)
			: base(panel, settingPanel, conditionPanel, updnPanel, angleSettingPanel, insulationAndFlowPanel, layerPanel, false, pipeKind)
		{
			// Any one of the three conditions adds the row; with none of them, the panel stays
			// exactly as the base class built it.
			bool hasDestination = destination != null && destination.Count > 0;
			var subSet = panel != null ? panel.PartsSubSet : null;
			bool isRefrigerant = subSet != null && subSet.IsRefrigerantPipe();
			bool planMode = ValleLia.Application.PlanMode;
			if (!hasDestination && !isRefrigerant && !planMode)
			{
				return;
			}

			int margin = ValleLia.Application.DpiHelper.ToDevice(3);
			int rowHeight = ValleLia.Application.DpiHelper.ToDevice(24);
			// Controls already present move down one row before the new ones are added, so the new
			// row sits above them at the top.
			foreach (Control control in this.Controls)
			{
				control.Top += rowHeight;
			}
			this.Height += rowHeight;

			// Buttons are laid out leftwards from here. With margin 3, row height 24 and width
			// 300, right is 297, the refrigerant button is 21 wide at 276 and right becomes 273,
			// the type button sits at 252 and right becomes 249, and the list gets a width of 243.
			int right = this.Width - margin;
			if (isRefrigerant)
			{
				this.refrigerantPipeSizeButton = new FlatButton();
				this.refrigerantPipeSizeButton.FlatStyle = false;
				this.refrigerantPipeSizeButton.Size = new Size(rowHeight - margin, rowHeight - margin);
				this.refrigerantPipeSizeButton.Location = new Point(right - this.refrigerantPipeSizeButton.Width, margin);
				this.refrigerantPipeSizeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				this.refrigerantPipeSizeButton.ButtonImageKey = "RefrigerantPipeSize";
				this.refrigerantPipeSizeButton.ButtonClick += this.RefrigerantPipeSizeButton_ButtonClick;
				ValleLia.Application.ToolTip.Set(this.refrigerantPipeSizeButton, "冷媒サイズの設定", "冷媒サイズの追加、変更及び表示方法の設定を行います。", 2);
				this.Controls.Add(this.refrigerantPipeSizeButton);
				right = this.refrigerantPipeSizeButton.Left - margin;
			}

			if (planMode)
			{
				this.typeFlatButton = new FlatButton();
				this.typeFlatButton.FlatStyle = false;
				this.typeFlatButton.Size = new Size(rowHeight - margin, rowHeight - margin);
				this.typeFlatButton.Location = new Point(right - this.typeFlatButton.Width, margin);
				this.typeFlatButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				this.typeFlatButton.Visible = false;
				this.typeFlatButton.ButtonClick += this.TypeFlatButton_ButtonClick;
				this.Controls.Add(this.typeFlatButton);
				right = this.typeFlatButton.Left - margin;
			}

			if (hasDestination)
			{
				this.destinationComboBox = new ComboBox();
				this.destinationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				this.destinationComboBox.Location = new Point(margin, margin);
				// Math.Max keeps the list at least one row height wide when the buttons take
				// nearly all the room.
				this.destinationComboBox.Width = System.Math.Max(rowHeight, right - margin * 2);
				this.destinationComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				// 先頭は送り先なし
				this.destinationComboBox.Items.Add(new DestinationItem("", ""));
				// Each entry displays only its destination name. Its value joins name, path, shape
				// type and height with '|', and the height is written in invariant culture so the
				// decimal point never depends on the user's locale; a height of 2.5 ends the value
				// in "|2.5".
				foreach (DestinationData data in destination.GetPathList())
				{
					string value = string.Join(ValueSeparator.ToString(), data.Destination, data.Path, data.ShapeType, data.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
					this.destinationComboBox.Items.Add(new DestinationItem(data.Destination, value));
				}
				// The index is set before the handlers are attached, so building the list raises
				// no event.
				this.destinationComboBox.SelectedIndex = 0;
				this.destinationComboBox.SelectedIndexChanged += this.DestinationComboBox_SelectedIndexChanged;
				// In WinForms, SelectionChangeCommitted fires only when the user picks an item,
				// while SelectedIndexChanged also fires when code changes the index, which is why
				// there are two separate panel events.
				this.destinationComboBox.SelectionChangeCommitted += this.DestinationComboBox_SelectionChangeCommitted;
				this.Controls.Add(this.destinationComboBox);
			}
		}

		/// <summary>
		/// 選択中の送り先の値（送り先名|パス|形状タイプ|高さ）です。送り先がないときは空文字です。
		/// </summary>
		public string SelectedDestinationValue
		{
			get
			{
				var item = (this.destinationComboBox != null) ? this.destinationComboBox.SelectedItem as DestinationItem : null;
				return (item != null) ? item.Value : string.Empty;
			}
		}

		/// <summary>
		/// 平面図の形状ボタンを設定します（平面図の配管で、エルボの代わりに曲がりの形状を1つのボタンで選びます）。
		/// </summary>
		/// <param name="isCap">曲がりをキャップで作る</param>
		/// <param name="imageKey">ボタンのイメージ（継手記号の種類）</param>
		/// <param name="selected">ボタンを押した状態にする</param>
		/// <param name="path">ボタンの形状のパス（GetFlatButtonPath が返します）</param>
		public void SetFlatButton(bool isCap, string imageKey, bool selected, string path)
		{
			// The path is kept even without a button, so GetFlatButtonPath still returns it
			// outside plan mode.
			this.flatButtonPath = path ?? string.Empty;
			if (this.typeFlatButton == null)
			{
				return;
			}
			this.typeFlatButton.ButtonImageKey = imageKey;
			this.typeFlatButton.Checked = selected;
			// The button is clickable only when a path is set, and the first call reveals it,
			// since it is created hidden.
			this.typeFlatButton.Enabled = !string.IsNullOrEmpty(this.flatButtonPath);
			this.typeFlatButton.Visible = true;
			ValleLia.Application.ToolTip.Set(this.typeFlatButton, "曲がりの形状", isCap ? "キャップで曲げます。" : "エルボで曲げます。", 2);
		}

		/// <summary>
		/// 平面図の形状ボタンの形状のパス（パス|x|キー|値|…）です。ボタンがないときは空文字です。
		/// </summary>
		public string GetFlatButtonPath()
		{
			return this.flatButtonPath;
		}

		private void TypeFlatButton_ButtonClick(object sender, EventArgs e)
		{
			// A click always leaves the button checked and never toggles it off before
			// ButtonClicked is raised.
			this.typeFlatButton.Checked = true;
			EventHandler handler = this.ButtonClicked;
			if (handler != null) handler(this, e);
		}

		private void RefrigerantPipeSizeButton_ButtonClick(object sender, EventArgs e)
		{
			EventHandler handler = this.RefrigerantPipeSizeflatButtonClick;
			if (handler != null) handler(this, e);
		}

		private void DestinationComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.DestinationHilightChanged;
			if (handler != null) handler(this, e);
		}

		private void DestinationComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			EventHandler handler = this.DestinationSelectedChanged;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// List item for the destination list: the list shows Name through ToString, and Value
		/// carries the joined string. The leading item has empty name and value, so choosing it
		/// makes SelectedDestinationValue return an empty string.
		/// </summary>
		private class DestinationItem
		{
			public readonly string Name;

			public readonly string Value;

			public DestinationItem(string name, string value)
			{
				this.Name = name;
				this.Value = value;
			}

			public override string ToString()
			{
				return this.Name;
			}
		}
	}
}
