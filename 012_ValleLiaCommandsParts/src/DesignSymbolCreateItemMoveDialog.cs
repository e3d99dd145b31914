/*
 * Lets the user pick a new parent list for a design-symbol item. A target choice (system or user
 * parts, hidden for shared symbols) selects a root tree. That tree's symbol subtree fills the tab
 * combo, and the chosen tab's children fill the list combo. The radio handler fills the tabs and
 * then drives the tab handler, which fills the lists, while the list handler decides whether OK is
 * enabled. On closing with OK, the selected list is stored in TreeParentNew for the caller to
 * read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// DesignSymbolCreateItemMoveDialog の概説の説明です。
  /// </summary>
  public class DesignSymbolCreateItemMoveDialog : System.Windows.Forms.Form
  {
    private PictureBox pictureBoxList;
    private Label label1;
    private PictureBox pictureBoxTab;
    private Forms.Controls.ValueBox comboBoxTabName;
    private Forms.Controls.ValueBox comboBoxListName;
    private Button buttonCancel;
    private Button buttonOK;
    private RadioButton radioButtonSystem;
    private RadioButton radioButtonUser;
    private Forms.Controls.TextBoxWithHeadline textBoxItemName;
    private Panel panelTarget;
    private Panel panelPath;
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Set while the constructor assigns the radio buttons, so RadioButton_CheckedChanged ignores
    /// those changes and the combos are filled only by the explicit call at the end of the
    /// constructor.
    /// </summary>
    bool initializing;
    /// <summary>
    /// When false, the item-name box is hidden and ItemName returns null.
    /// </summary>
    bool isDebugMode;
    public SpotPartsCommandArg Arg;
    /// <summary>
    /// The item's current parent list; it is used to preselect combo entries and to keep OK
    /// disabled for a move to the same place.
    /// </summary>
    public SpotPartsTree     TreeParent;
    /// <summary>
    /// Left unset until the dialog closes with OK and a list is selected.
    /// </summary>
    public SpotPartsTree     TreeParentNew;

    //========================================================================
    //  コンストラクタ
    //------------------------------------------------------------------------
    public DesignSymbolCreateItemMoveDialog(SpotPartsCommandArg arg)
    {
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();

      isDebugMode = Application.get_Debug("DesignSymbolDebug");

      Arg = arg;
      TreeParent = arg.SelectTreeList;

      if(!isDebugMode)
      {
        textBoxItemName.Visible = false;
        // Shrink the form by the hidden control's height so no blank band remains.
        this.Height -= textBoxItemName.Height;
      }

      pictureBoxTab.Image  = Application.SmallImages[ "Cmd.Parts.UserPartsCreateItemMoveDialog.Dir1" ];
      pictureBoxList.Image = Application.SmallImages[ "Cmd.Parts.UserPartsCreateItemMoveDialog.Dir2" ];


      if(Arg.DlgFileType == PartsSheetFileTypes.SharedDesignSymbol)
      {
        // Shared design symbols use one fixed tree, so the system/user choice is hidden and the
        // path panel moves up into its slot.
        panelTarget.Visible = false;

        panelPath.Top = panelTarget.Top;
        this.Height -= panelTarget.Height;
      }

      initializing = true;

      // Any type other than System, including SharedDesignSymbol, checks the user button.
      radioButtonSystem.Checked = Arg.DlgFileType == PartsSheetFileTypes.System;
      radioButtonUser  .Checked = !radioButtonSystem.Checked;

      initializing = false;

      // Called directly because the checks above were made with initializing set; this fills the
      // tab and list combos.
      RadioButton_CheckedChanged( this, null );
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows フォーム デザイナで生成されたコード 
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolCreateItemMoveDialog));
      this.pictureBoxList = new System.Windows.Forms.PictureBox();
      this.label1 = new System.Windows.Forms.Label();
      this.pictureBoxTab = new System.Windows.Forms.PictureBox();
      this.comboBoxTabName = new ValleLia.Forms.Controls.ValueBox();
      this.comboBoxListName = new ValleLia.Forms.Controls.ValueBox();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.radioButtonSystem = new System.Windows.Forms.RadioButton();
      this.radioButtonUser = new System.Windows.Forms.RadioButton();
      this.textBoxItemName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.panelTarget = new System.Windows.Forms.Panel();
      this.panelPath = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxList)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTab)).BeginInit();
      this.panelTarget.SuspendLayout();
      this.panelPath.SuspendLayout();
      this.SuspendLayout();
      // 
      // pictureBoxList
      // 
      resources.ApplyResources(this.pictureBoxList, "pictureBoxList");
      this.pictureBoxList.Name = "pictureBoxList";
      this.pictureBoxList.TabStop = false;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // pictureBoxTab
      // 
      resources.ApplyResources(this.pictureBoxTab, "pictureBoxTab");
      this.pictureBoxTab.Name = "pictureBoxTab";
      this.pictureBoxTab.TabStop = false;
      // 
      // comboBoxTabName
      // 
      resources.ApplyResources(this.comboBoxTabName, "comboBoxTabName");
      this.comboBoxTabName.Name = "comboBoxTabName";
      this.comboBoxTabName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.comboBoxTabName.SelectedIndexChanged += new System.EventHandler(this.ComboBoxTabName_SelectedIndexChanged);
      // 
      // comboBoxListName
      // 
      resources.ApplyResources(this.comboBoxListName, "comboBoxListName");
      this.comboBoxListName.Name = "comboBoxListName";
      this.comboBoxListName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.comboBoxListName.SelectedIndexChanged += new System.EventHandler(this.ComboBoxListName_SelectedIndexChanged);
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
      // radioButtonSystem
      // 
      resources.ApplyResources(this.radioButtonSystem, "radioButtonSystem");
      this.radioButtonSystem.Name = "radioButtonSystem";
      this.radioButtonSystem.TabStop = true;
      this.radioButtonSystem.UseVisualStyleBackColor = true;
      this.radioButtonSystem.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      // 
      // radioButtonUser
      // 
      resources.ApplyResources(this.radioButtonUser, "radioButtonUser");
      this.radioButtonUser.Name = "radioButtonUser";
      this.radioButtonUser.TabStop = true;
      this.radioButtonUser.UseVisualStyleBackColor = true;
      this.radioButtonUser.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      // 
      // textBoxItemName
      // 
      resources.ApplyResources(this.textBoxItemName, "textBoxItemName");
      this.textBoxItemName.Name = "textBoxItemName";
      this.textBoxItemName.ValueType = ValleLia.Forms.Controls.ValueType.MultiByte;
      // 
      // panelTarget
      // 
      resources.ApplyResources(this.panelTarget, "panelTarget");
      this.panelTarget.Controls.Add(this.radioButtonSystem);
      this.panelTarget.Controls.Add(this.radioButtonUser);
      this.panelTarget.Name = "panelTarget";
      // 
      // panelPath
      // 
      resources.ApplyResources(this.panelPath, "panelPath");
      this.panelPath.Controls.Add(this.pictureBoxTab);
      this.panelPath.Controls.Add(this.pictureBoxList);
      this.panelPath.Controls.Add(this.comboBoxListName);
      this.panelPath.Controls.Add(this.comboBoxTabName);
      this.panelPath.Name = "panelPath";
      // 
      // DesignSymbolCreateItemMoveDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.textBoxItemName);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.panelTarget);
      this.Controls.Add(this.panelPath);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DesignSymbolCreateItemMoveDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DesignSymbolCreateItemMoveDialog_FormClosing);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxList)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTab)).EndInit();
      this.panelTarget.ResumeLayout(false);
      this.panelTarget.PerformLayout();
      this.panelPath.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    //========================================================================
    //  プロパティ
    //------------------------------------------------------------------------
    public PartsSheetFileTypes DlgFileType
    {
      get {
            // A shared symbol always stays shared; otherwise the type follows the radio buttons.
            if(Arg.DlgFileType == PartsSheetFileTypes.SharedDesignSymbol)
            {
              return PartsSheetFileTypes.SharedDesignSymbol;
            }
            return radioButtonSystem.Checked ?PartsSheetFileTypes.System : PartsSheetFileTypes.User;
          }
    }

    //========================================================================
    public string   ItemName
    {
      get {
            // Outside debug mode the box is hidden, so no name is reported even if the setter
            // stored one.
            if(!isDebugMode)
            {
              return null;
            }
            return textBoxItemName.Text;
          }
      set {
            textBoxItemName.Text = value;
          }
    }

    //========================================================================
    //  イベント
    //------------------------------------------------------------------------
    private void DesignSymbolCreateItemMoveDialog_FormClosing(object sender, 
                                                              System.Windows.Forms.FormClosingEventArgs e)
    {
      // Cancelling the close keeps the dialog open when OK was pressed without a usable tab and
      // list; the Cancel button closes without these checks.
      if(DialogResult == DialogResult.OK)
      {
        if(comboBoxTabName.SelectedIndex < 0)
        {
          e.Cancel = true;
        }
        else
        if(comboBoxListName.SelectedIndex < 0)
        {
          e.Cancel = true;
        }
        else
        {
          SpotPartsTree tree = comboBoxListName.Items[comboBoxListName.SelectedIndex] as SpotPartsTree;
          if(tree == null)
          {
            e.Cancel = true;
          }
          else
          {
            TreeParentNew = tree;
          }
        }
      }
    }

    private void ComboBoxTabName_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Reset the list first, so a tab with no children leaves nothing selected.
      comboBoxListName.Items.Clear();
      comboBoxListName.SelectedIndex = -1;

      if(comboBoxTabName.SelectedIndex >= 0)
      {
        SpotPartsTree tree = comboBoxTabName.Items[comboBoxTabName.SelectedIndex] as SpotPartsTree;

        // Index of the current parent among the children, defaulting to 0. For example, children
        // A, B, C with TreeParent == B give 1; if TreeParent is absent, the first child is picked,
        // and an empty tab selects nothing.
        int sindex = 0;
        foreach(SpotPartsTree child in tree)
        {
          if(TreeParent == child)
          {
            sindex = comboBoxListName.Items.Count;
          }

          comboBoxListName.Items.Add(child);
        }
        if(comboBoxListName.Items.Count > sindex)
        {
          comboBoxListName.SelectedIndex = sindex;
        }
      }
    }

    private void ComboBoxListName_SelectedIndexChanged(object sender, EventArgs e)
    {
      bool enable = true;
      // OK requires both a tab and a list to be selected.
      enable = comboBoxTabName.SelectedIndex >= 0 ?enable : false;

      enable = comboBoxListName.SelectedIndex >= 0 ?enable : false;
      if(enable)
      {
        SpotPartsTree comboTreeParent = comboBoxListName.Items[comboBoxListName.SelectedIndex] as SpotPartsTree;
        // When the file type is unchanged, choosing the current parent (same FullPath) would move
        // nothing, so OK stays disabled; across types any list is allowed.
        if(Arg.DlgFileType == DlgFileType) // タブ位置の変更ケアをしないとき
        {
          enable = (comboTreeParent.FullPath == TreeParent.FullPath) ? false : enable;
        }
      }
      buttonOK.Enabled  = enable;
    }

    //------------------------------------------------------------------------
    private void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      if(!initializing)
      {
        comboBoxTabName.Items.Clear();
        comboBoxTabName.SelectedIndex = -1;

        SpotPartsTree tree;

        // Root tree: the shared tree for shared symbols, else the system tree for the selected
        // language with a fallback to the default language, else the local user tree.
        if(Arg.DlgFileType == PartsSheetFileTypes.SharedDesignSymbol)
        {
          tree = Application.SpotPartsTreeUserDesignSymbolSharing;
        }
        else
        if(radioButtonSystem.Checked)
        {
          tree = Application.get_SpotPartsTreeSystem(Arg.SelectedLanguage);
          if(tree == null)
          {
            tree = Application.get_SpotPartsTreeSystem(Application.SpotPartsTreeDefaultLanguage);
          }
        }
        else
        {
          tree = Application.SpotPartsTreeUserDesignSymbolLocal;
        }
        if(tree != null)
        {
          // これは単線記号
          if(Arg.IsElectricDesignSymbol)
          {
            // Descend into the named symbol subtree, using a different one for electric symbols;
            // if either lookup fails, the combos stay empty.
            tree = tree.FindTreeByName("電気単線記号[部材]");
          }
          else
          {
            tree = tree.FindTreeByName("単線記号[部材]");
          }
          
          if(tree != null)
          {
            int sindex = 0;
            foreach(SpotPartsTree child in tree)
            {
              // Preselect the tab holding the current parent list, falling back to the first tab
              // in the same way as the list combo.
              if(TreeParent.Parent == child)
              {
                sindex = comboBoxTabName.Items.Count;
              }

              comboBoxTabName.Items.Add(child);
            }
            if(comboBoxTabName.Items.Count > sindex)
            {
              comboBoxTabName.SelectedIndex = sindex;
            }

            // Rebuilds the list combo from the tab now selected, whether or not the SelectedIndex
            // assignment above raised SelectedIndexChanged.
            ComboBoxTabName_SelectedIndexChanged(sender, e);
          }
        }
      }
    }
  }
}
