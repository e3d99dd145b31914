/*
 * Builds and configures a resizable settings dialog whose general tab holds a tree on the left and
 * a page panel on the right, with OK, Cancel and a reset button below. InitializeComponent creates
 * the controls, wires the tree, radio button, tab and menu events, and sets the border style to
 * None. The constructor runs after it and overrides some of those settings, so its values win. The
 * properties read the dialog state back: the change status, the document count, a sharing/local
 * radio pair, and the tree of the selected tab.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using RadioButton = System.Windows.Forms.RadioButton;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;
using TreeView = System.Windows.Forms.TreeView;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;
using SharingDocumentData = ValleLia.Application.SharingDocumentData;

namespace ValleLia.Forms
{
	public partial class LocalSettingsDialog : Form, ILocalSettingsDialog, IHelpTopic
	{
		private Button okButton;
		private Button cancelButton;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem importToolStripMenuItem;
		private ToolStripMenuItem exportToolStripMenuItem;
		private FlatButton menuButton;
		private ToolStripMenuItem resetToolStripMenuItem;
		private ToolStripMenuItem sharingToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private TabControl tabControlMain;
		private TabPage generalPage;
		private TabPage initOfDrawingPage;
		private ValleLia.Forms.Controls.SplitContainer splitContainerGeneralMain;
		private TreeView treeViewGeneral;
		private ValleLia.Forms.Controls.SplitContainer splitContainerGeneralPage;
		private ValleLia.Forms.Controls.Label labelSharingPathGeneral;
		private System.Windows.Forms.Label labelGeneral;
		private RadioButton radioButtonSharingGeneral;
		private RadioButton radioButtonLocalGeneral;
		private Panel panelGeneral;
		private TitleLabel titleLabelGeneral;
		private Panel pagePanelGeneral;
		private ValleLia.Forms.Controls.SplitContainer splitContainerInitDrawingMain;
		private TreeView treeViewInitDraw;
		private ValleLia.Forms.Controls.SplitContainer splitContainerInitDrawingPage;
		private ValleLia.Forms.Controls.Label labelSharingPath;
		private System.Windows.Forms.Label labelDataSharing;
		private RadioButton radioButtonDataSharing;
		private RadioButton radioButtonDataLocal;
		private Panel borderPanel;
		private TitleLabel titleLabelInitDrawing;
		private Panel pagePanelInitDrawing;
		private ToolStripMenuItem reflectToolStripMenuItem;
		/// <summary>
		/// InitializeComponent creates this container first. contextMenuStrip1 is built inside it,
		/// and cs() releases it.
		/// </summary>
		private IContainer components;

		// 変数
		private LocalSettingsStatus status; // ローカル設定の状態
		private LocalSettingsData data; // アクセスしているローカル設定のデータ
		private SettingsPageInfos infos; // 開いている設定の左のメニューに所属するページの情報
		private Control visiblePanel; // 現在IsAvailableがtrueで表示しているコントロール
		private bool savePage; // ページの内容を保存するか
		private bool isEditingLocalDocument; // ダイアログで{ローカル}の初期化を編集する時に使用しているか
		private bool isEditingSharingDocument; // ダイアログで{共有}の初期化を編集する時に使用しているか
		private LayoutInfos layoutInfos; // レイアウトのタイプを判定するのに使う
		private FrameInfos frameInfos; // 図枠のタイプを判定するのに使う
		private SharingDocumentData backSharingData; // 編集の為に使用する作業用の共有データのバックアップ(Cancel時に戻す)
		private LayoutInfos backLayoutInfos; // 編集の為に使用する作業用のレイアウトのバックアップ(Cancel時に戻す)
		private FrameInfos backFrameInfos; // 編集の為に使用する作業用の図枠のバックアップ(Cancel時に戻す)
		private bool sharingModeNewDocumentBf; // ローカル設定の画面開いた時点で元データがローカル(false)か共有(true)かを判定するのに使用する
		private int countDocuments; // ドキュメントの枚数

		// ダイアログで「ローカル設定」の左のメニューに所属している全てのページを格納する
		private List<TreeView> localSettingPageTree;

		public Document ActiveDocument;

		/// <summary>
		/// Constructs a new <see cref="LocalSettingsDialog"/> useful for editing.
		/// </summary>
		public LocalSettingsDialog()
		{
			// If any setup step throws, the partly built form is disposed before the exception is
			// rethrown to the caller.
			try
			{
				// Required designer variable.
				InitializeComponent();

				// ダイアログの枠のスタイルに由来するサイズの固定を変更
				FormBorderStyle = FormBorderStyle.Sizable;

				// ダイアログを表示する画面に合ったDPIのフォント作成
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// 「設定をリセットする」ボタンプロパティ
				menuButton.ButtonText = "設定をリセットする";
				// InitializeComponent sets DropDownButton to true, so this later assignment is the
				// one that takes effect.
				menuButton.DropDownButton = false;

				// 右クリックメニューの出力「共有設定」 右クリックそのものは「現在のドキュメント」のみしか出ない
				sharingToolStripMenuItem.Visible = false;

				// 「初期化 > 図面」コントロールを削除して表示しないようにする
				TabPage stockTabPage = initOfDrawingPage;
				// The removed page is still referenced by initOfDrawingPage, so its tree, labels
				// and radio buttons stay alive. The properties below can still read and set them.
				// With only the general page left, tab index 0 is that page.
				tabControlMain.Controls.Remove(stockTabPage);

				// パスの長いファイル名を省略表示する
				labelSharingPath.PathEllipsis = true;
			}
			catch
			{
				// コンストラクタで例外が起きたとき、デストラクタが確実に実行
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Disposing components also disposes contextMenuStrip1, because that menu was constructed
		/// with this container.
		/// </summary>
		private void cs()
		{
			// Clean up any resources being used.
			if (components != null) 
				components.Dispose();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(LocalSettingsDialog));
			splitContainerGeneralMain = new ValleLia.Forms.Controls.SplitContainer();
			treeViewGeneral = new TreeView();
			splitContainerGeneralPage = new ValleLia.Forms.Controls.SplitContainer();
			labelSharingPathGeneral = new ValleLia.Forms.Controls.Label();
			labelGeneral = new System.Windows.Forms.Label();
			radioButtonSharingGeneral = new RadioButton();
			radioButtonLocalGeneral = new RadioButton();
			panelGeneral = new Panel();
			pagePanelGeneral = new Panel();
			titleLabelGeneral = new TitleLabel();
			splitContainerInitDrawingMain = new ValleLia.Forms.Controls.SplitContainer();
			treeViewInitDraw = new TreeView();
			splitContainerInitDrawingPage = new ValleLia.Forms.Controls.SplitContainer();
			labelSharingPath = new ValleLia.Forms.Controls.Label();
			labelDataSharing = new System.Windows.Forms.Label();
			radioButtonDataSharing = new RadioButton();
			radioButtonDataLocal = new RadioButton();
			borderPanel = new Panel();
			pagePanelInitDrawing = new Panel();
			titleLabelInitDrawing = new TitleLabel();
			okButton = new Button();
			cancelButton = new Button();
			contextMenuStrip1 = new ContextMenuStrip(components);
			importToolStripMenuItem = new ToolStripMenuItem();
			exportToolStripMenuItem = new ToolStripMenuItem();
			reflectToolStripMenuItem = new ToolStripMenuItem();
			sharingToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator2 = new ToolStripSeparator();
			resetToolStripMenuItem = new ToolStripMenuItem();
			menuButton = new FlatButton();
			tabControlMain = new TabControl();
			generalPage = new TabPage();
			initOfDrawingPage = new TabPage();
			((System.ComponentModel.ISupportInitialize)(splitContainerGeneralMain)).BeginInit();
			splitContainerGeneralMain.Panel1.SuspendLayout();
			splitContainerGeneralMain.Panel2.SuspendLayout();
			splitContainerGeneralMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(splitContainerGeneralPage)).BeginInit();
			splitContainerGeneralPage.Panel1.SuspendLayout();
			splitContainerGeneralPage.Panel2.SuspendLayout();
			splitContainerGeneralPage.SuspendLayout();
			panelGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(splitContainerInitDrawingMain)).BeginInit();
			splitContainerInitDrawingMain.Panel1.SuspendLayout();
			splitContainerInitDrawingMain.Panel2.SuspendLayout();
			splitContainerInitDrawingMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(splitContainerInitDrawingPage)).BeginInit();
			splitContainerInitDrawingPage.Panel1.SuspendLayout();
			splitContainerInitDrawingPage.Panel2.SuspendLayout();
			splitContainerInitDrawingPage.SuspendLayout();
			borderPanel.SuspendLayout();
			contextMenuStrip1.SuspendLayout();
			tabControlMain.SuspendLayout();
			generalPage.SuspendLayout();
			initOfDrawingPage.SuspendLayout();
			SuspendLayout();
			// 
			// splitContainerGeneralMain
			// 
			resources.ApplyResources(splitContainerGeneralMain, "splitContainerGeneralMain");
			splitContainerGeneralMain.FixedPanel = FixedPanel.Panel1;
			splitContainerGeneralMain.Name = "splitContainerGeneralMain";
			// 
			// splitContainerGeneralMain.Panel1
			// 
			splitContainerGeneralMain.Panel1.Controls.Add(treeViewGeneral);
			// 
			// splitContainerGeneralMain.Panel2
			// 
			splitContainerGeneralMain.Panel2.Controls.Add(splitContainerGeneralPage);
			// 
			// treeViewGeneral
			// 
			resources.ApplyResources(treeViewGeneral, "treeViewGeneral");
			treeViewGeneral.HideSelection = false;
			treeViewGeneral.Name = "treeViewGeneral";
			treeViewGeneral.BeforeSelect += new TreeViewCancelEventHandler(TreeViewGeneral_BeforeSelect);
			treeViewGeneral.AfterSelect += new TreeViewEventHandler(TreeViewGeneral_AfterSelect);
			// 
			// splitContainerGeneralPage
			// 
			resources.ApplyResources(splitContainerGeneralPage, "splitContainerGeneralPage");
			splitContainerGeneralPage.FixedPanel = FixedPanel.Panel1;
			splitContainerGeneralPage.Name = "splitContainerGeneralPage";
			// 
			// splitContainerGeneralPage.Panel1
			// 
			splitContainerGeneralPage.Panel1.Controls.Add(labelSharingPathGeneral);
			splitContainerGeneralPage.Panel1.Controls.Add(labelGeneral);
			splitContainerGeneralPage.Panel1.Controls.Add(radioButtonSharingGeneral);
			splitContainerGeneralPage.Panel1.Controls.Add(radioButtonLocalGeneral);
			splitContainerGeneralPage.Panel1Collapsed = true;
			// 
			// splitContainerGeneralPage.Panel2
			// 
			splitContainerGeneralPage.Panel2.Controls.Add(panelGeneral);
			// 
			// labelSharingPathGeneral
			// 
			resources.ApplyResources(labelSharingPathGeneral, "labelSharingPathGeneral");
			labelSharingPathGeneral.Name = "labelSharingPathGeneral";
			// 
			// labelGeneral
			// 
			resources.ApplyResources(labelGeneral, "labelGeneral");
			labelGeneral.Name = "labelGeneral";
			// 
			// radioButtonSharingGeneral
			// 
			resources.ApplyResources(radioButtonSharingGeneral, "radioButtonSharingGeneral");
			radioButtonSharingGeneral.Name = "radioButtonSharingGeneral";
			radioButtonSharingGeneral.TabStop = true;
			radioButtonSharingGeneral.UseVisualStyleBackColor = true;
			// 
			// radioButtonLocalGeneral
			// 
			resources.ApplyResources(radioButtonLocalGeneral, "radioButtonLocalGeneral");
			radioButtonLocalGeneral.Name = "radioButtonLocalGeneral";
			radioButtonLocalGeneral.TabStop = true;
			radioButtonLocalGeneral.UseVisualStyleBackColor = true;
			// 
			// panelGeneral
			// 
			resources.ApplyResources(panelGeneral, "panelGeneral");
			panelGeneral.BackColor = System.Drawing.SystemColors.Window;
			panelGeneral.BorderStyle = BorderStyle.Fixed3D;
			panelGeneral.Controls.Add(pagePanelGeneral);
			panelGeneral.Controls.Add(titleLabelGeneral);
			panelGeneral.Name = "panelGeneral";
			// 
			// pagePanelGeneral
			// 
			resources.ApplyResources(pagePanelGeneral, "pagePanelGeneral");
			pagePanelGeneral.Name = "pagePanelGeneral";
			// 
			// titleLabelGeneral
			// 
			titleLabelGeneral.BackColor = System.Drawing.Color.Red;
			resources.ApplyResources(titleLabelGeneral, "titleLabelGeneral");
			titleLabelGeneral.ForeColor = System.Drawing.Color.White;
			titleLabelGeneral.Name = "titleLabelGeneral";
			// 
			// splitContainerInitDrawingMain
			// 
			resources.ApplyResources(splitContainerInitDrawingMain, "splitContainerInitDrawingMain");
			splitContainerInitDrawingMain.FixedPanel = FixedPanel.Panel1;
			splitContainerInitDrawingMain.Name = "splitContainerInitDrawingMain";
			// 
			// splitContainerInitDrawingMain.Panel1
			// 
			splitContainerInitDrawingMain.Panel1.Controls.Add(treeViewInitDraw);
			// 
			// splitContainerInitDrawingMain.Panel2
			// 
			splitContainerInitDrawingMain.Panel2.Controls.Add(splitContainerInitDrawingPage);
			// 
			// treeViewInitDraw
			// 
			resources.ApplyResources(treeViewInitDraw, "treeViewInitDraw");
			treeViewInitDraw.HideSelection = false;
			treeViewInitDraw.Name = "treeViewInitDraw";
			treeViewInitDraw.BeforeSelect += new TreeViewCancelEventHandler(TreeViewInitDraw_BeforeSelect);
			treeViewInitDraw.AfterSelect += new TreeViewEventHandler(TreeViewInitDraw_AfterSelect);
			// 
			// splitContainerInitDrawingPage
			// 
			resources.ApplyResources(splitContainerInitDrawingPage, "splitContainerInitDrawingPage");
			splitContainerInitDrawingPage.FixedPanel = FixedPanel.Panel1;
			splitContainerInitDrawingPage.Name = "splitContainerInitDrawingPage";
			// 
			// splitContainerInitDrawingPage.Panel1
			// 
			splitContainerInitDrawingPage.Panel1.Controls.Add(labelSharingPath);
			splitContainerInitDrawingPage.Panel1.Controls.Add(labelDataSharing);
			splitContainerInitDrawingPage.Panel1.Controls.Add(radioButtonDataSharing);
			splitContainerInitDrawingPage.Panel1.Controls.Add(radioButtonDataLocal);
			// 
			// splitContainerInitDrawingPage.Panel2
			// 
			splitContainerInitDrawingPage.Panel2.Controls.Add(borderPanel);
			// 
			// labelSharingPath
			// 
			resources.ApplyResources(labelSharingPath, "labelSharingPath");
			labelSharingPath.Name = "labelSharingPath";
			// 
			// labelDataSharing
			// 
			resources.ApplyResources(labelDataSharing, "labelDataSharing");
			labelDataSharing.Name = "labelDataSharing";
			// 
			// radioButtonDataSharing
			// 
			resources.ApplyResources(radioButtonDataSharing, "radioButtonDataSharing");
			radioButtonDataSharing.Name = "radioButtonDataSharing";
			radioButtonDataSharing.TabStop = true;
			radioButtonDataSharing.UseVisualStyleBackColor = true;
			radioButtonDataSharing.CheckedChanged += new EventHandler(RadioButtonData_CheckedChanged);
			// 
			// radioButtonDataLocal
			// 
			resources.ApplyResources(radioButtonDataLocal, "radioButtonDataLocal");
			radioButtonDataLocal.Name = "radioButtonDataLocal";
			radioButtonDataLocal.TabStop = true;
			radioButtonDataLocal.UseVisualStyleBackColor = true;
			// 
			// borderPanel
			// 
			resources.ApplyResources(borderPanel, "borderPanel");
			borderPanel.BackColor = System.Drawing.SystemColors.Window;
			borderPanel.BorderStyle = BorderStyle.Fixed3D;
			borderPanel.Controls.Add(pagePanelInitDrawing);
			borderPanel.Controls.Add(titleLabelInitDrawing);
			borderPanel.Name = "borderPanel";
			// 
			// pagePanelInitDrawing
			// 
			resources.ApplyResources(pagePanelInitDrawing, "pagePanelInitDrawing");
			pagePanelInitDrawing.Name = "pagePanelInitDrawing";
			// 
			// titleLabelInitDrawing
			// 
			titleLabelInitDrawing.BackColor = System.Drawing.Color.Blue;
			resources.ApplyResources(titleLabelInitDrawing, "titleLabelInitDrawing");
			titleLabelInitDrawing.ForeColor = System.Drawing.Color.White;
			titleLabelInitDrawing.Name = "titleLabelInitDrawing";
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.DialogResult = DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// contextMenuStrip1
			// 
			contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            importToolStripMenuItem,
            exportToolStripMenuItem,
            reflectToolStripMenuItem,
            sharingToolStripMenuItem,
            toolStripSeparator2,
            resetToolStripMenuItem});
			contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
			contextMenuStrip1.Opening += new CancelEventHandler(ContextMenuStrip1_Opening);
			// 
			// importToolStripMenuItem
			// 
			importToolStripMenuItem.Name = "importToolStripMenuItem";
			resources.ApplyResources(importToolStripMenuItem, "importToolStripMenuItem");
			importToolStripMenuItem.Click += new EventHandler(ImportToolStripMenuItem_Click);
			// 
			// exportToolStripMenuItem
			// 
			exportToolStripMenuItem.Name = "exportToolStripMenuItem";
			resources.ApplyResources(exportToolStripMenuItem, "exportToolStripMenuItem");
			exportToolStripMenuItem.Click += new EventHandler(ExportToolStripMenuItem_Click);
			// 
			// reflectToolStripMenuItem
			// 
			reflectToolStripMenuItem.Name = "reflectToolStripMenuItem";
			resources.ApplyResources(reflectToolStripMenuItem, "reflectToolStripMenuItem");
			reflectToolStripMenuItem.Click += new EventHandler(ReflectToolStripMenuItem_Click);
			// 
			// sharingToolStripMenuItem
			// 
			sharingToolStripMenuItem.Name = "sharingToolStripMenuItem";
			resources.ApplyResources(sharingToolStripMenuItem, "sharingToolStripMenuItem");
			sharingToolStripMenuItem.Click += new EventHandler(sharingToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
			// 
			// resetToolStripMenuItem
			// 
			resetToolStripMenuItem.Name = "resetToolStripMenuItem";
			resources.ApplyResources(resetToolStripMenuItem, "resetToolStripMenuItem");
			resetToolStripMenuItem.Click += new EventHandler(ResetToolStripMenuItem_Click);
			// 
			// menuButton
			// 
			resources.ApplyResources(menuButton, "menuButton");
			menuButton.DropDownButton = true;
			menuButton.FlatStyle = false;
			menuButton.Name = "menuButton";
			menuButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
			menuButton.ButtonClick += new EventHandler(MenuButton_Click);
			// 
			// tabControlMain
			// 
			resources.ApplyResources(tabControlMain, "tabControlMain");
			tabControlMain.Controls.Add(generalPage);
			tabControlMain.Controls.Add(initOfDrawingPage);
			tabControlMain.Name = "tabControlMain";
			tabControlMain.SelectedIndex = 0;
			tabControlMain.SelectedIndexChanged += new EventHandler(TabControlMain_SelectedIndexChanged);
			// 
			// generalPage
			// 
			generalPage.Controls.Add(splitContainerGeneralMain);
			resources.ApplyResources(generalPage, "generalPage");
			generalPage.Name = "generalPage";
			generalPage.UseVisualStyleBackColor = true;
			// 
			// initOfDrawingPage
			// 
			initOfDrawingPage.Controls.Add(splitContainerInitDrawingMain);
			resources.ApplyResources(initOfDrawingPage, "initOfDrawingPage");
			initOfDrawingPage.Name = "initOfDrawingPage";
			initOfDrawingPage.UseVisualStyleBackColor = true;
			// 
			// LocalSettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = System.Drawing.SystemColors.Control;
			CancelButton = cancelButton;
			Controls.Add(tabControlMain);
			Controls.Add(menuButton);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			FormBorderStyle = FormBorderStyle.None;
			MinimizeBox = false;
			Name = "LocalSettingsDialog";
			ShowInTaskbar = false;
			splitContainerGeneralMain.Panel1.ResumeLayout(false);
			splitContainerGeneralMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainerGeneralMain)).EndInit();
			splitContainerGeneralMain.ResumeLayout(false);
			splitContainerGeneralPage.Panel1.ResumeLayout(false);
			splitContainerGeneralPage.Panel1.PerformLayout();
			splitContainerGeneralPage.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainerGeneralPage)).EndInit();
			splitContainerGeneralPage.ResumeLayout(false);
			panelGeneral.ResumeLayout(false);
			splitContainerInitDrawingMain.Panel1.ResumeLayout(false);
			splitContainerInitDrawingMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainerInitDrawingMain)).EndInit();
			splitContainerInitDrawingMain.ResumeLayout(false);
			splitContainerInitDrawingPage.Panel1.ResumeLayout(false);
			splitContainerInitDrawingPage.Panel1.PerformLayout();
			splitContainerInitDrawingPage.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainerInitDrawingPage)).EndInit();
			splitContainerInitDrawingPage.ResumeLayout(false);
			borderPanel.ResumeLayout(false);
			contextMenuStrip1.ResumeLayout(false);
			tabControlMain.ResumeLayout(false);
			generalPage.ResumeLayout(false);
			initOfDrawingPage.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// ローカル設定ダイアログを出している時にDocumentが1枚のとき判定用に大切な変数
		/// </summary>
		public virtual int CountDocuments => countDocuments;

		/// <summary>
		/// ローカル設定の変更状態を返す。
		/// </summary>
		public LocalSettingsStatus Status => status;

		/// <summary>
		/// ローカル設定の初期化されたドキュメントをローカル、共有どちらにするか切り替えるチェックボックス
		/// </summary>
		public bool SharingModeChecked
		{
			get
			{
				// Only the sharing button is read. The setter keeps the local button as its
				// opposite.
				bool result = radioButtonDataSharing.Checked;
				return result;
			}
			set
			{
				// Both buttons sit in the same panel, so checking one clears the other. For value
				// false, checking the local button clears the sharing button, and the following
				// assignment changes nothing. For value true, the sharing button is checked in the
				// second step. RadioButtonData_CheckedChanged runs only when the sharing button's
				// state actually changes.
				bool flag = !value; // 共有したくないとき、ローカルドキュメントをチェック状態にする
				radioButtonDataLocal.Checked = flag;
				// 共有ドキュメントをチェック状態にする
				radioButtonDataSharing.Checked = value;
			}
		}

		/// <summary>
		/// ローカル設定ダイアログで選択中のタブページのツリーを返す
		/// </summary>
		public TreeView SelectTabTree
		{
			get
			{
				// Any index other than 0, including -1 when no tab is selected, returns the
				// init-drawing tree.
				if (tabControlMain.SelectedIndex == 0)
					return treeViewGeneral;
				else
					return treeViewInitDraw;
			}
		}
	}

}
