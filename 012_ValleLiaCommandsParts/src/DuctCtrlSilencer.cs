/*
 * A WinForms panel with five decimal value boxes for a rectangular part: width, height, length,
 * neck length and comboBoxInnerH. OnInitializeCtrl fills the boxes' item lists.
 * SetSpotPartsParameters and AcquireParameters load values into the boxes, while
 * GetSpotPartsParameters and UpdateParameters write them out under two different key sets. IsValid
 * reports which boxes hold bad input, and GetPartsItem looks up the part from width and height
 * alone.
 */
namespace ValleLia.Commands.Parts
{
  using System;
  using ValleLia.Databases;
  using ValleLia.Forms;
  using ValleLia.Tools;
  using System.Runtime.ExceptionServices;
  using static ValleLia.Application;

  /// <summary>サイレンサー</summary>
  public class DuctCtrlSilencer : SpotPartsControl, IMoveFocusByEnterKey
  {
    private ValleLia.Forms.Controls.ValueBox comboBoxLength;
    private ValleLia.Forms.Controls.ValueBox comboBoxW;
    private ValleLia.Forms.Controls.ValueBox comboBoxH;
    private System.Windows.Forms.GroupBox groupBox;
    private System.Windows.Forms.GroupBox groupBox1;
    /// <summary>
    /// comboBoxInnerH is stored as "InsulationThickness" in a SettingsProvider and as "InnerH" in
    /// Parameters, and its item list comes from "Insulation".
    /// </summary>
    private ValleLia.Forms.Controls.ValueBox comboBoxNeckLength;
    private ValleLia.Forms.Controls.ValueBox comboBoxInnerH;
    private System.ComponentModel.IContainer components;

    /// <summary>DuctCtrlSilencer</summary>
    public DuctCtrlSilencer()
    {
      // If InitializeComponent or the font setup throws, the finally block disposes the base
      // control before the exception propagates, so the half-built control releases what it
      // already created.
      var isSucceed = false;
      try
      {
        this.InitializeComponent();
        DpiHelper.SetupDefaultFont(this);
        isSucceed = true;
      }
      finally
      {
        if (!isSucceed)
          base.Dispose(true);
      }
    }

    /// <summary>
    /// Called only from Dispose(true); it frees the designer container before the base control is
    /// disposed.
    /// </summary>
    private void ReleaseComponents()
    {
      if (this.components != null)
        this.components.Dispose();
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Layout is suspended on both group boxes and on the control until every child is added.
    /// Sizes, positions and text come from resources keyed by each control's name. W, Length and H
    /// go in groupBox; NeckLength and InnerH go in groupBox1.
    /// </summary>
    private void InitializeComponent()
    {
      var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (DuctCtrlSilencer));
      this.comboBoxLength = new ValleLia.Forms.Controls.ValueBox();
      this.comboBoxW = new ValleLia.Forms.Controls.ValueBox();
      this.comboBoxH = new ValleLia.Forms.Controls.ValueBox();
      this.groupBox = new System.Windows.Forms.GroupBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.comboBoxNeckLength = new ValleLia.Forms.Controls.ValueBox();
      this.comboBoxInnerH = new ValleLia.Forms.Controls.ValueBox();
      this.groupBox.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.comboBoxLength, "comboBoxLength");
      this.comboBoxLength.Name = "comboBoxLength";
      this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.Regexp;
      this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      componentResourceManager.ApplyResources((object) this.comboBoxW, "comboBoxW");
      this.comboBoxW.Name = "comboBoxW";
      this.comboBoxW.Style = ValleLia.Forms.Controls.ValueBoxStyle.Regexp;
      this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      componentResourceManager.ApplyResources((object) this.comboBoxH, "comboBoxH");
      this.comboBoxH.Name = "comboBoxH";
      this.comboBoxH.Style = ValleLia.Forms.Controls.ValueBoxStyle.Regexp;
      this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      this.groupBox.Controls.Add((System.Windows.Forms.Control) this.comboBoxW);
      this.groupBox.Controls.Add((System.Windows.Forms.Control) this.comboBoxLength);
      this.groupBox.Controls.Add((System.Windows.Forms.Control) this.comboBoxH);
      componentResourceManager.ApplyResources((object) this.groupBox, "groupBox");
      this.groupBox.Name = "groupBox";
      this.groupBox.TabStop = false;
      this.groupBox1.Controls.Add((System.Windows.Forms.Control) this.comboBoxNeckLength);
      this.groupBox1.Controls.Add((System.Windows.Forms.Control) this.comboBoxInnerH);
      componentResourceManager.ApplyResources((object) this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      componentResourceManager.ApplyResources((object) this.comboBoxNeckLength, "comboBoxNeckLength");
      this.comboBoxNeckLength.Name = "comboBoxNeckLength";
      this.comboBoxNeckLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.Regexp;
      this.comboBoxNeckLength.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      componentResourceManager.ApplyResources((object) this.comboBoxInnerH, "comboBoxInnerH");
      this.comboBoxInnerH.Name = "comboBoxInnerH";
      this.comboBoxInnerH.Style = ValleLia.Forms.Controls.ValueBoxStyle.Regexp;
      this.comboBoxInnerH.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add((System.Windows.Forms.Control) this.groupBox1);
      this.Controls.Add((System.Windows.Forms.Control) this.groupBox);
      this.Name = "DuctCtrlSilencer";
      this.groupBox.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// コントロールに初期値をセットする。
    /// </summary>
    public override void OnInitializeCtrl()
    {
      // Any exception while filling the lists is swallowed, so a failed key leaves that box and
      // the later ones without items, but initialization still returns normally.
      try
      {
        SpotPartsControl.SetComboBoxItem(this.comboBoxW, "Duct.Width");
        SpotPartsControl.SetComboBoxItem(this.comboBoxH, "Duct.Height");
        SpotPartsControl.SetComboBoxItem(this.comboBoxLength, "Silencer.Length");
        SpotPartsControl.SetComboBoxItem(this.comboBoxNeckLength, "Silencer.NeckLength");
        SpotPartsControl.SetComboBoxItem(this.comboBoxInnerH, "Insulation");
      }
      catch (Exception)
      {
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// コントロールのパラメータを取得する。
    /// </summary>
    public override SettingsProvider GetSpotPartsParameters()
    {
      // The first three values are the parsed numbers formatted by ToString. The neck length and
      // comboBoxInnerH entries copy the box text as typed.
      var provider = new SettingsProvider();
      provider.set_String("形状", "Rect");
      string key;
      key = "Duct_W";
      provider.set_String(key, this.comboBoxW.ValueDouble.ToString());
      key = "Duct_H";
      provider.set_String(key, this.comboBoxH.ValueDouble.ToString());
      key = "SilencerLength";
      provider.set_String(key, this.comboBoxLength.ValueDouble.ToString());
      key = "SilencerNeckLength";
      provider.set_String(key, this.comboBoxNeckLength.Text);
      key = "InsulationThickness";
      provider.set_String(key, this.comboBoxInnerH.Text);
      GC.KeepAlive(this);
      return provider;
    }

    /// <summary>
    /// 設定値を画面に反映する
    /// </summary>
    /// <param name="params">設定値</param>
    public override void SetSpotPartsParameters(SettingsProvider @params)
    {
      string key;
      key = "Duct_W";
      // Each GetDouble falls back to the box's current value, so a missing key leaves that box
      // unchanged.
      this.comboBoxW.ValueDouble = @params.GetDouble(key, this.comboBoxW.ValueDouble);
      key = "Duct_H";
      this.comboBoxH.ValueDouble = @params.GetDouble(key, this.comboBoxH.ValueDouble);
      key = "SilencerLength";
      this.comboBoxLength.ValueDouble = @params.GetDouble(key, this.comboBoxLength.ValueDouble);
      key = "SilencerNeckLength";
      this.comboBoxNeckLength.ValueDouble = @params.GetDouble(key, this.comboBoxNeckLength.ValueDouble);
      key = "InsulationThickness";
      this.comboBoxInnerH.ValueDouble = @params.GetDouble(key, this.comboBoxInnerH.ValueDouble);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 継手部品情報を取得する。
    /// </summary>
    public override PartsItem GetPartsItem()
    {
      // Only W then H are passed to the base lookup, so length, neck length and comboBoxInnerH
      // have no effect on which part is chosen.
      var doubleList = new System.Collections.Generic.List<double>();
      doubleList.Add(this.comboBoxW.ValueDouble);
      doubleList.Add(this.comboBoxH.ValueDouble);
      var partsItem = this.GetPartsItem(doubleList.ToArray());
      GC.KeepAlive(this);
      return partsItem;
    }

    /// <summary>
    /// プロファイル情報からパラメータを取得する。
    /// </summary>
    /// <param name="prmKey">パラメータのキー</param>
    public override void AcquireParameters(string prmKey)
    {
      string key;
      key = "Length";
      // Keys are prmKey plus a suffix: for example, prmKey "A" reads "ALength", "AW", "AH",
      // "ANeckLength" and "AInnerH". The current box value is the default.
      comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + key, comboBoxLength.ValueDouble);
      key = "W";
      comboBoxW.ValueDouble = Parameters.GetDouble(prmKey + key, comboBoxW.ValueDouble);
      key = "H";
      comboBoxH.ValueDouble = Parameters.GetDouble(prmKey + key, comboBoxH.ValueDouble);
      key = "NeckLength";
      comboBoxNeckLength.ValueDouble = Parameters.GetDouble(prmKey + key, comboBoxNeckLength.ValueDouble);
      key = "InnerH";
      comboBoxInnerH.ValueDouble = Parameters.GetDouble(prmKey + key, comboBoxInnerH.ValueDouble);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// プロファイル情報にパラメータを設定する。
    /// </summary>
    /// <param name="prmKey">パラメータのキー</param>
    public override void UpdateParameters(string prmKey)
    {
      string key;
      key = "Length";
      // Uses the same suffixes as AcquireParameters, so a value written here is read back there
      // under the same prmKey.
      Parameters.set_Double(prmKey + key, comboBoxLength.ValueDouble);
      key = "W";
      Parameters.set_Double(prmKey + key, comboBoxW.ValueDouble);
      key = "H";
      Parameters.set_Double(prmKey + key, comboBoxH.ValueDouble);
      key = "NeckLength";
      Parameters.set_Double(prmKey + key, comboBoxNeckLength.ValueDouble);
      key = "InnerH";
      Parameters.set_Double(prmKey + key, comboBoxInnerH.ValueDouble);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 入力チェック
    /// パラメータに異常がないかのチェック
    /// </summary>
    /// <returns>エラーのパラメータ名</returns>
    public override StringCollection IsValid()
    {
      // Empty text fails whatever ValueDouble holds. W, H and L must be above zero, while LN and G
      // may be zero but not negative. An empty result means every box passed, and labels appear in
      // check order.
      StringCollection collection = new StringCollection();
      if (string.IsNullOrEmpty(this.comboBoxW.Text) || this.comboBoxW.ValueDouble <= 0.0)
        collection.Add("W(幅)");
      if (string.IsNullOrEmpty(this.comboBoxH.Text) || this.comboBoxH.ValueDouble <= 0.0)
        collection.Add("H(厚み)");
      if (string.IsNullOrEmpty(this.comboBoxLength.Text) || this.comboBoxLength.ValueDouble <= 0.0)
        collection.Add("L(長さ)");
      if (string.IsNullOrEmpty(this.comboBoxNeckLength.Text) || this.comboBoxNeckLength.ValueDouble < 0.0)
        collection.Add("LN(ネック長さ)");
      if (string.IsNullOrEmpty(this.comboBoxInnerH.Text) || this.comboBoxInnerH.ValueDouble < 0.0)
        collection.Add("G(内貼厚み)");
      GC.KeepAlive(this);
      return collection;
    }

    /// <summary>
    /// 入力フィールドにフォーカスする順番を設定する
    /// </summary>
    /// <param name="list">フォーカスする順番を登録するリスト</param>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      // All five boxes join group 0, and Enter moves through them in the order W, H, L, LN, G.
      list.Add(this.comboBoxW, 0);
      list.Add(this.comboBoxH, 0);
      list.Add(this.comboBoxLength, 0);
      list.Add(this.comboBoxNeckLength, 0);
      list.Add(this.comboBoxInnerH, 0);
      GC.KeepAlive(this);
    }

    public override int GetConnectAlignmentIndex()
    {
      // Always returns 0.
      return 0;
    }

    /// <summary>
    /// 使用しているリソースをすべてクリーンアップします。
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      // With disposing set, the components are released first. The finally block makes sure the
      // base dispose still runs if that release throws.
      if (disposing)
      {
        try
        {
          this.ReleaseComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
  }
}
