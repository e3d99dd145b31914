/*
 * Shows a start button and two labels whose text and layout come from the class's resources. A
 * click on the button is raised again as StartButtonClicked, with the panel as sender.
 * StartButtonEnabled lets the owner turn the button on or off. The parameter hooks are empty, so
 * the panel loads and saves no settings.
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
public class NorleTiaSelectPartsPanel
:
	UserControl,
	ICommandChildPanel
{
	private System.ComponentModel.Container components;
	private ValleLia.Forms.Controls.FlatButton startButton;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label1;

	public NorleTiaSelectPartsPanel() {
		try {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			Text = "機器の選定";
		} catch (Exception) {
			// If building the controls or setting the font fails, the half-built panel is disposed
			// and the original exception is rethrown with its stack trace.
			Dispose();
			throw;
		}
	}
	private void InitializeComponent() {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaSelectPartsPanel));
		this.startButton = new ValleLia.Forms.Controls.FlatButton();
		this.label2 = new System.Windows.Forms.Label();
		this.label1 = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// startButton
		// 
		this.startButton.ButtonImageKey = "Cmd.Operation.Enter";
		resources.ApplyResources(this.startButton, "startButton");
		this.startButton.FlatStyle = false;
		this.startButton.Name = "startButton";
		this.startButton.ShowImage = true;
		this.startButton.ButtonClick += new System.EventHandler(this.StartButton_ButtonClick);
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
		// NorleTiaSelectPartsPanel
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.startButton);
		this.Name = "NorleTiaSelectPartsPanel";
		this.ResumeLayout(false);
	}
	#region ICommandChildPanel
	public bool StartButtonEnabled {
		set {
			startButton.Enabled = value;
		}
		get {
			return startButton.Enabled;
		}
	}
	public event EventHandler StartButtonClicked;
	public virtual void AcquireParameters() {}
	public virtual void UpdateParameters() {}
	#endregion
	private void StartButton_ButtonClick(object sender, EventArgs e) {
		// The delegate is copied to a local first, so a handler removed between the null check and
		// the call cannot cause a null reference.
		EventHandler handler = StartButtonClicked;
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
