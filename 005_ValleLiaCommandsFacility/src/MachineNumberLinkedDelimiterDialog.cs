using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Dialog for selection of delimiter between MachineNumberFirstRow / MachineNumberSecondRow
	/// </summary>
	public class MachineNumberLinkedDelimiterDialog : System.Windows.Forms.Form
	{
		private ComboBoxWithHeadline comboBoxFirstRow;
		private ComboBoxWithHeadline comboBoxSecondRow;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Raised when a selection changes
		/// </summary>
		public event EventHandler DialogChanged;

		/// <summary>
		/// Delimiter after FirstRow
		/// </summary>
		public ushort FirstRow
		{
			get
			{
				return GetValue("MachineNumberFirstRow", comboBoxFirstRow, 1);
			}
			set
			{
				SelectValue("MachineNumberFirstRow", comboBoxFirstRow, value);
			}
		}
		/// <summary>
		/// Delimiter after SecondRow
		/// </summary>
		public ushort SecondRow
		{
			get
			{
				return GetValue("MachineNumberSecondRow", comboBoxSecondRow, 1);
			}
			set
			{
				SelectValue("MachineNumberSecondRow", comboBoxSecondRow, value);
			}
		}

		/// <summary>
		/// Konstruktor für Klasse MachineNumberLinkedDelimiterDialog.
		/// </summary>
		public MachineNumberLinkedDelimiterDialog()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung.
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			if (Application.ValueLists.Contains("MachineNumberFirstRow"))
			{
				foreach (ValueListItem item in Application.ValueLists["MachineNumberFirstRow"])
				{
					comboBoxFirstRow.Items.Add(item.Name);
				}
				// Setting index 0 selects the first entry and fires SelectedIndexChanged before
				// any caller can subscribe. An empty value list would make this assignment throw.
				comboBoxFirstRow.SelectedIndex = 0;
			}
			if (Application.ValueLists.Contains("MachineNumberSecondRow"))
			{
				foreach (ValueListItem item in Application.ValueLists["MachineNumberSecondRow"])
				{
					comboBoxSecondRow.Items.Add(item.Name);
				}
				comboBoxSecondRow.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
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

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineNumberLinkedDelimiterDialog));
			comboBoxFirstRow = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxSecondRow = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			SuspendLayout();
			// 
			// comboBoxFirstRow
			// 
			resources.ApplyResources(comboBoxFirstRow, "comboBoxFirstRow");
			comboBoxFirstRow.AutoUpdateDropDownWidth = true;
			comboBoxFirstRow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBoxFirstRow.Name = "comboBoxFirstRow";
			comboBoxFirstRow.SelectedIndexChanged += new System.EventHandler(ComboBoxFirstRow_SelectedIndexChanged);
			// 
			// comboBoxSecondRow
			// 
			resources.ApplyResources(comboBoxSecondRow, "comboBoxSecondRow");
			comboBoxSecondRow.AutoUpdateDropDownWidth = true;
			comboBoxSecondRow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBoxSecondRow.Name = "comboBoxSecondRow";
			comboBoxSecondRow.SelectedIndexChanged += new System.EventHandler(ComboBoxSecondRow_SelectedIndexChanged);
			// 
			// MachineNumberLinkedDelimiterDialog
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			ControlBox = false;
			Controls.Add(comboBoxSecondRow);
			Controls.Add(comboBoxFirstRow);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "MachineNumberLinkedDelimiterDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// A dropdown form shows on top
		/// </summary>
		/// <param name="e"></param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Registered only once the form is actually shown, and removed again in OnClosed, so
			// each registration is paired with one removal.
			FormManager.AddDropDown(this);
		}

		/// <summary>
		/// Call remove form from form manager
		/// </summary>
		/// <param name="e">event args</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			FormManager.Remove(this);
		}

		/// <summary>
		/// Capture ENTER and ESCAPE to close form
		/// </summary>
		/// <param name="keyData">key info</param>
		/// <returns>true, if key handled</returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Enter and Escape both just close the form. Changes are already reported through
			// DialogChanged, so neither key confirms or rolls anything back.
			if (keyData == Keys.Enter)
			{
				this.Close();
				return true;
			}
			if (keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Enable or disable comboBoxSecondRow
		/// </summary>
		/// <param name="enable">value</param>
		public void EnableSecondRow(bool enable)
		{
			// Only the control is disabled. SecondRow can still be read and set through code.
			comboBoxSecondRow.Enabled = enable;
		}

		/// <summary>
		/// Get value from ValueLists
		/// </summary>
		/// <param name="key">key in value lists</param>
		/// <param name="comboBox">comboBox with index</param>
		/// <param name="defaultValue">defaultValue if value not found</param>
		/// <returns>found value</returns>
		public ushort GetValue(string key, ComboBoxWithHeadline comboBox, ushort defaultValue)
		{
			if (Application.ValueLists.Contains(key))
			{
				// The combo index maps straight to the value list index. This only holds while the
				// items were filled from the same list in the same order, as the constructor does.
				string value = Application.ValueLists[key].get_ValueOfIndex(comboBox.SelectedIndex);
				if (value != null)
				{
					// The list stores values as strings. A value that is not a number depends on
					// how StringConvert handles it.
					return StringConvert.ToUInt16(value);
				}
			}
			// Used when the list is missing or has no value at this index, including SelectedIndex
			// -1 when nothing is selected.
			return defaultValue;
		}
		/// <summary>
		/// Select value from value lists
		/// </summary>
		/// <param name="key">key in value lists</param>
		/// <param name="comboBox">comboBox with index</param>
		/// <param name="value">value</param>
		public void SelectValue(string key, ComboBoxWithHeadline comboBox, ushort value)
		{
			if (Application.ValueLists.Contains(key))
			{
				int index = Application.ValueLists[key].get_IndexOfValue(value.ToString());
				// A value missing from the list leaves the current selection unchanged, so reading
				// the property back may not return what was set.
				if (index != -1)
				{
					comboBox.SelectedIndex = index;
				}
			}
		}

		#region Event delegates

		/// <summary>
		/// Raised for every index change, including the one the constructor causes by selecting
		/// index 0 and any caused by the FirstRow or SecondRow setters. Subscribers attached after
		/// construction miss only that first one.
		/// </summary>
		private void ComboBoxFirstRow_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// raise event
			EventHandler handler = DialogChanged;
			if (handler != null)
			{
				// Listeners get null instead of EventArgs.Empty, so they must not read the event
				// args.
				handler(this, null);
			}
		}
		private void ComboBoxSecondRow_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// raise event
			EventHandler handler = DialogChanged;
			if (handler != null)
			{
				handler(this, null);
			}
		}
		#endregion
	}
}
