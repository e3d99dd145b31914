/*
 * Edits the size settings of an article mark list: a chart width with a fixed-width switch, a row
 * height, and four column settings. The column settings are edited in a drop-down rather than on
 * the panel. All seven values are read from and written to the SettingsProvider passed to the
 * constructor. The column settings live in public fields, copied into the drop-down when it opens
 * and back when it closes. ReflectParameters reloads everything when the host reports one
 * particular panel ID as checked, and any change raises ParamChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkListCreateSizePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IReflectableChildPanel
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline chartWidthTextBox;
		private System.Windows.Forms.CheckBox chartWidthFixedCheckBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline rowHeightTextBox;
		private ValleLia.Forms.Controls.FlatButton detailButton;
		private System.ComponentModel.Container components;
		private ValleLia.Tools.SettingsProvider databaseSetting;
		/// <summary>
		/// These column settings have no control on this panel. They change only through the
		/// drop-down or AcquireParameters, and UpdateParameters saves them with the rest.
		/// </summary>
		public double MarkColumnWidth;
		public double NoteColumnWidth;
		public bool NoteColumnEnabled;
		public bool NoteColumnWidthFixed;

		public ArticleMarkListCreateSizePanel(ValleLia.Tools.SettingsProvider settings)
		{
			// Stays false if initialization throws, so the finally block disposes the partly built
			// control before the exception propagates.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "Size";
				this.databaseSetting = settings;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (!disposing)
			{
				base.Dispose(false);
				return;
			}
			try
			{
				System.ComponentModel.Container container = this.components;
				if (container != null)
				{
					((System.IDisposable)container).Dispose();
				}
			}
			finally
			{
				base.Dispose(true);
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Electric.ArticleMarkListCreateSizePanel));
			this.rowHeightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.chartWidthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.chartWidthFixedCheckBox = new System.Windows.Forms.CheckBox();
			this.detailButton = new ValleLia.Forms.Controls.FlatButton();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.rowHeightTextBox, "rowHeightTextBox");
			this.rowHeightTextBox.Name = "rowHeightTextBox";
			this.rowHeightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			componentResourceManager.ApplyResources(this.chartWidthTextBox, "chartWidthTextBox");
			this.chartWidthTextBox.Name = "chartWidthTextBox";
			this.chartWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			this.chartWidthTextBox.TextChanged += new System.EventHandler(this.ChartWidthTextBox_TextChanged);
			componentResourceManager.ApplyResources(this.chartWidthFixedCheckBox, "chartWidthFixedCheckBox");
			this.chartWidthFixedCheckBox.Name = "chartWidthFixedCheckBox";
			this.chartWidthFixedCheckBox.UseVisualStyleBackColor = true;
			this.chartWidthFixedCheckBox.CheckedChanged += new System.EventHandler(this.ChartWidthFixedCheckBox_CheckedChanged);
			componentResourceManager.ApplyResources(this.detailButton, "detailButton");
			this.detailButton.FlatStyle = false;
			this.detailButton.Name = "detailButton";
			this.detailButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.detailButton.ButtonClick += new System.EventHandler(this.DetailButton_ButtonClick);
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(this.detailButton);
			base.Controls.Add(this.rowHeightTextBox);
			base.Controls.Add(this.chartWidthTextBox);
			base.Controls.Add(this.chartWidthFixedCheckBox);
			base.Name = "ArticleMarkListCreateSizePanel";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public event System.EventHandler ParamChanged;

		protected void raise_ParamChanged(object sender, System.EventArgs e)
		{
			System.EventHandler handler = this.ParamChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public double ChartWidth
		{
			get
			{
				return this.chartWidthTextBox.ValueDouble;
			}
			set
			{
				this.chartWidthTextBox.ValueDouble = value;
			}
		}

		public bool ChartWidthFixed
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.chartWidthFixedCheckBox.Checked;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.chartWidthFixedCheckBox.Checked = value;
			}
		}

		public double RowHeight
		{
			get
			{
				return this.rowHeightTextBox.ValueDouble;
			}
			set
			{
				this.rowHeightTextBox.ValueDouble = value;
			}
		}

		public virtual void AcquireParameters()
		{
			// Defaults used when a key is absent: chart width 50, not fixed, mark and note columns
			// 20, note column enabled and fixed, row height 5.
			this.ChartWidth = (double)this.databaseSetting.GetDouble("CmdPanel.Electric.ArticleMarkListCreatePanel.ChartWidth", 50.0);
			this.ChartWidthFixed = this.databaseSetting.GetBoolean("CmdPanel.Electric.ArticleMarkListCreatePanel.ChartWidthFixed", false);
			this.MarkColumnWidth = this.databaseSetting.GetDouble("CmdPanel.Electric.ArticleMarkListCreatePanel.MarkColumnWidth", 20.0);
			this.NoteColumnEnabled = this.databaseSetting.GetBoolean("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnEnabled", true);
			this.NoteColumnWidth = this.databaseSetting.GetDouble("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnWidth", 20.0);
			this.NoteColumnWidthFixed = this.databaseSetting.GetBoolean("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnWidthFixed", true);
			this.RowHeight = (double)this.databaseSetting.GetDouble("CmdPanel.Electric.ArticleMarkListCreatePanel.RowHeight", 5.0);
			// Called directly because assigning Checked its current value does not raise
			// CheckedChanged. Without this call the width box could keep an enabled state that no
			// longer matches. It also raises ParamChanged once after loading.
			this.ChartWidthFixedCheckBox_CheckedChanged(this, null);
		}

		public virtual void UpdateParameters()
		{
			this.databaseSetting.set_Double("CmdPanel.Electric.ArticleMarkListCreatePanel.ChartWidth", this.ChartWidth);
			this.databaseSetting.set_Boolean("CmdPanel.Electric.ArticleMarkListCreatePanel.ChartWidthFixed", this.ChartWidthFixed);
			this.databaseSetting.set_Double("CmdPanel.Electric.ArticleMarkListCreatePanel.MarkColumnWidth", this.MarkColumnWidth);
			this.databaseSetting.set_Boolean("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnEnabled", this.NoteColumnEnabled);
			this.databaseSetting.set_Double("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnWidth", this.NoteColumnWidth);
			this.databaseSetting.set_Boolean("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnWidthFixed", this.NoteColumnWidthFixed);
			this.databaseSetting.set_Double("CmdPanel.Electric.ArticleMarkListCreatePanel.RowHeight", this.RowHeight);
		}

		public virtual void ReflectParameters(ValleLia.Tools.StringCollection checkedIDs)
		{
			// Only a check on this ID reloads the panel; other IDs are ignored.
			if (checkedIDs.Contains("Commands.Electric.ArticleMarkListDesignSymbolListCreateSizeDrawingInitialPanel"))
			{
				this.AcquireParameters();
			}
		}

		private void MarkColumnWidthTextBox_TextChanged(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(this, null);
		}

		private void ChartWidthTextBox_TextChanged(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(this, null);
		}

		private void ChartWidthFixedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The chart width can be typed only while the fixed switch is on. When it is off, the
			// box is disabled but its value is kept and still saved.
			this.chartWidthTextBox.Enabled = this.chartWidthFixedCheckBox.Checked;
			this.raise_ParamChanged(this, null);
		}

		private void DetailButton_ButtonClick(object sender, System.EventArgs e)
		{
			ArticleMarkListCreateSizeDropDown articleMarkListCreateSizeDropDown = new ArticleMarkListCreateSizeDropDown();
			articleMarkListCreateSizeDropDown.MarkColumnWidth = this.MarkColumnWidth;
			articleMarkListCreateSizeDropDown.NoteColumnWidth = this.NoteColumnWidth;
			articleMarkListCreateSizeDropDown.NoteColumnEnabled = this.NoteColumnEnabled;
			articleMarkListCreateSizeDropDown.NoteColumnWidthFixed = this.NoteColumnWidthFixed;
			// Places the drop-down against the button's bounds, converted to screen coordinates,
			// using the drop-down's own size.
			System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(base.RectangleToScreen(this.detailButton.Bounds), articleMarkListCreateSizeDropDown.Size);
			articleMarkListCreateSizeDropDown.Bounds = dropDownBounds;
			// Values come back only through the Closed handler, so the panel's fields stay as they
			// were while the drop-down is open.
			articleMarkListCreateSizeDropDown.Closed += new System.EventHandler(this.OnDropDown_Closed);
			articleMarkListCreateSizeDropDown.Show(this);
		}

		private void OnDropDown_Closed(object sender, System.EventArgs e)
		{
			ArticleMarkListCreateSizeDropDown articleMarkListCreateSizeDropDown = sender as ArticleMarkListCreateSizeDropDown;
			// Fields are copied back and ParamChanged raised only when at least one of the four
			// values differs. A close with no change, or a sender of another type, does nothing.
			// Doubles are compared exactly, so 20.0 coming back as 20.0 counts as unchanged.
			if (articleMarkListCreateSizeDropDown != null && (this.MarkColumnWidth != articleMarkListCreateSizeDropDown.MarkColumnWidth || this.NoteColumnWidth != articleMarkListCreateSizeDropDown.NoteColumnWidth || this.NoteColumnEnabled != articleMarkListCreateSizeDropDown.NoteColumnEnabled || this.NoteColumnWidthFixed != articleMarkListCreateSizeDropDown.NoteColumnWidthFixed))
			{
				this.MarkColumnWidth = articleMarkListCreateSizeDropDown.MarkColumnWidth;
				this.NoteColumnWidth = articleMarkListCreateSizeDropDown.NoteColumnWidth;
				this.NoteColumnEnabled = articleMarkListCreateSizeDropDown.NoteColumnEnabled;
				this.NoteColumnWidthFixed = articleMarkListCreateSizeDropDown.NoteColumnWidthFixed;
				this.raise_ParamChanged(this, null);
			}
		}
	}
}
