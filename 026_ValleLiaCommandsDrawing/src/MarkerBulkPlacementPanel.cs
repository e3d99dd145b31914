/*
 * Start panel for bulk marker placement. Three radio buttons choose the scope (all, view,
 * selected), and the scope is persisted through the Parameters store. The start button raises
 * OnButtonStart_Click and is disabled while the selected scope is chosen. Two buttons open
 * modeless dialogs below themselves, and checkbox changes in those dialogs are relayed as
 * External_CheckedChanged with this panel as sender.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;
using RadioButton = ValleLia.Forms.Controls.RadioButton;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// MarkerBulkPlacementCmd　開始パネル用コントロール
	/// </summary>
	public class MarkerBulkPlacementPanel : UserControl, ICommandChildPanel
	{
		private RadioButton radioButtonSel;
		private RadioButton radioButtonAll;
		private FlatButton buttonStart;
		private FlatButton buttonOption;
		private RadioButton radioButtonView;
		private FlatButton buttonTarget;
		private System.ComponentModel.Container components = null;

		#region event
		/// <summary>
		/// 部材・ボタンイベント
		/// </summary>
		public event EventHandler OnButtonStart_Click;
		protected void raise_OnButtonStart_Click(object value0, EventArgs value1) {
			if (OnButtonStart_Click != null) {
				OnButtonStart_Click(value0, value1);
			}
		}
		public event EventHandler OnRadioButton_Changed;
		protected void raise_OnRadioButton_Changed(object value0, EventArgs value1) {
			if (OnRadioButton_Changed != null) {
				OnRadioButton_Changed(value0, value1);
			}
		}
		#endregion event

		#region event
		/// <summary>
		/// Given in the constructor and cast to ValleLia.Drawing.Document when the target dialog
		/// opens, so any other runtime type throws InvalidCastException there.
		/// </summary>
		private ValleLia.Databases.Document document;
		#endregion event

		#region event
		/// <summary>
		/// Shared by both drop-down dialogs; the sender is always this panel.
		/// </summary>
		public event EventHandler External_CheckedChanged;
		protected void raise_External_CheckedChanged(object value0, EventArgs value1) {
			if (External_CheckedChanged != null) {
				External_CheckedChanged(value0, value1);
			}
		}
		#endregion event

		public MarkerBulkPlacementPanel(ValleLia.Databases.Document document)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "開始";
			this.document = document;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerBulkPlacementPanel));
			this.radioButtonSel = new RadioButton();
			this.radioButtonAll = new RadioButton();
			this.buttonOption = new FlatButton();
			this.buttonStart = new FlatButton();
			this.radioButtonView = new RadioButton();
			this.buttonTarget = new FlatButton();
			this.SuspendLayout();
			// 
			// radioButtonSel
			// 
			resources.ApplyResources(this.radioButtonSel, "radioButtonSel");
			this.radioButtonSel.Name = "radioButtonSel";
			this.radioButtonSel.UseVisualStyleBackColor = true;
			this.radioButtonSel.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonAll
			// 
			resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
			this.radioButtonAll.Checked = true;
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// buttonOption
			// 
			resources.ApplyResources(this.buttonOption, "buttonOption");
			this.buttonOption.FlatStyle = false;
			this.buttonOption.Name = "buttonOption";
			this.buttonOption.ButtonClick += new EventHandler(this.ButtonOption_Click);
			// 
			// buttonStart
			// 
			resources.ApplyResources(this.buttonStart, "buttonStart");
			this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
			this.buttonStart.FlatStyle = false;
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.ShowImage = true;
			this.buttonStart.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonStart.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			this.buttonStart.ButtonClick += new EventHandler(this.ButtonStart_Click);
			// 
			// radioButtonView
			// 
			resources.ApplyResources(this.radioButtonView, "radioButtonView");
			this.radioButtonView.Name = "radioButtonView";
			this.radioButtonView.UseVisualStyleBackColor = true;
			this.radioButtonView.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// buttonTarget
			// 
			resources.ApplyResources(this.buttonTarget, "buttonTarget");
			this.buttonTarget.FlatStyle = false;
			this.buttonTarget.Name = "buttonTarget";
			this.buttonTarget.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonTarget.ButtonClick += new EventHandler(this.ButtonTarget_Click);
			// 
			// MarkerBulkPlacementPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonView);
			this.Controls.Add(this.buttonOption);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.buttonTarget);
			this.Controls.Add(this.radioButtonSel);
			this.Controls.Add(this.radioButtonAll);
			this.Name = "MarkerBulkPlacementPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 全て
		/// </summary>
		public bool IsAll
		{
			get { return this.radioButtonAll.Checked; }
			set
			{
				// Assigning false clears all three buttons, so no scope is checked. Each
				// assignment fires RadioButton_CheckedChanged, which updates Start and raises
				// OnRadioButton_Changed.
				this.radioButtonSel.Checked = !value;
				this.radioButtonView.Checked = !value;
				this.radioButtonAll.Checked = value;
			}
		}

		/// <summary>
		/// 表示範囲
		/// </summary>
		public bool IsView
		{
			get { return this.radioButtonView.Checked; }
			set
			{
				this.radioButtonSel.Checked = !value;
				this.radioButtonAll.Checked = !value;
				this.radioButtonView.Checked = value;
			}
		}

		/// <summary>
		/// 選択
		/// </summary>
		public bool IsSelected
		{
			get { return this.radioButtonSel.Checked; }
			set
			{
				this.radioButtonAll.Checked = !value;
				this.radioButtonView.Checked = !value;
				this.radioButtonSel.Checked = value;
			}
		}
		
		/// <summary>
		/// パラメータの取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			#region CmdPanel.Architecture.MarkerBulkPlacementPanel
			// The key embeds the control Name set in InitializeComponent, so renaming the control
			// orphans the stored value.
			string kradioButtonAll = $"CmdPanel.Architecture.MarkerBulkPlacementPanel.{this.radioButtonAll.Name}";
			this.radioButtonAll.Checked = Parameters.GetBoolean(kradioButtonAll, true);
			// Only All and View are stored; Sel is derived as the negation of All before View is
			// applied.
			radioButtonSel.Checked = !this.radioButtonAll.Checked;
			string kradioButtonView = $"CmdPanel.Architecture.MarkerBulkPlacementPanel.{this.radioButtonView.Name}";
			this.radioButtonView.Checked = Parameters.GetBoolean(kradioButtonView, false);
			#endregion CmdPanel.Architecture.MarkerBulkPlacementPanel
		}

		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			#region CmdPanel.Architecture.MarkerBulkPlacementPanel
			string kradioButtonAll = $"CmdPanel.Architecture.MarkerBulkPlacementPanel.{this.radioButtonAll.Name}";
			Parameters.set_Boolean(kradioButtonAll, this.radioButtonAll.Checked);
			string kradioButtonView = $"CmdPanel.Architecture.MarkerBulkPlacementPanel.{this.radioButtonView.Name}";
			Parameters.set_Boolean(kradioButtonView, this.radioButtonView.Checked);
			#endregion CmdPanel.Architecture.MarkerBulkPlacementPanel
		}

		public void SetButtonEnable(bool enable)
		{
			if (this.buttonStart.Enabled != enable)
				this.buttonStart.Enabled = enable;
		}
		private void DlgExternal_CheckedChanged(object sender, EventArgs e)
		{
			raise_External_CheckedChanged(this, e);
		}
	
		#region UI_event
		private void ButtonStart_Click(object sender, EventArgs e)
		{
			// Handlers receive null sender and args and must not depend on them.
			this.raise_OnButtonStart_Click(null, null);
		}
		#endregion UI_event

		private void ButtonOption_Click(object sender, EventArgs e)
		{
			var dlg = new MarkerBulkPlacementDlg();
			Size size = dlg.Size;
			// The button rectangle is converted to screen coordinates so GetDropDownBounds can
			// place the dialog, at its own size, relative to it. Each click creates a new dialog
			// and subscription.
			Rectangle bounds = RectangleToScreen(this.buttonOption.Bounds);
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(bounds, size);
			dlg.Bounds = rect;
			dlg.External_CheckedChanged += DlgExternal_CheckedChanged;

			dlg.Show(this);
		}
	
		#region その他
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Start is enabled only for the All or View scope.
			this.buttonStart.Enabled = !IsSelected;
			this.raise_OnRadioButton_Changed(null, null);
		}
		#endregion その他

		private void ButtonTarget_Click(object sender, EventArgs e)
		{
			var dlg = new ValleLia.Drawing.PartsSearchTergetDialog((ValleLia.Drawing.Document)document);
			Size size = dlg.Size;
			Rectangle bounds = RectangleToScreen(this.buttonTarget.Bounds);
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(bounds, size);
			dlg.Bounds = rect;
			dlg.External_CheckedChanged += DlgTarget_CheckedChanged;

			dlg.Show(this);
		}

		private void DlgTarget_CheckedChanged(object sender, EventArgs e)
		{
			// Unlike DlgExternal_CheckedChanged, this passes null instead of the dialog's event
			// args.
			this.raise_External_CheckedChanged(this,null);
		}
	}
}
