/*
 * A settings panel for placing a lighting-fixture figure. It offers three figure kinds, a choice
 * of whether height or width is the given dimension, a size box for each dimension, and a border
 * option. Each figure kind keeps its own width, height and height-or-width choice in the
 * application parameters. Changing the kind saves the boxes under the kind being left and loads
 * the values stored for the kind being chosen. Control events are passed on to callers as three
 * public events, each raised with null event arguments. Callers load the stored state with
 * AcquireParameters and write it back with UpdateParameters.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;

namespace ValleLia.Commands.Drawing
  {
  /// <summary>
  /// 照明器具図形作図パネル
  /// </summary>
  public class LightingEquipmentFigureCreatePanel2 : System.Windows.Forms.UserControl, ICommandChildPanel
    {
    /// <summary>
      /// 図形タイプ
      /// </summary>
    public enum FIGURE_TYPE
    {
      /// <summary>
      /// TEXT_AND_DRAWING is set to 0, so DRAWING_ONLY and PHOTO become 1 and 2. The getter, the
      /// handlers and the parameter methods all test a kind by comparing against these members.
      /// </summary>
      FIGURE_TYPE_TEXT_AND_DRAWING = 0,           //  文字、器具配置図
      FIGURE_TYPE_DRAWING_ONLY,	// 器具配置図のみ
      FIGURE_TYPE_PHOTO,	// 写真と文字
    }

    /// <summary>
    /// The height and width radio buttons are added straight to the panel itself. That keeps them
    /// in a group separate from the three figure-kind buttons, which are placed inside panel1.
    /// </summary>
    private System.Windows.Forms.RadioButton heightRadioButton;
    private System.Windows.Forms.RadioButton widthRadioButton;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox drawBorderCheckBox;
    private ValueBox heightSizeValueBox;
    private ValueBox   widthSizeValueBox;
    private HelpIcon helpIcon;
    /// <summary>
    /// These three buttons share panel1, so checking one unchecks the other two. Each of them
    /// raises both a CheckedChanged event and an EnabledChanged event.
    /// </summary>
    private System.Windows.Forms.RadioButton textAndDrawingRadioButton;
    private System.Windows.Forms.RadioButton drawingOnlyRadioButton;
    private System.Windows.Forms.RadioButton photoRadioButton;
    private System.Windows.Forms.Panel panel1;
    private System.ComponentModel.Container components;

    /// <summary>
      /// コンストラクタ
      /// </summary>
    public LightingEquipmentFigureCreatePanel2()
      {
      // The flag stays false if building the controls or setting up the font throws. In that case
      // the finally block disposes the half-built control before the exception leaves the
      // constructor.
      bool initialized = false;
      try
        {
        this.InitializeComponent();
        DpiHelper.SetupDefaultFont(this);
        this.Text = "作図方法";
        initialized = true;
        }
      finally
        {
        if (!initialized)
          {
          // This calls the base Dispose directly and skips this class's override.
          base.Dispose(true);
          }
        }
      }
    /// <summary>
    /// Layout is suspended on panel1 and on the panel itself while controls are created, given
    /// their resource settings and added. Both are resumed at the end. Event handlers are attached
    /// here, so the handlers further down only run after this method has finished wiring them.
    /// </summary>
    private void InitializeComponent()
      {
      //////字リソースのインスタンスを生成する
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LightingEquipmentFigureCreatePanel2));
      this.heightRadioButton = new System.Windows.Forms.RadioButton();
      this.widthRadioButton = new System.Windows.Forms.RadioButton();
      this.label1 = new System.Windows.Forms.Label();
      this.drawBorderCheckBox = new System.Windows.Forms.CheckBox();
      this.heightSizeValueBox = new ValueBox();
      this.widthSizeValueBox = new ValueBox();
      this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
      this.textAndDrawingRadioButton = new System.Windows.Forms.RadioButton();
      this.drawingOnlyRadioButton = new System.Windows.Forms.RadioButton();
      this.photoRadioButton = new System.Windows.Forms.RadioButton();
      this.panel1 = new System.Windows.Forms.Panel();
      ////////Panelクラス SUspendLayout
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      ////
      //// heightRadioButton
      ////
      resources.ApplyResources(this.heightRadioButton, "heightRadioButton");
      this.heightRadioButton.Name = "heightRadioButton";
      this.heightRadioButton.UseVisualStyleBackColor = true;
      this.heightRadioButton.CheckedChanged += new System.EventHandler(this.VerticalRadioButton_CheckedChanged);
      ////
      //// widthRadioButton
      ////
      this.widthRadioButton.Checked = true;
      resources.ApplyResources(this.widthRadioButton, "widthRadioButton");
      this.widthRadioButton.Name = "widthRadioButton";
      this.widthRadioButton.TabStop = true;
      this.widthRadioButton.UseVisualStyleBackColor = true;
      ////
      //// label1
      ////
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      ////
      //// drawBorderCheckBox
      ////
      resources.ApplyResources(this.drawBorderCheckBox, "drawBorderCheckBox");
      this.drawBorderCheckBox.Name = "drawBorderCheckBox";
      this.drawBorderCheckBox.UseVisualStyleBackColor = true;
      this.drawBorderCheckBox.CheckedChanged += new System.EventHandler(this.DrawBorderCheckBox_CheckedChanged);
      ////
      //// heightSizeValueBox
      ////
      resources.ApplyResources(this.heightSizeValueBox, "heightSizeValueBox");
      this.heightSizeValueBox.Name = "heightSizeValueBox";
      this.heightSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
      this.heightSizeValueBox.ValueChanged += new System.EventHandler(this.SizeValueBox_ValueChanged);
      ////
      //// widthSizeValueBox
      ////
      resources.ApplyResources(this.widthSizeValueBox, "widthSizeValueBox");
      this.widthSizeValueBox.Name = "widthSizeValueBox";
      this.widthSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
      this.widthSizeValueBox.ValueChanged += new System.EventHandler(this.SizeValueBox_ValueChanged);
      ////
      //// helpIcon
      ////
      resources.ApplyResources(this.helpIcon, "helpIcon");
      this.helpIcon.Name = "helpIcon";
      this.helpIcon.PageName = "LightingEquipmentFigureCreatePanel";
      ////
      //// textAndDrawingRadioButton
      ////
      resources.ApplyResources(this.textAndDrawingRadioButton, "textAndDrawingRadioButton");
      this.textAndDrawingRadioButton.Name = "textAndDrawingRadioButton";
      this.textAndDrawingRadioButton.TabStop = true;
      this.textAndDrawingRadioButton.UseVisualStyleBackColor = true;
      this.textAndDrawingRadioButton.CheckedChanged += new System.EventHandler(this.FigureTypeRadioButton_CheckedChanged);
      this.textAndDrawingRadioButton.EnabledChanged += new System.EventHandler(this.FigureTypeRadioButton_EnabledChanged);
      ////
      //// drawingOnlyRadioButton
      ////
      resources.ApplyResources(this.drawingOnlyRadioButton, "drawingOnlyRadioButton");
      this.drawingOnlyRadioButton.Name = "drawingOnlyRadioButton";
      this.drawingOnlyRadioButton.UseVisualStyleBackColor = true;
      this.drawingOnlyRadioButton.CheckedChanged += new System.EventHandler(this.FigureTypeRadioButton_CheckedChanged);
      this.drawingOnlyRadioButton.EnabledChanged += new System.EventHandler(this.FigureTypeRadioButton_EnabledChanged);
      ////
      //// photoRadioButton
      ////
      resources.ApplyResources(this.photoRadioButton, "photoRadioButton");
      this.photoRadioButton.Name = "photoRadioButton";
      this.photoRadioButton.UseVisualStyleBackColor = true;
      this.photoRadioButton.CheckedChanged += new System.EventHandler(this.FigureTypeRadioButton_CheckedChanged);
      this.photoRadioButton.EnabledChanged += new System.EventHandler(this.FigureTypeRadioButton_EnabledChanged);

      this.panel1.Controls.Add(this.textAndDrawingRadioButton);
      this.panel1.Controls.Add(this.photoRadioButton);
      this.panel1.Controls.Add(this.drawingOnlyRadioButton);

      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";

      ////
      //// LightingEquipmentFigureCreatePanel2
      ////
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.helpIcon);
      this.Controls.Add(this.widthSizeValueBox);
      this.Controls.Add(this.heightSizeValueBox);
      this.Controls.Add(this.drawBorderCheckBox);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.widthRadioButton);
      this.Controls.Add(this.heightRadioButton);
      this.Name = "LightingEquipmentFigureCreatePanel2";
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
      }

    /// <summary>
      /// 図形タイプ
      /// </summary>
    public LightingEquipmentFigureCreatePanel2.FIGURE_TYPE FigureType
      {
      // The buttons are tested in a fixed order, and PHOTO is the fallback. If stored parameters
      // leave all three buttons unchecked, the result is PHOTO.
      get
        {
        if (this.textAndDrawingRadioButton.Checked)
          {
          return LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_TEXT_AND_DRAWING;
          }
        else if (this.drawingOnlyRadioButton.Checked)
          {
          return LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_DRAWING_ONLY;
          }
        else
          {
          return LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_PHOTO;
          }
        }
      }
    /// <summary>
      /// 文字と器具配置図を有効にするか
      /// </summary>
    public System.Boolean TextAndDrawingRadioButtonEnabled
      {
      get
        {
        return this.textAndDrawingRadioButton.Enabled;
        }
      // Disabling the button for the kind that is currently checked raises EnabledChanged, and the
      // handler then moves the selection to another kind.
      set
        {
        this.textAndDrawingRadioButton.Enabled = value;
        }
      }
    /// <summary>
      /// 器具配置図のみを有効にするか
      /// </summary>
    public System.Boolean DrawingOnlyRadioButtonEnabled
      {
      get
        {
        return this.drawingOnlyRadioButton.Enabled;
        }
      set
        {
        this.drawingOnlyRadioButton.Enabled = value;
        }
      }
    /// <summary>
      /// 写真と文字   を有効にするか
      /// </summary>
    public System.Boolean PhotoRadioButtonEnabled
      {
      get
        {
        return this.photoRadioButton.Enabled;
        }
      set
        {
        this.photoRadioButton.Enabled = value;
        }
      }

    /// <summary>
      /// 指定された図形の高さを選択したかどうか
      /// </summary>
    public System.Boolean IsSelectHeight
      {
      // True means height is the given dimension and the height box is the editable one. False
      // means width.
      get
        {
        return this.heightRadioButton.Checked;
        }
      }
    /// <summary>
      /// 図形の幅
      /// </summary>
    public System.Double FigureSizeWidth
      {
      get
        {
        return this.widthSizeValueBox.ValueDouble;
        }
      set
        {
        this.widthSizeValueBox.ValueDouble = value;
        }
      }
    /// <summary>
      /// 図形の高さ
      /// </summary>
    public System.Double FigureSizeHeight
      {
      get
        {
        return this.heightSizeValueBox.ValueDouble;
        }
      set
        {
        this.heightSizeValueBox.ValueDouble = value;
        }
      }
    /// <summary>
      /// 枠を描画するか
      /// </summary>
    public System.Boolean IsDrawBorder
      {
      get
        {
        return this.drawBorderCheckBox.Checked;
        }
      }

    /// <summary>
      /// 図形タイプが変更された
      /// </summary>
    public event System.EventHandler FigureTypeChanged;

    /// <summary>
      /// サイズが変更された
      /// </summary>
    public event System.EventHandler FigureSizeChanged;

    /// <summary>
      /// 枠の描画状態が変更された
      /// </summary>
    public event System.EventHandler DrawBorderChanged;

    /// <summary>
      /// パラメータを取得する
      /// </summary>
    public virtual void AcquireParameters()
      {
      // Defaults give text-and-drawing checked and the others unchecked. Each Checked assignment
      // can raise FigureTypeRadioButton_CheckedChanged, which loads or saves sizes for the kind
      // whose button changed.
      this.textAndDrawingRadioButton.Checked = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.TextAndDrawingRadioButton.Checked", true);
      this.drawingOnlyRadioButton.Checked = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.DrawingOnlyRadioButton.Checked", false);
      this.photoRadioButton.Checked = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.PhotoRadioButton.Checked", false);
      this.drawBorderCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.DrawBorder", false);
      // Runs after all three buttons are set, so it loads the sizes for whichever kind ends up
      // checked.
      this.AcquireParametersFigureSize(this.FigureType);
      }
    /// <summary>
      /// パラメータを保存する
      /// </summary>
    public virtual void UpdateParameters()
      {
      // Only the current kind's sizes are written here. The sizes of the other kinds were stored
      // when the user switched away from them.
      ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.TextAndDrawingRadioButton.Checked", this.textAndDrawingRadioButton.Checked);
      ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.DrawingOnlyRadioButton.Checked", this.drawingOnlyRadioButton.Checked);
      ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.PhotoRadioButton.Checked", this.photoRadioButton.Checked);
      ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.DrawBorder", this.drawBorderCheckBox.Checked);
      this.UpdateParametersFigureSize(this.FigureType);
      }

    /// <summary>
      /// 図形サイズのパラメータを取得する
      /// </summary>
      /// <param name="figureType">図形タイプ</param>
    private void AcquireParametersFigureSize(LightingEquipmentFigureCreatePanel2.FIGURE_TYPE figureType)
      {
      // Text-and-drawing uses the keys with no suffix and defaults to height 40, width 100.
      // Drawing-only uses the ".DrawingOnly" keys with defaults 20 and 50. Photo uses the ".Photo"
      // keys with defaults 40 and 100. Every kind defaults to height being selected.
      if (figureType == LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_TEXT_AND_DRAWING)
        {
        this.heightSizeValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.HeightSize", 40);
        this.widthSizeValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.WidthSize", 100);
        this.heightRadioButton.Checked = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.Vertical", true);
        }
      else if (figureType == LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_DRAWING_ONLY)
        {
        this.heightSizeValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.HeightSize.DrawingOnly", 20);
        this.widthSizeValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.WidthSize.DrawingOnly", 50);
        this.heightRadioButton.Checked = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.Vertical.DrawingOnly", true);
        }
      else
        {
        this.heightSizeValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.HeightSize.Photo", 40);
        this.widthSizeValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.WidthSize.Photo", 100);
        this.heightRadioButton.Checked = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.Vertical.Photo", true);
        }
      // Unchecking a radio button does not check its partner. So when the stored Vertical value is
      // false, this line is what checks the width button and keeps exactly one of the pair
      // selected.
      this.widthRadioButton.Checked = !this.heightRadioButton.Checked;
      }

    /// <summary>
      /// 図形サイズのパラメータを保存する
      /// </summary>
      /// <param name="figureType">図形タイプ</param>
    private void UpdateParametersFigureSize(LightingEquipmentFigureCreatePanel2.FIGURE_TYPE figureType)
      {
      // Must use the same keys as AcquireParametersFigureSize, branch for branch. Otherwise values
      // saved under one kind would be read back under another.
      if (figureType == LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_TEXT_AND_DRAWING)
        {
        ValleLia.Application.Parameters.set_Double("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.HeightSize", this.heightSizeValueBox.ValueDouble);
        ValleLia.Application.Parameters.set_Double("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.WidthSize", this.widthSizeValueBox.ValueDouble);
        ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.Vertical", this.heightRadioButton.Checked);
        }
      else if (figureType == LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_DRAWING_ONLY)
        {
        ValleLia.Application.Parameters.set_Double("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.HeightSize.DrawingOnly", this.heightSizeValueBox.ValueDouble);
        ValleLia.Application.Parameters.set_Double("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.WidthSize.DrawingOnly", this.widthSizeValueBox.ValueDouble);
        ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.Vertical.DrawingOnly", this.heightRadioButton.Checked);
        }
      else
        {
        ValleLia.Application.Parameters.set_Double("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.HeightSize.Photo", this.heightSizeValueBox.ValueDouble);
        ValleLia.Application.Parameters.set_Double("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.WidthSize.Photo", this.widthSizeValueBox.ValueDouble);
        ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.LightingEquipmentFigureCreatePanel2.Vertical.Photo", this.heightRadioButton.Checked);
        }
      }

    /// <summary>
      /// 図形タイプチェック状態が変更された
      /// </summary>
      /// <param name="sender">送信元</param>
      /// <param name="e">イベント引数</param>
    private void FigureTypeRadioButton_CheckedChanged(System.Object sender, System.EventArgs e)
      {
      // One switch of kind raises this handler twice: once for the button losing its check and
      // once for the button gaining it. Each call works on the kind of the button that changed,
      // not on FigureType.
      if (sender is System.Windows.Forms.RadioButton)
        {
        System.Windows.Forms.RadioButton radioButton = (System.Windows.Forms.RadioButton)sender;
        LightingEquipmentFigureCreatePanel2.FIGURE_TYPE figureType;
        if (radioButton == this.textAndDrawingRadioButton)
          {
          figureType = LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_TEXT_AND_DRAWING;
          }
        else
          {
          LightingEquipmentFigureCreatePanel2.FIGURE_TYPE otherFigureType;
          // Any sender other than the first two buttons is treated as PHOTO.
          if (radioButton != this.drawingOnlyRadioButton)
            {
            otherFigureType = LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_PHOTO;
            }
          else
            {
            otherFigureType = LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_DRAWING_ONLY;
            }
          figureType = otherFigureType;
          }
        // A newly checked kind loads its stored sizes into the boxes. An unchecked kind has the
        // current box values saved under its own keys.
        if (radioButton.Checked)
          {
          this.AcquireParametersFigureSize(figureType);
          }
        else
          {
          this.UpdateParametersFigureSize(figureType);
          }
        // Raised for both the uncheck and the check, so listeners see FigureTypeChanged twice per
        // switch.
        this.FigureTypeChanged?.Invoke(this, null);
        }
      }
    /// <summary>
      /// 図形タイプの有効状態が変更された
      /// </summary>
      /// <param name="sender">送信元</param>
      /// <param name="e">イベント引数</param>
    private void FigureTypeRadioButton_EnabledChanged(System.Object sender, System.EventArgs e)
      {
      // Acts only when the button being disabled is the checked one. Disabling an unchecked button
      // leaves the selection alone. Example: setting DrawingOnlyRadioButtonEnabled to false while
      // drawing-only is checked checks the photo button, which then saves the drawing-only sizes
      // and loads the photo sizes.
      if (this.FigureType == LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_TEXT_AND_DRAWING && !this.TextAndDrawingRadioButtonEnabled)
        {
        this.photoRadioButton.Checked = true;
        }
      else if (this.FigureType == LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_DRAWING_ONLY && !this.DrawingOnlyRadioButtonEnabled)
        {
        this.photoRadioButton.Checked = true;
        }
      else if (this.FigureType == LightingEquipmentFigureCreatePanel2.FIGURE_TYPE.FIGURE_TYPE_PHOTO && !this.PhotoRadioButtonEnabled)
        {
        // A disabled photo kind falls back to text-and-drawing. The other two kinds fall back to
        // photo.
        this.textAndDrawingRadioButton.Checked = true;
        }
      }

    /// <summary>
      /// 高さ・幅の選択状態が変更された
      /// </summary>
      /// <param name="sender">送信元</param>
      /// <param name="e">イベント引数</param>
    private void VerticalRadioButton_CheckedChanged(System.Object sender, System.EventArgs e)
      {
      // Only heightRadioButton is wired to this handler. Because the two buttons share a group, it
      // also runs when height loses its check to width. Exactly one size box is left enabled.
      if (this.IsSelectHeight)
        {
        this.heightSizeValueBox.Enabled = true;
        this.widthSizeValueBox.Enabled = false;
	  }
      else
        {
        this.heightSizeValueBox.Enabled = false;
        this.widthSizeValueBox.Enabled = true;
        }
      // Switching the given dimension changes which size applies, so listeners are told even
      // though neither value changed.
      this.FigureSizeChanged?.Invoke(this, null);
      }
    /// <summary>
      /// サイズの値が変更された
      /// </summary>
      /// <param name="sender">送信元</param>
      /// <param name="e">イベント引数</param>
    private void SizeValueBox_ValueChanged(System.Object sender, System.EventArgs e)
      {
      // Only a change in the box for the selected dimension raises FigureSizeChanged. For example,
      // loading a new height while width is selected stays silent.
      if (sender is ValueBox)
        {
        if (this.IsSelectHeight && sender == this.heightSizeValueBox)
          {
          this.FigureSizeChanged?.Invoke(this, null);
          }
        else
          {
          if (!this.IsSelectHeight && sender == this.widthSizeValueBox)
            {
            this.FigureSizeChanged?.Invoke(this, null);
            }
          }
        }
      }
    /// <summary>
      /// 枠の描画状態が変更された
      /// </summary>
      /// <param name="sender">送信元</param>
      /// <param name="e">イベント引数</param>
    private void DrawBorderCheckBox_CheckedChanged(System.Object sender, System.EventArgs e)
      {
      // The border state is passed on unchanged, with null event arguments like the other two
      // events.
      this.DrawBorderChanged?.Invoke(this, null);
      }
    /// <summary>
      /// リソースを解放する
      /// </summary>
      /// <param name="disposing">マネージリソースも解放するか</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(System.Boolean disposing)
      {
      // The finally block makes sure the base Dispose runs even if disposing components throws.
      try
        {
        // The check skips disposal when components is null.
        if (disposing && this.components != null)
          {
          this.components.Dispose();
          }
        }
      finally
        {
        base.Dispose(disposing);
        }
      }
    }
  }
