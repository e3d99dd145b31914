/*
 * Edits parts-search settings in a small tool-window form: an aggregate-group drop-down, system,
 * user, maker and sharing check boxes, and a language drop-down, each read and written through a
 * property. The constructor builds the designer controls, then fills the aggregate list from the
 * "Machine" classification groups and the language list from the "LaunguageType" value list,
 * filtered to the available languages. When at most one language remains, the language box is
 * hidden and the form narrowed. Disabled controls make their properties fall back: UseSharing
 * gives false and Language gives the application's default language.
 */
using Label = System.Windows.Forms.Label;
namespace ValleLia.Commands.Parts
{
  using ValleLia.Forms.Controls;
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using ValleLia.Math;
  using ValleLia.Tools;
  using System.Linq;
  using CheckBox = System.Windows.Forms.CheckBox;
  using Label = System.Windows.Forms.Label;

  public class PartsSearchSettingDropDown : Form
  {
    #region Properties
    /// <summary>
    /// 部品集計グループのキー値。
    /// </summary>
    public string AggregateGroupKey
    {
      get
      {
        // Items hold group keys, so this returns the key, not the shown name; the first item is a
        // blank key shown as the all-groups entry.
        var value = this.valueBoxAggregate.SelectedItem as string;
        GC.KeepAlive(this);
        return value;
      }
      set
      {
        this.valueBoxAggregate.SelectedItem = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 「システム管理」チェックボックスはオンかどうかを示す値。
    /// </summary>
    public bool SearchSystem
    {
      get
      {
        var value = this.checkBoxSystem.Checked;
        GC.KeepAlive(this);
        return value;
      }
      set
      {
        this.checkBoxSystem.Checked = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 「ユーザ管理」チェックボックスはオンかどうかを示す値。
    /// </summary>
    public bool SearchUser
    {
      get
      {
        var value = this.checkBoxUser.Checked;
        GC.KeepAlive(this);
        return value;
      }
      set
      {
        this.checkBoxUser.Checked = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 「メーカー管理」チェックボックスはオンかどうかを示す値。
    /// </summary>
    public bool SearchMaker
    {
      get
      {
        var value = this.checkBoxMaker.Checked;
        GC.KeepAlive(this);
        return value;
      }
      set
      {
        this.checkBoxMaker.Checked = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 「共有部品の検索」チェックボックスはオンかどうかを示す値。
    /// </summary>
    public bool UseSharing
    {
      get
      {
        // The constructor disables this check box when sharing of parts is off in the sharing
        // settings, so a leftover checked state is not reported.
        if (!this.checkBoxSharing.Enabled)
        {
          GC.KeepAlive(this);
          return false;
        }

        var value = this.checkBoxSharing.Checked;
        GC.KeepAlive(this);
        return value;
      }
      set
      {
        this.checkBoxSharing.Checked = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 部品表示時の言語。
    /// </summary>
    public SpotPartsTreeLanguage Language
    {
      get
      {
        // The box is disabled when one language or none is available, so the default language is
        // returned instead of reading the selection.
        if (!this.valueBoxLanguage.Enabled)
        {
          var value = ValleLia.Application.SpotPartsTreeDefaultLanguage;
          GC.KeepAlive(this);
          return value;
        }

        // The selected item's stored value, not its display text, is parsed into the enum.
        var v = StringConvert.ToEnum<SpotPartsTreeLanguage>(this.valueBoxLanguage.get_ItemValue(this.valueBoxLanguage.SelectedIndex));

        GC.KeepAlive(this);
        return v;
      }

      set
      {
        // 初期の選択状態を決定します
        var vValue = value.ToString();
        var vValueListName = "LaunguageType";
        {
          // Compares the enum's name with each item's Value and stops at the first match.
          foreach (var vItem in ValleLia.Application.ValueLists[vValueListName])
          {
            if (vItem.Value == vValue)
            {
              this.valueBoxLanguage.SelectedItem = vItem;
              break;
            }
          }
        }

        // If nothing is selected afterwards, for example when no item had a matching Value, the
        // first item is chosen.
        if (this.valueBoxLanguage.SelectedIndex < 0)
        {
          this.valueBoxLanguage.SelectedIndex = 0;
        }
        GC.KeepAlive(this);
      }
    }
    #endregion

    #region Methods
    private void InitializeAggregateValueBox()
    {
      // Builds two parallel lists: Items gets a blank entry then each group key, and DispleyTexts
      // gets the all text then each group name at the same index; with two groups, items are
      // blank, keyA, keyB and texts are すべて, nameA, nameB.
      var vBunrui = ValleLia.Application.AggregateInfos.get_Bunrui("Machine");
      var vAllText = "すべて";
      this.valueBoxAggregate.Items.Add(string.Empty);
      var vValueNames = new string[vBunrui.GroupCount + 1];

      // 最初の項目。
      {
        vValueNames[0] = vAllText;
      }

      for (var i = 0; i < vBunrui.GroupCount; i++)
      {
        var vName = vBunrui.get_Group(i).Key;
        this.valueBoxAggregate.Items.Add(vName);
        var vValueName = vBunrui.get_Group(i).Name;
        vValueNames[i + 1] = vValueName;
      }

      this.valueBoxAggregate.DispleyTexts = vValueNames;
      this.valueBoxAggregate.SelectedIndex = 0;
      GC.KeepAlive(this);
    }

    private void InitializeLanguageValueBox()
    {
      var v_valueList = ValleLia.Application.ValueLists["LaunguageType"];
      // Without the value list the language box stays empty.
      if (v_valueList == null)
      {
        GC.KeepAlive(this);
        return;
      }

      // 表示する言語取得
      var v_launguage = new List<string>();
      // With the language pack on, each enabled pack language is offered; otherwise only the
      // default language.
      if (ValleLia.Application.SpotPartsTreeLanguagePack.Enabled)
      {
        foreach (var v_language in ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
        {
          v_launguage.Add(v_language.ToString());
        }
      }
      else
      {
        var v_defaultLanguage = ValleLia.Application.SpotPartsTreeDefaultLanguage;
        v_launguage.Add(v_defaultLanguage.ToString());
      }

      // 決められた言語のみを追加
      for (var i = 0; i < v_valueList.Count; i++)
      {
        // Items keep the value list's order, and value-list entries whose Value is not among the
        // available languages are left out.
        if (v_launguage.Contains(v_valueList[i].Value))
        {
          this.valueBoxLanguage.Items.Add(v_valueList[i]);
        }
      }

      this.valueBoxAggregate.SelectedIndex = 0;
      // One language or none leaves nothing to choose, so the box is hidden and disabled, which
      // also makes Language return the default.
      if (v_launguage.Count <= 1)
      {
        this.valueBoxLanguage.Enabled = false;
        this.valueBoxLanguage.Visible = false;

        var vLanguageValueBoxSubRight = this.valueBoxLanguage.Right;
        var vWidth = this.Width - vLanguageValueBoxSubRight;
        // Keeps the right margin that followed the language box, now after the aggregate box:
        // Width 400 with the language box ending at 370 gives a margin of 30, and an aggregate box
        // ending at 250 gives Width 280.
        this.Width = this.valueBoxAggregate.Right + vWidth;
      }

      GC.KeepAlive(this);
    }
    #endregion

    #region Form Event Methods
    /// <summary>
    /// フォーム表示時に発生する。
    /// </summary>
    /// <param name="e"> イベント引数。</param>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      // Added here and removed in OnFormClosed, so the form manager tracks the drop-down only
      // while it is open.
      ValleLia.Application.FormManager.AddDropDown(this);
    }

    /// <summary>
    /// フォームが閉じた際に発生する。
    /// </summary>
    /// <param name="e">イベント引数。</param>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      base.OnFormClosed(e);

      ValleLia.Application.FormManager.Remove(this);
    }
    #endregion

    #region Initialize Methods
    /// <summary>
    /// <see cref="PartsSearchSettingDropDown" />クラスのインスタンスを初期化する。
    /// </summary>
    public PartsSearchSettingDropDown()
    {
      try
      {
        this.InitializeComponent();
        {
          // These run after InitializeComponent because they fill and resize the controls it
          // creates.
          this.InitializeAggregateValueBox();
          this.InitializeLanguageValueBox();

          ValleLia.Application.DpiHelper.SetupDefaultFont(this);

          // Enabled is what UseSharing checks, so turning it off both hides the option and makes
          // it read false.
          this.checkBoxSharing.Enabled = ValleLia.Application.SharingSettings.EnabledSharingParts;
          this.checkBoxSharing.Visible = ValleLia.Application.SharingSettings.EnabledSharingParts;
        }
      }
      finally
      {
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// アンマネージアリソースの解放とオプションでマネージリソースを解放する。
    /// </summary>
    /// <param name="disposing">マネージリソースとアンマネージリソースを解放する場合は<c>true</c> 、アンマネージ リソースのみを解放する場合は<c>false</c>。</param>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          this.ReleaseManagedResources();
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// マネージリソースを解放する。
    /// </summary>
    private void ReleaseManagedResources()
    {
      {
        components?.Dispose();
      }
      GC.KeepAlive(this);
    }
    #endregion // Initialize Methods

    #region Member Fields
    private Label label2;
    private Label label3;
    private ValueBox valueBoxAggregate;
    private ValueBox valueBoxLanguage;

    private CheckBox checkBoxSystem;
    private CheckBox checkBoxUser;
    private CheckBox checkBoxMaker;
    private CheckBox checkBoxSharing;
    private GroupBox groupBox1;
    private System.ComponentModel.IContainer components;
    #endregion // Member Fields

    #region InitializeComponent Function
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容をコード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchSettingDropDown));
      this.label2 = new System.Windows.Forms.Label();
      this.valueBoxAggregate = new ValleLia.Forms.Controls.ValueBox();
      this.label3 = new System.Windows.Forms.Label();
      this.checkBoxSystem = new System.Windows.Forms.CheckBox();
      this.checkBoxUser = new System.Windows.Forms.CheckBox();
      this.checkBoxMaker = new System.Windows.Forms.CheckBox();
      this.checkBoxSharing = new System.Windows.Forms.CheckBox();
      this.valueBoxLanguage = new ValleLia.Forms.Controls.ValueBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // valueBoxAggregate
      // 
      resources.ApplyResources(this.valueBoxAggregate, "valueBoxAggregate");
      this.valueBoxAggregate.Name = "valueBoxAggregate";
      this.valueBoxAggregate.PasswordChar = '\0';
      this.valueBoxAggregate.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // checkBoxSystem
      // 
      resources.ApplyResources(this.checkBoxSystem, "checkBoxSystem");
      this.checkBoxSystem.Name = "checkBoxSystem";
      this.checkBoxSystem.UseVisualStyleBackColor = true;
      // 
      // checkBoxUser
      // 
      resources.ApplyResources(this.checkBoxUser, "checkBoxUser");
      this.checkBoxUser.Name = "checkBoxUser";
      this.checkBoxUser.UseVisualStyleBackColor = true;
      // 
      // checkBoxMaker
      // 
      resources.ApplyResources(this.checkBoxMaker, "checkBoxMaker");
      this.checkBoxMaker.Name = "checkBoxMaker";
      this.checkBoxMaker.UseVisualStyleBackColor = true;
      // 
      // checkBoxSharing
      // 
      resources.ApplyResources(this.checkBoxSharing, "checkBoxSharing");
      this.checkBoxSharing.Name = "checkBoxSharing";
      this.checkBoxSharing.UseVisualStyleBackColor = true;
      // 
      // valueBoxLanguage
      // 
      resources.ApplyResources(this.valueBoxLanguage, "valueBoxLanguage");
      this.valueBoxLanguage.Name = "valueBoxLanguage";
      this.valueBoxLanguage.PasswordChar = '\0';
      this.valueBoxLanguage.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.checkBoxUser);
      this.groupBox1.Controls.Add(this.checkBoxSharing);
      this.groupBox1.Controls.Add(this.checkBoxMaker);
      this.groupBox1.Controls.Add(this.checkBoxSystem);
      this.groupBox1.Controls.Add(this.valueBoxLanguage);
      this.groupBox1.Controls.Add(this.valueBoxAggregate);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // PartsSearchSettingDropDown
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ControlBox = false;
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "PartsSearchSettingDropDown";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
