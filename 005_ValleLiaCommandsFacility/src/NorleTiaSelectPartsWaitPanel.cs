/*
 * Shows three labels whose text and layout come from resources, and a cancel button. A click on
 * that button is raised again as CancelButtonClicked, with the panel rather than the button as
 * sender. The parameter hooks are empty, so the panel keeps no settings.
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
public class NorleTiaSelectPartsWaitPanel
:
	UserControl,
	ICommandChildPanel
{
	private System.ComponentModel.Container components;
	private ValleLia.Forms.Controls.FlatButton cancelButton;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label1;

	public NorleTiaSelectPartsWaitPanel() {
		try {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			Text = "機器の選定";
		} catch (Exception) {
			// Setup failures dispose the partly built panel before the exception is rethrown.
			Dispose();
			throw;
		}
	}
	private void InitializeComponent() {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaSelectPartsWaitPanel));
		this.cancelButton = new ValleLia.Forms.Controls.FlatButton();
		this.label3 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.label1 = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// cancelButton
		// 
		resources.ApplyResources(this.cancelButton, "cancelButton");
		this.cancelButton.FlatStyle = false;
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
		this.cancelButton.ButtonClick += new System.EventHandler(this.CancelButton_ButtonClick);
		// 
		// label3
		// 
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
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
		// NorleTiaSelectPartsWaitPanel
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.cancelButton);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Name = "NorleTiaSelectPartsWaitPanel";
		this.ResumeLayout(false);
	}
	#region ICommandChildPanel
	public event EventHandler CancelButtonClicked;
	public virtual void AcquireParameters() {}
	public virtual void UpdateParameters() {}
	#endregion
	private void CancelButton_ButtonClick(object sender, EventArgs e) {
		// Reading the event once keeps an unsubscribe between the check and the call from causing
		// a null reference.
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
				base.Dispose(true);
			}
		} else {
			base.Dispose(false);
		}
	}
}
}
