/*
 * Builds a command panel around one large button and an optional joint-selection checkbox with a
 * help icon. A click on the button, or a call to ButtonOpenDlgClick, raises ButtonOpenClick with
 * this panel as sender. After SetCutlengthMPanel shows the checkbox, the button is enabled only
 * while the checkbox is checked. AcquireParameters loads the check state from the application
 * parameters and syncs the button. UpdateParameters saves the check state and frees the
 * placeholder bitmap that ButtonImage creates when it is given null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Entities.Architecture;
using System.ComponentModel;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ValleLia.Entities.Facility;
using System.Drawing;
using CheckBox = ValleLia.Forms.Controls.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = ValleLia.Forms.Controls.Label;

namespace ValleLia.Commands {
  public class SpotPartsCreatePanel : UserControl, ICommandChildPanel {
    private FlatButton buttonOpenDlg;
    private CheckBox checkBoxSelectJoint;
    private HelpIcon helpIconSelectJoint;

    private System.ComponentModel.Container components;
    private System.Collections.Generic.List<SpotPartsCreatePanel.SpotPartsRecord> records;
    /// <summary>
    /// Blank bitmap shown when ButtonImage is set to null; it is created on first need and released
    /// in UpdateParameters.
    /// </summary>
    private System.Drawing.Bitmap imgNull;

    public SpotPartsCreatePanel() {
      bool initialized = false;
      // If construction throws after InitializeComponent, the finally block disposes the
      // half-built control; initialized marks success.
      try {
        this.InitializeComponent();
        Application.DpiHelper.SetupDefaultFont(this);
        // The panel starts as wide as the button's designer width, and SetWidthByRatio scales both
        // from there.
        this.Width = this.buttonOpenDlg.Width;
        this.Text = "部材の変更";
        initialized = true;
      }
      finally {
        if (!initialized)
          base.Dispose(true);
      }
    }

    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof (SpotPartsCreatePanel));
      this.buttonOpenDlg = new FlatButton();
      this.checkBoxSelectJoint = new CheckBox();
      this.helpIconSelectJoint = new HelpIcon();
      this.SuspendLayout();
      resources.ApplyResources((object) this.buttonOpenDlg, "buttonOpenDlg");
      this.buttonOpenDlg.ClipText = true;
      this.buttonOpenDlg.FlatStyle = false;
      this.buttonOpenDlg.LargeImage = true;
      ((Control) this.buttonOpenDlg).Name = "buttonOpenDlg";
      this.buttonOpenDlg.ShowImage = true;
      this.buttonOpenDlg.ButtonClick += new EventHandler(this.ButtonOpenDlg_ButtonClick);
      resources.ApplyResources((object) this.checkBoxSelectJoint, "checkBoxSelectJoint");
      ((Control) this.checkBoxSelectJoint).Name = "checkBoxSelectJoint";
      this.checkBoxSelectJoint.UseVisualStyleBackColor = true;
      this.checkBoxSelectJoint.CheckedChanged += new EventHandler(this.CheckBoxSelectJoint_CheckedChanged);
      resources.ApplyResources((object) this.helpIconSelectJoint, "helpIconSelectJoint");
      ((Control) this.helpIconSelectJoint).Name = "helpIconSelectJoint";
      this.helpIconSelectJoint.PageName = "SpotPartsCreatePanel_SelectJoint";
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add((Control) this.helpIconSelectJoint);
      this.Controls.Add((Control) this.checkBoxSelectJoint);
      this.Controls.Add((Control) this.buttonOpenDlg);
      ((Control) this).Name = "SpotPartsCreatePanel";
      this.ResumeLayout(false);
    }

    public string MsgText {
      get {
        return this.buttonOpenDlg.ButtonText;
      }
      set {
        this.buttonOpenDlg.ButtonText = value;
      }
    }

    public Image ButtonImage {
      get {
        return ((Label) this.buttonOpenDlg).Image;
      }
      set {
        // A null image is replaced by the shared blank 32x32 bitmap. After UpdateParameters
        // disposes it, the next null creates a new one.
        if (value == null) {
          if (this.imgNull == null)
            this.imgNull = new Bitmap(32, 32);
          value = (Image) this.imgNull;
        }
        ((Label) this.buttonOpenDlg).Image = value;
      }
    }

    public bool IsCutlengthMSelectJoint {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return this.checkBoxSelectJoint.Checked;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        this.checkBoxSelectJoint.Checked = value;
      }
    }

    /// <summary>
    /// Read-only view of the checkbox's Enabled state, which EnableCutlengthMPanel sets.
    /// </summary>
    public bool EnableCutlengthMSelectJoint {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return this.checkBoxSelectJoint.Enabled;
      }
    }

    public event EventHandler ButtonOpenClick;

    protected void raise_ButtonOpenClick(object value0, EventArgs value1) {
      // The handler list is copied to a local first, so a handler removed between the null check
      // and the call cannot cause a null invocation.
      EventHandler eventHandler = this.ButtonOpenClick;
      if (eventHandler == null)
        return;
      eventHandler(value0, value1);
    }

    public virtual void AcquireParameters() {
      // While the checkbox is hidden, nothing is loaded and the button keeps its current enabled
      // state.
      if (!this.checkBoxSelectJoint.Visible)
        return;
      string key = "CmdPanel.Facility.CutlengthMPanel.SelectJoint";
      // The value defaults to false when the key is absent, so on first use the button ends up
      // disabled.
      this.IsCutlengthMSelectJoint = Application.Parameters.GetBoolean(key, false);
      // The handler is called directly so the button's Enabled matches the loaded value even when
      // the check state did not change.
      this.CheckBoxSelectJoint_CheckedChanged((object) null, (EventArgs) null);
    }

    public virtual void UpdateParameters() {
      if (this.checkBoxSelectJoint.Visible) {
        string key = "CmdPanel.Facility.CutlengthMPanel.SelectJoint";
        Application.Parameters.set_Boolean(key, this.IsCutlengthMSelectJoint);
      }
      // The placeholder is released here, so a later null assignment to ButtonImage allocates a
      // fresh bitmap.
      Bitmap bitmap = this.imgNull;
      if (bitmap == null)
        return;
      ((Image) bitmap).Dispose();
      this.imgNull = (Bitmap) null;
    }

    public void SetWidthByRatio(double value) {
      // Zero or negative ratios are ignored. With width 120 and ratio 1.5 the panel becomes
      // Calc.Round(180) = 180, and the button is stretched to the same width.
      if (value <= 0.0)
        return;
      this.Width = (int) Calc.Round((double) this.Width * value);
      this.buttonOpenDlg.Width = this.Width;
    }

    public void SetCutlengthMPanel() {
      ((Control) this.helpIconSelectJoint).Visible = true;
      this.checkBoxSelectJoint.Visible = true;
      // The button moves down by a third of its height and shrinks to two thirds, so its bottom
      // edge stays put. With height 60 it moves down 20 and its height becomes 40. Every call
      // repeats the shrink.
      this.buttonOpenDlg.Location = new System.Drawing.Point(this.buttonOpenDlg.Location.X, this.buttonOpenDlg.Location.Y + ((Control) this.buttonOpenDlg).Height / 3);
      ((Control) this.buttonOpenDlg).Height = ((Control) this.buttonOpenDlg).Height / 3 * 2;
    }

    public void EnableCutlengthMPanel([MarshalAs(UnmanagedType.U1)] bool enable) {
      ((Control) this.helpIconSelectJoint).Enabled = enable;
      this.checkBoxSelectJoint.Enabled = enable;
      // This reads back the control's Enabled state. When it is off, the button is switched off
      // too. Otherwise the button follows the check state instead of being enabled outright.
      if (!((Control) this.checkBoxSelectJoint).Enabled)
        ((Control) this.buttonOpenDlg).Enabled = enable;
      else
        this.CheckBoxSelectJoint_CheckedChanged((object) null, (EventArgs) null);
    }

    /// <summary>
    /// Lets code trigger the same event as a user click, with this panel as sender and null event
    /// arguments.
    /// </summary>
    public void ButtonOpenDlgClick() {
      this.raise_ButtonOpenClick((object) this, (EventArgs) null);
    }

    private void ButtonOpenDlg_ButtonClick(object sender, EventArgs e) {
      this.raise_ButtonOpenClick((object) this, (EventArgs) null);
    }

    /// <summary>
    /// AcquireParameters and EnableCutlengthMPanel also call this directly with null arguments to
    /// resync the button.
    /// </summary>
    private void CheckBoxSelectJoint_CheckedChanged(object sender, EventArgs e) {
      ((Control) this.buttonOpenDlg).Enabled = this.checkBoxSelectJoint.Checked;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      // On the finalizer path only the base cleanup runs, and components is disposed only when
      // disposing is true.
      if (!disposing) {
        base.Dispose(false);
      }
      else {
        // The finally block makes the base disposal run even if disposing components throws.
        try {
          if (this.components != null)
            this.components.Dispose();
        }
        finally {
          base.Dispose(true);
        }
      }
    }

    private class SpotPartsRecord {
      public string Text;
    }
  }
}
