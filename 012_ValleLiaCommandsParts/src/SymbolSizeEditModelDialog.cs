/*
 * Lets the user edit a symbol size either as one value or as separate width and height, each
 * entered as an absolute size or as a percentage of a base size. The two parameterized
 * constructors choose the mode by hiding the unused panel and shrinking the window. Both first
 * chain to the default constructor, which builds the controls, fills the ratio drop-downs and
 * selects the default radio button. The base sizes passed in are kept in fields. Editing a size
 * box recomputes its paired ratio box, and editing a ratio box recomputes its size box, through
 * the GetSymbol… helpers. The skipEvent flag stops each update from echoing back. Every value
 * property uses -1 to mean an empty box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Xml = System.Xml;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Entities.General;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// シンボルサイズ定義ダイアログ
  /// </summary>
  public class SymbolSizeEditModelDialog : Form, IMoveFocusByEnterKey
  {
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.RadioButton sameSymbolIDAndNameRadioButton;
    private System.Windows.Forms.RadioButton onlySelectEntityRadioButton;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private Panel sizePanel;
    private Label label2;
    private Label label1;
    private ValueBox ratioValueBox;
    private ValueBox sizeValueBox;
    private Panel sizeXYPanel;
    private ValueBox sizeWValueBox;
    private Label label3;
    private Label label4;
    private ValueBox ratioWValueBox;
    private ValueBox sizeHValueBox;
    private Label label5;
    private ValueBox ratioHValueBox;
    private System.ComponentModel.Container components;

    /// <summary>
    /// While true, the ValueChanged handlers do nothing. It is set whenever code writes into a box,
    /// so that writing a ratio does not trigger a size recompute that writes the ratio again.
    /// </summary>
    bool skipEvent;
    /// <summary>
    /// True when built by the width/height constructor and false when built by the single-size
    /// constructor.
    /// </summary>
    bool isWHSizeMode;
    /// <summary>
    /// Base size that ratios are measured against in single mode. A negative value makes every
    /// conversion return -1, which leaves the paired box empty.
    /// </summary>
    double symbolSize;
    double symbolSizeW;
    double symbolSizeH;

    public SymbolSizeEditModelDialog(
        double symbolScaleW,
        double symbolScaleH,
        double manualSymbolSizeW,
        double manualSymbolSizeH,
        double coincidenceSizeW,
        double coincidenceSizeH) : this()
    {
      // mode切り替え
      this.isWHSizeMode = true;
      // Hides the single-size panel and removes its height from the client area. The width becomes
      // the width/height panel plus a 24-unit device-scaled margin.
      this.sizePanel.Visible = false;
      var sSz = ClientSize;
      sSz.Height -= sizePanel.Height;
      sSz.Width = DpiHelper.ToDevice(24) + sizeXYPanel.Width;
      ClientSize = sSz;

      // The base sizes must be stored before the boxes are filled, because the conversion helpers
      // read them.
      this.symbolSizeW = manualSymbolSizeW;
      this.symbolSizeH = manualSymbolSizeH;

      // Suppresses the handlers so the caller's ratio and size are shown exactly as given, rounded
      // by Calc.Round to 4 and 2 places. Without this, each assignment would recompute and
      // overwrite its partner box.
      this.skipEvent = true;
      this.RatioW = Calc.Round(symbolScaleW, 4);
      this.RatioH = Calc.Round(symbolScaleH, 4);
      this.ManualSizeW = Calc.Round(coincidenceSizeW, 2);
      this.ManualSizeH = Calc.Round(coincidenceSizeH, 2);

      this.skipEvent = false;
    }

    /// <summary>
    /// シンボルサイズ定義ダイアログ
    /// </summary>
    public SymbolSizeEditModelDialog(
        double symbolScale,
        double manualSymbolSize,
        double coincidenceSize) : this()
    {
      
      // mode切り替え
      this.isWHSizeMode = false;
      // Mirror of the width/height constructor: hides the width/height panel, and the width
      // follows the radio-button group box plus the margin.
      this.sizeXYPanel.Visible = false;
      var sSz = ClientSize;
      sSz.Height -= sizeXYPanel.Height;
      sSz.Width = DpiHelper.ToDevice(24) + groupBox1.Width;
      ClientSize = sSz;

      this.symbolSize = manualSymbolSize;

      this.skipEvent = true;
      this.Ratio = Calc.Round(symbolScale, 4);
      this.ManualSize = Calc.Round(coincidenceSize, 2);
      this.skipEvent = false;    
      
    }

    /// <summary>
    /// SymbolSizeEditModelDialogクラスのデフォルトのコンストラクタです。
    /// </summary>
    public SymbolSizeEditModelDialog()
    {
      // If building the form fails, the partly built form is disposed and the exception is
      // rethrown to the caller.
      try
      {
        //
        // 必要なデザイン コードの動的生成
        //
        InitializeComponent();
        // Overrides the border style None set in InitializeComponent, because this assignment runs
        // afterwards.
        FormBorderStyle = FormBorderStyle.FixedDialog;

        DpiHelper.SetupDefaultFont(this);

        // If no "Percent" value list exists, the ratio drop-downs simply have no preset entries.
        // Typing a value still works.
        string valueListKey = "Percent";
        ValueList valueList = Application.ValueLists[valueListKey];
        if (valueList != null)
        {
          string[] values = valueList.GetValueArray();
          foreach (ValueBox items in new ValueBox[] { ratioValueBox, ratioWValueBox, ratioHValueBox })
          {
            // The same preset list is shared by all three ratio boxes, whichever mode is later
            // shown.
            items.Items.AddRange(values);
          }
        }

        // 初回ロード時
        this.onlySelectEntityRadioButton.Checked = true;

        GC.KeepAlive(this);
      }
      catch
      {
        Dispose();
        throw;
      }
    }

    /// <summary>
    /// 使用されているリソースを解放します。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Components are released only on an explicit Dispose, not from a finalizer.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolSizeEditModelDialog));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.sameSymbolIDAndNameRadioButton = new System.Windows.Forms.RadioButton();
      this.onlySelectEntityRadioButton = new System.Windows.Forms.RadioButton();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.sizePanel = new System.Windows.Forms.Panel();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.ratioValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.sizeValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.sizeXYPanel = new System.Windows.Forms.Panel();
      this.ratioHValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.label5 = new System.Windows.Forms.Label();
      this.sizeWValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.ratioWValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.sizeHValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.groupBox1.SuspendLayout();
      this.sizePanel.SuspendLayout();
      this.sizeXYPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.sameSymbolIDAndNameRadioButton);
      this.groupBox1.Controls.Add(this.onlySelectEntityRadioButton);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // sameSymbolIDAndNameRadioButton
      // 
      resources.ApplyResources(this.sameSymbolIDAndNameRadioButton, "sameSymbolIDAndNameRadioButton");
      this.sameSymbolIDAndNameRadioButton.Name = "sameSymbolIDAndNameRadioButton";
      this.sameSymbolIDAndNameRadioButton.TabStop = true;
      this.sameSymbolIDAndNameRadioButton.UseVisualStyleBackColor = true;
      // 
      // onlySelectEntityRadioButton
      // 
      resources.ApplyResources(this.onlySelectEntityRadioButton, "onlySelectEntityRadioButton");
      this.onlySelectEntityRadioButton.Name = "onlySelectEntityRadioButton";
      this.onlySelectEntityRadioButton.TabStop = true;
      this.onlySelectEntityRadioButton.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // sizePanel
      // 
      resources.ApplyResources(this.sizePanel, "sizePanel");
      this.sizePanel.Controls.Add(this.label2);
      this.sizePanel.Controls.Add(this.label1);
      this.sizePanel.Controls.Add(this.ratioValueBox);
      this.sizePanel.Controls.Add(this.sizeValueBox);
      this.sizePanel.Name = "sizePanel";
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
      // ratioValueBox
      // 
      resources.ApplyResources(this.ratioValueBox, "ratioValueBox");
      this.ratioValueBox.Name = "ratioValueBox";
      this.ratioValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.ratioValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.ratioValueBox.ValueChanged += new System.EventHandler(this.RatioValueBox_ValueChanged);
      // 
      // sizeValueBox
      // 
      resources.ApplyResources(this.sizeValueBox, "sizeValueBox");
      this.sizeValueBox.Name = "sizeValueBox";
      this.sizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.sizeValueBox.ValueChanged += new System.EventHandler(this.SizeValueBox_ValueChanged);
      // 
      // sizeXYPanel
      // 
      resources.ApplyResources(this.sizeXYPanel, "sizeXYPanel");
      this.sizeXYPanel.Controls.Add(this.ratioHValueBox);
      this.sizeXYPanel.Controls.Add(this.label5);
      this.sizeXYPanel.Controls.Add(this.sizeWValueBox);
      this.sizeXYPanel.Controls.Add(this.label3);
      this.sizeXYPanel.Controls.Add(this.label4);
      this.sizeXYPanel.Controls.Add(this.ratioWValueBox);
      this.sizeXYPanel.Controls.Add(this.sizeHValueBox);
      this.sizeXYPanel.Name = "sizeXYPanel";
      // 
      // ratioHValueBox
      // 
      resources.ApplyResources(this.ratioHValueBox, "ratioHValueBox");
      this.ratioHValueBox.Name = "ratioHValueBox";
      this.ratioHValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.ratioHValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.ratioHValueBox.ValueChanged += new System.EventHandler(this.RatioHValueBox_ValueChanged);
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // sizeWValueBox
      // 
      resources.ApplyResources(this.sizeWValueBox, "sizeWValueBox");
      this.sizeWValueBox.Name = "sizeWValueBox";
      this.sizeWValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.sizeWValueBox.ValueChanged += new System.EventHandler(this.SizeWValueBox_ValueChanged);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // ratioWValueBox
      // 
      resources.ApplyResources(this.ratioWValueBox, "ratioWValueBox");
      this.ratioWValueBox.Name = "ratioWValueBox";
      this.ratioWValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.ratioWValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.ratioWValueBox.ValueChanged += new System.EventHandler(this.RatioWValueBox_ValueChanged);
      // 
      // sizeHValueBox
      // 
      resources.ApplyResources(this.sizeHValueBox, "sizeHValueBox");
      this.sizeHValueBox.Name = "sizeHValueBox";
      this.sizeHValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.sizeHValueBox.ValueChanged += new System.EventHandler(this.SizeHValueBox_ValueChanged);
      // 
      // SymbolSizeEditModelDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.sizeXYPanel);
      this.Controls.Add(this.sizePanel);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SymbolSizeEditModelDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.sizePanel.ResumeLayout(false);
      this.sizeXYPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #region プロパティ

    /// <summary>
    /// シンボルサイズを取得または設定します。
    /// </summary>
    public double ManualSize
    {
      // An empty box reads as -1, the same marker the conversion helpers return for "no value".
      get
      {
        double returnValue;
        var text = sizeValueBox.Value;
        if (String.IsNullOrEmpty(text))
        {
          returnValue = -1.0;
        }
        else
        {
          returnValue = sizeValueBox.ValueDouble;
        }

        GC.KeepAlive(this);
        return returnValue;
      }
      set
      {
        string newTxt;
        // Any negative value clears the box. A -1 from a conversion helper therefore shows as
        // blank rather than "-1".
        if (value < 0.0)
        {
          newTxt = "";
        }
        else
        {
          var val = value;
          // The number is formatted with the current culture's default ToString.
          newTxt = val.ToString();
        }

        sizeValueBox.Value = newTxt;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Ｗシンボルサイズを取得または設定します。
    /// </summary>
    public double ManualSizeW
    {
      get
      {
        double returnValue;
        var text = sizeWValueBox.Value;
        if (String.IsNullOrEmpty(text))
        {
          returnValue = -1.0;
        }
        else
        {
          returnValue = sizeWValueBox.ValueDouble;
        }

        GC.KeepAlive(this);
        return returnValue;
      }
      set
      {
        string newTxt;
        if (value < 0.0)
        {
          newTxt = "";
        }
        else
        {
          var val = value;
          newTxt = val.ToString();
        }

        this.sizeWValueBox.Value = newTxt;
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Ｈシンボルサイズを取得または設定します。
    /// </summary>
    public double ManualSizeH
    {
      get
      {
        double returnValue;
        var text = this.sizeHValueBox.Value;
        if (String.IsNullOrEmpty(text))
        {
          returnValue = -1.0;
        }
        else
        {
          returnValue = this.sizeHValueBox.ValueDouble;
        }

        GC.KeepAlive(this);
        return returnValue;
      }
      set
      {
        string newTxt;
        if (value < 0.0)
        {
          newTxt = "";
        }
        else
        {
          var val = value;
          newTxt = val.ToString();
        }

        this.sizeHValueBox.Value = newTxt;
        GC.KeepAlive(this);
      }
    }


    /// <summary>
    /// シンボルの割合を取得または設定します。
    /// </summary>
    public double Ratio
    {
      get
      {
        double returnValue;
        var text = ratioValueBox.Value;
        if (String.IsNullOrEmpty(text))
        {
          returnValue = -1.0;
        }
        else
        {
          // The box shows a percentage, but the property returns a fraction. For example, 150 in
          // the box reads as 1.5.
          returnValue = ratioValueBox.ValueDouble * 0.01;
        }

        GC.KeepAlive(this);
        return returnValue;
      }
      set
      {
        string newTxt;
        if (value < 0.0)
        {
          newTxt = "";
        }
        else
        {
          // Converts a fraction back to a percentage for display: 1.5 is written as "150".
          var val = value * 100.0;
          newTxt = val.ToString();
        }

        ratioValueBox.Value = newTxt;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Ｗシンボルの割合を取得または設定します。
    /// </summary>
    public double RatioW
    {
      get
      {
        double returnValue;
        var text = ratioWValueBox.Value;
        if (String.IsNullOrEmpty(text))
        {
          returnValue = -1.0;
        }
        else
        {
          returnValue = ratioWValueBox.ValueDouble * 0.01;
        }

        GC.KeepAlive(this);
        return returnValue;
      }
      set
      {
        string newTxt;
        if (value < 0.0)
        {
          newTxt = "";
        }
        else
        {
          var val = value * 100.0;
          newTxt = val.ToString();
        }

        this.ratioWValueBox.Value = newTxt;
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Ｈシンボルの割合を取得または設定します。
    /// </summary>
    public double RatioH
    {
      get
      {
        double returnValue;
        var text = this.ratioHValueBox.Value;
        if (String.IsNullOrEmpty(text))
        {
          returnValue = -1.0;
        }
        else
        {
          returnValue = this.ratioHValueBox.ValueDouble * 0.01;
        }

        GC.KeepAlive(this);
        return returnValue;
      }
      set
      {
        string newTxt;
        if (value < 0.0)
        {
          newTxt = "";
        }
        else
        {
          var val = value * 100.0;
          newTxt = val.ToString();
        }

        this.ratioHValueBox.Value = newTxt;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 同じシンボルID、及び、名称を同時に変更するかどうかを取得または設定します。
    /// </summary>
    public bool IsExpandSameParts
    {
      get
      {
        var returnValue = this.sameSymbolIDAndNameRadioButton.Checked;
        GC.KeepAlive(this);
        return returnValue;
      }
      set
      {
        // Both radio buttons are set explicitly so the pair always reflects the value.
        this.onlySelectEntityRadioButton.Checked = !(value);
        this.sameSymbolIDAndNameRadioButton.Checked = value;
        GC.KeepAlive(this);
      }
    }

    #endregion

    #region メソッド
    /// <summary>
    /// MoveFocusByEnterKey を実行します。
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      // Registers the single-mode boxes under group 0 and the width/height boxes under group 1, in
      // the order listed.
      list.Add(this.sizeValueBox, 0);
      list.Add(this.ratioValueBox, 0);
      list.Add(this.sizeWValueBox, 1);
      list.Add(this.sizeHValueBox, 1);
      list.Add(this.ratioWValueBox, 1);
      list.Add(this.ratioHValueBox, 1);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// シンボルサイズを入力不可にする
    /// </summary>
    public void SetSymbolSizeDisabled()
    {
      // Only the size boxes are locked, so ratios stay editable and still drive the size boxes
      // through the handlers.
      this.sizeValueBox.Enabled = false;
      this.sizeWValueBox.Enabled = false;
      this.sizeHValueBox.Enabled = false;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 入力された割合からシンボルサイズを求める。
    /// </summary>
    /// <param name="ratio">入力された割合</param>
    /// <returns>シンボルサイズ</returns>
    double GetSymbolSizeByRatio(double ratio)
    {
      // Returns base × ratio rounded to 2 places. For example, base 10 and ratio 1.5 give 15. If
      // either value is negative, it returns -1, which the size setter shows as an empty box.
      var baseSize = this.symbolSize;
      if (!(baseSize < 0.0) && !(ratio < 0.0))
      {
        var size = Calc.Round(baseSize * ratio, 2);
        GC.KeepAlive(this);
        return size;
      }
      else
      {
        return -1.0;
      }
    }

    /// <summary>
    /// 入力された割合からＷシンボルサイズを求める。
    /// </summary>
    /// <param name="ratio">入力された割合</param>
    /// <returns>シンボルサイズ</returns>
    double GetSymbolSizeWByRatio(double ratio)
    {
      // Same calculation as GetSymbolSizeByRatio, but against the width base size.
      var baseSize = this.symbolSizeW;
      if (!(baseSize < 0.0) && !(ratio < 0.0))
      {
        var sizeW = Calc.Round(baseSize * ratio, 2);
        GC.KeepAlive(this);
        return sizeW;
      }
      else
      {
        return -1.0;
      }
    }
    /// <summary>
    /// 入力された割合からＨシンボルサイズを求める。
    /// </summary>
    /// <param name="ratio">入力された割合</param>
    /// <returns>シンボルサイズ</returns>
    double GetSymbolSizeHByRatio(double ratio)
    {
      // Same calculation as GetSymbolSizeByRatio, but against the height base size.
      var baseSize = this.symbolSizeH;
      if (!(baseSize < 0.0) && !(ratio < 0.0))
      {
        var sizeH = Calc.Round(baseSize * ratio, 2);
        GC.KeepAlive(this);
        return sizeH;
      }
      else
      {
        return -1.0;
      }
    }

    /// <summary>
    /// 入力されたシンボルサイズから割合を求める。
    /// </summary>
    /// <param name="symbolSize">入力されたシンボルサイズ</param>
    /// <returns>シンボルの割合</returns>
    double GetSymbolRatioBySize(double symbolSize)
    {
      // Returns entered size ÷ base size rounded to 4 places. For example, 10 against a base of 8
      // gives 1.25, which the Ratio setter shows as 125. A negative input or base returns -1,
      // which clears the ratio box.
      var size = this.symbolSize;
      if (!(size < 0.0) && !(symbolSize < 0.0))
      {
        var ratio = Calc.Round(symbolSize / size, 4);
        GC.KeepAlive(this);
        return ratio;
      }
      else
      {
        return -1.0;
      }
    }
    /// <summary>
    /// 入力されたＷシンボルサイズから割合を求める。
    /// </summary>
    /// <param name="symbolSizeW">入力されたＷ軸のシンボルサイズ</param>
    /// <returns>シンボルの割合</returns>
    double GetSymbolRatioBySizeW(double symbolSizeW)
    {
      // Width counterpart of GetSymbolRatioBySize, dividing by symbolSizeW.
      var size = this.symbolSizeW;
      if (!(size < 0.0) && !(symbolSizeW < 0.0))
      {
        var ratio = Calc.Round(symbolSizeW / size, 4);
        GC.KeepAlive(this);
        return ratio;
      }
      else
      {
        return -1.0;
      }
    }
    /// <summary>
    /// 入力されたＨシンボルサイズから割合を求める。
    /// </summary>
    /// <param name="symbolSizeH">入力されたＨ軸のシンボルサイズ</param>
    /// <returns>シンボルの割合</returns>
    double GetSymbolRatioBySizeH(double symbolSizeH)
    {
      // Height counterpart of GetSymbolRatioBySize, dividing by symbolSizeH.
      var size = this.symbolSizeH;
      if (!(size < 0.0) && !(symbolSizeH < 0.0))
      {
        var ratio = Calc.Round(symbolSizeH / size, 4);
        GC.KeepAlive(this);
        return ratio;
      }
      else
      {
        return -1.0;
      }
    }
    #endregion

    #region ハンドラ
    /// <summary>
    /// シンボルサイズの値変更イベントを実行します。
    /// </summary>
    void SizeValueBox_ValueChanged(object sender, EventArgs e)
    {
      // Sets the guard before writing Ratio so that RatioValueBox_ValueChanged does not recompute
      // the size just typed. The guard is cleared afterwards so the next user edit is handled.
      if (!skipEvent)
      {
        skipEvent = true;
        Ratio = GetSymbolRatioBySize(ManualSize);
        skipEvent = false;
      }
    }

    /// <summary>
    /// Ｗシンボルサイズの値変更イベントを実行します。
    /// </summary>
    void SizeWValueBox_ValueChanged(object sender, EventArgs e)
    {
      if (!skipEvent)
      {
        skipEvent = true;
        // Width size edits update only the width ratio. Height is independent.
        RatioW = GetSymbolRatioBySizeW(ManualSizeW);
        skipEvent = false;
      }
    }
    /// <summary>
    /// Ｈシンボルサイズの値変更イベントを実行します。
    /// </summary>
    void SizeHValueBox_ValueChanged(object sender, EventArgs e)
    {
      if (!skipEvent)
      {
        skipEvent = true;
        // Height size edits update only the height ratio.
        RatioH = GetSymbolRatioBySizeH(ManualSizeH);
        skipEvent = false;
      }
    }


    /// <summary>
    /// シンボルの割合の値変更イベントを実行します。
    /// </summary>
    void RatioValueBox_ValueChanged(object sender, EventArgs e)
    {
      if (!skipEvent)
      {
        skipEvent = true;
        // Reverse direction: a typed percentage becomes a fraction through Ratio and is turned
        // into a size.
        ManualSize = GetSymbolSizeByRatio(Ratio);
        skipEvent = false;
      }
    }

    /// <summary>
    /// Ｗシンボルの割合の値変更イベントを実行します。
    /// </summary>
    void RatioWValueBox_ValueChanged(object sender, EventArgs e)
    {
      if (!skipEvent)
      {
        skipEvent = true;
        // Width ratio edits update only the width size box.
        ManualSizeW = GetSymbolSizeWByRatio(RatioW);
        skipEvent = false;
      }
    }
    /// <summary>
    /// Ｈシンボルの割合の値変更イベントを実行します。
    /// </summary>
    void RatioHValueBox_ValueChanged(object sender, EventArgs e)
    {
      if (!skipEvent)
      {
        skipEvent = true;
        // Height ratio edits update only the height size box.
        ManualSizeH = GetSymbolSizeHByRatio(RatioH);
        skipEvent = false;
      }
    }
    #endregion

  }
}
