/*
 * A WinForms user control that collects the settings for drawing a list of points. These settings
 * are coordinate lines typed into a text box, model or paper coordinates, a point shape, whether
 * to show the point order, and millimeter or meter units. The constructor builds the child
 * controls and fills the shape drop-down from a dictionary of PointMark.Type display names. It
 * then routes value changes from the radio buttons, check boxes and shape box into one
 * PanelChanged event. AcquireParameters loads the settings from Application.Parameters through the
 * property setters, and UpdateParameters stores them back through the getters. The two buttons
 * only raise FileOpenButtonClick and DrawButtonClick, so the host does the file loading and
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Forms;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ValleLia.Commands.Debug {
  /// <summary>
  /// DrawPointArrayPanel Class.
  /// </summary>
  public class DrawPointArrayPanel : UserControl, ICommandChildPanel{
    /// <summary>
    /// All four stored settings use keys built from this prefix plus the property name, so it must
    /// not change between AcquireParameters and UpdateParameters.
    /// </summary>
    private const string PrefixParameters = "CmdPanel.Common.Debug.DrawPointArrayLinePanel.";
    /// <summary>
    /// Dictionary of PointMark.Type and its Japanese name.
    /// </summary>
    private Dictionary<PointMark.Type, string> pointTypeDict;

    //***************************************************************************************
    //  Constructor
    //***************************************************************************************
    /// <summary>
    /// Constructor.
    /// </summary>
    public DrawPointArrayPanel() {
      // Initializes a display.
      this.InitializeComponent();

      // Sets up the default font.
      ValleLia.Application.DpiHelper.SetupDefaultFont(this);

      // Initializes a dictionary.
      this.pointTypeDict = new Dictionary<PointMark.Type, string>() {
          { PointMark.Type.NONE, "ドット" },
          { PointMark.Type.Circle, "丸" },
          { PointMark.Type.Rectangle, "矩形" },
          { PointMark.Type.CROSS, "クロス" },
          { PointMark.Type.Plus, "十字" },
          { PointMark.Type.Mark, "丸・十字" },
      };
      // The drop-down holds only the display names, and PointType maps the selection back by
      // comparing names, so every name in the dictionary must be distinct.
      var names = this.pointTypeDict.Values;
      this.valueBoxShape.Items.AddRange(names);

      // This runs after InitializeComponent so the child controls exist. The initial Checked
      // values set there are assigned before hooking and so raise no PanelChanged.
      this.HookChangePanelEvent(this.Controls);

      this.Text = "点列の描画";
    }

    /// <summary>
    /// Lines of coordinates entered in the text box.
    /// </summary>
    public string[] TextBox {
      // Carriage returns are removed before splitting on line feeds, so "1,2\r\n3,4" gives "1,2"
      // and "3,4". A trailing newline adds a final empty string, and an empty box gives one empty
      // string. Parsing each line is left to the caller.
      get { return multilineTextBox.Text.Replace("\r", "").Split('\n'); }
    }

    /// <summary>
    /// Determine whether to use coordinates of World system. 
    /// </summary>
    public bool AsModel {
      get { return this.radioButtonModel.Checked; }
      set {
        // Both buttons are set explicitly, so assigning false leaves the paper button checked.
        this.radioButtonModel.Checked = value;
        this.radioButtonPaper.Checked = !value;
      }
    }

    /// <summary>
    /// Get and set point shape type. 
    /// </summary>
    public PointMark.Type PointType {
      get {
        foreach (var key in this.pointTypeDict.Keys) {
          // This is a linear search of the six entries by display text.
          if (this.pointTypeDict[key] == this.valueBoxShape.SelectedItem.ToString()) {
            return key;
          }
        }
        // Reached only when the selected text matches no dictionary name, so the valvavan shape is the
        // fallback.
        return PointMark.Type.NONE;
      }
      set {
        // Assigning a value that has an entry selects its display name in the drop-down.
        if (this.pointTypeDict.ContainsKey(value)) {
          this.valueBoxShape.SelectedItem = this.pointTypeDict[value];
        } else {
          // A shape with no entry in the dictionary falls back to the valvavan, so the drop-down is
          // never left unset by this setter.
          this.valueBoxShape.SelectedItem = this.pointTypeDict[PointMark.Type.NONE];
        }
      }
    }

    /// <summary>
    /// Get and set whether to show the order of points.
    /// </summary>
    public bool ShowValvavanOrder {
      get { return this.checkBoxValvavanOrder.Checked; }
      set { this.checkBoxValvavanOrder.Checked = value; }
    }

    /// <summary>
    /// Get and set unit of points.
    /// True: Millimeters, False: Meters.
    /// </summary>
    public bool UnitMillimeter {
      get { return this.radioButtonMM.Checked; }
      set {
        this.radioButtonMM.Checked = value;
        this.radioButtonM.Checked = !value;
      }
    }

    #region ICommandChildPanel Members

    /// <summary>
    /// Temporary function that loading parameter using Parameters Class.
    /// </summary>
    public virtual void AcquireParameters() {
      // Values go through the property setters, so a loaded value that differs from the current
      // control state can raise PanelChanged through the hooked events. The defaults used when no
      // value is stored are model coordinates, CROSS, order shown and millimeters.
      this.AsModel = Application.Parameters.GetBoolean(PrefixParameters + "AsModel", true);
      this.PointType = Application.Parameters.GetEnum<PointMark.Type>(PrefixParameters + "PointType", PointMark.Type.CROSS);
      this.ShowValvavanOrder = Application.Parameters.GetBoolean(PrefixParameters + "ShowValvavanOrder", true);
      this.UnitMillimeter = Application.Parameters.GetBoolean(PrefixParameters + "UnitMillimeter", true);
    }

    /// <summary>
    /// Temporary function that the parameter updated.
    /// </summary>
    public virtual void UpdateParameters() {
      // This writes the current control state under the same keys that AcquireParameters reads.
      Application.Parameters.set_Boolean(PrefixParameters + "AsModel", this.AsModel);
      Application.Parameters.SetValue<PointMark.Type>(PrefixParameters + "PointType", this.PointType);
      Application.Parameters.set_Boolean(PrefixParameters + "ShowValvavanOrder", this.ShowValvavanOrder);
      Application.Parameters.set_Boolean(PrefixParameters + "UnitMillimeter", this.UnitMillimeter);
    }

    #endregion

    #region PanelChanged Event

    /// <summary>  
    /// Occurs when Panel has been Changed.  
    /// </summary>  
    public event EventHandler PanelChanged;

    /// <summary>  
    /// Called when Panel has been Changed.  
    /// </summary>  
    protected void raise_PanelChanged(object sender, EventArgs e) {
      // With no subscribers, raising the event does nothing.
      if (PanelChanged != null) {
        PanelChanged(sender, e);
      }
    }
    #endregion
    
    /// <summary>
    /// Hooks the change events of these controls.
    /// </summary>
    /// <param name="controls">controls</param>
    private void HookChangePanelEvent(Control.ControlCollection controls) {
      // The radio buttons live inside panel1 and panel2, so without the recursion into Panel
      // controls their changes would never reach PanelChanged.
      foreach (Control control in controls) {
        if (control is Panel) {
          // Runs recursively for panels.
          this.HookChangePanelEvent(control.Controls);

        } else if (control is RadioButton) {
          (control as RadioButton).CheckedChanged += new EventHandler(this.ControlChanged);
        } else if (control is CheckBox) {
          (control as CheckBox).CheckedChanged += new EventHandler(this.ControlChanged);
        } else if (control == this.valueBoxShape) {
          // The shape box is matched by reference rather than by type, and its selection change
          // raises PanelChanged.
          this.valueBoxShape.SelectedIndexChanged += this.ControlChanged;
        }
      }
    }

    /// <summary>  
    /// The event occurred when the value of a control had been changed.  
    /// </summary>  
    private void ControlChanged(object sender, EventArgs e) {
      // The sender passed on is the control that changed, not this panel.
      this.raise_PanelChanged(sender, e);
    }
    #region FileOpenButtonClick Event
    /// <summary>  
    /// Occurs when Button for loading File has been Clicked.  
    /// </summary>  
    public event EventHandler FileOpenButtonClick;

    /// <summary>  
    /// Called when Button for loading File has been Clicked.  
    /// </summary>  
    protected void raise_FileOpenButtonClick(object sender, EventArgs e) {
      if (FileOpenButtonClick != null) {
        FileOpenButtonClick(sender, e);
      }
    }

    private void FlatButtonStart_ButtonClick(object sender, EventArgs e) {
      // Listeners receive this panel as the sender, not the button.
      this.raise_FileOpenButtonClick(this, EventArgs.Empty);
    }
    #endregion

    #region DrawButtonClick Event
    /// <summary>  
    /// Occurs when Button for drawing has been Clicked.  
    /// </summary>  
    public event EventHandler DrawButtonClick;

    /// <summary>  
    /// Called when Button for drawing has been Clicked.  
    /// </summary>  
    protected void raise_DrawButtonClick(object sender, EventArgs e) {
      if (DrawButtonClick != null) {
        DrawButtonClick(sender, e);
      }
    }

    private void FlatButtonDraw_ButtonClick(object sender, EventArgs e) {
      // As with the file button, the sender passed on is this panel.
      this.raise_DrawButtonClick(this, EventArgs.Empty);
    }
    #endregion

    #region Windows Form Designer generated code

    private ValleLia.Forms.Controls.FlatButton flatButtonStart;
    private Label label1;
    private ValleLia.Forms.Controls.RadioButton radioButtonModel;
    private ValleLia.Forms.Controls.RadioButton radioButtonPaper;
    private ValleLia.Forms.Controls.FlatButton flatButtonDraw;
    private ValleLia.Forms.Controls.MultilineTextBox multilineTextBox;
    private ValleLia.Forms.Controls.ValueBox valueBoxShape;
    private ValleLia.Forms.Controls.CheckBox checkBoxValvavanOrder;
    private ToolTip toolTipTextBox;
    private Label label2;
    private ValleLia.Forms.Controls.RadioButton radioButtonM;
    private ValleLia.Forms.Controls.RadioButton radioButtonMM;
    private Panel panel1;
    private Panel panel2;
    private IContainer components;

    /// <summary>
    /// Releases the resources used by this panel.
    /// </summary>
    /// <param name="disposing">true to release managed resources.</param>
    protected override void Dispose(bool disposing) {
      // components owns the tooltip, so disposing it also releases the tooltip.
      if (disposing && this.components != null) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// panel1 groups the model and paper buttons, and panel2 groups the meter and millimeter
    /// buttons, so each pair is mutually exclusive on its own. The model and millimeter buttons
    /// start checked, which matches the defaults used by AcquireParameters.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.flatButtonStart = new ValleLia.Forms.Controls.FlatButton();
      this.label1 = new System.Windows.Forms.Label();
      this.radioButtonModel = new ValleLia.Forms.Controls.RadioButton();
      this.radioButtonPaper = new ValleLia.Forms.Controls.RadioButton();
      this.flatButtonDraw = new ValleLia.Forms.Controls.FlatButton();
      this.multilineTextBox = new ValleLia.Forms.Controls.MultilineTextBox();
      this.valueBoxShape = new ValleLia.Forms.Controls.ValueBox();
      this.checkBoxValvavanOrder = new ValleLia.Forms.Controls.CheckBox();
      this.toolTipTextBox = new System.Windows.Forms.ToolTip(this.components);
      this.label2 = new System.Windows.Forms.Label();
      this.radioButtonM = new ValleLia.Forms.Controls.RadioButton();
      this.radioButtonMM = new ValleLia.Forms.Controls.RadioButton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // flatButtonStart
      // 
      this.flatButtonStart.ButtonText = "座標点を列挙したテキストファイルを指定";
      this.flatButtonStart.FlatStyle = false;
      this.flatButtonStart.Location = new System.Drawing.Point(0, 44);
      this.flatButtonStart.Name = "flatButtonStart";
      this.flatButtonStart.Size = new System.Drawing.Size(214, 22);
      this.flatButtonStart.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
      this.flatButtonStart.ButtonClick += new System.EventHandler(this.FlatButtonStart_ButtonClick);
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(219, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(54, 22);
      this.label1.TabIndex = 1;
      this.label1.Text = "点の種類";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // radioButtonModel
      // 
      this.radioButtonModel.Checked = true;
      this.radioButtonModel.Location = new System.Drawing.Point(0, 0);
      this.radioButtonModel.Name = "radioButtonModel";
      this.radioButtonModel.Size = new System.Drawing.Size(80, 22);
      this.radioButtonModel.TabIndex = 0;
      this.radioButtonModel.TabStop = true;
      this.radioButtonModel.Text = "モデル座標";
      // 
      // radioButtonPaper
      // 
      this.radioButtonPaper.Location = new System.Drawing.Point(86, 0);
      this.radioButtonPaper.Name = "radioButtonPaper";
      this.radioButtonPaper.Size = new System.Drawing.Size(88, 22);
      this.radioButtonPaper.TabIndex = 1;
      this.radioButtonPaper.Text = "ペーパー座標";
      // 
      // flatButtonDraw
      // 
      this.flatButtonDraw.ButtonText = "描\r\n画";
      this.flatButtonDraw.FlatStyle = false;
      this.flatButtonDraw.Location = new System.Drawing.Point(189, 0);
      this.flatButtonDraw.Name = "flatButtonDraw";
      this.flatButtonDraw.Size = new System.Drawing.Size(25, 44);
      this.flatButtonDraw.ButtonClick += new System.EventHandler(this.FlatButtonDraw_ButtonClick);
      // 
      // multilineTextBox
      // 
      this.multilineTextBox.Location = new System.Drawing.Point(0, 0);
      this.multilineTextBox.Name = "multilineTextBox";
      this.multilineTextBox.Size = new System.Drawing.Size(186, 44);
      this.multilineTextBox.TabIndex = 0;
      this.toolTipTextBox.SetToolTip(this.multilineTextBox, "点の座標を一行ずつ手入力します。\r\n（CTRL+ENTERで改行）");
      // 
      // valueBoxShape
      // 
      this.valueBoxShape.Location = new System.Drawing.Point(214, 22);
      this.valueBoxShape.Name = "valueBoxShape";
      this.valueBoxShape.Size = new System.Drawing.Size(154, 22);
      this.valueBoxShape.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.valueBoxShape.TabIndex = 3;
      this.valueBoxShape.Title = "点の形状";
      // 
      // checkBoxValvavanOrder
      // 
      this.checkBoxValvavanOrder.Location = new System.Drawing.Point(376, 22);
      this.checkBoxValvavanOrder.Name = "checkBoxValvavanOrder";
      this.checkBoxValvavanOrder.Size = new System.Drawing.Size(130, 22);
      this.checkBoxValvavanOrder.TabIndex = 4;
      this.checkBoxValvavanOrder.Text = "点の順番を表示する";
      // 
      // toolTipTextBox
      // 
      this.toolTipTextBox.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(219, 44);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(54, 22);
      this.label2.TabIndex = 5;
      this.label2.Text = "点の単位";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // radioButtonM
      // 
      this.radioButtonM.Location = new System.Drawing.Point(86, 0);
      this.radioButtonM.Name = "radioButtonM";
      this.radioButtonM.Size = new System.Drawing.Size(66, 22);
      this.radioButtonM.TabIndex = 1;
      this.radioButtonM.Text = "メートル";
      // 
      // radioButtonMM
      // 
      this.radioButtonMM.Checked = true;
      this.radioButtonMM.Location = new System.Drawing.Point(0, 0);
      this.radioButtonMM.Name = "radioButtonMM";
      this.radioButtonMM.Size = new System.Drawing.Size(80, 22);
      this.radioButtonMM.TabIndex = 0;
      this.radioButtonMM.TabStop = true;
      this.radioButtonMM.Text = "ミリメートル";
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.radioButtonModel);
      this.panel1.Controls.Add(this.radioButtonPaper);
      this.panel1.Location = new System.Drawing.Point(276, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(180, 22);
      this.panel1.TabIndex = 2;
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.radioButtonM);
      this.panel2.Controls.Add(this.radioButtonMM);
      this.panel2.Location = new System.Drawing.Point(279, 44);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(159, 22);
      this.panel2.TabIndex = 6;
      // 
      // DrawPointArrayPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.checkBoxValvavanOrder);
      this.Controls.Add(this.valueBoxShape);
      this.Controls.Add(this.multilineTextBox);
      this.Controls.Add(this.flatButtonDraw);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.flatButtonStart);
      this.Name = "DrawPointArrayPanel";
      this.Size = new System.Drawing.Size(500, 66);
      this.panel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
