using ValleLia.Forms;
using ValleLia.Math;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// パーツ作成のデバッグ表示パネル
  /// </summary>
  public partial class SpotPartsCreateDebugPanel
      : UserControl
  {
    private TabControl tabControl1;

    private TabPage commandArgTabPage;

    private TabPage createArgTabPage;

    private Container components;

    private Form spotPartsDialog;

    private DumpObjectPanel dumpObjectPanelCreateArg;

    /// <summary>
    /// 作成します。
    /// </summary>
    /// <param name="spotPartsDialog"></param>
    public SpotPartsCreateDebugPanel(Form spotPartsDialog)
    {
      bool disposeFlag = false;
      try
      {
        InitializeComponent();

        this.dumpObjectPanelCreateArg = new DumpObjectPanel();
        this.dumpObjectPanelCreateArg.UpdateButtonClicked +=
            new EventHandler(this.OnClickCreateArgUpdateButton);
        this.dumpObjectPanelCreateArg.Dock = DockStyle.Fill;
        DumpObjectPanel createArgPanel = this.dumpObjectPanelCreateArg;
        this.createArgTabPage.Controls.Add(createArgPanel);


        this.spotPartsDialog = spotPartsDialog;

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

    #region コンポーネント デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.tabControl1 = new TabControl();
      this.commandArgTabPage = new TabPage();
      this.createArgTabPage = new TabPage();
      this.tabControl1.SuspendLayout();
      this.SuspendLayout();
      
      //
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.createArgTabPage);
      this.tabControl1.Controls.Add(this.commandArgTabPage);
      this.tabControl1.Dock = DockStyle.Fill;
      this.tabControl1.Location = new Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new Size(465, 450);
      this.tabControl1.TabIndex = 0;
      // 
      // commandArgTabPage
      // 
      this.commandArgTabPage.Location = new Point(4, 22);
      this.commandArgTabPage.Name = "commandArgTabPage";
      this.commandArgTabPage.Padding = new Padding(3);
      this.commandArgTabPage.Size = new Size(457, 424);
      this.commandArgTabPage.TabIndex = 0;
      this.commandArgTabPage.Text = "CommandArg";
      this.commandArgTabPage.UseVisualStyleBackColor = true;
      // 
      // createArgTabPage
      // 
      this.createArgTabPage.Location = new Point(4, 22);
      this.createArgTabPage.Name = "createArgTabPage";
      this.createArgTabPage.Padding = new Padding(3);
      this.createArgTabPage.Size = new Size(457, 424);
      this.createArgTabPage.TabIndex = 1;
      this.createArgTabPage.Text = "CreateArg";
      this.createArgTabPage.UseVisualStyleBackColor = true;
      // 
      // SpotPartsCreateDebugPanel
      // 
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.tabControl1);
      this.Name = "SpotPartsCreateDebugPanel";
      this.Size = new Size(465, 450);
      this.tabControl1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// 部品配置コマンド引数を取得します。
    /// </summary>
    /// <returns></returns>
    private SpotPartsCreateArg GetSpotPartsCreateArg()
    {
        SpotPartsCreateDialog dlg = (SpotPartsCreateDialog)spotPartsDialog;
        SpotPartsCreateArg createArg = new SpotPartsCreateArg();

        createArg.ID = "Debug";
        createArg.PartsItem = dlg.GetPartsItem();
        createArg.SpotInfo = dlg.GetPartsSpotInfo();
        createArg.Parameter = dlg.GetSpotPartsParameters();
        createArg.ChainedItems = dlg.GetChainedItems();
        createArg.Properties = dlg.GetProperties();
        createArg.PartsCode = dlg.GetPartsCode();
        createArg.PartsSubCode = dlg.GetPartsSubCode();
        createArg.IsChangeSize = dlg.IsChangeSize();
        createArg.SingleType = dlg.GetSingleType();
        createArg.NonAggregate = dlg.GetNonAggregate();
        createArg.DefaultMatrix = dlg.GetDefaultMatrix();
        createArg.RotateMatrix = dlg.Arg.RotateMatrix;
        createArg.ViewMatrix = Matrix.Identity;
        createArg.IsParametric = dlg.IsParametric();
        createArg.IsPartsRotate = dlg.IsPartsRotate();
        createArg.IsConnectMode = dlg.IsConnectMode();
        createArg.ConnectItemCount = dlg.GetConnectItemCount();
        createArg.ConnectAlignmentIndex = dlg.GetConnectAlignmentIndex();
        createArg.IsReverseLeftSide = dlg.IsReverseLeftSide();
        createArg.UserPartsLayerName = dlg.GetLayerName();

        dlg.GetSpotPartsCreateArg(createArg);        

        return createArg;        
    }

    /// <summary>
    /// 部品配置コマンド引数を設定します。
    /// </summary>
    /// <param name="createArg"></param>
    private void SetCreateArg(SpotPartsCreateArg createArg)
    {
        this.dumpObjectPanelCreateArg.SetObject(createArg);
    }

    /// <summary>
    /// 作成引数再表示ボタンクリック
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnClickCreateArgUpdateButton(
        object sender,
        EventArgs e)
    {
      SetCreateArg(GetSpotPartsCreateArg());
    }

    #endregion
  }
}
