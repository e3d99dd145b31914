/*
 * Shows two labels and two buttons whose text and layout come from resources. A click on the
 * update button becomes UpdateButtonClicked and a click on the cancel button becomes
 * CancelButtonClicked, each with the panel as sender. The parameter hooks are empty, so the
 * owner's handlers decide what each click does.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using static ValleLia.Application;
using System.Windows.Forms;
using SpreadsheetGear.Advanced.Cells;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility {
public class NorleTiaSelectPartsResultPanel
:
	UserControl,
	ICommandChildPanel
{
	private System.ComponentModel.Container components;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label1;
	private ValleLia.Forms.Controls.FlatButton updateButton;
	private ValleLia.Forms.Controls.FlatButton cancelButton;

	public NorleTiaSelectPartsResultPanel() {
		try {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			Text = "機器の選定";
		} catch (Exception) {
			// A failure during setup disposes the partly built controls before the exception is
			// rethrown unchanged.
			Dispose();
			throw;
		}
	}
	private void InitializeComponent() {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaSelectPartsResultPanel));
		this.label2 = new System.Windows.Forms.Label();
		this.label1 = new System.Windows.Forms.Label();
		this.updateButton = new ValleLia.Forms.Controls.FlatButton();
		this.cancelButton = new ValleLia.Forms.Controls.FlatButton();
		this.SuspendLayout();
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// updateButton
		// 
		resources.ApplyResources(this.updateButton, "updateButton");
		this.updateButton.FlatStyle = false;
		this.updateButton.Name = "updateButton";
		this.updateButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
		this.updateButton.ButtonClick += new System.EventHandler(this.UpdateButton_ButtonClick);
		// 
		// cancelButton
		// 
		resources.ApplyResources(this.cancelButton, "cancelButton");
		this.cancelButton.FlatStyle = false;
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
		this.cancelButton.ButtonClick += new System.EventHandler(this.CancelButton_ButtonClick);
		// 
		// NorleTiaSelectPartsResultPanel
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.cancelButton);
		this.Controls.Add(this.updateButton);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Name = "NorleTiaSelectPartsResultPanel";
		this.ResumeLayout(false);
	}
	#region ICommandChildPanel
	public event EventHandler UpdateButtonClicked;
	public event EventHandler CancelButtonClicked;
	public virtual void AcquireParameters() {}
	public virtual void UpdateParameters() {}
	#endregion
	private void UpdateButton_ButtonClick(object sender, EventArgs e) {
		// The null check and the call both use the one delegate read here.
		EventHandler handler = UpdateButtonClicked;
		if (null != handler) {
			handler(this, EventArgs.Empty);
		}
	}

	private void CancelButton_ButtonClick(object sender, EventArgs e) {
		EventHandler handler = CancelButtonClicked;
		if (null != handler) {
			handler(this, EventArgs.Empty);
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing) {
		if (disposing) {
			try {
				if (components != null) {
					components.Dispose(); 
				}
			} finally {
				// Because this is in finally, the base control is still disposed if disposing the
				// container throws.
				base.Dispose(true);
			}
		} else {
			base.Dispose(false);
		}
	}
}
}
