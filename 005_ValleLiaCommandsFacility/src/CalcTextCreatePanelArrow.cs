/*
 * Edits the settings for a drawout line with an arrowhead and a text decoration, and keeps them in
 * the application parameter store under keys prefixed with the command id. AcquireParameters fills
 * the decoration list and loads saved values into the controls and arrowData, and UpdateParameters
 * writes the same keys back. The arrowhead width, length and diameter are edited in a drop-down
 * opened from the size button; they are copied into arrowData when it closes, which raises
 * ArrowChanged. Toggling the line checkbox enables or disables the arrow controls and raises
 * PanelChanged so the host can redo its layout. arrowData is assigned only by AcquireParameters or
 * the Arrow setter, so one of them must run before Arrow's getter, the drop-down or
 * UpdateParameters read it.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Rectangle = System.Drawing.Rectangle;
using Application_ = ValleLia;

#endregion

namespace ValleLia.Commands.Facility
{
  public class CalcTextCreatePanelArrow : UserControl, ICommandChildPanel
  {
    private CheckBox checkBoxCreateLine;
    private FlatButton buttonArrowSize;
    private EdgeMarkComboBox edgeMarkComboBox1;
    private ComboBoxWithHeadline comboBoxDecoration;
    private TextBoxWithHeadline textBoxWithHeadlineDecorationSize;
    private TextBoxWithHeadline textBoxWithHeadlineLength;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private Container components = null;
    /// <summary> 矢じりの形状と大きさ </summary>
    private TextCreatePanelArrow.ArrowData arrowData;
    /// <summary>
    /// Holds the drop-down from the button click until its DropDownClosed handler runs, and is
    /// cleared there.
    /// </summary>
    private TextCreatePanelArrowDropDown dlg;
    /// <summary>
    /// Prefixes every parameter key, so each command keeps its own saved values; for example, an id
    /// of X reads and writes X.PanelArrow.Length.
    /// </summary>
    private string cmdID;

    // ----------------------------------------------------------------------
    public CalcTextCreatePanelArrow(String id)
    {
      // Stays false until every step of construction has finished, so a throw from
      // InitializeComponent or the setup calls leaves it false.
      bool disposeIfException = false;
      try
      {
        InitializeComponent();

        // DPI スケーリング対応
        DpiHelper.SetupDefaultFont(this);

        cmdID = id;

        // メニュー名称設定
        Text = "Drawout line and decoration";
        ValleLia.Application.ToolTip.Set(buttonArrowSize, "TextCreatePanelArrow.buttonArrowSize", 2);

        disposeIfException = true;
      }
      finally
      {
        // Disposes the partly built control only when construction did not complete, and the
        // exception still propagates.
        if (!disposeIfException) base.Dispose(true);
      }
    }

    // ----------------------------------------------------------------------
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    private void DisposeComponents()
    {
      if (components != null)
        components.Dispose();
    }

    /// <summary>
    /// On the disposing path, base.Dispose sits in a finally so it runs even if disposing the
    /// components throws; the finalizer path leaves the managed components alone.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          DisposeComponents();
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

    // ----------------------------------------------------------------------
    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalcTextCreatePanelArrow));
      this.checkBoxCreateLine = new System.Windows.Forms.CheckBox();
      this.buttonArrowSize = new ValleLia.Forms.Controls.FlatButton();
      this.edgeMarkComboBox1 = new ValleLia.Forms.Controls.EdgeMarkComboBox();
      this.comboBoxDecoration = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.textBoxWithHeadlineDecorationSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.textBoxWithHeadlineLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.SuspendLayout();
      // 
      // checkBoxCreateLine
      // 
      this.checkBoxCreateLine.Checked = true;
      this.checkBoxCreateLine.CheckState = System.Windows.Forms.CheckState.Checked;
      resources.ApplyResources(this.checkBoxCreateLine, "checkBoxCreateLine");
      this.checkBoxCreateLine.Name = "checkBoxCreateLine";
      this.checkBoxCreateLine.UseVisualStyleBackColor = true;
      this.checkBoxCreateLine.CheckedChanged += new System.EventHandler(this.checkBoxCreateLine_CheckedChanged);
      // 
      // buttonArrowSize
      // 
      resources.ApplyResources(this.buttonArrowSize, "buttonArrowSize");
      this.buttonArrowSize.DropDownButton = true;
      this.buttonArrowSize.Name = "buttonArrowSize";
      this.buttonArrowSize.ShowText = false;
      this.buttonArrowSize.Click += new System.EventHandler(this.buttonArrowSize_Click);
      // 
      // edgeMarkComboBox1
      // 
      resources.ApplyResources(this.edgeMarkComboBox1, "edgeMarkComboBox1");
      this.edgeMarkComboBox1.Name = "edgeMarkComboBox1";
      this.edgeMarkComboBox1.Reverse = false;
      this.edgeMarkComboBox1.SelectedEdgeMarkName = "";
      // 
      // comboBoxDecoration
      // 
      this.comboBoxDecoration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxDecoration, "comboBoxDecoration");
      this.comboBoxDecoration.Name = "comboBoxDecoration";
      this.comboBoxDecoration.ValueType = ValleLia.Forms.Controls.ValueType.Name;
      this.comboBoxDecoration.SelectedIndexChanged += new System.EventHandler(this.comboBoxDecoration_SelectedIndexChanged);
      // 
      // textBoxWithHeadlineDecorationSize
      // 
      resources.ApplyResources(this.textBoxWithHeadlineDecorationSize, "textBoxWithHeadlineDecorationSize");
      this.textBoxWithHeadlineDecorationSize.Name = "textBoxWithHeadlineDecorationSize";
      this.textBoxWithHeadlineDecorationSize.ValueType = ValleLia.Forms.Controls.ValueType.Name;
      // 
      // textBoxWithHeadlineLength
      // 
      resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
      this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
      this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Name;
      this.textBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineLength_TextChanged);
      // 
      // CalcTextCreatePanelArrow
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.textBoxWithHeadlineLength);
      this.Controls.Add(this.textBoxWithHeadlineDecorationSize);
      this.Controls.Add(this.comboBoxDecoration);
      this.Controls.Add(this.buttonArrowSize);
      this.Controls.Add(this.edgeMarkComboBox1);
      this.Controls.Add(this.checkBoxCreateLine);
      this.Name = "CalcTextCreatePanelArrow";
      this.ResumeLayout(false);

    }
    #endregion

    // ----------------------------------------------------------------------
    /// <summary>
    /// パネルサイズが変更されたことを知らせます
    /// </summary>
    public event System.EventHandler PanelChanged;

    /// <summary>
    /// 矢印サイズが変更されたことを知らせます
    /// </summary>
    public event System.EventHandler ArrowChanged;

    // ----------------------------------------------------------------------
    /// <summary>
    /// デコレーションのインデックス
    /// </summary>
    public int DecorationSelectIndex
    {
      // This is the raw combo index, which is -1 when nothing is selected; it is not mapped
      // through the decoration value list.
      get { return comboBoxDecoration.SelectedIndex; }
      set { comboBoxDecoration.SelectedIndex = value; }
    }

    /// <summary>
    /// 矢じりの形状と大きさ
    /// </summary>
    public TextCreatePanelArrow.ArrowData Arrow
    {
      get
      {
        // Refreshes the flag and type from the controls and forces IsPolyline to false; width,
        // length and diameter come from the last load, the last assignment or the last drop-down
        // close.
        arrowData.IsArrow = IsArrow;
        arrowData.IsPolyline = false;
        arrowData.ArrowType = ArrowType;
        return arrowData;
      }
      set
      {
        // Keeps a clone rather than the caller's object. Setting IsArrow can fire CheckedChanged,
        // and so PanelChanged, when the value differs from the checkbox.
        TextCreatePanelArrow.ArrowData a = value.Clone();
        IsArrow = a.IsArrow;
        ArrowType = a.ArrowType;
        arrowData = a;
      }
    }

    /// <summary>
    /// デコレーション
    /// </summary>
    public DecorationType Decoration
    {
      get
      {
        // Relies on the combo items having been filled from this same list's names in
        // AcquireParameters, so a combo index and a list index refer to the same entry; it returns
        // None when the list is absent.
        ValueList l = Application_.Application.ValueLists["TextDecoration"];
        return (l != null) ? StringConvert.ToEnum<DecorationType>(l.get_ValueOfIndex(comboBoxDecoration.SelectedIndex)) : DecorationType.None;
      }
      set
      {
        ValueList l = Application_.Application.ValueLists["TextDecoration"];
        if (l != null) comboBoxDecoration.SelectedIndex = l.get_IndexOfValue(value.ToString());
      }
    }

    public double DecorationSize
    {
      get { return textBoxWithHeadlineDecorationSize.ValueDouble; }
      set { textBoxWithHeadlineDecorationSize.ValueDouble = value; }
    }

    /// <summary>
    /// 矢印のスタイル
    /// </summary>
    public ValleLia.Drawing.EdgeMark.Type ArrowType
    {
      // Round-trips through the edge mark's name: the getter parses the selected name into the
      // enum, and the setter writes the enum's name.
      get { return StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(edgeMarkComboBox1.SelectedEdgeMarkName); }
      set { edgeMarkComboBox1.SelectedEdgeMarkName = value.ToString(); }
    }

    /// <summary> 矢印を引くかどうか </summary>
    public bool IsArrow
    {
      get { return checkBoxCreateLine.Checked; }
      set { checkBoxCreateLine.Checked = value; }
    }

    /// <summary> 矢印の長さ </summary>
    public double Length
    {
      get { return textBoxWithHeadlineLength.ValueDouble; }
      set { textBoxWithHeadlineLength.ValueDouble = value; }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// パラメータ取得.
    /// </summary>
    public virtual void AcquireParameters()
    {
      ValueList decoration = Application_.Application.ValueLists["TextDecoration"];
      // The items have to exist before Decoration is assigned, because the Decoration setter
      // selects by index.
      if (decoration != null) comboBoxDecoration.Items.AddRange(decoration.GetNameArray());
      Decoration = Application_.Application.Parameters.GetEnum(cmdID + ".PanelArrow.Decoration", DecorationType.None);
      DecorationSize = Application_.Application.Parameters.GetDouble(cmdID + ".PanelArrow.DecorationSize", 10.0);

      IsArrow = Application_.Application.Parameters.GetBoolean(cmdID + ".PanelArrow.IsArrow", true);
      ArrowType = Application_.Application.Parameters.GetEnum(cmdID + ".PanelArrow.ArrowType", ValleLia.Drawing.EdgeMark.Type.None);
      // Replaces any data given earlier through Arrow, so the saved parameters always win after a
      // load.
      this.arrowData = new TextCreatePanelArrow.ArrowData();
      arrowData.ArrowWidth = Application_.Application.Parameters.GetDouble(cmdID + ".PanelArrow.ArrowWidth", 2.0);
      arrowData.ArrowLength = Application_.Application.Parameters.GetDouble(cmdID + ".PanelArrow.ArrowLength", 3.0);
      arrowData.ArrowDiameter = Application_.Application.Parameters.GetDouble(cmdID + ".PanelArrow.ArrowDiameter", 1.5);
      Length = Application_.Application.Parameters.GetDouble(cmdID + ".PanelArrow.Length", 15.0);

      // Invoked directly because loading a true IsArrow onto the designer's checked default raises
      // no CheckedChanged. This call still syncs the enabled states and raises PanelChanged.
      checkBoxCreateLine_CheckedChanged(null, null);
    }


    /// <summary>
    /// パラメータ設定.
    /// </summary>
    public virtual void UpdateParameters()
    {
      // Writes the same keys that AcquireParameters reads: the enums go through SetValue and the
      // other values through the typed setters.
      Application_.Application.Parameters.SetValue(cmdID + ".PanelArrow.Decoration", Decoration);
      Application_.Application.Parameters.set_Boolean(cmdID + ".PanelArrow.IsArrow", IsArrow);
      Application_.Application.Parameters.SetValue(cmdID + ".PanelArrow.ArrowType", ArrowType);
      Application_.Application.Parameters.set_Double(cmdID + ".PanelArrow.ArrowWidth", arrowData.ArrowWidth);
      Application_.Application.Parameters.set_Double(cmdID + ".PanelArrow.ArrowLength", arrowData.ArrowLength);
      Application_.Application.Parameters.set_Double(cmdID + ".PanelArrow.ArrowDiameter", arrowData.ArrowDiameter);
      Application_.Application.Parameters.set_Double(cmdID + ".PanelArrow.DecorationSize", DecorationSize);
      Application_.Application.Parameters.set_Double(cmdID + ".PanelArrow.Length", Length);
    }

    // ----------------------------------------------------------------------
    private void buttonArrowSize_Click(object sender, System.EventArgs e)
    {
      // A new drop-down is created on every click. It is placed against the button's screen
      // bounds, seeded from arrowData and the current type, and shown with this control as its
      // owner.
      dlg = new TextCreatePanelArrowDropDown();
      dlg.DropDownClosed += new EventHandler(OnDropDownClosed);
      Rectangle dropDownArea, btnBounds;
      Size sz = dlg.Size;
      btnBounds = buttonArrowSize.Bounds;
      dropDownArea = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(btnBounds), sz);
      dlg.Bounds = dropDownArea;
      dlg.ArrowWidth = arrowData.ArrowWidth;
      dlg.ArrowLength = arrowData.ArrowLength;
      dlg.ArrowDiameter = arrowData.ArrowDiameter;
      dlg.ArrowType = ArrowType;
      dlg.Show(this);
    }

    void OnDropDownClosed(object sender, EventArgs e)
    {
      // Only width, length and diameter are read back; the type handed to the drop-down is not
      // copied back.
      if (dlg != null)
      {
        arrowData.ArrowWidth = dlg.ArrowWidth;
        arrowData.ArrowLength = dlg.ArrowLength;
        arrowData.ArrowDiameter = dlg.ArrowDiameter;
        EventHandler arrowChanged = ArrowChanged;
        if (arrowChanged != null) arrowChanged(this, EventArgs.Empty);
      }
      dlg = null;
    }

    // ----------------------------------------------------------------------
    private void checkBoxCreateLine_CheckedChanged(object sender, System.EventArgs e)
    {
      // Only the arrow type, size button and length box depend on the checkbox; the decoration
      // controls keep their own state.
      bool b = checkBoxCreateLine.Checked;
      edgeMarkComboBox1.Enabled = b;
      buttonArrowSize.Enabled = b;
      textBoxWithHeadlineLength.Enabled = b;

      // 全体のレイアウトを再取得してくれ
      EventHandler panelChanged = PanelChanged;
      // The event is raised with a null sender and null args, so handlers must not rely on either.
      if (panelChanged != null) panelChanged(null, null);
    }

    private void comboBoxDecoration_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Only the decoration entry at index 4 enables the size box. Any other index, including -1
      // for no selection, disables it.
      bool b = (DecorationSelectIndex == 4) ? true : false;
      textBoxWithHeadlineDecorationSize.Enabled = b;
    }

    private void textBoxWithHeadlineLength_TextChanged(object sender, EventArgs e)
    {

    }
  }
}
