/*
 * A WinForms panel that holds three option check boxes, loads and saves their states in the
 * Parameters store under fixed keys, and mirrors user changes onto a linked panel of the same
 * type. AcquireParameters reads the stored values, with defaults of off for multiple-wire mode and
 * on for the article mark and height change, and UpdateParameters writes them back.
 * InitContextPanel copies state from another panel while events are suppressed, then links that
 * panel so later clicks here are pushed to it. The check box handlers raise
 * MultipleWireModeChanged or ParamChanged unless suppression is active.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Drawing;

namespace ValleLia.Commands.Electric;

public class EndOfUseCreateCommonModePanel : UserControl, ICommandChildPanel
{
	private CheckBox isMultipleWireModeCheckBox;

	private CheckBox changeHeightCheckBox;

	private CheckBox addArticleMarkCheckBox;

	/// <summary>
	/// required designer variable.
	/// </summary>
	private global::System.ComponentModel.Container components;

	private EndOfUseCreateCommonModePanel ribbonControl;

	/// <summary>
	/// While true, the CheckedChanged handlers do nothing, so copying values in InitContextPanel
	/// neither writes back to the source panel nor raises events.
	/// </summary>
	private bool skipEvent;

	public event EventHandler ParamChanged;

	public event EventHandler MultipleWireModeChanged;

	public bool IsMultipleWireMode
	{
		get
		{
			return isMultipleWireModeCheckBox.Checked;
		}
		set
		{
			isMultipleWireModeCheckBox.Checked = value;
		}
	}

	public bool AddArticleMark
	{
		get
		{
			return addArticleMarkCheckBox.Checked;
		}
		set
		{
			addArticleMarkCheckBox.Checked = value;
		}
	}

	public bool ChangeHeight
	{
		get
		{
			return changeHeightCheckBox.Checked;
		}
		set
		{
			changeHeightCheckBox.Checked = value;
		}
	}

	public EndOfUseCreateCommonModePanel()
	{
		// Set only after every setup step succeeds; if any step throws, the finally block disposes
		// the partly built control before the exception leaves the constructor.
		bool initialized = false;
		try
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "Movement condition";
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

	public virtual void AcquireParameters()
	{
		string text = "CmdPanel.Electric.EndOfUseCreateCommonModePanel.IsMultipleWireMode";
		IsMultipleWireMode = Parameters.GetBoolean(text, false);
		string addArticleMarkKey = "CmdPanel.Electric.EndOfUseCreateCommonModePanel.AddArticleMark";
		// The mark is stored as a double, so any nonzero value reads as checked; the default 1.0
		// gives checked, and UpdateParameters writes 1 or 0 to match.
		bool addArticleMark = Parameters.GetDouble(addArticleMarkKey, 1.0) != 0.0;
		AddArticleMark = addArticleMark;
		string changeHeightKey = "CmdPanel.Electric.EndOfUseCreateCommonModePanel.ChangeHeight";
		ChangeHeight = Parameters.GetBoolean(changeHeightKey, true);
	}

	public virtual void UpdateParameters()
	{
		string text = "CmdPanel.Electric.EndOfUseCreateCommonModePanel.IsMultipleWireMode";
		Parameters.set_Boolean(text, IsMultipleWireMode);
		string addArticleMarkKey = "CmdPanel.Electric.EndOfUseCreateCommonModePanel.AddArticleMark";
		double value = AddArticleMark ? 1 : 0;
		Parameters.set_Double(addArticleMarkKey, value);
		string changeHeightKey = "CmdPanel.Electric.EndOfUseCreateCommonModePanel.ChangeHeight";
		Parameters.set_Boolean(changeHeightKey, ChangeHeight);
	}

	public void InitContextPanel(EndOfUseCreateCommonModePanel control)
	{
		skipEvent = true;
		IsMultipleWireMode = control.IsMultipleWireMode;
		AddArticleMark = control.AddArticleMark;
		ChangeHeight = control.ChangeHeight;
		skipEvent = false;
		// The link runs one way: from now on, clicks on this panel set the other panel's
		// properties, but that panel does not update this one.
		ribbonControl = control;
	}

	private void IsMultipleWireModeCheckBox_CheckedChanged(object sender, EventArgs e)
	{
		if (!skipEvent)
		{
			if (ribbonControl != null)
			{
				ribbonControl.IsMultipleWireMode = IsMultipleWireMode;
			}
			// Only the multiple-wire box raises its own event; the other two boxes share
			// ParamChanged.
			this.MultipleWireModeChanged?.Invoke(sender, e);
		}
	}

	private void AddArticleMarkCheckBox_CheckedChanged(object sender, EventArgs e)
	{
		if (!skipEvent)
		{
			if (ribbonControl != null)
			{
				ribbonControl.AddArticleMark = AddArticleMark;
			}
			this.ParamChanged?.Invoke(sender, e);
		}
	}

	private void ChangeHeightCheckBox_CheckedChanged(object sender, EventArgs e)
	{
		if (!skipEvent)
		{
			if (ribbonControl != null)
			{
				ribbonControl.ChangeHeight = ChangeHeight;
			}
			this.ParamChanged?.Invoke(sender, e);
		}
	}

	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(EndOfUseCreateCommonModePanel));
		isMultipleWireModeCheckBox = new CheckBox();
		changeHeightCheckBox = new CheckBox();
		addArticleMarkCheckBox = new CheckBox();
		SuspendLayout();
		resources.ApplyResources(isMultipleWireModeCheckBox, "isMultipleWireModeCheckBox");
		isMultipleWireModeCheckBox.Name = "isMultipleWireModeCheckBox";
		isMultipleWireModeCheckBox.UseVisualStyleBackColor = true;
		isMultipleWireModeCheckBox.CheckedChanged += IsMultipleWireModeCheckBox_CheckedChanged;
		resources.ApplyResources(changeHeightCheckBox, "changeHeightCheckBox");
		changeHeightCheckBox.Name = "changeHeightCheckBox";
		changeHeightCheckBox.UseVisualStyleBackColor = true;
		changeHeightCheckBox.CheckedChanged += ChangeHeightCheckBox_CheckedChanged;
		resources.ApplyResources(addArticleMarkCheckBox, "addArticleMarkCheckBox");
		addArticleMarkCheckBox.Name = "addArticleMarkCheckBox";
		addArticleMarkCheckBox.UseVisualStyleBackColor = true;
		addArticleMarkCheckBox.CheckedChanged += AddArticleMarkCheckBox_CheckedChanged;
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Dpi;
		Controls.Add(addArticleMarkCheckBox);
		Controls.Add(changeHeightCheckBox);
		Controls.Add(isMultipleWireModeCheckBox);
		Name = "EndOfUseCreateCommonModePanel";
		ResumeLayout(false);
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		// With disposing true, the components are released first and the base is still disposed if
		// that throws; a finalizer call skips managed cleanup.
		if (disposing)
		{
			try
			{
				DisposeManagedResources();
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

	private void DisposeManagedResources()
	{
		global::System.ComponentModel.Container container = components;
		if (container != null)
		{
			((global::System.IDisposable)container).Dispose();
		}
		// Keeps this object reachable until the components have been disposed.
		global::System.GC.KeepAlive(this);
	}
}
