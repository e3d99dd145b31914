/*
 * Shows a guidance dialog whose texts and layout come from embedded resources, with a link label
 * that opens a web page through Process.Start. Close is the Cancel button. A Retry-result debug
 * button appears only when the application runs in debug mode. If construction fails, the form is
 * disposed before the exception leaves the constructor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.RebroLink;

public class BimRvExportInstallGuidanceDialog : Form
{
	private Label label1;

	private Label label2;

	private Button closeButton;

	private LinkLabel linkLabel;

	private Button debugButton;

	private Container components;

	public BimRvExportInstallGuidanceDialog()
	{
		bool initialized = false;
		// If any step throws, initialized stays false and the finally block disposes the
		// half-built form.
		try
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// Replaces the None border set at the end of InitializeComponent.
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			if (ValleLia.Application.Debug)
			{
				debugButton.Visible = true;
			}
			GC.KeepAlive(this);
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
		ComponentResourceManager resources = new ComponentResourceManager(typeof(BimRvExportInstallGuidanceDialog));
		label1 = new Label();
		label2 = new Label();
		closeButton = new Button();
		linkLabel = new LinkLabel();
		debugButton = new Button();
		((Control)this).SuspendLayout();
		resources.ApplyResources(label1, "label1");
		((Control)label1).Name = "label1";
		resources.ApplyResources(label2, "label2");
		((Control)label2).Name = "label2";
		resources.ApplyResources(closeButton, "closeButton");
		closeButton.DialogResult = DialogResult.Cancel;
		((Control)closeButton).Name = "closeButton";
		((ButtonBase)closeButton).UseVisualStyleBackColor = true;
		resources.ApplyResources(linkLabel, "linkLabel");
		((Control)linkLabel).Name = "linkLabel";
		linkLabel.TabStop = true;
		linkLabel.LinkClicked += LinkLabel_LinkClicked;
		resources.ApplyResources(debugButton, "debugButton");
		debugButton.DialogResult = DialogResult.Retry;
		((Control)debugButton).Name = "debugButton";
		((ButtonBase)debugButton).UseVisualStyleBackColor = true;
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Dpi;
		((Form)this).CancelButton = (IButtonControl)closeButton;
		((Control)this).Controls.Add((Control)(object)debugButton);
		((Control)this).Controls.Add((Control)(object)linkLabel);
		((Control)this).Controls.Add((Control)(object)closeButton);
		((Control)this).Controls.Add((Control)(object)label2);
		((Control)this).Controls.Add((Control)(object)label1);
		base.FormBorderStyle = FormBorderStyle.None;
		((Form)this).MaximizeBox = false;
		((Form)this).MinimizeBox = false;
		((Control)this).Name = "BimRvExportInstallGuidanceDialog";
		((Form)this).ShowIcon = false;
		((Form)this).ShowInTaskbar = false;
		((Control)this).ResumeLayout(false);
	}

	private void LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		linkLabel.LinkVisited = true;
		System.Diagnostics.Process.Start("https://www.vendor.example/RebroLinkRv");
		GC.KeepAlive(this);
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// The finally block runs base.Dispose(true) even if disposing the container throws. The
		// return keeps base.Dispose(false) from also running.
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
