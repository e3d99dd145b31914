/*
 * Provides a modal form for adding or editing one destination setting, working on a private copy
 * of the DestinationData it is given. In edit mode the constructor also keeps a second copy of the
 * starting values; callers then fill the controls through SetComboBoxItem. IsDataValidated reads
 * the control text back into the working copy, and its result drives the OK button. Picking a
 * joint entry, or choosing a part through the select button, overwrites fields of the working
 * copy. Closing with OK validates again, and rejects invalid input or a duplicate of an entry in
 * the destination list by showing an error and cancelling the close; the result is read from the
 * DestinationData property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
  /// <summary>
  ///行き先の編集ダイアログクラスを定義しています.
  /// </summary>
  public class DestinationEditDialog : System.Windows.Forms.Form
  {
    /// <summary>OKボタン</summary>
    private System.Windows.Forms.Button buttonOK;

    /// <summary>キャンセルボタン</summary>
    private System.Windows.Forms.Button buttonCancel;

    /// <summary>選択ボタン</summary>
    private System.Windows.Forms.Button buttonSelect;

    /// <summary>設定情報</summary>
    private PartsSheets sheets;

    /// <summary>行き先設定値</summary>
    private DestinationData destinationData;

    /// <summary>行き先の初期設定値</summary>
    private DestinationData initDestinationData;

    /// <summary>行き先設定リスト</summary>
    private DestinationSettingList destinationList;

    /// <summary>行き先文字列コンボボックス</summary>
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline_Destination;

    /// <summary>接合部文字列コンボボックス</summary>
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline_Joint;

    /// <summary>高さテキストボックス</summary>
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline_Height;

    /// <summary>オプションパーツ文字テキストボックス</summary>
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline_OptionNames;

    /// <summary>オプションパーツ文字テキストボックス</summary>
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline_Options;

    /// <summary>追加モード:true、編集モード:false</summary>
    private bool mode;

    /// <summary>
    /// Windowsフォーム デザイナで必要です。
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>ダイアログの表示処理を指定します。</summary>
    /// <param name="sheets">設定情報</param>
    /// <param name="destinationData">行き先設定初期値</param>
    /// <param name="destinationlist">行き先設定リスト</param>
    /// <param name="addMode">追加モード:true、編集モード:false</param>
    public DestinationEditDialog(ValleLia.Databases.PartsSheets sheets, ValleLia.Tools.DestinationData destinationData, ValleLia.Tools.DestinationSettingList destinationlist, bool addMode)
    {
      // IsOK turns true only after the whole setup finishes; if anything throws, the finally block
      // disposes the half-built form.
      bool IsOK = false;
      try
      {
        InitializeComponent();
        // The designer size becomes the minimum, while the maximum is 1280 scaled to device pixels
        // wide and the current height, so the dialog can only be widened.
        this.MinimumSize = Size;
        this.MaximumSize = new Size(ValleLia.Application.DpiHelper.ToDevice(1280), this.Height);

        // デフォルトフォントを設定する
        ValleLia.Application.DpiHelper.SetupDefaultFont(this);

        this.sheets = sheets;

        // Edits go to a new DestinationData filled by Copy, not to the instance the caller passed
        // in.
        ValleLia.Tools.DestinationData m_destinationData = new ValleLia.Tools.DestinationData();
        this.destinationData = m_destinationData;
        m_destinationData.Copy(destinationData);

        this.destinationList = destinationlist;
        //編集モード
        mode = addMode;
        // In add mode initDestinationData stays null, which OnFormClosing treats as always needing
        // the duplicate check.
        if (!addMode)
        {
          this.Text = "行き先の編集";
          //編集時に変更箇所を把握するために、元の値を退避しておく
          ValleLia.Tools.DestinationData temp = new ValleLia.Tools.DestinationData();
          this.initDestinationData = temp;
          temp.Copy(destinationData);
        }
        GC.KeepAlive(this);
        IsOK = true;
      }
      finally
      {
        // Calls base.Dispose directly, so the override's DisposeComponents is not run on this
        // path.
        if (!IsOK) base.Dispose(true);
      }
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing )
    {
      // On the finalizer path (disposing false) the components container is left alone and only
      // the base is called.
      if( disposing )
      {
        try
        {
          DisposeComponents();
        }
        finally 
        {
          base.Dispose( disposing );
        }
      }
      else
      {
        base.Dispose( disposing );
      }
    }

    private void DisposeComponents()
    {
      if (components != null)
      {
        components.Dispose();
      }
      GC.KeepAlive(this);
    }

    #region コンポーネント デザイナで生成されたコード
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DestinationEditDialog));
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonSelect = new System.Windows.Forms.Button();
      this.textBoxWithHeadline_Height = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.comboBoxWithHeadline_Destination = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.comboBoxWithHeadline_Joint = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.textBoxWithHeadline_OptionNames = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.textBoxWithHeadline_Options = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.SuspendLayout();
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonSelect
      // 
      resources.ApplyResources(this.buttonSelect, "buttonSelect");
      this.buttonSelect.Name = "buttonSelect";
      this.buttonSelect.UseVisualStyleBackColor = true;
      this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
      // 
      // textBoxWithHeadline_Height
      // 
      resources.ApplyResources(this.textBoxWithHeadline_Height, "textBoxWithHeadline_Height");
      this.textBoxWithHeadline_Height.Name = "textBoxWithHeadline_Height";
      this.textBoxWithHeadline_Height.ValueType = ValleLia.Forms.Controls.ValueType.Float;
      // 
      // comboBoxWithHeadline_Destination
      // 
      resources.ApplyResources(this.comboBoxWithHeadline_Destination, "comboBoxWithHeadline_Destination");
      this.comboBoxWithHeadline_Destination.Name = "comboBoxWithHeadline_Destination";
      this.comboBoxWithHeadline_Destination.TextChanged += new System.EventHandler(this.ComboBoxWithHeadline_Destination_TextChanged);
      // 
      // comboBoxWithHeadline_Joint
      // 
      resources.ApplyResources(this.comboBoxWithHeadline_Joint, "comboBoxWithHeadline_Joint");
      this.comboBoxWithHeadline_Joint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxWithHeadline_Joint.Name = "comboBoxWithHeadline_Joint";
      this.comboBoxWithHeadline_Joint.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline_Joint_SelectedIndexChanged);
      // 
      // textBoxWithHeadline_OptionNames
      // 
      resources.ApplyResources(this.textBoxWithHeadline_OptionNames, "textBoxWithHeadline_OptionNames");
      this.textBoxWithHeadline_OptionNames.Name = "textBoxWithHeadline_OptionNames";
      // 
      // textBoxWithHeadline_Options
      // 
      resources.ApplyResources(this.textBoxWithHeadline_Options, "textBoxWithHeadline_Options");
      this.textBoxWithHeadline_Options.Name = "textBoxWithHeadline_Options";
      // 
      // DestinationEditDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.textBoxWithHeadline_Options);
      this.Controls.Add(this.textBoxWithHeadline_OptionNames);
      this.Controls.Add(this.comboBoxWithHeadline_Joint);
      this.Controls.Add(this.comboBoxWithHeadline_Destination);
      this.Controls.Add(this.textBoxWithHeadline_Height);
      this.Controls.Add(this.buttonSelect);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DestinationEditDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);

    }
    #endregion


    /// <summary>行き先設定値</summary>
    public DestinationData DestinationData
    {
      // Returns the working copy that IsDataValidated, joint selection and the select button write
      // into; read it after the dialog returns OK.
      get { return destinationData; }
      set { destinationData = value; }
    }

    #region IsDataValidated (データチェック)
    /// <summary>データチェックを行い、OKボタンのEnableを設定する</summary>
    private void EnableOK()
    {
      // IsDataValidated also copies the control values into destinationData, so this call updates
      // the working copy as a side effect.
      this.buttonOK.Enabled = IsDataValidated();
      GC.KeepAlive(this);
    }

    /// <summary>データチェックを行い、入力データが有効かをtrue/falseで返す</summary>
    private bool IsDataValidated()
    {
      // An empty joint list means SetComboBoxItem got null settings or has not run yet, so the
      // input is rejected before any field is copied.
      if (comboBoxWithHeadline_Joint.Items.Count == 0)
      {
        GC.KeepAlive(this);
        return false;
      }
      destinationData.Destination = comboBoxWithHeadline_Destination.Text;
      destinationData.Height = StringConvert.ToDouble(textBoxWithHeadline_Height.Text);
      destinationData.OptionNamesString = textBoxWithHeadline_OptionNames.Text;
      destinationData.OptionsString = textBoxWithHeadline_Options.Text;
      // Validity is decided by IsError only after all four control values have been written into
      // the working copy.
      bool b = destinationData.IsError() == false;
      GC.KeepAlive(this);
      return b;
    }
    #endregion

    #region SetComboBoxItem (コンボボックスに項目を設定
    /// <summary>コンボボックスに項目を設定</summary>
    /// <param name="settings">行き先設定(null可)</param>
    public void SetComboBoxItem(DestinationSettings settings)
    {
      // The text boxes are refreshed from the working copy before settings are checked, and both
      // combo boxes are emptied either way. With null settings the joint list stays empty, so
      // EnableOK disables OK.
      double tempHeight = destinationData.Height;
      textBoxWithHeadline_Height.Text = tempHeight.ToString();
      textBoxWithHeadline_OptionNames.Text = destinationData.OptionNamesString;
      textBoxWithHeadline_Options.Text = destinationData.OptionsString;
      comboBoxWithHeadline_Destination.Items.Clear();
      comboBoxWithHeadline_Joint.Items.Clear();
      if (settings == null)
      {
        EnableOK(); return;
      }
      System.Collections.Generic.List<string> dest = settings.GetDestinationList();
      if (dest != null && dest.Count > 0)
      {
        foreach (string str in dest)
        {
          comboBoxWithHeadline_Destination.Items.Add(str);
        }
      }
      DestinationData theDestinationData = destinationData;
      if (theDestinationData != null)
      {
        comboBoxWithHeadline_Destination.Text = theDestinationData.Destination;
      }
      // Only path entries with a non-empty Path become joint items, and a blank DestinationData is
      // appended last as an extra choice.
      System.Collections.Generic.List<DestinationData> pathList = settings.GetPathList();
      if (pathList != null && pathList.Count > 0)
      {
        foreach (DestinationData item in pathList)
        {
          if (string.IsNullOrEmpty(item.Path) == false)
          {
            comboBoxWithHeadline_Joint.Items.Add(item);
          }
        }
      }
      comboBoxWithHeadline_Joint.Items.Add(new DestinationData());
      theDestinationData = destinationData;
      if (theDestinationData != null)
      {
        string name = theDestinationData.Name;
        // With no Name, the joint text becomes the text of a blank DestinationData, which matches
        // the blank entry appended above.
        if (string.IsNullOrEmpty(name)) name = (new DestinationData()).ToString();
        comboBoxWithHeadline_Joint.Text = name;
      }
      EnableOK();
    }
    #endregion

    #region buttonSelect_Click (選択ボタンが押された)

    /// <summary>選択ボタンが押された</summary>
    /// <param name="sender">sender</param>
    /// <param name="e">e</param>
    public void buttonSelect_Click(object sender, System.EventArgs e)
    {
      OptionExchangeNameSelDialog dlg = new OptionExchangeNameSelDialog(100, sheets);
      SpotPartsTreeLanguage language = ValleLia.Application.SpotPartsTreeLanguage;
      // A path of the form "GUID\abc\..." splits so that strs[1] is "abc", and the display
      // language comes from that sheet; any other path keeps the application default.
      string[] strs = destinationData.Path.Split('\\');
      if (strs.Length > 1 && strs[0] == "GUID")
      {
        language = PartsSheet.GetLanguage(strs[1]);
      }
      dlg.DisplayLanguageComboBox(language);
      dlg.Expand(new PartsID(destinationData.Path));
      if (ValleLia.Application.ModalDialog.Show(dlg, this, "Cmd.DestinationEditDialog.OptionExchangeNameSelDialog.FormSize") == System.Windows.Forms.DialogResult.OK)
      {
        System.Collections.Generic.List<ValleLia.Databases.PartsItem> theItems = dlg.GetPartsItems();
        // Only the first returned item is used, and only if it has a parent folder, which supplies
        // the shape type and the leading part of the name.
        if (theItems != null && theItems.Count > 0 && theItems[0].ParentFolder != null)
        {
          destinationData.ShapeType = theItems[0].ParentFolder.GetPropertyValue("形状タイプ");
          destinationData.Path = theItems[0].FullID;
          // The name is the folder's name, a space, then the item name, e.g. folder "X" and item
          // "Y" give "X Y".
          destinationData.Name = theItems[0].ParentFolder.GetPropertyValue("名称") + " " + theItems[0].ItemName;
          comboBoxWithHeadline_Joint.Text = destinationData.Name;
          //一致する項目がないときのみ、項目を追加する
          if (comboBoxWithHeadline_Joint.SelectedIndex < 0)
          {
            //宛先がセットされていない行きを削除
            for (int ii = comboBoxWithHeadline_Joint.Items.Count - 1; ii >= 0; ii--)
            {
              // Removes every entry with an empty Destination. This can include the trailing blank
              // entry and any earlier part added here, so at most one such ad hoc entry remains.
              ValleLia.Tools.DestinationData dest = comboBoxWithHeadline_Joint.Items[ii] as ValleLia.Tools.DestinationData;
              if (dest != null)
              {
                //行先が空白ならば削除
                if (string.IsNullOrEmpty(dest.Destination)) comboBoxWithHeadline_Joint.Items.RemoveAt(ii);
              }
            }
            ValleLia.Tools.DestinationData temp = new ValleLia.Tools.DestinationData();
            temp.Copy(destinationData);
            // The empty Destination lets the loop above remove this entry on the next pick.
            // Selecting it fires SelectedIndexChanged, which copies the empty Destination into the
            // working copy until IsDataValidated restores it from the destination combo text.
            temp.Destination = "";
            comboBoxWithHeadline_Joint.Items.Add(temp);
            int index = comboBoxWithHeadline_Joint.Items.Count - 1;
            comboBoxWithHeadline_Joint.SelectedIndex = index;
            // A new blank entry is appended after the selected one so that the blank choice stays
            // last.
            comboBoxWithHeadline_Joint.Items.Add(new ValleLia.Tools.DestinationData());
          }
        }
      }
      GC.KeepAlive(this);
    }
    #endregion

    #region comboBoxWithHeadline_Joint_SelectedIndexChanged (接合部文字列コンボボックスで接合部文字列が選択された)

    /// <summary>接合部文字列コンボボックスで接合部文字列が選択された</summary>
    /// <param name="sender">sender</param>
    /// <param name="e">e</param>
    public void comboBoxWithHeadline_Joint_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // An index of -1 leaves the working copy untouched. Otherwise every field of the chosen
      // entry, Destination included, overwrites the working copy, and IsDataValidated later
      // replaces Destination with the destination combo text.
      if (comboBoxWithHeadline_Joint.SelectedIndex >= 0)
      {
        DestinationData theDestinationData =
          comboBoxWithHeadline_Joint.Items[comboBoxWithHeadline_Joint.SelectedIndex] as DestinationData;
        if (theDestinationData != null)
        {
          destinationData.Copy(theDestinationData);
        }
      }
      GC.KeepAlive(this);
    }
    #endregion

    #region OnFormClosing (ダイアログが閉じられる)

    /// <summary>ダイアログが閉じられる</summary>
    /// <param name="e">e</param>
    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
    {
      // Validation applies only when closing with OK, so Cancel or the close box never blocks
      // closing.
      base.OnFormClosing(e);
      if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
      {
        string message = null;
        if (!IsDataValidated())
        {
          message = "不正な入力値が存在します。";
        }
        else
        {
          // The duplicate check runs in add mode, or when the edited values differ from the
          // starting copy; an edit saved unchanged skips it.
          if (this.initDestinationData == null || this.initDestinationData.IsEquals(destinationData) == false)
          {
            if (destinationList != null && destinationList.Contains(destinationData))
            {
              message = "既に同じ設定があります。";
            }
          }
        }
        //ダイアログを表示したままにする
        if (!string.IsNullOrEmpty(message))
        {
          ValleLia.Application.MessageBox.ShowError(message, this.Text);
          // Cancelling the close keeps the dialog open with the entered values so they can be
          // corrected.
          e.Cancel = true;
        }
      }
      GC.KeepAlive(this);
    }
    #endregion

    #region ComboBoxWithHeadline_Destination_TextChanged (行き先が編集された)

    /// <summary>行き先が編集された</summary>
    /// <param name="sender">sender</param>
    /// <param name="e">e</param>
    private void ComboBoxWithHeadline_Destination_TextChanged(object sender, System.EventArgs e)
    {
      // Only edits to the destination text re-evaluate the OK button; changes to height and
      // options are checked again when the dialog closes.
      EnableOK();
    }

    #endregion

  }
}
