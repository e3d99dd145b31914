namespace ValleLia.Commands.Fabricate
{
	using System;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using ValleLia.Forms.Controls;

	partial class NumberingListPanel
	{
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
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

		private void DisposeComponents()
		{
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Fabricate.NumberingListPanel));
			this.listPanel = new System.Windows.Forms.Panel();
			this.deleteNameButton = new ValleLia.Forms.Controls.FlatButton();
			this.editNameButton = new ValleLia.Forms.Controls.FlatButton();
			this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.kindRadioPanel = new System.Windows.Forms.Panel();
			this.spiralDuctRadioButton = new System.Windows.Forms.RadioButton();
			this.rectDuctRadioButton = new System.Windows.Forms.RadioButton();
			this.pipeRadioButton = new System.Windows.Forms.RadioButton();
			this.debugBlockButton = new ValleLia.Forms.Controls.FlatButton();
			this.classificationRadioPanel = new System.Windows.Forms.Panel();
			this.unitRadioButton = new System.Windows.Forms.RadioButton();
			this.fabricateRadioButton = new System.Windows.Forms.RadioButton();
			this.individualRadioButton = new System.Windows.Forms.RadioButton();
			this.listPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.kindRadioPanel.SuspendLayout();
			this.classificationRadioPanel.SuspendLayout();
			base.SuspendLayout();
			resources.ApplyResources(this.listPanel, "listPanel");
			this.listPanel.Controls.Add(this.deleteNameButton);
			this.listPanel.Controls.Add(this.editNameButton);
			this.listPanel.Controls.Add(this.nameValueBox);
			this.listPanel.Controls.Add(this.dataGridView);
			this.listPanel.Name = "listPanel";
			resources.ApplyResources(this.deleteNameButton, "deleteNameButton");
			this.deleteNameButton.FlatStyle = false;
			this.deleteNameButton.Name = "deleteNameButton";
			this.deleteNameButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.deleteNameButton.ButtonClick += new System.EventHandler(this.DeleteNameButton_ButtonClick);
			resources.ApplyResources(this.editNameButton, "editNameButton");
			this.editNameButton.FlatStyle = false;
			this.editNameButton.Name = "editNameButton";
			this.editNameButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.editNameButton.ButtonClick += new System.EventHandler(this.EditNameButton_ButtonClick);
			resources.ApplyResources(this.nameValueBox, "nameValueBox");
			this.nameValueBox.Name = "nameValueBox";
			this.nameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.nameValueBox.SelectedIndexChanged += new System.EventHandler(this.NameValueBox_SelectedIndexChanged);
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.CellMouseUpped += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseUpped);
			this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
			this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.DataGridView_ColumnWidthChanged);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
			resources.ApplyResources(this.kindRadioPanel, "kindRadioPanel");
			this.kindRadioPanel.Controls.Add(this.spiralDuctRadioButton);
			this.kindRadioPanel.Controls.Add(this.rectDuctRadioButton);
			this.kindRadioPanel.Controls.Add(this.pipeRadioButton);
			this.kindRadioPanel.Name = "kindRadioPanel";
			resources.ApplyResources(this.spiralDuctRadioButton, "spiralDuctRadioButton");
			this.spiralDuctRadioButton.Name = "spiralDuctRadioButton";
			this.spiralDuctRadioButton.TabStop = true;
			this.spiralDuctRadioButton.UseVisualStyleBackColor = true;
			this.spiralDuctRadioButton.CheckedChanged += new System.EventHandler(this.KindRadioButton_CheckedChanged);
			resources.ApplyResources(this.rectDuctRadioButton, "rectDuctRadioButton");
			this.rectDuctRadioButton.Name = "rectDuctRadioButton";
			this.rectDuctRadioButton.TabStop = true;
			this.rectDuctRadioButton.UseVisualStyleBackColor = true;
			this.rectDuctRadioButton.CheckedChanged += new System.EventHandler(this.KindRadioButton_CheckedChanged);
			resources.ApplyResources(this.pipeRadioButton, "pipeRadioButton");
			this.pipeRadioButton.Name = "pipeRadioButton";
			this.pipeRadioButton.TabStop = true;
			this.pipeRadioButton.UseVisualStyleBackColor = true;
			this.pipeRadioButton.CheckedChanged += new System.EventHandler(this.KindRadioButton_CheckedChanged);
			resources.ApplyResources(this.debugBlockButton, "debugBlockButton");
			this.debugBlockButton.CheckOnClick = true;
			this.debugBlockButton.FlatStyle = false;
			this.debugBlockButton.Name = "debugBlockButton";
			this.debugBlockButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.debugBlockButton.CheckedChange += new System.EventHandler(this.DebugBlockButton_CheckedChange);
			resources.ApplyResources(this.classificationRadioPanel, "classificationRadioPanel");
			this.classificationRadioPanel.Controls.Add(this.unitRadioButton);
			this.classificationRadioPanel.Controls.Add(this.fabricateRadioButton);
			this.classificationRadioPanel.Controls.Add(this.individualRadioButton);
			this.classificationRadioPanel.Controls.Add(this.debugBlockButton);
			this.classificationRadioPanel.Name = "classificationRadioPanel";
			resources.ApplyResources(this.unitRadioButton, "unitRadioButton");
			this.unitRadioButton.Name = "unitRadioButton";
			this.unitRadioButton.TabStop = true;
			this.unitRadioButton.UseVisualStyleBackColor = true;
			this.unitRadioButton.CheckedChanged += new System.EventHandler(this.ClassificationRadioButton_CheckedChanged);
			resources.ApplyResources(this.fabricateRadioButton, "fabricateRadioButton");
			this.fabricateRadioButton.Name = "fabricateRadioButton";
			this.fabricateRadioButton.TabStop = true;
			this.fabricateRadioButton.UseVisualStyleBackColor = true;
			this.fabricateRadioButton.CheckedChanged += new System.EventHandler(this.ClassificationRadioButton_CheckedChanged);
			resources.ApplyResources(this.individualRadioButton, "individualRadioButton");
			this.individualRadioButton.Name = "individualRadioButton";
			this.individualRadioButton.TabStop = true;
			this.individualRadioButton.UseVisualStyleBackColor = true;
			this.individualRadioButton.CheckedChanged += new System.EventHandler(this.ClassificationRadioButton_CheckedChanged);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.classificationRadioPanel);
			this.Controls.Add(this.kindRadioPanel);
			this.Controls.Add(this.listPanel);
			this.Name = "NumberingListPanel";
			this.listPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.kindRadioPanel.ResumeLayout(false);
			this.classificationRadioPanel.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel listPanel;

		private System.Windows.Forms.Panel kindRadioPanel;

		private System.Windows.Forms.RadioButton spiralDuctRadioButton;

		private System.Windows.Forms.RadioButton rectDuctRadioButton;

		private System.Windows.Forms.RadioButton pipeRadioButton;

		private System.Windows.Forms.Panel classificationRadioPanel;

		private FlatButton deleteNameButton;

		private FlatButton editNameButton;

		private ValueBox nameValueBox;

		private DataGridView dataGridView;

		private FlatButton debugBlockButton;

		private System.Windows.Forms.RadioButton unitRadioButton;

		private System.Windows.Forms.RadioButton fabricateRadioButton;

		private System.Windows.Forms.RadioButton individualRadioButton;

		private System.ComponentModel.Container components;

		public event EventHandler SelectionChanged;

		protected void raise_SelectionChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.SelectionChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
	}
}
