/*
 * Provides the parameter panel for a smoke outlet part. It shows a list of parts from the
 * control's parts folder, a two-entry style drop-down whose selection picks a preview image, a
 * code text box, and width and height boxes that are editable only while the size check box is
 * checked. OnInitializeCtrl fills the list and the drop-down and must run before any selection is
 * restored. GetSpotPartsParameters and SetSpotPartsParameters exchange the values with a
 * SettingsProvider under "Parametric." keys, while AcquireParameters and UpdateParameters use the
 * application's Parameters store under a caller prefix.
 */
using System;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.RebroLink
{
  /// <summary>
  /// MappingDuctCtrlSmoke の概説です。
  /// </summary>
  public class MappingDuctCtrlSmoke : MappingPartsControl, IMoveFocusByEnterKey
  {
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Windows.Forms.CheckBox sizeCheckBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline widthComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline heightComboBox;
    private ValleLia.Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
    private System.Windows.Forms.ListBox partsListBox;
    private System.Windows.Forms.GroupBox groupBox6;
    private System.Windows.Forms.PictureBox imagePictureBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline pithTypeComboBox;
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.Container components = null;

    public MappingDuctCtrlSmoke()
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlSmoke));
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.groupBox5 = new System.Windows.Forms.GroupBox();
      this.sizeCheckBox = new System.Windows.Forms.CheckBox();
      this.widthComboBox = new ComboBoxWithHeadline();
      this.heightComboBox = new ComboBoxWithHeadline();
      this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.partsListBox = new System.Windows.Forms.ListBox();
      this.groupBox6 = new System.Windows.Forms.GroupBox();
      this.imagePictureBox = new System.Windows.Forms.PictureBox();
      this.pithTypeComboBox = new ComboBoxWithHeadline();
      this.groupBox2.SuspendLayout();
      this.groupBox5.SuspendLayout();
      this.groupBox6.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.groupBox5);
      this.groupBox2.Controls.Add(this.partsSubSetCodeTextBox);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // groupBox5
      // 
      resources.ApplyResources(this.groupBox5, "groupBox5");
      this.groupBox5.Controls.Add(this.sizeCheckBox);
      this.groupBox5.Controls.Add(this.widthComboBox);
      this.groupBox5.Controls.Add(this.heightComboBox);
      this.groupBox5.Name = "groupBox5";
      this.groupBox5.TabStop = false;
      // 
      // sizeCheckBox
      // 
      resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
      this.sizeCheckBox.Name = "sizeCheckBox";
      this.sizeCheckBox.UseVisualStyleBackColor = true;
      this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.SizeCheckBox_CheckedChanged);
      // 
      // widthComboBox
      // 
      resources.ApplyResources(this.widthComboBox, "widthComboBox");
      this.widthComboBox.Name = "widthComboBox";
      this.widthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.widthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // heightComboBox
      // 
      resources.ApplyResources(this.heightComboBox, "heightComboBox");
      this.heightComboBox.Name = "heightComboBox";
      this.heightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.heightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // partsSubSetCodeTextBox
      // 
      resources.ApplyResources(this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
      this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
      // 
      // partsListBox
      // 
      resources.ApplyResources(this.partsListBox, "partsListBox");
      this.partsListBox.FormattingEnabled = true;
      this.partsListBox.Name = "partsListBox";
      // 
      // groupBox6
      // 
      resources.ApplyResources(this.groupBox6, "groupBox6");
      this.groupBox6.Controls.Add(this.imagePictureBox);
      this.groupBox6.Controls.Add(this.pithTypeComboBox);
      this.groupBox6.Name = "groupBox6";
      this.groupBox6.TabStop = false;
      // 
      // imagePictureBox
      // 
      resources.ApplyResources(this.imagePictureBox, "imagePictureBox");
      this.imagePictureBox.Name = "imagePictureBox";
      this.imagePictureBox.TabStop = false;
      // 
      // pithTypeComboBox
      // 
      resources.ApplyResources(this.pithTypeComboBox, "pithTypeComboBox");
      this.pithTypeComboBox.Name = "pithTypeComboBox";
      this.pithTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.pithTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.PithTypeComboBox_SelectedIndexChanged);
      // 
      // MappingDuctCtrlSmoke
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.groupBox6);
      this.Controls.Add(this.partsListBox);
      this.Controls.Add(this.groupBox2);
      this.Name = "MappingDuctCtrlSmoke";
      this.groupBox2.ResumeLayout(false);
      this.groupBox5.ResumeLayout(false);
      this.groupBox5.PerformLayout();
      this.groupBox6.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    #region MappingPartsControl のオーバーライド
    /// <summary>
    /// Lists every folder item that casts to PartsItem, skips the others, and selects the first
    /// entry when any exist. Exceptions are swallowed, so a failure part-way leaves the panel only
    /// partly filled.
    /// </summary>
    public override void OnInitializeCtrl()
    {
      try {
        partsListBox.Items.Clear();
        PartsFolder folder = GetPartsFolder();
        if(null != folder) {
          foreach(string id in folder.ItemIDs) {
            PartsItem item = folder.GetPartsItem(id) as PartsItem;
            if(null == item) {
              continue;
            }
            partsListBox.Items.Add(item);
          }
          if(0 < partsListBox.Items.Count) {
            partsListBox.SelectedIndex = 0;
          }
        }
        // 給排
        // 排煙口を設定
        {
          // The two style labels are added in a fixed order. GetSpotPartsParameters,
          // SetSpotPartsParameters and the image handler all rely on index 0 and index 1 meaning
          // these two entries.
          string Id;
          Id = "排煙口(二重線)";
          pithTypeComboBox.Items.Add(Id);
          Id = "排煙口(塗潰し)";
          pithTypeComboBox.Items.Add(Id);
        }
        SetComboBoxItem(widthComboBox, "Smoke.Width");
        SetComboBoxItem(heightComboBox, "Smoke.Height");
      }
      catch(Exception) {}
    }
    #endregion

    #region MappingPartsControl のオーバーライド
    /// <summary>
    /// The style is written as its label text only for index 0 or 1. With no selection, the key is
    /// not set at all.
    /// </summary>
    public override SettingsProvider GetSpotPartsParameters()
    {
      SettingsProvider original = new SettingsProvider();

      if (0 == pithTypeComboBox.SelectedIndex)
      {
        original.set_String("Parametric.給排", "排煙口(二重線)");
      }
      else if (1 == pithTypeComboBox.SelectedIndex)
      {
        original.set_String("Parametric.給排", "排煙口(塗潰し)");
      }
      string key;
      key = "Parametric.略号";             
      original.set_String(key, this.partsSubSetCodeTextBox.Text);
      byte prmValue;
      // The stored flag is the inverse of the check box: a checked box gives prmValue 0, so false
      // is stored, and an unchecked box stores true.
      key = "Parametric.サイズの自動取得";
      prmValue = (byte)((this.sizeCheckBox.Checked) ? 0 : 1);
      original.set_Boolean(key, 0 != prmValue);

      key = "Parametric.W(横)";
      original.set_Double(key, this.widthComboBox.ValueDouble);
      key = "Parametric.H(縦)";
      original.set_Double(key, this.heightComboBox.ValueDouble);
      return original;
    }

    /// <summary>
    /// An absent style key defaults to the first label, which selects index 0. Any other unknown
    /// text leaves the selection unchanged.
    /// </summary>
    public override void SetSpotPartsParameters(SettingsProvider @params)
    {
      string prmValue = @params.GetString("Parametric.給排", "排煙口(二重線)");
      if(prmValue == "排煙口(二重線)")
      {
        pithTypeComboBox.SelectedIndex = 0;
      }
      else if(prmValue == "排煙口(塗潰し)")
      {
        pithTypeComboBox.SelectedIndex = 1;
      }

      string key;
      key = "Parametric.略号";
      this.partsSubSetCodeTextBox.Text = @params.GetString(key, this.partsSubSetCodeTextBox.Text);
      byte check;
      byte prmValue1;
      // Reverses the inversion used in GetSpotPartsParameters: a stored true unchecks the box and
      // a stored false checks it. When the key is absent, the default is computed from the current
      // state, so the box stays as it was. Changing Checked also raises the handler that enables
      // the size boxes.
      check = (byte)((this.sizeCheckBox.Checked) ? 0 : 1);
      prmValue1 = (byte)((@params.GetBoolean("Parametric.サイズの自動取得", 0 != check)) ? 0 : 1);
      this.sizeCheckBox.Checked = 0 != prmValue1;
      key = "Parametric.W(横)";
      this.widthComboBox.ValueDouble = @params.GetDouble(key, widthComboBox.ValueDouble);
      key = "Parametric.H(縦)";
      this.heightComboBox.ValueDouble = @params.GetDouble(key, heightComboBox.ValueDouble);
    }
    
    /// <summary>
    /// Returns the first selected list entry, cast to PartsItem.
    /// </summary>
    public override ValleLia.Databases.PartsItem GetPartsItem()
    {
      return this.partsListBox.SelectedItems[0] as PartsItem;
    }

    /// <summary>
    /// SizeManual is stored here as the check box state itself, without the inversion used on the
    /// SettingsProvider path. The style index is applied only when it lies within the drop-down's
    /// item range. The handler is called directly at the end, so the width and height boxes match
    /// the box even when setting Checked raised no change event.
    /// </summary>
    public override void AcquireParameters(string prmKey)
    {
      string baseKey;
      baseKey = "PithType";
      int pith_index = ValleLia.Application.Parameters.GetInt32(prmKey + baseKey, 0);
      if(0 <= pith_index && pith_index < this.pithTypeComboBox.Items.Count) {
        this.pithTypeComboBox.SelectedIndex = pith_index;
      }

      baseKey = "SizeManual";
      this.sizeCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + baseKey, false);

      baseKey = "WidthSize";
      this.widthComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + baseKey, this.widthComboBox.ValueDouble);
      baseKey = "HeightSize";
      this.heightComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + baseKey, this.heightComboBox.ValueDouble);
      // チェック
      SizeCheckBox_CheckedChanged(this, null);
    }

    /// <summary>
    /// Writes the same four keys that AcquireParameters reads. The code text box is not stored in
    /// this path.
    /// </summary>
    public override void UpdateParameters(string prmKey)
    {
      string baseKey;
      baseKey = "PithType";
      ValleLia.Application.Parameters.set_Int32(prmKey + baseKey, this.pithTypeComboBox.SelectedIndex);

      baseKey = "SizeManual";
      ValleLia.Application.Parameters.set_Boolean(prmKey + baseKey, this.sizeCheckBox.Checked);
      baseKey = "WidthSize";
      ValleLia.Application.Parameters.set_Double(prmKey + baseKey, this.widthComboBox.ValueDouble);
      baseKey = "HeightSize";
      ValleLia.Application.Parameters.set_Double(prmKey + baseKey, this.heightComboBox.ValueDouble);
    }

    /// <summary>
    /// Returns the labels for width and for height when the text is empty or the value is zero or
    /// negative. The style and code fields are not checked.
    /// </summary>
    public override StringCollection IsValid()
    {
      StringCollection list = new StringCollection();
      if(string.IsNullOrEmpty(widthComboBox.Text) || 0.0 >= widthComboBox.ValueDouble) {
        list.Add("W(幅)");
      }
      if(string.IsNullOrEmpty(heightComboBox.Text) || 0.0 >= heightComboBox.ValueDouble) {
        list.Add("H(縦)");
      }
      return list;
    }
    #endregion

    #region IMoveFocusByEnterKey メンバ
    /// <summary>
    /// Registers the style box, code box, width and height in this Enter-key focus order, all in
    /// group 0.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      list.Add(this.pithTypeComboBox, 0);
      list.Add(this.partsSubSetCodeTextBox, 0);
      list.Add(this.widthComboBox, 0);
      list.Add(this.heightComboBox, 0);
    }
    #endregion

    #region ユーザ処理
    /// <summary>
    /// Picks the preview image by adding 3 to the selected index, so index 0 loads "DiffuserMark3"
    /// and index 1 loads "DiffuserMark4".
    /// </summary>
    private void PithTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      int number = 3 + this.pithTypeComboBox.SelectedIndex;
      string imageKey = "DiffuserMark" + number;
      this.imagePictureBox.Image = ValleLia.Application.OtherImages[imageKey];
    }

    /// <summary>
    /// Width and height can be edited only while the box is checked, which is the state stored
    /// under the SizeManual key.
    /// </summary>
    private void SizeCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      bool enabled = this.sizeCheckBox.Checked;
      this.widthComboBox.Enabled = enabled;
      this.heightComboBox.Enabled = enabled;
    }
    #endregion
  }
}
