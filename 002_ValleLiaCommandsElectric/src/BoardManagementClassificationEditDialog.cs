/*
 * Shows a modal dialog for entering a board classification name and choosing a board type from the
 * types in boardTypeSetting. Choosing a type replaces the name box with the type's name, numbered
 * so that it avoids every entry in usedNames. When the dialog closes with OK, the close is
 * cancelled if the name is empty or already in usedNames. Callers read the result through
 * BoardClassificationName and BoardTypeID.
 */
namespace ValleLia.Commands.Electric
{
	#region Using directives

	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Windows.Forms;
	using static ValleLia.Application;
	using ValleLia.Forms.Controls;
	using ValleLia.Tools;
	using Label = System.Windows.Forms.Label;
	using StringCollection = System.Collections.Specialized.StringCollection;

	#endregion Using directives

	public class BoardManagementClassificationEditDialog : Form
	{
		private ValueBox boardClassificationTextBox;

		private Label label1;

		private Label label2;

		private ValueBox boardTypeComboBox;

		private Button cancelButton;

		private Button okButton;

		private Container components;

		private StringCollection usedNames;

		public BoardManagementClassificationEditDialog(ElectricBoardTypeSetting boardTypeSetting, StringCollection usedNames, string title)
		{
			// If construction throws, the finally block disposes the form before the exception
			// propagates.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				this.usedNames = usedNames;
				foreach (ElectricBoardTypeSettingTypeInfo type in boardTypeSetting.TypeList)
				{
					boardTypeComboBox.Items.Add(type);
				}
				// Preselects the first type so that BoardTypeID reads a real type whenever
				// TypeList is non-empty.
				if (boardTypeComboBox.Items.Count >= 1)
				{
					boardTypeComboBox.SelectedIndex = 0;
				}
				Text = title;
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

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(BoardManagementClassificationEditDialog));
			boardClassificationTextBox = new ValleLia.Forms.Controls.ValueBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			boardTypeComboBox = new ValleLia.Forms.Controls.ValueBox();
			cancelButton = new System.Windows.Forms.Button();
			okButton = new System.Windows.Forms.Button();
			SuspendLayout();
			componentResourceManager.ApplyResources(boardClassificationTextBox, "boardClassificationTextBox");
			boardClassificationTextBox.Name = "boardClassificationTextBox";
			boardClassificationTextBox.OwnerDropDown = true;
			componentResourceManager.ApplyResources(label1, "label1");
			label1.Name = "label1";
			componentResourceManager.ApplyResources(label2, "label2");
			label2.Name = "label2";
			componentResourceManager.ApplyResources(boardTypeComboBox, "boardTypeComboBox");
			boardTypeComboBox.Name = "boardTypeComboBox";
			boardTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			boardTypeComboBox.SelectedIndexChanged += new System.EventHandler(BoardTypeComboBox_SelectedIndexChanged);
			componentResourceManager.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(okButton, "okButton");
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			CancelButton = cancelButton;
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			this.Controls.Add(label2);
			this.Controls.Add(boardTypeComboBox);
			this.Controls.Add(label1);
			this.Controls.Add(boardClassificationTextBox);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "BoardManagementClassificationEditDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(BoardManagementClassEditDialog_FormClosing);
			ResumeLayout(false);
		}

		public string BoardClassificationName
		{
			get
			{
				string value = boardClassificationTextBox.Value;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				boardClassificationTextBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The getter returns 0 when no type is selected. The setter selects the first item whose
		/// TypeId matches, otherwise falls back to the first item, or to no selection if the list
		/// is empty.
		/// </summary>
		public uint BoardTypeID
		{
			get
			{
				if (boardTypeComboBox.SelectedItem != null)
				{
					uint typeId = ((ElectricBoardTypeSettingTypeInfo)boardTypeComboBox.SelectedItem).TypeId;
					GC.KeepAlive(this);
					return typeId;
				}
				GC.KeepAlive(this);
				return 0u;
			}
			set
			{
				for (int itemIndex = 0; itemIndex < boardTypeComboBox.Items.Count; itemIndex++)
				{
					if (((ElectricBoardTypeSettingTypeInfo)boardTypeComboBox.Items[itemIndex]).TypeId == value)
					{
						boardTypeComboBox.SelectedIndex = itemIndex;
						return;
					}
				}
				if (boardTypeComboBox.Items.Count >= 1)
				{
					boardTypeComboBox.SelectedIndex = 0;
				}
				else
				{
					boardTypeComboBox.SelectedIndex = -1;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Applies only to OK: the name must be non-empty and must not appear in usedNames, and
		/// either failure cancels the close so the user can edit.
		/// </summary>
		private void BoardManagementClassEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				if (string.IsNullOrEmpty(BoardClassificationName))
				{
					ValleLia.Application.MessageBox.ShowError("Please input name.", "Board management");
					e.Cancel = true;
				}
				if (usedNames.Contains(BoardClassificationName))
				{
					ValleLia.Application.MessageBox.ShowError("There is a classification of the same name.", "Board management");
					e.Cancel = true;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Overwrites any name already typed. Example: for type "Panel" with "Panel" and "Panel(2)"
		/// in usedNames, the loop tries 2 and then 3 and sets "Panel(3)". A name not in usedNames
		/// is used as is.
		/// </summary>
		private void BoardTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			string text = ((ElectricBoardTypeSettingTypeInfo)boardTypeComboBox.Items[boardTypeComboBox.SelectedIndex]).TypeName;
			int suffixNumber = 1;
			if (usedNames.Contains(text))
			{
				do
				{
					suffixNumber = suffixNumber + 1;
					text = ((ElectricBoardTypeSettingTypeInfo)boardTypeComboBox.Items[boardTypeComboBox.SelectedIndex]).TypeName + "({0})";
					text = string.Format(text, suffixNumber);
				}
				while (usedNames.Contains(text));
			}
			BoardClassificationName = text;
		}

		/// <summary>
		/// Disposes the components container when disposing, and the base disposal always runs
		/// through the finally block.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					DisposeComponents();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void DisposeComponents()
		{
			Container container = components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}
	}
}
