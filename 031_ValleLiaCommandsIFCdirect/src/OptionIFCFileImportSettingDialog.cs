/*
 * Hosts the import-settings panel in a resizable modal form with OK and Cancel buttons. The caller
 * passes settings in through SetSettings, which keeps the dialog's own copies. When the form
 * loads, the panel is placed above the buttons and filled from those copies. When the form closes,
 * by either button, the panel's current values are read back into the same fields, and the caller
 * reads them through GetSettings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
  public class OptionIFCFileImportSettingDialog : Form
  {
    #region ClassMembers
    private Button cancelButton;
    private Button okButton;
    private System.ComponentModel.IContainer components;
    private OptionIFCFileImportSettingPanel panel;

    private IfcPropertySetList ifcImportPsetList;
    private ImportSettings_ArchiInfo importSettings_ArchiInfo;
    #endregion ClassMembers

    #region CreateMethod
    /// <summary>
    /// 構築を行います
    /// </summary>
    public OptionIFCFileImportSettingDialog(FireCompartmentTypes fireCompartmentTypes, WallInfos wallInfos, FloorMaterialInfos floorMaterialInfos)
    {
      try
      {
        //Dispose 必要
        InitializeComponent();

        // InitializeComponent leaves the border style as None; this switches it to Sizable and
        // fixes the minimum size at the designed size, so the form cannot be shrunk below its
        // layout.
        this.FormBorderStyle = FormBorderStyle.Sizable;
        this.MinimumSize = this.Size;

        ValleLia.Application.DpiHelper.SetupDefaultFont(this);

        // The panel is only created here; it is added to Controls and sized in the Load handler.
        panel = new OptionIFCFileImportSettingPanel(fireCompartmentTypes, wallInfos, floorMaterialInfos);
      }
      catch
      {
        // Releases whatever InitializeComponent had already created before the exception is
        // rethrown.
        this.Dispose(true);
        throw;
      }
    }
    #endregion CreateMethod

    #region Dispose
    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }

      base.Dispose(disposing);
    }
    #endregion Dispose

    #region ComponentDesigner
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容をエディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionIFCFileImportSettingDialog));
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // cancelButton
        // 
        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        resources.ApplyResources(this.okButton, "okButton");
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Name = "okButton";
        this.okButton.UseVisualStyleBackColor = true;
        // 
        // OptionIFCFileImportSettingDialog
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OptionIFCFileImportSettingDialog";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OptionIFCFileImportSettingDialog_FormClosed);
        this.Load += new System.EventHandler(this.OptionIFCFileImportSettingDialog_Load);
        this.ResumeLayout(false);

    }
    #endregion ComponentDesigner

    #region Getter/Setter
    /// <summary>
    /// 設定を行います
    /// </summary>
    /// <param name="importPsetList">インポート対象のプロパティセットリスト</param>
    /// <param name="archiInfo">建築情報のインポート設定</param>
    public void SetSettings(IfcPropertySetList importPsetList, ImportSettings_ArchiInfo archiInfo)
    {
      // The entries are copied into a list owned by the dialog instead of keeping the caller's
      // reference.
      this.ifcImportPsetList = new IfcPropertySetList();
      this.ifcImportPsetList.Copy(importPsetList);

      importSettings_ArchiInfo = archiInfo.Clone();
    }

    /// <summary>
    /// 設定を取得します
    /// </summary>
    /// <param name="importPsetList">インポート対象のプロパティセットリスト</param>
    /// <param name="archiInfo">建築情報のインポート設定</param>
    public void GetSettings(ref IfcPropertySetList importPsetList, ref ImportSettings_ArchiInfo archiInfo)
    {
      // Returns the dialog's own references, which the FormClosed handler refreshes; called before
      // the form closes, these are still the values SetSettings stored.
      importPsetList = this.ifcImportPsetList;
      archiInfo = importSettings_ArchiInfo;
    }

    #endregion Getter/Setter

    #region EventHandlers
    /// <summary>
    /// ダイアログがロードされるとき
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OptionIFCFileImportSettingDialog_Load(object sender, System.EventArgs e)
    {
      panel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
      panel.Location = new System.Drawing.Point(0, 0);
      // The height stops at the OK button's top edge, so the panel covers the area above the
      // buttons and, anchored on all four sides, resizes with the form.
      panel.Size = new System.Drawing.Size(ClientSize.Width, okButton.Top);
      panel.TabIndex = 0;
      this.Controls.Add(panel);
      // Depends on SetSettings having run before the form is shown, because these fields are only
      // assigned there.
      panel.SetSettings(ifcImportPsetList, importSettings_ArchiInfo);
    }

    /// <summary>
    /// ダイアログが閉じられたとき
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OptionIFCFileImportSettingDialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
    {
      // Runs on every close, Cancel included, so the fields always end up holding the panel's
      // values; the caller decides from the dialog result whether to use them.
      panel.GetSettings(ref ifcImportPsetList, ref importSettings_ArchiInfo);
    }
  #endregion EventHandlers
  }
}
