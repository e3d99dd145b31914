/*
 * Provides the parameter panel for a silent elbow part. Radius and type are drop-down lists filled
 * from the application's named value lists, while length and insulation thickness are editable
 * numeric boxes. OnInitializeCtrl must run first, so the lists hold items before any selection is
 * restored. GetSpotPartsParameters and SetSpotPartsParameters exchange the values with a
 * SettingsProvider under "Parametric." keys. AcquireParameters and UpdateParameters read and write
 * the application's Parameters store under a caller-given prefix, and IsValid reports which
 * numeric fields are empty or not positive.
 */
using System;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.RebroLink
{
  /// <summary>
  /// MappingDuctCtrlSilentElbow の概説。
  /// </summary>
  public class MappingDuctCtrlSilentElbow : MappingPartsControl, IMoveFocusByEnterKey
  {
    private System.Windows.Forms.GroupBox groupBox3;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline typeComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline lengthComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline insulationThicknessComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline radiusComboBox;
    private System.Windows.Forms.Label label4;
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.Container components = null;

    public MappingDuctCtrlSilentElbow()
    {
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();
      // 表示フォントの調整
      ValleLia.Application.DpiHelper.SetupDefaultFont(this);      
    }

    /// <summary> 
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // Child components are released only on an explicit dispose. The finally block lets the base
      // class release its own resources even if that step throws.
      if( disposing )
      {
        try {
          if (components != null)
          {
            components.Dispose();
          }
        }
        finally {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    #region コンポーネント デザイナで生成されたコード
    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlSilentElbow));
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.radiusComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.typeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.lengthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.insulationThicknessComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.label4 = new System.Windows.Forms.Label();
      this.groupBox3.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox3
      // 
      resources.ApplyResources(this.groupBox3, "groupBox3");
      this.groupBox3.Controls.Add(this.label4);
      this.groupBox3.Controls.Add(this.radiusComboBox);
      this.groupBox3.Controls.Add(this.typeComboBox);
      this.groupBox3.Controls.Add(this.lengthComboBox);
      this.groupBox3.Controls.Add(this.insulationThicknessComboBox);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.TabStop = false;
      // 
      // radiusComboBox
      // 
      resources.ApplyResources(this.radiusComboBox, "radiusComboBox");
      this.radiusComboBox.Name = "radiusComboBox";
      this.radiusComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      // 
      // typeComboBox
      // 
      resources.ApplyResources(this.typeComboBox, "typeComboBox");
      this.typeComboBox.Name = "typeComboBox";
      this.typeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      // 
      // lengthComboBox
      // 
      resources.ApplyResources(this.lengthComboBox, "lengthComboBox");
      this.lengthComboBox.Name = "lengthComboBox";
      this.lengthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.lengthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // insulationThicknessComboBox
      // 
      resources.ApplyResources(this.insulationThicknessComboBox, "insulationThicknessComboBox");
      this.insulationThicknessComboBox.Name = "insulationThicknessComboBox";
      this.insulationThicknessComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.insulationThicknessComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // MappingDuctCtrlSilentElbow
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.groupBox3);
      this.Name = "MappingDuctCtrlSilentElbow";
      this.groupBox3.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    #region MappingPartsControl のオーバーライド
    /// <summary>
    /// Fills the boxes from shared data. Any exception is swallowed, so a missing or failing list
    /// leaves its box empty instead of stopping the panel from opening.
    /// </summary>
    public override void OnInitializeCtrl()
    {
      try {
        // サイレンチエルボ
        SetComboBoxItem(lengthComboBox, "SilentElbow.Length");
        SetComboBoxItem(insulationThicknessComboBox, "Insulation");
        ValueList list = null;
        // Radius items are the list's plain values, while type items are the ValueListItem objects
        // themselves. The parameter methods cast these objects back later to read Name.
        list = ValleLia.Application.ValueLists["ElbowRadius"];
        if(null != list) {
          radiusComboBox.Items.AddRange(list.GetValueArray());
        }
        list = ValleLia.Application.ValueLists["SilentElbowType"];
        if(null != list) {
          typeComboBox.Items.AddRange(list.ToArray());
        }
      }
      catch(Exception) {}
    }
    #endregion

    #region MappingPartsControl のオーバーライド
    /// <summary>
    /// Builds a new SettingsProvider on each call. The type is stored by its item Name rather than
    /// its index, so the stored value still matches after the value list is reordered.
    /// </summary>
    public override SettingsProvider GetSpotPartsParameters()
    {
      SettingsProvider original = new SettingsProvider();
      string key;
      key = "Parametric.RI(内半径)";
      original.set_Double(key, radiusComboBox.ValueDouble);
      ValueListItem item = typeComboBox.Items[typeComboBox.SelectedIndex] as ValueListItem;
      key = "Parametric.曲がり形状";
      original.set_String(key, item.Name);
      key = "Parametric.L(長さ)";
      original.set_Double(key, lengthComboBox.ValueDouble);
      key = "Parametric.保温厚";
      original.set_Double(key, insulationThicknessComboBox.ValueDouble);
      return original;
    }

    /// <summary>
    /// Each numeric field keeps its current value when its key is absent. The type is matched by
    /// Name against each item in turn: the first match is selected, and if none matches the
    /// selection is left as it was.
    /// </summary>
    public override void SetSpotPartsParameters(SettingsProvider @params)
    {
      string key;
      string prmValue;
      key = "Parametric.RI(内半径)";
      radiusComboBox.ValueDouble = @params.GetDouble(key, radiusComboBox.ValueDouble);
      key = "Parametric.L(長さ)";
      lengthComboBox.ValueDouble = @params.GetDouble(key, lengthComboBox.ValueDouble);
      key = "Parametric.保温厚";
      insulationThicknessComboBox.ValueDouble = @params.GetDouble(key, insulationThicknessComboBox.ValueDouble);
      for(int i = 0; i < typeComboBox.Items.Count; i++) {
        ValueListItem item = typeComboBox.Items[i] as ValueListItem;
        prmValue = "";
        key = "Parametric.曲がり形状";
        if(item.Name == @params.GetString(key, prmValue)) {
          typeComboBox.SelectedIndex = i;
          break;
        }
      }
    }

    /// <summary>
    /// Resolves the silent elbow parts folder for the selected language through the parts cache. It
    /// then passes that folder and a fixed two-value array of 500.0 and 400.0 to the base overload.
    /// </summary>
    public override ValleLia.Databases.PartsItem GetPartsItem()
    {
      List<double> listParts = new List<double>();
      listParts.Add(500.0);
      listParts.Add(400.0);
      return GetPartsItem(PartsCache.GetPartsFolder(Database, ValleLia.Tools.PartsID.GetDuctSilentElbowFolderPartsID().GetPartsIDByLanguage(SelectedLanguage)), listParts.ToArray());
    }

    /// <summary>
    /// Restores the last-used values from keys formed as prmKey plus a suffix, so a prefix "X."
    /// reads "X.L". Radius falls back to 50.0 instead of its current value. Type is restored by
    /// index, not by the name match used with SettingsProvider.
    /// </summary>
    public override void AcquireParameters(string prmKey)
    {
      string baseKey;
      baseKey = "L";
      lengthComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + baseKey, lengthComboBox.ValueDouble);
      baseKey = "InsulationThickness";
      insulationThicknessComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + baseKey, insulationThicknessComboBox.ValueDouble);
      baseKey = "RadiusIn";
      radiusComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + baseKey, 50.0);
      baseKey = "Type";
      typeComboBox.SelectedIndex = ValleLia.Application.Parameters.GetInt32(prmKey + baseKey, 0);
    }

    /// <summary>
    /// Writes the same four suffixes that AcquireParameters reads, so the two methods must keep
    /// their key names in step.
    /// </summary>
    public override void UpdateParameters(string prmKey)
    {
      string baseKey;
      baseKey = "L";
      ValleLia.Application.Parameters.set_Double(prmKey + baseKey, lengthComboBox.ValueDouble);
      baseKey = "RadiusIn";
      ValleLia.Application.Parameters.set_Double(prmKey + baseKey, radiusComboBox.ValueDouble);
      baseKey = "Type";
      ValleLia.Application.Parameters.set_Int32(prmKey + baseKey, typeComboBox.SelectedIndex);
      baseKey = "InsulationThickness";
      ValleLia.Application.Parameters.set_Double(prmKey + baseKey, insulationThicknessComboBox.ValueDouble);
    }

    /// <summary>
    /// Returns the labels of fields whose text is empty or whose value is zero or negative, and an
    /// empty collection means all three passed. The type box is not checked here.
    /// </summary>
    public override StringCollection IsValid()
    {
      StringCollection list = new StringCollection();
      if(string.IsNullOrEmpty(lengthComboBox.Text) || 0.0 >= lengthComboBox.ValueDouble) {
        list.Add("L(長さ)");
      }
      if(string.IsNullOrEmpty(radiusComboBox.Text) || 0.0 >= radiusComboBox.ValueDouble) {
        list.Add("RI(内半径)");
      }
      if(string.IsNullOrEmpty(insulationThicknessComboBox.Text) || 0.0 >= insulationThicknessComboBox.ValueDouble) {
        list.Add("保温");
      }
      return list;
    }
    #endregion

    #region IMoveFocusByEnterKey メンバ
    /// <summary>
    /// Registers the four boxes in this order, all in group 0, so Enter moves focus from radius to
    /// type, length and insulation.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      list.Add(radiusComboBox, 0);
      list.Add(typeComboBox, 0);
      list.Add(lengthComboBox, 0);
      list.Add(insulationThicknessComboBox, 0);
    }
    #endregion
  }
}
