using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// シミュレーション 拡散パネル
  /// </summary>
  public partial class SpotPartsCreateSimulationDiffuserPanel
      : UserControl, ICommandChildPanel
  {
    private ValueBox valueBoxAirVolume;

    private CheckBox checkBoxAirVolume;

    private ValueBox valueBoxApertureRatio;

    private Label label;

    private Label labelSurfaceArea;

    private Container components;

    private String parametersKey;

    /// <summary>
    /// 作成します。
    /// </summary>
    /// <param name="prmKey"></param>
    public SpotPartsCreateSimulationDiffuserPanel(
        String prmKey)
    {
      Boolean disposeFlag = false;
      try
      {
        this.InitializeComponent();

        this.parametersKey = prmKey;

        this.Text = "シミュレーション";

        disposeFlag = true;
      }
      finally
      {
        if (!disposeFlag)
        {
          Dispose();
        }
      }
    }

    /// <summary>
    /// 使用されているリソースを破棄します。
    /// </summary>
    /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false</param>
    protected override void Dispose(Boolean disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region コンポーネント デザイナで生成されたコード
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateSimulationDiffuserPanel));
      this.valueBoxAirVolume = new ValueBox();
      this.checkBoxAirVolume = new CheckBox();
      this.valueBoxApertureRatio = new ValueBox();
      this.label = new Label();
      this.labelSurfaceArea = new Label();
      this.SuspendLayout();
      // 
      // valueBoxAirVolume
      // 
      resources.ApplyResources(this.valueBoxAirVolume, "valueBoxAirVolume");
      this.valueBoxAirVolume.Name = "valueBoxAirVolume";
      this.valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      this.valueBoxAirVolume.ValueChanged += new EventHandler(this.ValueBoxAirVolume_ValueChanged);
      // 
      // checkBoxAirVolume
      // 
      resources.ApplyResources(this.checkBoxAirVolume, "checkBoxAirVolume");
      this.checkBoxAirVolume.Name = "checkBoxAirVolume";
      this.checkBoxAirVolume.UseVisualStyleBackColor = true;
      this.checkBoxAirVolume.CheckedChanged += new EventHandler(this.CheckBoxAirVolume_CheckedChanged);
      // 
      // valueBoxApertureRatio
      // 
      resources.ApplyResources(this.valueBoxApertureRatio, "valueBoxApertureRatio");
      this.valueBoxApertureRatio.Name = "valueBoxApertureRatio";
      this.valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      this.valueBoxApertureRatio.ValueChanged += new EventHandler(this.ValueBoxApertureRatio_ValueChanged);
      // 
      // label
      // 
      resources.ApplyResources(this.label, "label");
      this.label.Name = "label";
      // 
      // labelSurfaceArea
      // 
      resources.ApplyResources(this.labelSurfaceArea, "labelSurfaceArea");
      this.labelSurfaceArea.Name = "labelSurfaceArea";
      // 
      // SpotPartsCreateSimulationDiffuserPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.labelSurfaceArea);
      this.Controls.Add(this.label);
      this.Controls.Add(this.valueBoxApertureRatio);
      this.Controls.Add(this.checkBoxAirVolume);
      this.Controls.Add(this.valueBoxAirVolume);
      this.Name = "SpotPartsCreateSimulationDiffuserPanel";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// 風量
    /// </summary>
    public Boolean IsAirVolume
    {
      get
      {
        Boolean bRet;
        bRet = this.checkBoxAirVolume.Checked;
        GC.KeepAlive(this);
        return bRet;
      }
      set
      {
        this.checkBoxAirVolume.Checked = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 風量
    /// </summary>
    public Double AirVolume
    {
      get
      {
        Double dRet;
        dRet = StringConvert.ToDouble(this.valueBoxAirVolume.Value);
        GC.KeepAlive(this);
        return dRet;
      }
      set
      {
        Double dVal;
        dVal = value;
        this.valueBoxAirVolume.Text = dVal.ToString();
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 開口比
    /// </summary>
    public String ApertureRatio
    {
      get
      {
        String strRet;
        strRet = this.valueBoxApertureRatio.Value;
        GC.KeepAlive(this);
        return strRet;
      }
      set
      {
        this.valueBoxApertureRatio.Text = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 表面積
    /// </summary>
    public String SurfaceArea
    {
      get
      {
        String strRet;
        strRet = this.labelSurfaceArea.Text;
        GC.KeepAlive(this);
        return strRet;
      }
    }

    /// <summary>
    /// 風量チェックボックス Enable
    /// </summary>
    public Boolean IsAirVolumeEnabled
    {
      get
      {
        Boolean bRet;
        bRet = this.checkBoxAirVolume.Enabled;
        GC.KeepAlive(this);
        return bRet;
      }
    }

    /// <summary>
    /// 風量 Enable
    /// </summary>
    public Boolean AirVolumeEnabled
    {
      get
      {
        Boolean bRet;
        bRet = this.valueBoxAirVolume.Enabled;
        GC.KeepAlive(this);
        return bRet;
      }
    }

    /// <summary>
    /// チェックボックスのイネーブルを設定します。
    /// </summary>
    /// <param name="value"></param>
    private void SetCheckBoxEnabled(Boolean value)
    {
      this.checkBoxAirVolume.Enabled = value;
      this.valueBoxAirVolume.Enabled = value;
      this.label.Enabled = value;
      this.labelSurfaceArea.Enabled = value;
      this.valueBoxApertureRatio.Enabled = value;
      GC.KeepAlive(this);
    }

    private void SetValueBoxEnabled()
    {
      this.valueBoxAirVolume.Enabled = this.checkBoxAirVolume.Checked;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// パラメータ取得
    /// </summary>
    public virtual void AcquireParameters()
    {
      Boolean enable;

      IsAirVolume = Parameters.GetBoolean(parametersKey + "IsAirVolume", false);
      AirVolume = Parameters.GetDouble(parametersKey + "AirVolume", 0);
      this.labelSurfaceArea.Text = Parameters.GetString(parametersKey + "SurfaceArea", "");
      this.ApertureRatio = Parameters.GetString(parametersKey + "ApertureRatio", "");

      enable = string.IsNullOrEmpty(parametersKey) ? false : true;
      SetCheckBoxEnabled(enable);
      SetValueBoxEnabled();
    }

    /// <summary>
    /// パラメータの更新
    /// </summary>
    public virtual void UpdateParameters()
    {
    }

    #region Events

    /// <summary>
    /// 風量値 ValueChanged
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ValueBoxAirVolume_ValueChanged(
        object sender,
        EventArgs e)
    {
      ValueBox boxControl = this.valueBoxAirVolume;
      Parameters.set_Double(
          this.parametersKey + "AirVolume",
          StringConvert.ToDouble(boxControl.Value));
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 開口比値 ValueChanged
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ValueBoxApertureRatio_ValueChanged(
        object sender,
        EventArgs e)
    {
      ValueBox boxControl = this.valueBoxApertureRatio;
      Parameters.set_String(
          this.parametersKey + "ApertureRatio",
          boxControl.Value);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 風量チェック値 CheckedChanged
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CheckBoxAirVolume_CheckedChanged(
        object sender,
        EventArgs e)
    {
      Parameters.set_Boolean(
          this.parametersKey + "IsAirVolume",
          IsAirVolume);
      this.SetValueBoxEnabled();
    }

    #endregion

    #endregion
  }
}
