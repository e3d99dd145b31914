/*
 * A small tool window lets debug settings choose whether a manually given
 * RebroLinkBimRvProjectExporter.exe is used, and which path it has. Callers set and read this
 * through UseManualExe and ManualExePath, which pass straight through to the check box and the
 * ValueBox. Changing the check turns editing of the path box on or off. While shown, the form is
 * registered with FormManager as a drop-down and is removed again on close. Enter and Escape both
 * just close it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.RebroLink;

public class BimRvExportSettingExDebugSelectGeneratorDialog : Form
{
	private CheckBox useManualExeCheckBox;

	private ValueBox exePathValueBox;

	private Container components;

	public bool UseManualExe
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool @checked = useManualExeCheckBox.Checked;
			GC.KeepAlive(this);
			return @checked;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			useManualExeCheckBox.Checked = value;
			GC.KeepAlive(this);
		}
	}

	public string ManualExePath
	{
		get
		{
			string value = exePathValueBox.Value;
			GC.KeepAlive(this);
			return value;
		}
		set
		{
			exePathValueBox.Value = value;
			GC.KeepAlive(this);
		}
	}

	public BimRvExportSettingExDebugSelectGeneratorDialog()
	{
		bool initialized = false;
		try
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// Replaces the None border set in InitializeComponent, giving a fixed tool-window
			// frame without a control box.
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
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

	private void DisposeComponents()
	{
		Container container = components;
		if (container != null)
		{
			container.Dispose();
		}
		GC.KeepAlive(this);
	}

	private void InitializeComponent()
	{
		useManualExeCheckBox = new CheckBox();
		exePathValueBox = new ValueBox();
		((Control)this).SuspendLayout();
		((Control)useManualExeCheckBox).Location = new Point(9, 9);
		((Control)useManualExeCheckBox).Name = "useManualExeCheckBox";
		((Control)useManualExeCheckBox).Size = new Size(382, 22);
		((Control)useManualExeCheckBox).TabIndex = 0;
		((ButtonBase)useManualExeCheckBox).Text = "指定したパスにある RebroLinkBimRvProjectExporter.exe を使用する";
		((ButtonBase)useManualExeCheckBox).UseVisualStyleBackColor = true;
		useManualExeCheckBox.CheckedChanged += UseManualExeCheckBox_CheckedChanged;
		((Control)exePathValueBox).Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		((Control)exePathValueBox).Location = new Point(9, 34);
		((Control)exePathValueBox).Name = "exePathValueBox";
		((Control)exePathValueBox).Size = new Size(382, 22);
		((Control)exePathValueBox).TabIndex = 4;
		base.AutoScaleDimensions = new SizeF(96f, 96f);
		AutoScaleMode = AutoScaleMode.Dpi;
		((Form)this).ClientSize = new Size(400, 66);
		((Form)this).ControlBox = false;
		((Control)this).Controls.Add((Control)(object)exePathValueBox);
		((Control)this).Controls.Add((Control)(object)useManualExeCheckBox);
		base.FormBorderStyle = FormBorderStyle.None;
		((Form)this).MaximizeBox = false;
		((Form)this).MinimizeBox = false;
		((Control)this).Name = "BimRvExportSettingExDebugSelectGeneratorDialog";
		((Form)this).ShowIcon = false;
		((Form)this).ShowInTaskbar = false;
		((Form)this).StartPosition = FormStartPosition.Manual;
		((Control)this).ResumeLayout(false);
	}

	private void UseManualExeCheckBox_CheckedChanged(object sender, EventArgs e)
	{
		// The path box stays editable only while the manual-exe option is checked.
		exePathValueBox.Enabled = useManualExeCheckBox.Checked;
		GC.KeepAlive(this);
	}

	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);
		// Registration happens after the base Shown handling; OnClosed pairs it with a Remove.
		ValleLia.Application.FormManager.AddDropDown((Form)(object)this);
	}

	protected override void OnClosed(EventArgs e)
	{
		base.OnClosed(e);
		ValleLia.Application.FormManager.Remove(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected override bool ProcessDialogKey(Keys keyData)
	{
		// Neither key sets a DialogResult, so Enter and Escape end the dialog in the same way.
		if (keyData == Keys.Return)
		{
			((Form)this).Close();
			return true;
		}
		if (keyData == Keys.Escape)
		{
			((Form)this).Close();
			return true;
		}
		// Every other key gets the default dialog-key handling.
		return base.ProcessDialogKey(keyData);
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Components are disposed first, and base.Dispose(true) still runs if that throws.
		if (disposing)
		{
			try
			{
				DisposeComponents();
				return;
			}
			finally
			{
				base.Dispose(true);
			}
		}
		base.Dispose(false);
	}
}
