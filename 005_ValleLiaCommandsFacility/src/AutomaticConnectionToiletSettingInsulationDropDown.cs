/*
 * Pops up a small tool window for insulation options: by purpose versus a fixed thickness, the
 * thickness value, and visibility. It registers with FormManager when shown and unregisters when
 * closed, then raises DropDownClosed so the owner can read the properties.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	public partial class AutomaticConnectionToiletSettingInsulationDropDown : Form
	{
		public AutomaticConnectionToiletSettingInsulationDropDown()
		{
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Replaces the borderless style set by the designer with a fixed tool-window frame.
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
		}

		/// <summary>
		/// ドロップダウンを閉じた
		/// </summary>
		public event EventHandler DropDownClosed;

		/// <summary>
		/// 用途別
		/// </summary>
		public bool IsInsulationByPurpose
		{
			// Index 0 means by purpose and index 1 means a fixed thickness; any other index reads
			// as false.
			get => this.byPurposeValueBox.SelectedIndex == 0;
			set => this.byPurposeValueBox.SelectedIndex = value ? 0 : 1;
		}

		/// <summary>
		/// 厚さ
		/// </summary>
		public double InsulationThickness
		{
			get => this.thicknessValueBox.ValueDouble;
			set => this.thicknessValueBox.ValueDouble = value;
		}

		/// <summary>
		/// 表示
		/// </summary>
		public bool IsInsulationVisible
		{
			get => this.visibleCheckBox.Checked;
			set => this.visibleCheckBox.Checked = value;
		}

		/// <summary>
        /// Enterを入力時の処理
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
		{
			// 「enter」を入力された場合は閉じる
			if (keyData == Keys.Return)
			{
				// Enter and Escape take the same path, and returning true keeps the key from being
				// processed further.
				Close();
				return true;
			}

			if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			FormManager.AddDropDown(this);

			// The designer sets SelectedIndex before wiring this handler, so the handler is called
			// once here to match the thickness box's enabled state to the current choice; it
			// ignores its event args, so null is passed.
			this.ByPurposeValueBox_SelectedIndexChanged(this, null);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			FormManager.Remove(this);
			DropDownClosed?.Invoke(this, e);
		}

		private void ByPurposeValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Thickness is editable only while the fixed-thickness choice, index 1, is selected.
			this.thicknessValueBox.Enabled = this.byPurposeValueBox.SelectedIndex == 1;
		}
	}
}
