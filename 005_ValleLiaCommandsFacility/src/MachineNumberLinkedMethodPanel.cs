/*
 * A WinForms panel with a check box that chooses whether placement shapes are arrayed with a
 * margin, and a numeric text box for that margin. AcquireParameters fills both controls, taking
 * the check state from Parameters and the margin from MachineNumberLinked. UpdateParameters writes
 * them back, saving the margin only when its text is a valid non-negative number. Any edit to
 * either control raises PanelChanged.
 */
using static ValleLia.Application;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility {
  public class MachineNumberLinkedMethodPanel : UserControl, ICommandChildPanel, ValleLia.Forms.IMoveFocusByEnterKey {
    private CheckBox checkBoxAlignment;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxMargin;
    private Container components;

    #region 初期化
    /// <summary>
    /// このコントロールの新しいインスタンスを初期化します。
    /// </summary>
    public MachineNumberLinkedMethodPanel() {
      try {
        InitializeComponent();
        DpiHelper.SetupDefaultFont(this);

        Text = $"複数配置の方法";
      }
      catch {
        // The partly built control is disposed before the exception is rethrown.
        base.Dispose( true );
        throw;
      }
    }

    private void InitializeComponent() {
      var resources = new ComponentResourceManager( typeof( MachineNumberLinkedMethodPanel ) );
      checkBoxAlignment = new CheckBox();
      textBoxMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      SuspendLayout();
      // 
      // checkBoxAlignment
      // 
      resources.ApplyResources( checkBoxAlignment, "checkBoxAlignment" );
      checkBoxAlignment.Name = "checkBoxAlignment";
      checkBoxAlignment.UseVisualStyleBackColor = true;
      checkBoxAlignment.CheckedChanged += new EventHandler( CheckBoxAlignment_CheckedChanged );
      // 
      // textBoxMargin
      // 
      resources.ApplyResources( textBoxMargin, "textBoxMargin" );
      textBoxMargin.Name = "textBoxMargin";
      textBoxMargin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      textBoxMargin.TextChanged += new EventHandler( TextBoxMargin_TextChanged );
      // 
      // MachineNumberLinkedMethodPanel
      // 
      resources.ApplyResources( this, "$this" );
      AutoScaleMode = AutoScaleMode.Dpi;
      Controls.Add( textBoxMargin );
      Controls.Add( checkBoxAlignment );
      Name = "MachineNumberLinkedMethodPanel";
      ResumeLayout( false );
      PerformLayout();
    }

    protected override void Dispose( bool disposing ) {
      if (disposing) {
        try {
          // The finally block lets the base dispose run even if disposing components throws.
          components?.Dispose();
        }
        finally {
          base.Dispose( true );
        }
        return;
      }
      base.Dispose( false );
    }
    #endregion

    #region プロパティ
    /// <summary>配置用図形間に余白を追加して図形を配列するかを取得/設定します</summary>
    public bool Alignment {
      get => checkBoxAlignment.Checked;
      set => checkBoxAlignment.Checked = value;
    }

    /// <summary>配置用図形間の余白を取得/設定します</summary>
    public new double Margin {
      get => textBoxMargin.ValueDouble;
      set => textBoxMargin.ValueDouble = value;
    }

    /// <summary>配置用図形間の余白の文字列を取得/設定します</summary>
    public string MarginString {
      get => textBoxMargin.Text.Trim();
      set {
        // Null is passed through to the text box untouched.
        if (value != null) { value = value.Trim(); }
        textBoxMargin.Text = value;
      }
    }

    /// <summary>余白文字列が有効かどうかを示す値を取得します</summary>
    public bool IsMarginValid {
      // TryParse uses the current culture. For example, " 2.5 " trims to "2.5" and is valid, while
      // "-1" or an empty string is invalid.
      get {
        var s = MarginString;
        if (string.IsNullOrEmpty( s )) { return false; }
        double d = 0;
        if (!double.TryParse( s, out d )) { return false; }
        return (d >= 0);
      }
    }
    #endregion

    #region イベント
    /// <summary>パネルの内容が編集されると発生するイベント</summary>
    public event EventHandler PanelChanged;

    /// <summary>PanelChanged イベントを発生させます</summary>
    protected void OnPanelChanged( object sender, EventArgs e ) {
      PanelChanged?.Invoke( sender, e );
    }
    #endregion

    #region メソッド

    /// <summary>Windows の登録情報から設定情報を取り出して、各コントロールに反映させます</summary>
    public virtual void AcquireParameters() {
      Alignment = Parameters.GetBoolean( $"CmdPanel.Facility.MachineNumberLinkedMethodPanel.IsAlignment", false );
      Margin = Entities.Facility.MachineNumberLinked.GetMargin();
    }

    /// <summary>各コントロールに入っている配置の設定情報を Windows の登録情報に保存します</summary>
    public virtual void UpdateParameters() {
      Parameters.set_Boolean( $"CmdPanel.Facility.MachineNumberLinkedMethodPanel.IsAlignment", Alignment );
      // Invalid margin text leaves the stored margin unchanged, but the alignment flag is still
      // saved.
      if (IsMarginValid) { Entities.Facility.MachineNumberLinked.SetMargin( Margin ); }
    }

    /// <summary>
    /// Enter キー による フォーカス移行の情報を追加します
    /// </summary>
    /// <param name="list">Enter キー によるフォーカス移行の情報</param>
    public virtual void MoveFocusByEnterKey( Forms.MoveFocusByEnterKeyGroupList list ) {
      // The check box is added before the margin box.
      list.Add( checkBoxAlignment, 0 );
      list.Add( textBoxMargin, 0 );
    }

    #endregion

    #region イベント ハンドラ
    void CheckBoxAlignment_CheckedChanged( object sender, EventArgs e ) {
      // The margin box is enabled only while alignment is checked.
      textBoxMargin.Enabled = Alignment;
      // The panel itself is the sender, with null event args.
      OnPanelChanged( this, null );
    }
    void TextBoxMargin_TextChanged( object sender, EventArgs e ) {
      OnPanelChanged( this, null );
    }
    #endregion
  }
}
