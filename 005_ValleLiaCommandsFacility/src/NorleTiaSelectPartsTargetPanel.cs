/*
 * Lets the user pick one of three scopes (drawing, current view or selected entities) with radio
 * buttons, plus one check-box option. AcquireParameters loads the saved values into the controls,
 * and UpdateParameters writes the controls back under the same two keys, so the number mapping in
 * both must stay in step. A change of scope raises TargetChanged and a change of the check box
 * raises TargetConditionChanged. Because these follow every Checked change, loading parameters can
 * raise them as well.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using static ValleLia.Application;
using System.Windows.Forms;
using System.Drawing;
using SpreadsheetGear.Advanced.Cells;

namespace ValleLia.Commands.Facility {
public class NorleTiaSelectPartsTargetPanel
:
	UserControl,
	ICommandChildPanel
{
	private System.ComponentModel.Container components;
	private System.Windows.Forms.RadioButton drawingRadioButton;
	private System.Windows.Forms.RadioButton currentViewRadioButton;
	private System.Windows.Forms.RadioButton selectedEntitiesRadioButton;
	private System.Windows.Forms.CheckBox dorritorPartsOnlyCheckBox;
	private ValleLia.Forms.Controls.Label label1;

	public NorleTiaSelectPartsTargetPanel() {
		try {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			Text = "対象範囲";
		} catch (Exception) {
			Dispose();
			throw;
		}
	}
	private void InitializeComponent() {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaSelectPartsTargetPanel));
		this.drawingRadioButton = new System.Windows.Forms.RadioButton();
		this.currentViewRadioButton = new System.Windows.Forms.RadioButton();
		this.selectedEntitiesRadioButton = new System.Windows.Forms.RadioButton();
		this.dorritorPartsOnlyCheckBox = new System.Windows.Forms.CheckBox();
		this.label1 = new ValleLia.Forms.Controls.Label();
		this.SuspendLayout();
		// 
		// drawingRadioButton
		// 
		resources.ApplyResources(this.drawingRadioButton, "drawingRadioButton");
		this.drawingRadioButton.Name = "drawingRadioButton";
		this.drawingRadioButton.TabStop = true;
		this.drawingRadioButton.UseVisualStyleBackColor = true;
		this.drawingRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
		// 
		// currentViewRadioButton
		// 
		resources.ApplyResources(this.currentViewRadioButton, "currentViewRadioButton");
		this.currentViewRadioButton.Name = "currentViewRadioButton";
		this.currentViewRadioButton.TabStop = true;
		this.currentViewRadioButton.UseVisualStyleBackColor = true;
		this.currentViewRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
		// 
		// selectedEntitiesRadioButton
		// 
		resources.ApplyResources(this.selectedEntitiesRadioButton, "selectedEntitiesRadioButton");
		this.selectedEntitiesRadioButton.Name = "selectedEntitiesRadioButton";
		this.selectedEntitiesRadioButton.TabStop = true;
		this.selectedEntitiesRadioButton.UseVisualStyleBackColor = true;
		this.selectedEntitiesRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
		// 
		// dorritorPartsOnlyCheckBox
		// 
		resources.ApplyResources(this.dorritorPartsOnlyCheckBox, "dorritorPartsOnlyCheckBox");
		this.dorritorPartsOnlyCheckBox.Name = "dorritorPartsOnlyCheckBox";
		this.dorritorPartsOnlyCheckBox.UseVisualStyleBackColor = true;
		this.dorritorPartsOnlyCheckBox.CheckedChanged += new System.EventHandler(this.DorritorPartsOnlyCheckBox_CheckedChanged);
		// 
		// label1
		// 
		this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// NorleTiaSelectPartsTargetPanel
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.label1);
		this.Controls.Add(this.dorritorPartsOnlyCheckBox);
		this.Controls.Add(this.selectedEntitiesRadioButton);
		this.Controls.Add(this.currentViewRadioButton);
		this.Controls.Add(this.drawingRadioButton);
		this.Name = "NorleTiaSelectPartsTargetPanel";
		this.ResumeLayout(false);
	}
	#region ICommandChildPanel
	public bool IsDrawing {
		set {
			drawingRadioButton.Checked = value;
		}
		get {
			return drawingRadioButton.Checked;
		}
	}
	public bool IsCurrentView {
		set {
			currentViewRadioButton.Checked = value;
		}
		get {
			return currentViewRadioButton.Checked;
		}
	}
	public bool IsSelectedEntities {
		set {
			selectedEntitiesRadioButton.Checked = value;
		}
		get {
			return selectedEntitiesRadioButton.Checked;
		}
	}
	public bool IsDorritorPartsOnly {
		set {
			dorritorPartsOnlyCheckBox.Checked = value;
		}
		get {
			return dorritorPartsOnlyCheckBox.Checked;
		}
	}
	public event EventHandler TargetChanged;
	public event EventHandler TargetConditionChanged;
	public virtual void AcquireParameters() {
		// A stored 0, 1 or 2 selects the drawing, current-view or selected-entities button, and
		// any other value falls back to the drawing button. Checking one button unchecks its
		// siblings and can raise TargetChanged.
		switch (Parameters.GetInt32("Cmd.Facility.NorleTiaSelectParts.Target", 0)) {
		case 0:
			IsDrawing = true;
			break;
		case 1:
			IsCurrentView = true;
			break;
		case 2:
			IsSelectedEntities = true;
			break;
		default:
			IsDrawing = true;
			break;
		}
		IsDorritorPartsOnly = Parameters.GetBoolean("Cmd.Facility.NorleTiaSelectParts.IsDorritorPartsOnly", true);
	}
	public virtual void UpdateParameters() {
		// The if chain sets the order of precedence. If no button is checked, for example after a
		// setter was given false, target stays 0 and the drawing scope is saved.
		int target = 0;
		if (IsDrawing) {
			target = 0;
		} else if (IsCurrentView) {
			target = 1;
		} else if (IsSelectedEntities) {
			target = 2;
		}
		Parameters.set_Int32("Cmd.Facility.NorleTiaSelectParts.Target", target);
		Parameters.set_Boolean("Cmd.Facility.NorleTiaSelectParts.IsDorritorPartsOnly", IsDorritorPartsOnly);
	}
	#endregion
	private void RadioButton_CheckedChanged(object sender, EventArgs e) {
		RadioButton radioButton = sender as RadioButton;
		// Switching from drawing to current view fires CheckedChanged twice: once for drawing (now
		// unchecked, ignored) and once for current view (checked). So one switch raises
		// TargetChanged only once.
		if ( (null != radioButton) && (radioButton.Checked) ) {
			EventHandler handler = TargetChanged;
			if (null != handler) {
				handler(this, EventArgs.Empty);
			}
		}
	}

	private void DorritorPartsOnlyCheckBox_CheckedChanged(object sender, EventArgs e) {
		// Fires on both checking and unchecking, including when AcquireParameters changes the
		// value.
		EventHandler handler = TargetConditionChanged;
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
