/*
 * Maintains a list of named property-reading setups and lets the user pick, edit and persist them
 * in a modal dialog. The list is loaded from the application Settings in the constructor and
 * written back in OnFormClosed when the dialog closes with OK. Selecting a setup in the drop-down
 * first writes the grid and working state of the previously shown setup back into the list, then
 * rebuilds the grid by merging the constructor's default items with the stored ones. workKeys,
 * workDisableEntities, the category radio buttons and currentCanOutput hold the selected setup's
 * in-progress state, shared with the key setting dialog and the entity popup. Callers read the
 * result through the Get methods, which fall back to the constructor defaults when no setup is
 * selected.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 設定ダイアログです。
	/// </summary>
	public partial class ExternalPropertySettingsDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Every named setup; its indexes stay in step with settingValueBox items because each add,
		/// insert, rename and remove updates both.
		/// </summary>
		private ExternalPropertyItemsList externalPropertyItemsList;
		/// <summary>
		/// Base rows of the grid, filter for GetExternalPropertyKeys and seed for new setups; may
		/// be null, which SetDataGridViewItems and GetExternalPropertyKeys check.
		/// </summary>
		private ExternalPropertyItems defaultExternalPropertyItems;		//初期プロパティアイテム定義
		private ExternalPropertyKeys defaultExternalPropertyKeys;			// 初期キー定義
		private StringCollection defaultDisableEntities;					//	無効境界検索対象
		private ExternalPropertyCategoryType defaultCategoryType;	// 初期カテゴリー種類
		private bool defaultCanOutput;												// 初期出力可能オプション

		/// <summary>
		/// Keys of the setup currently shown; refilled by SetDataGridViewItems, changed by the key
		/// setting dialog and stored back by GetDataGridViewItems.
		/// </summary>
		private ExternalPropertyKeys workKeys = new ExternalPropertyKeys()/*設定途中のキー*/;
		/// <summary>
		/// Passed as is to PartsSearchTergetDialog, so the popup works on this same collection.
		/// </summary>
		private StringCollection workDisableEntities = new StringCollection()/*設定途中の無効境界検索対象*/;
		/// <summary>
		/// Used by the entity popup and by the parts-code lookup in
		/// GetExternalPropertyDisableEntities.
		/// </summary>
		public ValleLia.Drawing.Document Document = null;						// 表示対象のDocument

		/// <summary>
		/// These three are only passed through to a new key setting dialog.
		/// </summary>
		public System.Collections.Specialized.StringCollection ZoneCategories = null;
		public CustomPropertySettings CustomPropertySettings = null;
		public List<string> EntityTreeSettingNames = null;

		/// <summary>
		/// Index of the setup whose data the grid holds, or -1 before any selection; tells which
		/// entry to write back before switching, exporting or closing.
		/// </summary>
		private int currentIndex = -1;
		/// <summary>
		/// Stored in the list as its inverse, the NotOutput flag.
		/// </summary>
		private bool currentCanOutput = false;
		/// <summary>
		/// Name cell value taken when an edit starts, restored if the edit leaves the cell empty.
		/// </summary>
		private string backupName;
		#region datagridview column index
		/// <summary>
		/// These must match the column order given to Columns.AddRange: check, id, name, then key.
		/// </summary>
		const int CheckColumnIndex = 0;
		const int IdColumnIndex = 1;
		const int NameColumnIndex = 2;
		private DataGridViewCheckBoxColumn checkColumn;
		private DataGridViewTextBoxColumn idColumn;
		private DataGridViewTextBoxColumn nameColumn;
		#endregion
		/// <summary>
		/// Key setting dialog that returned Abort; kept so OnShown reopens that same instance and
		/// SpuitedProperty can forward to it.
		/// </summary>
		private Form abortForm = null;
		private ValleLia.Forms.Controls.ValueBox settingValueBox;
		private ValleLia.Forms.Controls.FlatButton settingsButton;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip settingContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem orderToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem nameEditToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newAddToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip editContextMenuStrip;
		private FlatButton editButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private ValleLia.Forms.Controls.FlatButton allClearButton;
		private ValleLia.Forms.Controls.FlatButton allSelectButton;
		private ValleLia.Forms.Controls.FlatButton keySettingButton;
		private DataGridViewTextBoxColumn keyColumn;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.FlatButton flatButtonEntities;
		private System.Windows.Forms.RadioButton partsRadioButton;
		private System.Windows.Forms.RadioButton customRadioButton;
		/// <summary>필수 디자이너 변수입니다.</summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 初期のプロパティアイテム定義を指定してインスタンスを初期化します。
		/// </summary>
		public ExternalPropertySettingsDialog(
			ExternalPropertyItems defaultExternalPropertyItems
			, ExternalPropertyKeys defaultExternalPropertyKeys
			, StringCollection defaultDisableEntities
			, ExternalPropertyCategoryType defaultCategoryType
			, bool defaultCanOutput
			)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// The designer sets no border; this makes the form resizable and uses the designed
			// size as its minimum.
			FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimumSize = this.Size;
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			
			this.defaultExternalPropertyItems = defaultExternalPropertyItems;
			this.defaultExternalPropertyKeys = defaultExternalPropertyKeys;
			this.defaultDisableEntities = defaultDisableEntities;
			this.defaultCategoryType = defaultCategoryType;
			this.defaultCanOutput = defaultCanOutput;

			this.workKeys = new ExternalPropertyKeys();
			this.workDisableEntities = new StringCollection();

			// Settings entries under this prefix are removed and rewritten with the same prefix in
			// OnFormClosed.
			externalPropertyItemsList = new ExternalPropertyItemsList();
			{
				string prefix = "ExternalPropertyItemsList.";
				externalPropertyItemsList.Load(prefix, ValleLia.Application.Settings);
			}
			// Selecting an entry here raises SelectedIndexChanged, which fills the grid; with no
			// entries the defaults are shown instead.
			SetSettingValueBoxItems();
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The finally block lets the base form dispose even if disposing the component
			// container throws.
			try
			{
				if (disposing)
				{
					System.ComponentModel.IContainer container = components;
					if (container != null)
					{
						container.Dispose();
					}
					System.GC.KeepAlive(this);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalPropertySettingsDialog));
			this.settingValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.settingsButton = new ValleLia.Forms.Controls.FlatButton();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.orderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nameEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.editButton = new ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.idColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.keyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.allClearButton = new ValleLia.Forms.Controls.FlatButton();
			this.allSelectButton = new ValleLia.Forms.Controls.FlatButton();
			this.keySettingButton = new ValleLia.Forms.Controls.FlatButton();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.flatButtonEntities = new ValleLia.Forms.Controls.FlatButton();
			this.partsRadioButton = new System.Windows.Forms.RadioButton();
			this.customRadioButton = new System.Windows.Forms.RadioButton();
			this.settingContextMenuStrip.SuspendLayout();
			this.editContextMenuStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// settingValueBox
			// 
			resources.ApplyResources(this.settingValueBox, "settingValueBox");
			this.settingValueBox.Name = "settingValueBox";
			this.settingValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.settingValueBox.SelectedIndexChanged += new System.EventHandler(this.SettingValueBox_SelectedIndexChanged);
			// 
			// settingsButton
			// 
			resources.ApplyResources(this.settingsButton, "settingsButton");
			this.settingsButton.DropDownButton = true;
			this.settingsButton.FlatStyle = false;
			this.settingsButton.Name = "settingsButton";
			this.settingsButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.settingsButton.ButtonClick += new System.EventHandler(this.SettingsButton_ButtonClick);
			// 
			// saveToolStripMenuItem
			// 
			resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
			// 
			// loadToolStripMenuItem
			// 
			resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
			this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
			this.loadToolStripMenuItem.Click += new System.EventHandler(this.LoadToolStripMenuItem_Click);
			// 
			// settingContextMenuStrip
			// 
			resources.ApplyResources(this.settingContextMenuStrip, "settingContextMenuStrip");
			this.settingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.loadToolStripMenuItem,
			this.saveToolStripMenuItem});
			this.settingContextMenuStrip.Name = "settingContextMenuStrip";
			this.settingContextMenuStrip.ShowImageMargin = false;
			// 
			// deleteToolStripMenuItem
			// 
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
			// 
			// orderToolStripMenuItem
			// 
			resources.ApplyResources(this.orderToolStripMenuItem, "orderToolStripMenuItem");
			this.orderToolStripMenuItem.Name = "orderToolStripMenuItem";
			this.orderToolStripMenuItem.Click += new System.EventHandler(this.OrderToolStripMenuItem_Click);
			// 
			// copyToolStripMenuItem
			// 
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
			// 
			// nameEditToolStripMenuItem
			// 
			resources.ApplyResources(this.nameEditToolStripMenuItem, "nameEditToolStripMenuItem");
			this.nameEditToolStripMenuItem.Name = "nameEditToolStripMenuItem";
			this.nameEditToolStripMenuItem.Click += new System.EventHandler(this.NameEditToolStripMenuItem_Click);
			// 
			// newAddToolStripMenuItem
			// 
			resources.ApplyResources(this.newAddToolStripMenuItem, "newAddToolStripMenuItem");
			this.newAddToolStripMenuItem.Name = "newAddToolStripMenuItem";
			this.newAddToolStripMenuItem.Click += new System.EventHandler(this.NewAddToolStripMenuItem_Click);
			// 
			// editContextMenuStrip
			// 
			resources.ApplyResources(this.editContextMenuStrip, "editContextMenuStrip");
			this.editContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.newAddToolStripMenuItem,
			this.nameEditToolStripMenuItem,
			this.copyToolStripMenuItem,
			this.orderToolStripMenuItem,
			this.deleteToolStripMenuItem});
			this.editContextMenuStrip.Name = "settingContextMenuStrip";
			this.editContextMenuStrip.ShowImageMargin = false;
			// 
			// editButton
			// 
			resources.ApplyResources(this.editButton, "editButton");
			this.editButton.DropDownButton = true;
			this.editButton.FlatStyle = false;
			this.editButton.Name = "editButton";
			this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.editButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.editButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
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
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.checkColumn,
			this.idColumn,
			this.nameColumn,
			this.keyColumn});
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[] {
	0};
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView.ShowCellToolTips = false;
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
			this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
			// 
			// checkColumn
			// 
			this.checkColumn.FalseValue = "False";
			resources.ApplyResources(this.checkColumn, "checkColumn");
			this.checkColumn.Name = "checkColumn";
			this.checkColumn.TrueValue = "True";
			// 
			// idColumn
			// 
			resources.ApplyResources(this.idColumn, "idColumn");
			this.idColumn.Name = "idColumn";
			this.idColumn.ReadOnly = true;
			this.idColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// nameColumn
			// 
			this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// keyColumn
			// 
			resources.ApplyResources(this.keyColumn, "keyColumn");
			this.keyColumn.Name = "keyColumn";
			this.keyColumn.ReadOnly = true;
			this.keyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// allClearButton
			// 
			resources.ApplyResources(this.allClearButton, "allClearButton");
			this.allClearButton.FlatStyle = false;
			this.allClearButton.Name = "allClearButton";
			this.allClearButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.allClearButton.ButtonClick += new System.EventHandler(this.AllClearButton_ButtonClick);
			// 
			// allSelectButton
			// 
			resources.ApplyResources(this.allSelectButton, "allSelectButton");
			this.allSelectButton.FlatStyle = false;
			this.allSelectButton.Name = "allSelectButton";
			this.allSelectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.allSelectButton.ButtonClick += new System.EventHandler(this.AllSelectButton_ButtonClick);
			// 
			// keySettingButton
			// 
			resources.ApplyResources(this.keySettingButton, "keySettingButton");
			this.keySettingButton.FlatStyle = false;
			this.keySettingButton.Name = "keySettingButton";
			this.keySettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.keySettingButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.keySettingButton.ButtonClick += new System.EventHandler(this.KeySettingButton_ButtonClick);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// flatButtonEntities
			// 
			resources.ApplyResources(this.flatButtonEntities, "flatButtonEntities");
			this.flatButtonEntities.DropDownButton = true;
			this.flatButtonEntities.FlatStyle = false;
			this.flatButtonEntities.Name = "flatButtonEntities";
			this.flatButtonEntities.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.flatButtonEntities.ButtonClick += new System.EventHandler(this.FlatButtonEntities_ButtonClick);
			// 
			// partsRadioButton
			// 
			resources.ApplyResources(this.partsRadioButton, "partsRadioButton");
			this.partsRadioButton.Name = "partsRadioButton";
			this.partsRadioButton.UseVisualStyleBackColor = true;
			// 
			// customRadioButton
			// 
			resources.ApplyResources(this.customRadioButton, "customRadioButton");
			this.customRadioButton.Checked = true;
			this.customRadioButton.Name = "customRadioButton";
			this.customRadioButton.TabStop = true;
			this.customRadioButton.UseVisualStyleBackColor = true;
			// 
			// ExternalPropertySettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.partsRadioButton);
			this.Controls.Add(this.customRadioButton);
			this.Controls.Add(this.flatButtonEntities);
			this.Controls.Add(this.keySettingButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.allClearButton);
			this.Controls.Add(this.allSelectButton);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.settingValueBox);
			this.Controls.Add(this.settingsButton);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExternalPropertySettingsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.settingContextMenuStrip.ResumeLayout(false);
			this.editContextMenuStrip.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Parts only when partsRadioButton is checked; setting any other value checks the custom
		/// button.
		/// </summary>
		public ExternalPropertyCategoryType CategoryType
		{
			get
			{
				ExternalPropertyCategoryType result;
				if (this.partsRadioButton.Checked)
					result = ExternalPropertyCategoryType.Parts;
				else
					result = ExternalPropertyCategoryType.Custom;
				System.GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.partsRadioButton.Checked = (value == ExternalPropertyCategoryType.Parts);
				this.customRadioButton.Checked = !this.partsRadioButton.Checked;
				System.GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// プロパティアイテムリストからプロパティアイテムリストを取得します。
		/// </summary>
		/// <returns></returns>
		public ExternalPropertyItems GetExternalPropertyItems()
		{
			// Builds one item per grid row in row order, read-only rows included. The check column
			// holds the strings "True"/"False" (its TrueValue/FalseValue), so Enabled is found by
			// text comparison.
			ExternalPropertyItems result = new ExternalPropertyItems();
			for (int rowIndex = 0; rowIndex < this.dataGridView.Rows.Count; rowIndex++)
			{
				ExternalPropertyItem externalPropertyItem = new ExternalPropertyItem();
				externalPropertyItem.Enabled = this.dataGridView[CheckColumnIndex, rowIndex].Value.ToString() == "True";
				externalPropertyItem.ID = this.dataGridView[IdColumnIndex, rowIndex].Value.ToString();
				externalPropertyItem.Name = this.dataGridView[NameColumnIndex, rowIndex].Value.ToString();
				result.Add(externalPropertyItem);
			}
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 入力したプロパティアイテムリストからプロパティIDのみのリストを取得します。
		/// </summary>
		/// <returns></returns>
		public ExternalPropertyKeys GetExternalPropertyKeys()
		{
			// With a setup selected, returns new keys copied from workKeys whose ID exists among
			// the default items. Example: workKeys IDs A and B, defaults holding only A, gives a
			// result with A. If the defaults are null the result is empty.
			ExternalPropertyKeys result = new ExternalPropertyKeys();
			if (this.settingValueBox.SelectedIndex >= 0)
			{
				if (this.defaultExternalPropertyItems != null)
				{
					foreach (ExternalPropertyKey key in this.workKeys)
					{
						if (this.defaultExternalPropertyItems.Find(key.ID) != null)
						{
							var localKey = new ExternalPropertyKey();
							{
								var withBlock = localKey;
								withBlock.ID = key.ID;
								withBlock.PropertyID = key.PropertyID;
							}
							result.Add(localKey);
						}
					}
				}
			}
			else
			{
				// No setup selected: the constructor's keys are used.
				result.Copy(this.defaultExternalPropertyKeys);
			}
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 入力した対象チェック外部品名/設備名を取得します。
		/// </summary>
		/// <returns></returns>
		public StringCollection GetExternalPropertyDisableEntities()
		{
			// Starts from the working list when a setup is selected, otherwise from the
			// constructor's list.
			StringCollection result;
			if (this.settingValueBox.SelectedIndex >= 0)
				result = this.workDisableEntities.Clone();
			else
				result = this.defaultDisableEntities.Clone();

			// For the Parts category the entities returned by the parts-code lookup for Document
			// are appended.
			if (GetExternalPropertyCategoryType() == ExternalPropertyCategoryType.Parts)
			{
				StringCollection outOfPartsCodes = PartsSearchTergetDialog.GetOutOfPartsCodeEntityTreeForProperty(Document);
				result.AddRange(outOfPartsCodes);
			}
			System.GC.KeepAlive(this);
			return result;
		}



		/// <summary>
		/// 入力したカテゴリー種類を取得します。
		/// </summary>
		/// <returns></returns>
		public ExternalPropertyCategoryType GetExternalPropertyCategoryType()
		{
			// The radio buttons only reflect a setup when one is selected; otherwise the
			// constructor value is returned.
			if (this.settingValueBox.SelectedIndex >= 0)
			{
				System.GC.KeepAlive(this);
				return CategoryType;
			}
			else
			{
				return this.defaultCategoryType;
			}
		}



		/// <summary>
		/// 出力可能オプションを取得します。
		/// </summary>
		/// <returns></returns>
		public bool GetCanOutput()
		{
			// Same rule as the category: the working flag with a selection, the constructor value
			// without.
			if (this.settingValueBox.SelectedIndex >= 0)
			{
				System.GC.KeepAlive(this);
				return this.currentCanOutput;
			}
			else
			{
				return this.defaultCanOutput;
			}
		}

		/// <summary>
		/// 吸い出したプロパティをキー設定ダイアログに渡します。
		/// </summary>
		/// <param name="propertyIDs"></param>
		public void SpuitedProperty(IEnumerable<string> propertyIDs)
		{
			// Forwards only while an aborted key setting dialog is held; otherwise the IDs are
			// ignored.
			ExternalPropertyKeySettingDialog dialog = this.abortForm as ExternalPropertyKeySettingDialog;
			if (dialog != null)
			{
				dialog.SpuitedProperty(propertyIDs);
			}
			System.GC.KeepAlive(this);
		}
		/// <summary>
		/// プロパティアイテムリストから名前リストボックスの項目を設定します。
		/// </summary>
		private void SetSettingValueBoxItems()
		{
			// Rebuilds the drop-down from the list names in list order.
			this.settingValueBox.Items.Clear();
			foreach (string name in this.externalPropertyItemsList.GetNames())
			{
				this.settingValueBox.Items.Add(name);
			}

			if (this.settingValueBox.Items.Count > 0)
			{
				string keyString = "ExternalPropertySettingsDialog.Name";
				// Reselects the setup last stored under this parameter key, or the first one when
				// that name is no longer in the list.
				string currentName = ValleLia.Application.Parameters.get_String(keyString);
				int index = this.settingValueBox.IndexOfValue(currentName);
				if (index < 0)
					index = 0;
				this.settingValueBox.SelectedIndex = index;
			}
			else
			{
				// With no setups no grid load happens, so the radio buttons and output flag are
				// set to the defaults here.
				this.CategoryType = this.defaultCategoryType;
				this.currentCanOutput = this.defaultCanOutput;
			}
		}



		/// <summary>
		/// プロパティアイテムリストからデータグリッドビューの項目を設定します。
		/// </summary>
		private void SetDataGridViewItems()
		{
			// Everything is reset to defaults first, so an invalid selection leaves an empty grid
			// with default state.
			int selectedIndex = this.settingValueBox.SelectedIndex;
			this.dataGridView.Rows.Clear();
			this.workKeys.Clear();
			this.workDisableEntities.Clear();
			this.CategoryType = this.defaultCategoryType;
			this.currentCanOutput = this.defaultCanOutput;

			if ((selectedIndex >= 0) && (selectedIndex < this.externalPropertyItemsList.Count))
			{
				// Maps an item ID to the grid row of the default item with that ID.
				Dictionary<string, int> mergeDictionary = new Dictionary<string, int>();
				int rowIndex;
				ExternalPropertyItems defaultItems = this.defaultExternalPropertyItems;
				if (defaultItems != null)
				{
					// Default items always form the first rows, in default order.
					foreach (ExternalPropertyItem defaultItem in defaultItems)
					{
						object[] args = new object[] { defaultItem.Enabled.ToString(), defaultItem.ID, defaultItem.Name };
						rowIndex = this.dataGridView.Rows.Add(args);
						mergeDictionary[defaultItem.ID] = rowIndex;
					}
				}
				foreach (ExternalPropertyItem item in this.externalPropertyItemsList[selectedIndex])
				{
					// A stored item whose ID is a default keeps that row and overrides its check
					// and name; any other stored item is appended as a grey read-only row.
					// Example: defaults A, B and stored B (off), C give rows A, B (off), C (grey).
					if (mergeDictionary.ContainsKey(item.ID))
					{
						rowIndex = mergeDictionary[item.ID];
						this.dataGridView[CheckColumnIndex, rowIndex].Value = item.Enabled.ToString();
						this.dataGridView[NameColumnIndex, rowIndex].Value = item.Name;
					}
					else
					{
						object[] args = new object[] { item.Enabled.ToString(), item.ID, item.Name };
						rowIndex = this.dataGridView.Rows.Add(args);
						this.dataGridView.Rows[rowIndex].DefaultCellStyle.BackColor = SystemColors.Control;
						this.dataGridView.Rows[rowIndex].DefaultCellStyle.ForeColor = SystemColors.GrayText;
						this.dataGridView.Rows[rowIndex].ReadOnly = true;
					}
				}
				// If the stored setup has no keys, its stored disabled entities are ignored too
				// and both come from the defaults.
				if (this.externalPropertyItemsList.get_Keys(selectedIndex).Count > 0)
				{
					this.workKeys.Copy(this.externalPropertyItemsList.get_Keys(selectedIndex));
					this.workDisableEntities.Copy(this.externalPropertyItemsList.get_DisableEntities(selectedIndex));
				}
				else
				{
					this.workKeys.Copy(this.defaultExternalPropertyKeys);
					this.workDisableEntities.Copy(this.defaultDisableEntities);
				}
				this.CategoryType = this.externalPropertyItemsList.get_CategoryType(selectedIndex);
				// The list stores NotOutput, so it is inverted here.
				this.currentCanOutput = !this.externalPropertyItemsList.get_NotOutput(selectedIndex);
				// Moves the current cell off the check column, which is listed in
				// NotSelectColumns, onto the name cell of the same row.
				if (this.dataGridView.CurrentCell != null && this.dataGridView.CurrentCell.ColumnIndex == CheckColumnIndex)
				{
					this.dataGridView.CurrentCell = this.dataGridView[NameColumnIndex, this.dataGridView.CurrentCell.RowIndex];
				}

				System.GC.KeepAlive(this);
			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}



		/// <summary>
		/// データグリッドビューからプロパティアイテムリストに項目を挿入して設定します。
		/// </summary>
		/// <param name="index">更新するインデックス</param>
		private void GetDataGridViewItems(int index)
		{
			// Writes the grid and working state into the entry at index; an index outside the
			// list, including -1, changes nothing.
			if ((index >= 0) && (index < this.externalPropertyItemsList.Count))
			{
				this.externalPropertyItemsList[index] = GetExternalPropertyItems();
				this.externalPropertyItemsList.set_Keys(index, this.workKeys);
				this.externalPropertyItemsList.set_DisableEntities(index, this.workDisableEntities);
				this.externalPropertyItemsList.set_CategoryType(index, this.CategoryType);

				this.externalPropertyItemsList.set_NotOutput(index, !this.currentCanOutput);
			}
			System.GC.KeepAlive(this);
		}


		/// <summary>
		/// Returns the name unchanged when free, else appends "(n)" from 2 upward. Example: with
		/// "X" and "X(2)" present the result is "X(3)".
		/// </summary>
		private string GetNewName(string name)
		{
			string result = name;
			int count = 1;
			if (this.externalPropertyItemsList.Contains(name))
			{
				do
				{
					count = count + 1;
					result = string.Format("{0}({1})", name, count);
				} while (this.externalPropertyItemsList.Contains(result));
			}
			System.GC.KeepAlive(this);
			return result;
		}

		private void UpdateButtonState()
		{
			// Key and entity buttons need a selected setup, since they edit its working state.
			bool enabled = (this.settingValueBox.Items.Count > 0);
			bool isSelected = (this.settingValueBox.SelectedIndex >= 0);
			this.keySettingButton.Enabled = (enabled && isSelected);
			this.flatButtonEntities.Enabled = (enabled && isSelected);
		}

		#region Overrides of Form

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);

			// When the form is shown again after a key dialog abort, that dialog is reopened at
			// once.
			if (this.abortForm is ExternalPropertyKeySettingDialog)
			{
				ShowKeySettingDialog();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);


			// OK is refused while the grid has rows but no keys are set; the key setting dialog is
			// opened immediately so the user can add them.
			if (this.DialogResult == DialogResult.OK && this.dataGridView.Rows.Count > 0 && this.workKeys.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError(@"プロパティを参照するキーを設定してください。", this.Text);
				e.Cancel = true;
				KeySettingButton_ButtonClick(this, System.EventArgs.Empty);
			}
		}


		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);

			if (this.DialogResult == DialogResult.OK)
			{
				// The shown setup is written back first so its unsaved edits reach the saved list.
				if (this.currentIndex >= 0)
				{
					int n = this.currentIndex;
					if (n < this.settingValueBox.Items.Count)
						GetDataGridViewItems(n);
				}
				string keyString;
				#region プロパティアイテムリストを保存
				keyString = "ExternalPropertySettingsDialog.Name";
				// Remembers the selected name so SetSettingValueBoxItems reselects it next time.
				ValleLia.Application.Parameters.set_String(keyString, this.settingValueBox.Value);
				keyString = "ExternalPropertyItemsList.";
				// All old entries under the prefix are removed before saving, so deleted setups do
				// not remain in Settings.
				ValleLia.Application.Settings.RemoveStartsWith(keyString);
				this.externalPropertyItemsList.RemoveDefaultItem();
				//-------------
				keyString = "ExternalPropertyItemsList.";
				this.externalPropertyItemsList.Save(keyString, ValleLia.Application.Settings);
				#endregion
			}
			System.GC.KeepAlive(this);
		}
		#endregion

		private void ShowKeySettingDialog()
		{
			// A held (aborted) dialog is reused with its state; otherwise a new one is seeded with
			// workKeys and the current grid rows, read through the ID column.
			ExternalPropertyKeySettingDialog dialog = this.abortForm as ExternalPropertyKeySettingDialog;
			if (dialog == null)
			{
				dialog = new ExternalPropertyKeySettingDialog();
				dialog.ZoneCategories = this.ZoneCategories;
				dialog.CustomPropertySettings = this.CustomPropertySettings;

				dialog.EntityTreeSettingNames = this.EntityTreeSettingNames;

				ExternalPropertyKeys workKeys = this.workKeys;
				dialog.SetKeys(workKeys, this.dataGridView.Rows, IdColumnIndex);
			}

			DialogResult dialogResult = ValleLia.Application.ModalDialog.Show(dialog, this, "Cmd.Drawing.ExternalPropertyKeySettingDialog.DialogSize");
			if (dialogResult == DialogResult.OK)
			{
				// Only OK copies the dialog's keys into workKeys; any other result leaves them
				// unchanged.
				dialog.GetKeys(this.workKeys);
				this.abortForm = null;
			}
			else if (dialogResult == DialogResult.Abort)
			{
				// On Abort the key dialog is kept and this dialog closes with Abort as well.
				this.abortForm = dialog;
				this.DialogResult = DialogResult.Abort;
				this.Close();
			}
			else
			{
				this.abortForm = null;
			}
		}

		private void SettingValueBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Before switching, the setup the grid shows is written back so edits are not lost;
			// the count check skips an index no longer in the drop-down.
			int oldIndex = this.currentIndex;
			if (oldIndex != this.settingValueBox.SelectedIndex)
			{
				if (oldIndex >= 0)
				{
					int n = this.currentIndex;
					if (n < this.settingValueBox.Items.Count)
						GetDataGridViewItems(n);
				}
				this.currentIndex = this.settingValueBox.SelectedIndex;
			}
			// The grid is reloaded even when the index did not change.
			SetDataGridViewItems();
			UpdateButtonState();
		}

		private void KeySettingButton_ButtonClick(object sender, System.EventArgs e)
		{
			ShowKeySettingDialog();
		}

		private void FlatButtonEntities_ButtonClick(object sender, System.EventArgs e)
		{
			// Zone choice is offered only for the Parts category.
			bool canZone = (this.CategoryType == ExternalPropertyCategoryType.Parts);
			PartsSearchTergetDialog dialog = new PartsSearchTergetDialog(this.Document, this.workDisableEntities, false, canZone);
			System.Drawing.Size dialogSize = dialog.Size;
			System.Drawing.Rectangle bounds = flatButtonEntities.Bounds;
			// The popup is placed as a drop-down under the button in screen coordinates and shown
			// modeless, editing workDisableEntities directly.
			System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), dialogSize, true);
			dialog.Bounds = dropDownBounds;
			dialog.Show(this);
		}

		private void DataGridView_NotSelectColumnCellClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			// Any click except a right click on a not-selectable cell flips the row's check value;
			// read-only rows, such as appended stored items, cannot be flipped.
			if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0) && (e.Button != System.Windows.Forms.MouseButtons.Right))
			{
				DataGridViewCheckBoxCell cell = this.dataGridView[CheckColumnIndex, e.RowIndex] as DataGridViewCheckBoxCell;
				if ((cell != null) && !cell.ReadOnly)
				{
					cell.Value = (cell.Value.ToString() == "True") ? "False" : "True";
					System.GC.KeepAlive(this);
				}
				else
				{
					System.GC.KeepAlive(this);
				}
			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}

		private void DataGridView_CellBeginEdit(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			// The check column cannot be edited in place; it changes only through the click
			// handler and the all select/clear buttons.
			if (e.ColumnIndex == CheckColumnIndex)
			{
				e.Cancel = true;
			}
			else if (e.ColumnIndex == NameColumnIndex)
			{
				ValleLia.Forms.Controls.DataGridView view = this.dataGridView;
				this.backupName = view[e.ColumnIndex, e.RowIndex].Value.ToString();
			}
		}

		private void DataGridView_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == NameColumnIndex)
			{
				// An empty or null name after editing is replaced with the name taken at edit
				// start.
				if (this.dataGridView[e.ColumnIndex, e.RowIndex].Value == null || string.IsNullOrEmpty(this.dataGridView[e.ColumnIndex, e.RowIndex].Value.ToString()))
				{
					string name = this.backupName;
					this.dataGridView[e.ColumnIndex, e.RowIndex].Value = name;
				}
			}
		}

		private void AllSelectButton_ButtonClick(object sender, System.EventArgs e)
		{
			// Read-only rows keep their check value; the clear button below follows the same rule.
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				if (!this.dataGridView.Rows[i].ReadOnly)
				{
					this.dataGridView[CheckColumnIndex, i].Value = "True";
				}
			}
			System.GC.KeepAlive(this);
		}

		private void AllClearButton_ButtonClick(object sender, System.EventArgs e)
		{
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				if (!this.dataGridView.Rows[i].ReadOnly)
				{
					this.dataGridView[CheckColumnIndex, i].Value = "False";
				}
			}
			System.GC.KeepAlive(this);
		}

		private void EditButton_ButtonClick(object sender, System.EventArgs e)
		{
			int index = this.settingValueBox.SelectedIndex;
			// Rename, copy and delete need a selected setup; reorder needs at least two setups.
			this.nameEditToolStripMenuItem.Enabled = (index >= 0 && index < this.settingValueBox.Items.Count);
			this.copyToolStripMenuItem.Enabled = (index >= 0 && index < this.settingValueBox.Items.Count);
			this.orderToolStripMenuItem.Enabled = (this.settingValueBox.Items.Count < 2 ? false : true);
			this.deleteToolStripMenuItem.Enabled = (index >= 0 && index < this.settingValueBox.Items.Count);

			FlatButton button = this.editButton;
			this.editContextMenuStrip.Show(button, 0, this.editButton.Height);
			System.GC.KeepAlive(this);
		}

		private void NameEditToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string newName = null;

			string oldName = this.settingValueBox.Value;
			newName = "";
			// The current name is removed from the list passed to the input dialog so keeping it
			// unchanged is accepted.
			System.Collections.Specialized.StringCollection names = this.externalPropertyItemsList.GetNames();
			names.Remove(oldName);
			DialogResult result = ValleLia.Forms.NameInputDialog.Show(this.nameEditToolStripMenuItem.Text, "名前", oldName, names, ref newName);
			if (result == DialogResult.OK && oldName != newName)
			{
				int index = this.settingValueBox.SelectedIndex;
				// The drop-down item and the list entry are renamed at the same index to keep them
				// in step.
				this.settingValueBox.Items[index] = newName;
				this.settingValueBox.Value = newName;
				this.externalPropertyItemsList.set_Name(index, newName);
				System.GC.KeepAlive(this);
			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}

		private void CopyToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string newName = null;
			int index = this.settingValueBox.SelectedIndex;
			if (index >= 0 && index < this.settingValueBox.Items.Count)
			{
				// Proposes a free name the same way as GetNewName, using "(n)" from 2 upward.
				int count = 1;
				newName = this.settingValueBox.Value;
				if (this.externalPropertyItemsList.Contains(newName))
				{
					do
					{
						count = count + 1;
						newName = string.Format("{0}({1})", this.settingValueBox.Value, count);
					} while (this.externalPropertyItemsList.Contains(newName));
				}
				System.Collections.Specialized.StringCollection names = this.externalPropertyItemsList.GetNames();
				DialogResult result = ValleLia.Forms.NameInputDialog.Show("読み込み方法の複写", "名前", newName, names, ref newName);
				if (result == DialogResult.OK)
				{
					// The copy takes the grid and working state, so unsaved edits of the source
					// are included.
					ExternalPropertyItems externalPropertyItems = GetExternalPropertyItems();
					bool noOutput = !currentCanOutput;
					StringCollection disableEntities = this.workDisableEntities;
					ExternalPropertyKeys keys = this.workKeys;
					// Inserted right after the source; selecting index + 1 makes the change
					// handler store the source setup and then load the copy.
					this.externalPropertyItemsList.Insert(index + 1, newName, externalPropertyItems, keys.Clone(), disableEntities.Clone(), this.CategoryType, noOutput);
					this.settingValueBox.Items.Insert(index + 1, newName);
					this.settingValueBox.SelectedIndex = index + 1;
					System.GC.KeepAlive(this);
				}
				else
				{
					System.GC.KeepAlive(this);
				}
			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Adds a new reading setup at the end, named by the user, starting from the default items,
		/// keys, disabled entities, category type and output flag this dialog was opened with.
		/// </summary>
		private void NewAddToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string newName = "新規";
			int count = 1;
			// Same "(n)" suffix rule as GetNewName, applied to the fixed base name.
			while (this.externalPropertyItemsList.Contains(newName))
			{
				count = count + 1;
				newName = string.Format("{0}({1})", "新規", count);
			}
			System.Collections.Specialized.StringCollection names = this.externalPropertyItemsList.GetNames();
			DialogResult result = ValleLia.Forms.NameInputDialog.Show("読み込み方法の追加", "名前", newName, names, ref newName);
			if (result == DialogResult.OK)
			{
				// The new setup starts from the constructor defaults; its NotOutput is the inverse
				// of the default output flag.
				this.externalPropertyItemsList.Add(newName, this.defaultExternalPropertyItems.Clone(), this.defaultExternalPropertyKeys.Clone(),
					this.defaultDisableEntities.Clone(), this.defaultCategoryType, !this.defaultCanOutput);
				this.settingValueBox.Items.Add(newName);
				this.settingValueBox.SelectedIndex = this.settingValueBox.Items.Count - 1;
			}
			System.GC.KeepAlive(this);
		}

		private void OrderToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			OptionSortSetNameDialog dialog = new OptionSortSetNameDialog();
			dialog.SetNames(this.externalPropertyItemsList.GetNames());
			if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				// The selected name is stored before the drop-down is rebuilt so the same setup is
				// reselected at its new position.
				this.externalPropertyItemsList.Sort(dialog.GetNames());
				ValueBox valueBox = this.settingValueBox;
				string parameterKey = "ExternalPropertySettingsDialog.Name";
				ValleLia.Application.Parameters.set_String(parameterKey, valueBox.Value);
				SetSettingValueBoxItems();
			}
		}
		private void DeleteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			int index = this.settingValueBox.SelectedIndex;
			if (index >= 0 && index < this.settingValueBox.Items.Count)
			{
				if (ValleLia.Application.MessageBox.ShowInformationYesNo("現在の読み込み方法を削除します。よろしいですか？", "読み込み方法の削除") != DialogResult.Yes)
				{
					System.GC.KeepAlive(this);
				}
				else
				{
					// Deselecting first lets the change handler store the entry while it still
					// exists; then the drop-down item and list entry are removed together.
					this.settingValueBox.SelectedIndex = -1;
					this.settingValueBox.Items.RemoveAt(index);
					this.externalPropertyItemsList.RemoveAt(index);
					if (this.settingValueBox.Items.Count > 0)
					{
						// Selects the entry that moved into the removed position, or the last one
						// when the removed entry was last; an emptied list stays with no
						// selection.
						if (index < this.settingValueBox.Items.Count)
							this.settingValueBox.SelectedIndex = index;
						else
							this.settingValueBox.SelectedIndex = this.settingValueBox.Items.Count - 1;
					}
					UpdateButtonState();
				}
			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}

		private void SettingsButton_ButtonClick(object sender, System.EventArgs e)
		{
			FlatButton button = this.settingsButton;
			// Opens the load/save menu just below the button.
			this.settingContextMenuStrip.Show(button, 0, this.settingsButton.Height);
			System.GC.KeepAlive(this);
		}

		private void LoadToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string title = "設定の読み込み";

			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				#region ダイアログの設定
				string keyString = "ExternalPropertySettingsDialog.SaveFolder";
				// Starts in the last folder used for loading or saving, remembered under this
				// parameter key.
				dialog.InitialDirectory = Application.Parameters.GetDirectory(keyString);
				dialog.Filter = @"カスタムプロパティ(参照)読み込み方法設定ファイル(*.RebroExternalPropertyImport)|*.RebroExternalPropertyImport";
				dialog.RestoreDirectory = true;
				dialog.DefaultExt = @"RebroExternalPropertyImport";
				dialog.Title = title;
				#endregion

				if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
				{
					#region 保存フォルダー設定を記録
					keyString = "ExternalPropertySettingsDialog.SaveFolder";
					ValleLia.Application.Parameters.set_String(keyString, System.IO.Path.GetDirectoryName(dialog.FileName));
					#endregion
					ExternalPropertyItemsList list = new ExternalPropertyItemsList();
					// A failed file load reports an error and leaves the list unchanged.
					if (!list.Load(dialog.FileName))
					{
						ValleLia.Application.MessageBox.ShowError("ファイルの読み込みに失敗しました。", title);
						System.GC.KeepAlive(this);
						return;
					}
					using (ValleLia.Forms.ListSelectDialog selectDialog = new ValleLia.Forms.ListSelectDialog(true))
					{
						selectDialog.Text = "設定の読み込み";
						selectDialog.SetItem(list.GetNames(), null);
						keyString = "ExternalPropertySettingsDialog.SameNameOverwrite";
						// The overwrite choice is read from and stored back to parameters, so it
						// is remembered between uses.
						selectDialog.SameNameOverwrite = Application.Parameters.get_Boolean(keyString);
						if (ValleLia.Application.ModalDialog.Show(selectDialog, this) == DialogResult.OK)
						{
							keyString = "ExternalPropertySettingsDialog.SameNameOverwrite";
							ValleLia.Application.Parameters.set_Boolean(keyString, selectDialog.SameNameOverwrite);
							// 選択しているものの名前とパラメータを足していく
							int[] selectIndexs = selectDialog.GetSelectIndexs();
							for (int i = 0; i < selectIndexs.Length; i++)
							{
								int selectedIndex = selectIndexs[i];
								// 名前が被った場合は上書き
								if (selectDialog.SameNameOverwrite && this.externalPropertyItemsList.Contains(list.get_Name(selectedIndex)))
								{
									int index = this.externalPropertyItemsList.IndexOf(list.get_Name(selectedIndex));
									this.externalPropertyItemsList[index] = list[selectedIndex];
									this.externalPropertyItemsList.set_Keys(index, list.get_Keys(selectedIndex));
									this.externalPropertyItemsList.set_DisableEntities(index, list.get_DisableEntities(selectedIndex));
									this.externalPropertyItemsList.set_CategoryType(index, list.get_CategoryType(selectedIndex));
									this.externalPropertyItemsList.set_NotOutput(index, list.get_NotOutput(selectedIndex));
									// プロパティアイテムリストからデータグリッドビューの項目を設定
									if (this.settingValueBox.SelectedIndex == index)
										SetDataGridViewItems();
								}
								else
								{
									// Otherwise the imported setup is appended under a free name
									// with the "(n)" suffix rule.
									string name = list.get_Name(selectedIndex);
									int count = 1;
									if (this.externalPropertyItemsList.Contains(name))
									{
										do
										{
											count = count + 1;
											name = string.Format("{0}({1})", list.get_Name(selectedIndex), count);
										} while (this.externalPropertyItemsList.Contains(name));
									}
									this.externalPropertyItemsList.Add(name, list[selectedIndex], list.get_Keys(selectedIndex), list.get_DisableEntities(selectedIndex), list.get_CategoryType(selectedIndex), list.get_NotOutput(selectedIndex));
									this.settingValueBox.Items.Add(name);
								}
							}
							// New entries may change whether anything is selectable, so button
							// states are refreshed.
							UpdateButtonState();
						}
					}
				}
			}
		}

		private void SaveToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string title = "設定の保存";

			// Stores the shown setup first so the export holds current edits; with currentIndex -1
			// nothing is written.
			int n = this.currentIndex;
			if (n < this.settingValueBox.Items.Count)
				GetDataGridViewItems(n);
			System.Collections.Specialized.StringCollection names = this.externalPropertyItemsList.GetNames();
			using (ValleLia.Forms.ListSelectDialog selectDialog = new ValleLia.Forms.ListSelectDialog(false))
			{
				selectDialog.Text = title;
				selectDialog.SetItem(names, null);
				if (ValleLia.Application.ModalDialog.Show(selectDialog, this) == DialogResult.OK)
				{
					using (SaveFileDialog saveDialog = new SaveFileDialog())
					{
						#region ダイアログの設定
						string keyString = "ExternalPropertySettingsDialog.SaveFolder";
						saveDialog.InitialDirectory = Application.Parameters.GetDirectory(keyString);
						saveDialog.Filter = @"カスタムプロパティ(参照)読み込み方法設定ファイル(*.RebroExternalPropertyImport)|*.RebroExternalPropertyImport";
						saveDialog.RestoreDirectory = true;
						saveDialog.DefaultExt = @"RebroExternalPropertyImport";
						// Default file name ends with today's date as yyMMdd and is then made
						// unique within the start folder.
						saveDialog.FileName = @"カスタムプロパティ(参照)読み込み方法" + " - " + System.DateTime.Today.ToString("yyMMdd");
						saveDialog.FileName = StringConvert.GetUniqueFileName(saveDialog.InitialDirectory, saveDialog.FileName, saveDialog.DefaultExt);
						saveDialog.Title = title;
						#endregion

						if (ValleLia.Application.ModalDialog.Show(saveDialog, this) == DialogResult.OK)
						{
							#region 保存フォルダー設定を記録
							keyString = "ExternalPropertySettingsDialog.SaveFolder";
							ValleLia.Application.Parameters.set_String(keyString, System.IO.Path.GetDirectoryName(saveDialog.FileName));
							#endregion
							ExternalPropertyItemsList saveItemsList = new ExternalPropertyItemsList();
							// 選択しているものの名前とパラメータを足していく
							int[] selectIndexs = selectDialog.GetSelectIndexs();
							for (int i = 0; i < selectIndexs.Length; i++)
							{
								int selectedIndex = selectIndexs[i];
								// Only the chosen setups are exported, in the order of the indexes
								// returned by the selection dialog.
								saveItemsList.Add(this.externalPropertyItemsList.get_Name(selectedIndex), this.externalPropertyItemsList[selectedIndex], this.externalPropertyItemsList.get_Keys(selectedIndex), this.externalPropertyItemsList.get_DisableEntities(selectedIndex), this.externalPropertyItemsList.get_CategoryType(selectedIndex), this.externalPropertyItemsList.get_NotOutput(selectedIndex));
							}
							// A failed save only shows an error; the in-memory list is not
							// changed.
							if (!saveItemsList.Save(saveDialog.FileName))
							{
								ValleLia.Application.MessageBox.ShowError("ファイルの保存に失敗しました。", title);
							}
						}
					}
				}
			}
		}
	}
}
