/*
 * A modal form for editing floors in a grid, one per row, with a marker image, a name, a pitch and
 * a level for each. A row's pitch is the level of the row above minus its own level. SetSetting
 * fills the grid from a FloorHeightSetting. After each edit, SetPosition rebuilds every level
 * outward from the row marked with onImage, and UpdateBaseFloorComboBox mirrors the names and that
 * marker into the combo box. GetSetting reads the rows back, together with a rename map and how
 * far each drawing-used floor moved. Closing with OK runs CheckParameterError, which can keep the
 * form open.
 */
using System;
using System.Windows.Forms;

using IO = System.IO;
using SWF = System.Windows.Forms;
using System.Collections.Generic;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Math;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 階高設定ダイアログ クラス
	/// </summary>
	public class FloorHeightSettingDialog : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		///   基準フロアを指定するコンボボックス
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithHeadline baseFloorComboBox;
		/// <summary>
		///   フロアのラベル
		/// </summary>
		private System.Windows.Forms.Label baseFloorLabel;
		/// <summary>
		///   階高を加えるボタン
		/// </summary>
		private System.Windows.Forms.Button buttonAdd;
		private ValleLia.Forms.Controls.FlatButton flatButtonImport;
		private System.Windows.Forms.ContextMenuStrip settingContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem loadMasterToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveMasterToolStripMenuItem;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.CheckBox checkBoxFloorToMove;
		/// <summary>
		/// Column 0: each row holds either onImage or offImage. The code finds the base row by
		/// reference equality with onImage.
		/// </summary>
		private System.Windows.Forms.DataGridViewImageColumn baseColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn pitchColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn positionColumn;
		/// <summary>
		/// Columns 4 to 6 are hidden bookkeeping filled only by SetSetting. Index 4 holds the
		/// floor's name after any rename mapping, index 5 holds "True" or "False" for use in the
		/// drawing, and index 6 holds the height as loaded, so GetSetting can detect renames and
		/// moves.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		/// <summary>
		///  コンポーネント デザイナ変数
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// 基準フロアの位置を表す画像
		/// </summary>
		System.Drawing.Image onImage;
		/// <summary>
		/// 基準フロアの位置ではないことを表す画像
		/// </summary>
		System.Drawing.Image offImage;
		/// <summary>
		/// 基準となるフロアの名前
		/// </summary>
		string baseFloorName;
		/// <summary>
		/// 全体を移動する高さ
		/// </summary>
		double moveValue = 0;
		/// <summary>
		/// 基準フロアコンボボックスを更新しているかどうか
		/// </summary>
		bool updateBaseFloorComboBox;
		/// <summary>
		/// 計算対象のセル
		/// </summary>
		SWF.DataGridViewCell calculateCell = null;
		/// <summary>
		/// 図面で使用するフロア
		/// </summary>
		private ValleLia.Tools.StringCollection useFloorNames;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FloorHeightSettingDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Images come from the shared SmallImages table by key. Both fields must be set before
			// any grid code runs, since rows are compared against onImage by reference.
			DpiHelper.SetupDefaultFont(this);
			// 画像の初期化
			string imageKey;
			imageKey = "CheckON";
			onImage = SmallImages[imageKey];
			imageKey = "CheckOFF";
			offImage = ValleLia.Application.SmallImages[imageKey];

            // The same parameter key is written in OnFormClosing, so the checkbox state carries
            // over between openings. This must run after InitializeComponent, which creates the
            // checkbox.
            string group = "Cmd.Drawing.FloorHeightSettingDialog.IsMoveFloorToEntity";
            this.IsMoveFloorToEntities = Parameters.GetBoolean(group, false);
        }

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The standard designer dispose pattern: only managed components are released, and
			// only when disposing is true.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FloorHeightSettingDialog));
			DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.baseColumn = new System.Windows.Forms.DataGridViewImageColumn();
			this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.pitchColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.positionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.deleteButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.baseFloorComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.baseFloorLabel = new System.Windows.Forms.Label();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.flatButtonImport = new ValleLia.Forms.Controls.FlatButton();
			this.settingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.loadMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.checkBoxFloorToMove = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.settingContextMenuStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.baseColumn,
            this.nameColumn,
            this.pitchColumn,
            this.positionColumn,
            this.Column1,
            this.Column2,
            this.Column3});
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
			this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellClick);
			this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
			this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseClick);
			this.dataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
			this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridView_KeyDown);
			// 
			// baseColumn
			// 
			this.baseColumn.Frozen = true;
			resources.ApplyResources(this.baseColumn, "baseColumn");
			this.baseColumn.Name = "baseColumn";
			this.baseColumn.ReadOnly = true;
			// 
			// nameColumn
			// 
			this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.nameColumn.Frozen = true;
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// pitchColumn
			// 
			this.pitchColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.pitchColumn.Frozen = true;
			resources.ApplyResources(this.pitchColumn, "pitchColumn");
			this.pitchColumn.Name = "pitchColumn";
			this.pitchColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// positionColumn
			// 
			this.positionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.GrayText;
			this.positionColumn.DefaultCellStyle = dataGridViewCellStyle;
			resources.ApplyResources(this.positionColumn, "positionColumn");
			this.positionColumn.Name = "positionColumn";
			this.positionColumn.ReadOnly = true;
			this.positionColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// baseFloorComboBox
			// 
			resources.ApplyResources(this.baseFloorComboBox, "baseFloorComboBox");
			this.baseFloorComboBox.MaxLength = 32766;
			this.baseFloorComboBox.Name = "baseFloorComboBox";
			this.baseFloorComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.baseFloorComboBox.SelectedIndexChanged += new System.EventHandler(this.BaseFloorComboBox_SelectedIndexChanged);
			// 
			// baseFloorLabel
			// 
			resources.ApplyResources(this.baseFloorLabel, "baseFloorLabel");
			this.baseFloorLabel.Name = "baseFloorLabel";
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// flatButtonImport
			// 
			resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
			this.flatButtonImport.DropDownButton = true;
			this.flatButtonImport.FlatStyle = false;
			this.flatButtonImport.Name = "flatButtonImport";
			this.flatButtonImport.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
			this.flatButtonImport.ButtonClick += new System.EventHandler(this.FlatButtonImport_ButtonClick);
			// 
			// settingContextMenuStrip
			// 
			this.settingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.toolStripSeparator2,
            this.loadMasterToolStripMenuItem,
            this.saveMasterToolStripMenuItem});
			this.settingContextMenuStrip.Name = "settingContextMenuStrip";
			resources.ApplyResources(this.settingContextMenuStrip, "settingContextMenuStrip");
			// 
			// loadToolStripMenuItem
			// 
			this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
			resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
			this.loadToolStripMenuItem.Click += new System.EventHandler(this.LoadToolStripMenuItem_Click);
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// loadMasterToolStripMenuItem
			// 
			this.loadMasterToolStripMenuItem.Name = "loadMasterToolStripMenuItem";
			resources.ApplyResources(this.loadMasterToolStripMenuItem, "loadMasterToolStripMenuItem");
			this.loadMasterToolStripMenuItem.Click += new System.EventHandler(this.LoadMasterToolStripMenuItem_Click);
			// 
			// saveMasterToolStripMenuItem
			// 
			this.saveMasterToolStripMenuItem.Name = "saveMasterToolStripMenuItem";
			resources.ApplyResources(this.saveMasterToolStripMenuItem, "saveMasterToolStripMenuItem");
			this.saveMasterToolStripMenuItem.Click += new System.EventHandler(this.SaveMasterToolStripMenuItem_Click);
			// 
			// pictureBox3
			// 
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// checkBoxFloorToMove
			// 
			resources.ApplyResources(this.checkBoxFloorToMove, "checkBoxFloorToMove");
			this.checkBoxFloorToMove.Name = "checkBoxFloorToMove";
			this.checkBoxFloorToMove.UseVisualStyleBackColor = true;
			// 
			// FloorHeightSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.checkBoxFloorToMove);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.flatButtonImport);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.baseFloorLabel);
			this.Controls.Add(this.baseFloorComboBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.dataGridView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FloorHeightSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.settingContextMenuStrip.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// 全体を移動する高さ
		/// </summary>
		public double MoveValue
		{
			// Stays 0 unless CheckParameterError stored a shift the user accepted in
			// FloorHeightSettingChangeDialog.
			get
			{
				return this.moveValue;
			}
		}
        
        /// <summary>
        /// フロア下線を移動する
        /// </summary>
        public bool IsMoveFloorToEntities
        {
			get
			{
				// Reads straight from the checkbox, so the value is whatever the user left checked
				// at that moment.
				bool isChecked = this.checkBoxFloorToMove.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}

			set
			{
				this.checkBoxFloorToMove.Checked = value;
				GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// 階高設定を設定する
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="useFloorNames"></param>
        /// <param name="editFloorNames"></param>
        public void SetSetting(ValleLia.Tools.FloorHeightSetting setting, StringCollection useFloorNames, Dictionary<string, string> editFloorNames)
		{
			// Remembered so CheckParameterError can tell whether the user picked a different base
			// floor.
			baseFloorName = setting.CurrentFloorName;

			dataGridView.Rows.Clear();

			bool baseFloorFound = false;
			foreach (ValleLia.Tools.FloorHeightSetting.FloorData floorData in setting)
			{
				var floorName = floorData.Name;
				if (null != editFloorNames && editFloorNames.ContainsKey(floorName))
					floorName = editFloorNames[floorName];

				// Only the first floor whose name equals the current floor name gets onImage, so
				// at most one row is marked as base.
				if (floorData.Name == baseFloorName && false == baseFloorFound)
				{
					// Each floor is inserted at index 0, so the grid shows the setting's floors in
					// reverse order. Column 4 gets the renamed name when editFloorNames maps one,
					// and columns 5 and 6 carry the used flag and the original height.
					dataGridView.Rows.Insert(0, onImage, floorData.Name, string.Empty, floorData.Height.ToString(), floorName, useFloorNames.Contains(floorData.Name).ToString(), floorData.Height.ToString());
					baseFloorFound = true;
				}
				else
					dataGridView.Rows.Insert(0, offImage, floorData.Name, string.Empty, floorData.Height.ToString(), floorName, useFloorNames.Contains(floorData.Name).ToString(), floorData.Height.ToString());
			}
			// Forces offImage onto the last row, the same marker DataGridView_RowsAdded gives to
			// appended rows.
			dataGridView.Rows[dataGridView.Rows.Count - 1].Cells[0].Value = offImage;
			dataGridView.CurrentCell = dataGridView.Rows[0].Cells[1];

			// Pitches are derived from the loaded levels first. The button and combo box states
			// then follow from the filled grid.
			SetPitch();
			SetEnableUpDownButton();
			UpdateBaseFloorComboBox();

			// Kept for the load menu handlers, which pass it to FloorHeightSettingLoadDialog and
			// back into SetSetting.
			this.useFloorNames = useFloorNames;
		}

		/// <summary>
		/// 階高設定を設定する
		/// </summary>
		/// <param name="setting">階高設定</param>
		/// <param name="useFloorNames">図面で使用しているフロアの名称コレクション</param>
		public void SetSetting(ValleLia.Tools.FloorHeightSetting setting, StringCollection useFloorNames)
		{
			this.SetSetting(setting, useFloorNames, null);
		}

		/// <summary>
		/// 階高設定を取得する
		/// </summary>
		/// <param name="setting"></param>
		/// <param name="editFloorNames"></param>
		/// <param name="moveFloors"></param>
		public void GetSetting(ValleLia.Tools.FloorHeightSetting setting, Dictionary<string, string> editFloorNames, Dictionary<string, double> moveFloors)
		{
			for (int rows = 0; rows < dataGridView.Rows.Count; rows++)
			{
				// 新しい行はスキップ
				if (dataGridView.Rows[rows].IsNewRow == true)
				{
					continue;
				}
				// A row counts as a floor when either its pitch or its name is non-blank. It is
				// only written out if it also has a level in column 3.
				if (((dataGridView.Rows[rows].Cells[2].Value != null && String.IsNullOrEmpty(dataGridView.Rows[rows].Cells[2].Value.ToString().Trim()) == false) ||
					(dataGridView.Rows[rows].Cells[1].Value != null && String.IsNullOrEmpty(dataGridView.Rows[rows].Cells[1].Value.ToString().Trim()) == false)))
				{
					string strWork = null;
					if (dataGridView.Rows[rows].Cells[3].Value != null)
					{
						strWork = dataGridView.Rows[rows].Cells[3].Value.ToString().Trim();
					}
					if (!string.IsNullOrEmpty(strWork))
					{
						double nowValue = StringConvert.ToDouble(strWork);

						String name;
						if (dataGridView.Rows[rows].Cells[1].Value != null)
						{
							name = dataGridView.Rows[rows].Cells[1].Value.ToString();
						}
						else
						{
							name = String.Empty;
						}
						// The level written is the displayed position, which SetPosition measures
						// relative to the base floor.
						setting.AddFloor(name, nowValue, true);

						string originFloorName;
						if (dataGridView.Rows[rows].Cells[4].Value != null)
						{
							originFloorName = dataGridView.Rows[rows].Cells[4].Value.ToString();
						}
						else
						{
							originFloorName = String.Empty;
						}
						// Column 4 holds the name the row was loaded with. A differing current
						// name records a rename from the old name to the new one, and rows added
						// in the dialog have no column 4 value, so they never produce renames.
						if (name != originFloorName && false == string.IsNullOrEmpty(originFloorName))
						{
							editFloorNames[originFloorName] = name;
						}
						if (dataGridView.Rows[rows].Cells[5].Value != null)
						{
							// Only floors flagged as used in the drawing report movement. This
							// compares against bool.ToString(), the same form SetSetting wrote.
							if (dataGridView.Rows[rows].Cells[5].Value.ToString() == true.ToString())
							{
								if (dataGridView.Rows[rows].Cells[6].Value != null)
								{
									strWork = dataGridView.Rows[rows].Cells[6].Value.ToString().Trim();
								}
								if (!string.IsNullOrEmpty(strWork))
								{
									double orgValue = StringConvert.ToDouble(strWork);

									// The floor's own change excluding the whole-plan shift. For
									// example, loaded at 3500, now at 4000, with this.moveValue
									// 500, the result is 0, so nothing is added. Dictionary.Add
									// throws on a repeated name, and CheckParameterError rejects
									// duplicate names before an OK close goes through.
									double moveValue = nowValue - orgValue - this.moveValue;
									if (!Calc.IsNearZero(moveValue))
										moveFloors.Add(name, moveValue);
								}
							}
						}
					}
				}
			}
			// The combo box text becomes the temporary current floor, whether or not the rows loop
			// found anything.
			setting.TemporaryCurrentFloorName = this.baseFloorComboBox.Text;
		}

		/// <summary>
		/// 階高設定を取得する
		/// </summary>
		/// <param name="setting">階高設定</param>
		/// <param name="editFloorNames"></param>
		public void GetSetting(ValleLia.Tools.FloorHeightSetting setting, Dictionary<string, string> editFloorNames)
		{
			// Movement data is collected into a throwaway dictionary here. Callers of this
			// overload only want the floors and renames.
			Dictionary<string, double> moveFloors = new Dictionary<string, double>();
			this.GetSetting(setting, editFloorNames, moveFloors);
		}

		/// <summary>
		/// 上下移動ボタンの使用可能状態を設定する
		/// </summary>
		protected void SetEnableUpDownButton()
		{
			// -1 means no usable row is selected, which disables all three buttons.
			int index = -1;

			if (dataGridView.SelectedCells.Count > 0)
			{
				index = dataGridView.SelectedCells[0].RowIndex;

				if (dataGridView.Rows[index].IsNewRow == true)
				{
					index = -1;
				}
			}

			upButton.Enabled = (index > 0);
			// Count - 2 is the last row before the final one. For example, with three floors plus
			// the trailing row, Count is 4, so down is enabled only for rows 0 and 1.
			downButton.Enabled = ((index >= 0) && (index < dataGridView.Rows.Count - 2));
			deleteButton.Enabled = ((index >= 0) && (dataGridView.RowCount > 1));
		}

		/// <summary>
		/// 階高を計算して表示する
		/// </summary>
		protected void SetPitch()
		{
			// Works top-down: each row's pitch is the previous level minus its own level. For
			// example, levels 7000, 3500, 0 give pitches "", 3500, 3500. Rows with a blank level
			// are skipped and do not update pastValue.
			double pastValue = 0, nowValue;
			string strWork = null;

			for (int rows = 0; rows < dataGridView.Rows.Count; rows++)
			{
				// 新しい行はスキップ
				if (dataGridView.Rows[rows].IsNewRow == false)
				{
					strWork = null;
					if (dataGridView.Rows[rows].Cells[3].Value != null)
					{
						strWork = dataGridView.Rows[rows].Cells[3].Value.ToString().Trim();
					}
					if (!string.IsNullOrEmpty(strWork))
					{
						nowValue = StringConvert.ToDouble(strWork);
						if (rows != 0)
						{
							double pitch = pastValue - nowValue;
							dataGridView.Rows[rows].Cells[2].Value = pitch.ToString();
						}
						else
						{
							dataGridView.Rows[0].Cells[2].Value = String.Empty;
						}
						pastValue = nowValue;
					}

				}
			}
		}

		/// <summary>
		/// 基準フロア位置から階高を計算して表示する
		/// </summary>
		protected void SetPosition()
		{
			const string dummy = "";
			string strWork = null;

			// Without a base row, levels are left untouched.
			int basePositionIndex = this.GetBasePositionIndex();
			if (basePositionIndex >= 0)
			{
				dataGridView.Rows[basePositionIndex].Cells[3].Value = 0.0.ToString();

				string pitchText = String.Empty;
				if (dataGridView.Rows[basePositionIndex].Cells[2].Value != null)
				{
					pitchText = dataGridView.Rows[basePositionIndex].Cells[2].Value.ToString().Trim();
				}
				// Walking upward, the row just above the base sits one base-row pitch higher. Each
				// further row adds its own pitch. For example, with a base pitch of 3500 and the
				// row above having pitch 4000, the levels are 3500 and then 7500.
				double nowValue = StringConvert.ToDouble(pitchText) + 0;
				for (int rows = basePositionIndex - 1; rows >= 0; rows--)
				{
					// 新しい行はスキップ
					if (dataGridView.Rows[rows].IsNewRow == false)
					{
						if (((dataGridView.Rows[rows].Cells[2].Value != null && String.IsNullOrEmpty(dataGridView.Rows[rows].Cells[2].Value.ToString()) == false) ||
							(dataGridView.Rows[rows].Cells[1].Value != null && String.IsNullOrEmpty(dataGridView.Rows[rows].Cells[1].Value.ToString()) == false)))
						{
							dataGridView.Rows[rows].Cells[3].Value = nowValue.ToString();
							strWork = String.Empty;
							if (dataGridView.Rows[rows].Cells[2].Value != null)
							{
								strWork = dataGridView.Rows[rows].Cells[2].Value.ToString().Trim();
							}
							nowValue = StringConvert.ToDouble(strWork) + nowValue;
						}
						else
						{
							// Rows with neither name nor pitch are placeholders and get a blank
							// level instead of a number.
							dataGridView.Rows[rows].Cells[3].Value = dummy;
						}
					}
				}

				nowValue = 0;
				// Walking downward, each row sits its own pitch below the previous one. For
				// example, pitches 3000 and 2800 below the base give levels -3000 and -5800.
				for (int rows = basePositionIndex + 1; rows < dataGridView.Rows.Count; rows++)
				{
					// 新しい行はスキップ
					if (dataGridView.Rows[rows].IsNewRow == false)
					{
						if (((dataGridView.Rows[rows].Cells[2].Value != null && String.IsNullOrEmpty(dataGridView.Rows[rows].Cells[2].Value.ToString()) == false) ||
							(dataGridView.Rows[rows].Cells[1].Value != null && String.IsNullOrEmpty(dataGridView.Rows[rows].Cells[1].Value.ToString()) == false)))
						{
							strWork = String.Empty;
							if (dataGridView.Rows[rows].Cells[2].Value != null)
							{
								strWork = dataGridView.Rows[rows].Cells[2].Value.ToString().Trim();
							}
							nowValue = nowValue - StringConvert.ToDouble(strWork);
							dataGridView.Rows[rows].Cells[3].Value = nowValue.ToString();
						}
						else
						{
							dataGridView.Rows[rows].Cells[3].Value = dummy;
						}
					}
				}
			}
		}

		/// <summary>
		/// 基準フロアコンボボックスを更新する
		/// </summary>
		protected void UpdateBaseFloorComboBox()
		{
			// Raise the flag before Items.Clear and the SelectedIndex assignments so the change
			// handler does not move the marker while the list is half built.
			this.updateBaseFloorComboBox = true;
			this.baseFloorComboBox.Items.Clear();
			for (int rows = 0; rows < dataGridView.Rows.Count; rows++)
			{
				// 新しい行はスキップ
				if (dataGridView.Rows[rows].IsNewRow == false)
				{
					if (dataGridView.Rows[rows].Cells[1].Value != null)
					{
						// Rows with a null name are left out of the list.
						baseFloorComboBox.Items.Add(dataGridView.Rows[rows].Cells[1].Value.ToString());
						if (dataGridView.Rows[rows].Cells[0].Value == onImage)
						{
							int index = this.baseFloorComboBox.Items.Count - 1;
							this.baseFloorComboBox.SelectedIndex = index;
						}
					}
				}
			}
			this.updateBaseFloorComboBox = false;

			// The flag is already cleared at this point, so selecting the first item here is not
			// suppressed in BaseFloorComboBox_SelectedIndexChanged.
			if (this.baseFloorComboBox.SelectedIndex == -1 && this.baseFloorComboBox.Items.Count > 0)
			{
				this.baseFloorComboBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// 基準フロアを設定している位置を取得する
		/// </summary>
		/// <returns>基準フロアを設定している位置</returns>
		protected int GetBasePositionIndex()
		{
			for (int rows = 0; rows < dataGridView.Rows.Count; rows++)
			{
				// 新しい行はスキップ
				if (dataGridView.Rows[rows].IsNewRow == false)
				{
					if (dataGridView.Rows[rows].Cells[0].Value == onImage)
					{
						return rows;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// 行を削除する
		/// </summary>
		protected void Remove()
		{
			// Removal acts on the row of the first selected cell. The trailing new row and a grid
			// with fewer than two rows are left alone.
			if (dataGridView.SelectedCells.Count > 0)
			{
				int nowIndex = dataGridView.SelectedCells[0].RowIndex;

				if (dataGridView.Rows[nowIndex].IsNewRow == true)
				{
					return;
				}

				if (dataGridView.Rows.Count < 2)
				{
					return;
				}

				// When the base row is deleted, the marker passes to the next real row below, or
				// else to the row above, so a base floor still exists after removal.
				if (dataGridView.Rows[nowIndex].Cells[0].Value == onImage)
				{
					int nextIndex = nowIndex + 1;
					if (nextIndex < dataGridView.Rows.Count && dataGridView.Rows[nextIndex].IsNewRow == false)
						dataGridView.Rows[nextIndex].Cells[0].Value = onImage;
					else if (nowIndex > 0)
					{
						int beforeIndex = nowIndex - 1;
						if (dataGridView.Rows[beforeIndex].IsNewRow == false)
							dataGridView.Rows[beforeIndex].Cells[0].Value = onImage;
                    }
				}
				dataGridView.Rows.RemoveAt(nowIndex);
				// 削除した時も最初の行は初期化
				if ((nowIndex == 0) && (dataGridView.Rows[0].IsNewRow == false))
				{
					dataGridView.Rows[0].Cells[2].Value = String.Empty;
				}

				SetPosition();
				UpdateBaseFloorComboBox();
				// Called directly with null arguments to sync the grid marker with whatever the
				// combo box now selects.
				BaseFloorComboBox_SelectedIndexChanged(null, null);
			}
		}

		/// <summary>
		/// 階高名編集後（値入力および上下ボタンの操作完了後に呼ばれる）の処理
		/// </summary>
		protected void CellEndEdit(int rowIndex, int columnIndex)
		{
			// 新しい行はスキップ
			if (dataGridView.Rows[rowIndex].IsNewRow == true)
			{
				return;
			}

			// Column 2 is the pitch. A pitch typed on the top row needs a floor above it, so a
			// blank row with offImage and an empty name is pushed in at index 0, and the edited
			// row moves to index 1.
			if (columnIndex == 2)
			{
				if (rowIndex == 0)
				{
					string str = string.Empty;
					if (this.dataGridView.Rows[0].Cells[2].Value != null)
					{
						str = this.dataGridView.Rows[0].Cells[2].Value.ToString().Trim();
					}
					StringConvert.ToDouble(str);
					if (this.dataGridView.Rows[0].Cells[3].Value != null)
					{
						this.dataGridView.Rows.Insert(0, 1);
						this.dataGridView.Rows[0].Cells[0].Value = offImage;
						string str2 = "";
						this.dataGridView.Rows[0].Cells[1].Value = str2;
					}
					else
					{
						this.dataGridView.Rows.Insert(0, 1);
						this.dataGridView.Rows[0].Cells[0].Value = offImage;
						string str3 = "";
						this.dataGridView.Rows[0].Cells[1].Value = str3;
					}
					if (this.dataGridView.Rows[1].Cells[1].Value == null)
					{
						string str4 = "";
						this.dataGridView.Rows[1].Cells[1].Value = str4;
					}
					// When no row carries the base marker yet, the row just given a pitch becomes
					// the base.
					if (this.GetBasePositionIndex() < 0)
					{
						this.dataGridView.Rows[1].Cells[0].Value = onImage;
					}
					if (this.dataGridView.Rows.Count > 3)
					{
						this.dataGridView.Rows[0].Cells[2].Selected = true;
					}
					else if (this.dataGridView.Rows.Count == 3)
					{
						this.dataGridView.Rows[2].Cells[2].Selected = true;
					}
				}
				else
				{
					// Null names become empty strings so later ToString calls on column 1 are
					// safe, and a missing marker becomes offImage.
					if (this.dataGridView.Rows[rowIndex].Cells[1].Value == null)
					{
						string str5 = "";
						this.dataGridView.Rows[rowIndex].Cells[1].Value = str5;
					}
					if (this.dataGridView.Rows[rowIndex].Cells[0].Value == null)
					{
						this.dataGridView.Rows[rowIndex].Cells[0].Value = offImage;
					}
					if (this.GetBasePositionIndex() < 0)
					{
						this.dataGridView.Rows[rowIndex].Cells[0].Value = onImage;
					}
				}
				this.SetPosition();
			}
			else if (columnIndex == 1)
			{
				// A cleared name is refilled from the combo item at the same index. The combo box
				// still holds the names from before this edit.
				if ((this.dataGridView.Rows[rowIndex].Cells[1].Value == null) && (rowIndex < this.baseFloorComboBox.Items.Count))
				{
					this.dataGridView.Rows[rowIndex].Cells[1].Value = this.baseFloorComboBox.Items[rowIndex];
				}
				this.SetPosition();
			}
			// Every path through this method ends by recomputing button states and rebuilding the
			// combo box from the grid.
			this.SetEnableUpDownButton();
			this.UpdateBaseFloorComboBox();
		}

		/// <summary>
		/// 階高名編集後（値入力および上下ボタンの操作完了後に呼ばれる）の処理
		/// </summary>
		protected void CellEndEdit(SWF.DataGridViewCellEventArgs e)
		{
			this.CellEndEdit(e.RowIndex, e.ColumnIndex);
		}

		/// <summary>
		/// 階高を計算してセルに入力する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
		{
			// Empty　あるいはnulはなにもしない
			if (String.IsNullOrEmpty(e.Value) == true)
			{
				return;
			}
			// A calculator result for the trailing new row first inserts a real row at that index.
			// The new row then shifts down one place, so calculateCell.RowIndex - 1 is the
			// inserted row that receives the value.
			if (dataGridView.Rows[this.calculateCell.RowIndex].IsNewRow == true)
			{
				dataGridView.Rows.Insert(this.calculateCell.RowIndex, new object[] {String.Empty,
					"",
					String.Empty,
					String.Empty});
				dataGridView.Rows[this.calculateCell.RowIndex - 1].Cells[this.calculateCell.ColumnIndex].Value = e.Value;
				this.CellEndEdit(this.calculateCell.RowIndex - 1, this.calculateCell.ColumnIndex);
				return;
			}
			else
			{
				// For an existing row, the value is written in place and then handled as if the
				// user had typed it.
				dataGridView.Rows[this.calculateCell.RowIndex].Cells[this.calculateCell.ColumnIndex].Value = e.Value;
			}
			this.CellEndEdit(this.calculateCell.RowIndex, this.calculateCell.ColumnIndex);
		}

		/// <summary>
		/// パラメータエラーがあるか判断する
		/// </summary>
		/// <returns>エラーがあるかどうか</returns>
		bool CheckParameterError()
		{
			double nowValue;
			int rows;
			// Starts at the row count so the first qualifying row index is always smaller and is
			// stored in min.
			double min = dataGridView.Rows.Count;
			bool hasError = false;
			bool hasInfo = false;	// 階高０の確認を一度出したかどうか
			System.Collections.Specialized.StringCollection names = new System.Collections.Specialized.StringCollection();
			for (rows = 0; rows < dataGridView.Rows.Count; rows++)
			{
				// 新しい行はスキップ
				if (dataGridView.Rows[rows].IsNewRow == false)
				{
					// 階高、もしくはフロア名が空でない行を対象とする
					if (((dataGridView.Rows[rows].Cells[2].Value != null && String.IsNullOrEmpty(dataGridView.Rows[rows].Cells[2].Value.ToString().Trim()) == false) ||
						(dataGridView.Rows[rows].Cells[1].Value != null && String.IsNullOrEmpty(dataGridView.Rows[rows].Cells[1].Value.ToString().Trim()) == false)))
					{
						// 最初の空じゃない値
						if (min > rows)
						{
							min = rows;
						}

						string floorName = null;
						if (dataGridView.Rows[rows].Cells[1].Value != null)
						{
							floorName = dataGridView.Rows[rows].Cells[1].Value.ToString();
						}
						// Checks run top to bottom, and each error stops the scan at its first
						// failure, leaving hasError true.
						if (String.IsNullOrEmpty(floorName)==true)
						{
							MessageBox.ShowError("階床名が設定されていない行があります。", this.Text);
							hasError = true;
							break;
						}



						if (names.Contains(floorName) == true)
						{
							MessageBox.ShowError("同じ階床名が複数設定されています。同じ階床名は使用できません。", this.Text);
							hasError = true;
							break;
						}
						// For the first real floor below an empty top row, a pitch would describe
						// a gap to an unnamed floor, so it is rejected.
						if ((rows > 0) && (rows == min))
						{
							string baseFloorName = null;
							if (dataGridView.Rows[0].Cells[1].Value != null)
							{
								baseFloorName = dataGridView.Rows[0].Cells[1].Value.ToString();
							}
							string nextHeight = null;
							if (dataGridView.Rows[rows].Cells[2].Value != null)
							{
								nextHeight = dataGridView.Rows[rows].Cells[2].Value.ToString().Trim();
							}
							if (String.IsNullOrEmpty(baseFloorName) && !string.IsNullOrEmpty(nextHeight))
							{
								MessageBox.ShowError(string.Format("{0}の上階の階床名が設定されていません。階床名を入力するか、{0}の階高を空にしてください。", floorName), this.Text);
								hasError = true;
								break;
							}
						}
						// The top row's pitch is not validated because no row lies above it.
						if (rows != 0)
						{
							string height = null;
							if (dataGridView.Rows[rows].Cells[2].Value != null)
							{
								height = dataGridView.Rows[rows].Cells[2].Value.ToString().Trim();
							}
							nowValue = StringConvert.ToDouble(height);
							if (nowValue < 0)
							{
								MessageBox.ShowError("階高に０未満の値は設定できません。", this.Text);
								hasError = true;
								break;
							}
							// A zero pitch asks once per check. Answering No counts as an error so
							// the dialog stays open.
							if (nowValue == 0 && hasInfo == false)
							{
								const string message = "階高に０の値が設定されています。保存しますか？";
								if (SWF.DialogResult.Yes != MessageBox.ShowWarningYesNo(message, this.Text))
								{
									hasError = true;
									break;
								}
								hasInfo = true;
							}
						}
						names.Add(floorName);
					}
				}
			}

			if (hasError == false)
			{
				if (names.Count == 0)
				{
					MessageBox.ShowError("階床が設定されていません。", this.Text);
					hasError = true;
				}
				else if (this.baseFloorName != this.baseFloorComboBox.Text)
				{
					ValleLia.Tools.FloorHeightSetting setting = new ValleLia.Tools.FloorHeightSetting();
					Dictionary<string, string> editFloorNames = new Dictionary<string, string>();
					GetSetting(setting, editFloorNames);

					double moveValue = 0;
					if (setting.GetFloorLevel(this.baseFloorName, ref moveValue) >= 0 && moveValue != 0)
					{
						FloorHeightSettingChangeDialog dialog = new FloorHeightSettingChangeDialog();
						if (ModalDialog.Show(dialog, this) == SWF.DialogResult.OK)
						{
							if (dialog.MoveData)
							{
								this.moveValue = moveValue;
							}
						}
						else
						{
							// Dismissing the change dialog without OK blocks the close, and
							// this.moveValue stays unchanged.
							hasError = true;
						}
					}
				}
			}
			return hasError;
		}

		/// <summary>
		/// 選択した行を削除できるかチェックする
		/// </summary>
		/// <returns></returns>
		bool CheckRemoveFloor()
		{
			if (dataGridView.SelectedCells.Count <= 0)
			{
				return false;
			}
			int nowIndex = dataGridView.SelectedCells[0].RowIndex;
			if (dataGridView.Rows[nowIndex].IsNewRow == true || nowIndex == -1)
			{
				return false;
			}

			// A floor flagged "True" in column 5 is used in the drawing and cannot be deleted. The
			// column 5 check only happens while the delete button is enabled.
			if (deleteButton.Enabled == true && null != dataGridView.Rows[nowIndex].Cells[5].Value)
			{
				if (dataGridView.Rows[nowIndex].Cells.Count > 5)
				{
                  if ("True" == (string)dataGridView.Rows[nowIndex].Cells[5].Value)
                  {
					
                     MessageBox.ShowError("基準フロアで使用されているため、削除できません。\n・要素の基準フロア\n・サイズ記入文字の基準フロア\n・外部参照の設定の基準フロア", this.Text);
					    return false;
				   }
				}
			}
			return true;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// キャンセル時は無条件で閉じる。OKの場合は問題あるならダイアログを閉じない
			base.OnFormClosing(e);
			// Only an OK close is validated. Setting e.Cancel keeps the form open with the user's
			// edits intact.
			if (this.DialogResult == SWF.DialogResult.OK)
			{
				e.Cancel = this.CheckParameterError();
            }
            // チェック状態をパラメータに保存
            string group = "Cmd.Drawing.FloorHeightSettingDialog.IsMoveFloorToEntity";
            // The checkbox state is saved even when validation cancelled the close.
            Parameters.set_Boolean(group, this.IsMoveFloorToEntities);
        }

		// 階高削除ボタン
		private void DeleteButton_Click(object sender, System.EventArgs e)
		{
			// Both the delete button and the Delete key go through CheckRemoveFloor before Remove.
			if (this.CheckRemoveFloor())
			{
				Remove();
			}
		}

		// 行のセルをクリックした
		private void DataGridView_CellClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// 基準階を指定するセルをクリックしたとき
			if (e.ColumnIndex == 0 && e.RowIndex >= 0)
			{
				// A click on column 0 of a real row moves the base marker there, then rebuilds
				// levels and the combo box. Clicking the current base does nothing.
				if (e.RowIndex < dataGridView.Rows.Count)
				{
					int oldIndex = this.GetBasePositionIndex();
					if (e.RowIndex != oldIndex && dataGridView.Rows[e.RowIndex].IsNewRow == false)
					{
						if (oldIndex >= 0)
							dataGridView.Rows[oldIndex].Cells[0].Value = offImage;
						dataGridView.Rows[e.RowIndex].Cells[0].Value = onImage;

						SetPosition();
						UpdateBaseFloorComboBox();
					}
				}
			}
		}

		// セルの値が変わった
		private void DataGridView_CellEndEdit(object sender, SWF.DataGridViewCellEventArgs e)
		{
			object[] args = new object[] { e };
			// BeginInvoke queues the work on the message loop, so CellEndEdit runs after the grid
			// has finished ending the edit. CellEndEdit may insert rows and change the selection.
			this.BeginInvoke(new InvokeCellEndEdit(this.CellEndEdit), args);
		}

		/// <summary>
		/// セルのマウスクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGridView_CellMouseClick(object sender, SWF.DataGridViewCellMouseEventArgs e)
		{
			// A right-click on a pitch cell opens CalculateDialog as a drop-down under the cell.
			// Its result comes back through CalculateDialog_Selected, using calculateCell.
			if (e.ColumnIndex == 2 && e.RowIndex >= 0 && e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				System.Drawing.Rectangle bounds = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
				bounds = this.dataGridView.RectangleToScreen(bounds);

				calculateCell = this.dataGridView[e.ColumnIndex, e.RowIndex];
				CalculateDialog dialog = new CalculateDialog();
				dialog.Value = calculateCell.Value as string;
				System.Drawing.Size size = dialog.Size;
				System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(bounds, size);
				dialog.Bounds = dropDownBounds;
				dialog.Selected += new SelectedValueEventHandler(CalculateDialog_Selected);
				dialog.Show(dataGridView);
			}
		}

		// 行を削除をする
		private void DataGridView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				if (this.CheckRemoveFloor())
				{
					this.Remove();
				}
			}
		}

		// 選択が移動した
		private void DataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			SetEnableUpDownButton();
		}

		// 行が追加された
		private void DataGridView_RowsAdded(object sender, System.Windows.Forms.DataGridViewRowsAddedEventArgs e)
		{
			// Every appended row gets offImage so the marker column never shows an empty image for
			// it.
			this.dataGridView.Rows[this.dataGridView.Rows.Count - 1].Cells[0].Value = this.offImage;
		}

		// 基準フロアの選択が変わった
		private void BaseFloorComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The combo index is used directly as a grid row index, and the same steps as a
			// marker-cell click follow.
			if (updateBaseFloorComboBox == false)
			{
				int newIndex = this.baseFloorComboBox.SelectedIndex;
				int oldIndex = this.GetBasePositionIndex();
				if (newIndex != oldIndex && dataGridView.Rows[newIndex].IsNewRow == false)
				{
					if (oldIndex >= 0)
						dataGridView.Rows[oldIndex].Cells[0].Value = offImage;
					dataGridView.Rows[newIndex].Cells[0].Value = onImage;
					SetPosition();
					UpdateBaseFloorComboBox();
				}
			}
		}

		// 階高を加えるボタン
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// Inserts a blank row above the selected row and puts the selection on its name cell
			// for typing.
			if (this.dataGridView.SelectedCells.Count <= 0)
			{
				return;
			}
			int rowIndex = this.dataGridView.SelectedCells[0].RowIndex;
			if (rowIndex >= 0)
			{
				this.dataGridView.Rows.Insert(rowIndex, new object[] {
					String.Empty,
					"",
					String.Empty,
					String.Empty});
				this.dataGridView.ClearSelection();
				this.dataGridView[1, rowIndex].Selected = true;

				this.dataGridView.Focus();
			}

			SetPosition();
			SetEnableUpDownButton();

		}

		/// <summary>
		/// 行が移動した後の階高を調整する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			// 行が移動したら後ろの行から2つずつピッチの値を交換する
			int index = this.dataGridView.Rows.Count - 2;
			if (index > 0)
			{
				for (int rows = index - 1; rows >= 0; --rows)
				{
					string src = "";
					string target = "";
					if (this.dataGridView.Rows[index].Cells[2].Value != null)
						src = this.dataGridView.Rows[index].Cells[2].Value.ToString().Trim();
					if (this.dataGridView.Rows[rows].Cells[2].Value != null)
						target = this.dataGridView.Rows[rows].Cells[2].Value.ToString().Trim();
					if (String.IsNullOrEmpty(src))
					{
						this.dataGridView.Rows[index].Cells[2].Value = target;
						this.dataGridView.Rows[rows].Cells[2].Value = src;
					}
					index--;
				}
			}
			this.SetPosition();
			this.UpdateBaseFloorComboBox();
		}

		private void FlatButtonImport_ButtonClick(object sender, EventArgs e)
		{
			// The load and save menu drops down just below the button.
			this.settingContextMenuStrip.Show(this.flatButtonImport, 0, this.flatButtonImport.Height);
		}

		private void LoadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = Parameters.GetDirectory("FloorHeightSettingDialog.SaveFolder");
			dialog.Filter = "フロアファイル(*.RebroFloor)|*.RebroFloor";
			dialog.RestoreDirectory = true;
			dialog.Multiselect = false;
			dialog.Title = "フロア情報の読み込み";
			// The chosen folder is remembered under the same key the save handler uses.
			if (ModalDialog.Show(dialog) == DialogResult.OK)
			{
				// ディレクトリを保存
				Parameters.set_String("FloorHeightSettingDialog.SaveFolder", IO.Path.GetDirectoryName(dialog.FileName));
                var setting = new ValleLia.Tools.FloorHeightSetting();
				if (setting.Load(dialog.FileName))
				{
					ValleLia.Tools.FloorHeightSetting oldSetting = new ValleLia.Tools.FloorHeightSetting();
					Dictionary<string, string> oldEditFloorNames = new Dictionary<string, string>();
					// The current grid contents are read out so FloorHeightSettingLoadDialog can
					// compare them with the file. Its result, together with its rename map, then
					// replaces the grid.
					this.GetSetting(oldSetting, oldEditFloorNames);
					FloorHeightSettingLoadDialog loadDialog = new FloorHeightSettingLoadDialog(oldSetting, setting, this.useFloorNames, false);
					if (ModalDialog.Show(loadDialog, "FloorHeightSettingDialog.FloorHeightSettingLoadDialog.FormSize") != DialogResult.OK)
					{
						return;
					}
					Dictionary<string, string> editFloorNames = new Dictionary<string, string>();
					ValleLia.Tools.FloorHeightSetting newSetting = loadDialog.GetFloorHeightSetting(editFloorNames);
					this.SetSetting(newSetting, this.useFloorNames, editFloorNames);
				}
				else
				{
					// A file that fails to load changes nothing in the grid.
					MessageBox.ShowError("読み込みに失敗", this.Text);
				}
			}
		}

		private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.InitialDirectory = Parameters.GetDirectory("FloorHeightSettingDialog.SaveFolder");
			dialog.Filter = "フロアファイル(*.RebroFloor)|*.RebroFloor";
			dialog.RestoreDirectory = true;
			dialog.DefaultExt = "RebroFloor";
			dialog.FileName = "フロア" + DateTime.Today.ToString("yyMMdd");
			// The default name is "フロア" plus today's date, made unique within the starting folder.
			dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
			dialog.Title = "フロアファイルの保存";
			if (ModalDialog.Show(dialog) == DialogResult.OK)
			{
				// ディレクトリを保存
				Parameters.set_String("FloorHeightSettingDialog.SaveFolder", IO.Path.GetDirectoryName(dialog.FileName));

				ValleLia.Tools.FloorHeightSetting setting = new ValleLia.Tools.FloorHeightSetting();
				Dictionary<string, string> editFloorNames = new Dictionary<string, string>();
				GetSetting(setting, editFloorNames);
				if (!setting.Save(dialog.FileName))
				{
					MessageBox.ShowError("保存に失敗しました。", "フロアファイルの保存");
				}
			}
		}

		private void LoadMasterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ValleLia.Tools.FloorHeightSetting setting = new ValleLia.Tools.FloorHeightSetting();
			// The user's local master file is tried first. If it does not load, the default master
			// file is used.
			if (!setting.Load(Directories.LocalDataFiles + @"FloorHeightSetting.dat"))
				setting.Load(Directories.DefaultLocalDataFiles + @"FloorHeightSetting.dat");
			ValleLia.Tools.FloorHeightSetting oldSetting = new ValleLia.Tools.FloorHeightSetting();
			Dictionary<string, string> oldEditFloorNames = new Dictionary<string, string>();
			this.GetSetting(oldSetting, oldEditFloorNames);
			// The final true argument is the only difference from the file-load path in
			// LoadToolStripMenuItem_Click.
			FloorHeightSettingLoadDialog loadDialog = new FloorHeightSettingLoadDialog(oldSetting, setting, this.useFloorNames, true);

			if (ModalDialog.Show(loadDialog, "FloorHeightSettingDialog.FloorHeightSettingLoadDialog.FormSize") != DialogResult.OK)
			{
				return;
			}
			Dictionary<string, string> editFloorNames = new Dictionary<string, string>();
			ValleLia.Tools.FloorHeightSetting newSetting = loadDialog.GetFloorHeightSetting(editFloorNames);
			this.SetSetting(newSetting, this.useFloorNames, editFloorNames);
		}

		private void SaveMasterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Nothing is written unless the user confirms. The save goes to the local master path
			// that LoadMasterToolStripMenuItem_Click reads first.
			if (MessageBox.ShowInformationYesNo("フロアの設定を「図面の初期値」に保存します。", "「図面の初期値」に保存する") == DialogResult.Yes)
			{
				ValleLia.Tools.FloorHeightSetting setting = new ValleLia.Tools.FloorHeightSetting();
				Dictionary<string, string> editFloorNames = new Dictionary<string, string>();
				GetSetting(setting, editFloorNames);
				if (!setting.Save(Directories.LocalDataFiles + @"FloorHeightSetting.dat"))
				{
					MessageBox.ShowError("「図面の初期値」に保存中にエラーが発生しました。", "「図面の初期値」に保存する");
				}
			}
		}

		private void FloorLineCreateButton_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// EventHandler
		/// </summary>
		/// <param name="e"></param>
		private delegate void InvokeCellEndEdit(System.Windows.Forms.DataGridViewCellEventArgs e);
		} // FloorHeightSettingDialog class

} // ValleLia.Commands.Drawing namespace
