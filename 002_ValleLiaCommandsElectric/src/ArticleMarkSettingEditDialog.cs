/*
 * A Windows Forms dialog for adding or editing marks for wire counts. Each mark has a name, power
 * and earth line counts (or an empty-plumbing flag), a subscript, a group, a construction division
 * and an ordered list of wiring materials. The constructor loads the marks picked by the given ids
 * into the controls while skipEvent is set; where several marks differ, that field is left blank.
 * After setup, control handlers set per-field change flags and repaint a live preview. Add and
 * Edit open a WiringMaterialSelectingDialog that can replace the material candidate list on the
 * cloned setting. The caller reads the properties and IsChanged methods after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkSettingEditDialog : Form, IMoveFocusByEnterKey
	{
		#region private member variables
		private TextBoxWithHeadline nameTextBox;
		private System.Windows.Forms.Label label1;
		private TextBoxWithHeadline subscriptTextBox;
		private System.Windows.Forms.PictureBox patternImage;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline groupComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline powerLinesTextBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline earthLinesTextBox;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonDelete;
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private FlatButton downButton;
		private FlatButton upButton;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.ConstructDivisionComboBox constructionComboBox;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonLinesFlag;
		private System.Windows.Forms.RadioButton radioButtonEmptyFlag;
		private System.Windows.Forms.DataGridViewTextBoxColumn column;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components;

		// flag prohibits change event
		private bool skipEvent;

		// for settings
		private ArticleMarkSetting setting;
		/// <summary>
		/// Holds only the marks selected by the ids passed in; its first entry supplies the values
		/// shown in the controls.
		/// </summary>
		private ArticleMarkSetting subSetting;
		/// <summary>
		/// In addition mode the constructor loads only the first selected mark and stops comparing
		/// the rest.
		/// </summary>
		private bool isEditMode;

		// for isChanged routine
		private bool isChangedName;
		/// <summary>
		/// These flags are set only by handlers running while skipEvent is false, so filling the
		/// controls in the constructor does not count as a user change.
		/// </summary>
		private bool isChangedPowerLines;
		private bool isChangedEarthLines;
		private bool isChangedSubscript;
		private bool isChangedGroup;
		private bool isChangedConstructionID;
		private bool isChangedMaterialID;
		/// <summary>
		/// Set when the material selecting dialog reports that its candidate list changed and that
		/// list has been copied into Setting.
		/// </summary>
		private bool isChangedMaterialCandiate;
		private bool isChangedEmptyPlumbing;

		/// <summary>
		/// Captured from the Name property right after the name box is filled, so it equals the
		/// first mark's name.
		/// </summary>
		private string firstName;
		private string firstGroupName;

		private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting;

		// patterns
		private PatternsEx patterns;

		// IDs
		private UInt32Collection   usedIDs;
		private UInt32Collection   materialUsingIDs;
		/// <summary>
		/// The last chosen cable material. It is read from application parameters in OnShown,
		/// passed to the add dialog as its initial choice, updated by SetCableMaterialID, and
		/// written back in OnFormClosing.
		/// </summary>
		private UInt32 beforeMaterialID;

		#endregion

		#region Constructor and Dispose
		/// <summary>
		/// ids selects the marks to show; selectionGroupID is used only when ids is empty, to
		/// prefill the group box.
		/// </summary>
		public ArticleMarkSettingEditDialog(bool isEditMode, ArticleMarkSetting setting, UInt32Collection ids, uint selectionGroupID, UInt32Collection materialUsingIDs)
		{
			// If any setup step throws, the partly built form is disposed before the exception is
			// rethrown.
			try {
			// Required designer support
			InitializeComponent();

			// The designer sets the border to None; it is switched to Sizable here, and the
			// current size becomes the minimum, so the form can grow but never shrink below its
			// designed size.
			this.FormBorderStyle = FormBorderStyle.Sizable;
			
			// minimum size
			Size minSize = this.Size;
			this.MinimumSize = minSize;

			DpiHelper.SetupDefaultFont(this);

			// Suppresses change flags and preview repaints from the TextChanged events that the
			// assignments below raise.
			skipEvent = true;

			this.isEditMode = isEditMode;
			// The dialog works on the result of Clone, and the material candidate changes go
			// there; callers read it back through Setting.
			this.setting = setting.Clone();
			subSetting = setting.GetRange(ids);
			bool isDiffName        = false;
			bool isDiffPowerLines  = false;
			bool isDiffEarthLines  = false;
			bool isDiffSubscript   = false;
			bool isDiffGroup       = false;

			ArticleMarkInfo first = null;
			// no target, show the selected group
			if (ids.Count == 0) {
				// With no ids the loop below has nothing to visit, so only the group is prefilled.
				groupComboBox.Text = setting.Groups[selectionGroupID].DisplayName;
			}
			foreach (ArticleMarkInfo current in subSetting.Infos.Values) {
				if (first == null) {	
					
					first = current;
					nameTextBox.Text = current.Name;
					// if fine line, show 0
					if (current.PowerLines.Length > 0) {
						powerLinesTextBox.Text = StringConvert.ToString(current.PowerLines);
					} else {
						powerLinesTextBox.Text = "0";
					}
					if (current.EarthLines.Length > 0) {
						earthLinesTextBox.Text = StringConvert.ToString(current.EarthLines);
					} else {
						earthLinesTextBox.Text = "0";
					}
					if (current.EmptyPlumbing == true) {
						radioButtonEmptyFlag.Checked = true;
					} else {
						radioButtonLinesFlag.Checked = true;
					}
					subscriptTextBox.Text = current.Subscript;
					ArticleMarkSetting markSetting = this.subSetting;
					groupComboBox.Text = markSetting.Groups[current.GroupID].DisplayName;
					
					// this.Name is the dialog's own property returning the name box text, not
					// Form.Name.
					firstName = this.Name;
					firstGroupName = this.GroupName;
					// The material grid is filled only from the first mark, even when several
					// marks are edited.
					SetDataGridView(current.MaterialIDs);
					
					// Addition mode shows only first data.
					if (!this.isEditMode) {
						break;
					}
				} else {
					// Each later mark is compared with the first, one field at a time. Once a
					// field differs it is blanked and not checked again. Example: names A, A, B
					// leave the box empty after the third mark.
					if (isDiffName == false) {
						if (current.Name != first.Name) {
							isDiffName = true;
							nameTextBox.Text = "";
						}
					}
					if (isDiffPowerLines == false) {
						// Line arrays are compared through their string form, so two arrays with
						// the same values count as equal.
						if (StringConvert.ToString(current.PowerLines) != StringConvert.ToString(first.PowerLines)) {
							isDiffPowerLines = true;
							powerLinesTextBox.Text = "";
						}
					}
					if (isDiffEarthLines == false) {
						if (StringConvert.ToString(current.EarthLines) != StringConvert.ToString(first.EarthLines)) {
							isDiffEarthLines = true;
							earthLinesTextBox.Text = "";
						}
					}
					if (isDiffSubscript == false) {
						if (current.Subscript != first.Subscript) {
							isDiffSubscript = true;
							subscriptTextBox.Text = "";
						}
					}
					if (isDiffGroup == false) {
						if (current.GroupID != first.GroupID) {
							isDiffGroup = true;
							groupComboBox.Text = "";
						}
					}
				}
			}

			// When names differ the name box is disabled, so one name cannot overwrite several
			// marks. UpdateButtonStatus then allows OK with an empty name.
			if (isDiffName == true) {
				nameTextBox.Enabled = false;
			} else {
				nameTextBox.Enabled = true;
			}

			// flag initialize
			isChangedName = false;
			isChangedPowerLines = false;
			isChangedEarthLines = false;
			isChangedSubscript = false;
			isChangedGroup = false;

			// Add all group name
			foreach (ArticleMarkGroup group in this.setting.GetGroupList()) {
				groupComboBox.Items.Add(group.DisplayName);
			}

			// Line numbers
			string[] items = new string[] {"0", "1", "2", "3", "2,2", "2,3"};
			powerLinesTextBox.Items.AddRange(items);
			earthLinesTextBox.Items.AddRange(items);

			// Title name
			if (isEditMode == true) {
				this.Text = "Editing of a mark for the number of wire";
			} else {
				this.Text = "Addition of a mark for the number of wire";
			}

			// Invalidate only queues a paint. The paint runs after the constructor returns, by
			// which time patterns has been created below.
			patternImage.Invalidate();

			// ready for event
			skipEvent = false;

			// The application patterns are wrapped here; the CustomPatterns setter later adds
			// custom ones and hands the wrapper to the construction combo box.
			patterns = new PatternsEx(ValleLia.Application.Patterns);
			this.MaterialUsingIDs = materialUsingIDs;

			}
			catch {
				base.Dispose(true);
				throw ;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void dx() {
			// Releases the designer component container, if one was created.
			if (components != null) {
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Disposes the container only on an explicit dispose; base disposal runs even if that step
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					dx();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
		#endregion

		#region valleLia.NET形式変換
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkSettingEditDialog));
			this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.subscriptTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.patternImage = new System.Windows.Forms.PictureBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.powerLinesTextBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.earthLinesTextBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.column = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.label2 = new System.Windows.Forms.Label();
			this.constructionComboBox = new ValleLia.Forms.Controls.ConstructDivisionComboBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioButtonEmptyFlag = new System.Windows.Forms.RadioButton();
			this.radioButtonLinesFlag = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.patternImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.MaxLength = 32766;
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.TextChanged += new System.EventHandler(this.NameTextBox_TextChanged);
			// 
			// subscriptTextBox
			// 
			resources.ApplyResources(this.subscriptTextBox, "subscriptTextBox");
			this.subscriptTextBox.MaxLength = 32766;
			this.subscriptTextBox.Name = "subscriptTextBox";
			this.subscriptTextBox.TextChanged += new System.EventHandler(this.SubscriptTextBox_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// patternImage
			// 
			resources.ApplyResources(this.patternImage, "patternImage");
			this.patternImage.Name = "patternImage";
			this.patternImage.TabStop = false;
			this.patternImage.Paint += new System.Windows.Forms.PaintEventHandler (this.PatternImage_Paint);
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
			// groupComboBox
			// 
			resources.ApplyResources(this.groupComboBox, "groupComboBox");
			this.groupComboBox.MaxLength = 32766;
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownComboBox;
			this.groupComboBox.TextChanged += new System.EventHandler(this.GroupComboBox_TextChanged);
			// 
			// powerLinesTextBox
			// 
			resources.ApplyResources(this.powerLinesTextBox, "powerLinesTextBox");
			this.powerLinesTextBox.MaxLength = 32766;
			this.powerLinesTextBox.Name = "powerLinesTextBox";
			this.powerLinesTextBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownComboBox;
			this.powerLinesTextBox.TextChanged += new System.EventHandler(this.PowerLinesTextBox_TextChanged);
			// 
			// earthLinesTextBox
			// 
			resources.ApplyResources(this.earthLinesTextBox, "earthLinesTextBox");
			this.earthLinesTextBox.MaxLength = 32766;
			this.earthLinesTextBox.Name = "earthLinesTextBox";
			this.earthLinesTextBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownComboBox;
			this.earthLinesTextBox.TextChanged += new System.EventHandler(this.EarthLinesTextBox_TextChanged);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.ButtonAdd_Click);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.ButtonEdit_Click);
			// 
			// buttonDelete
			// 
			resources.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.ButtonDelete_Click);
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			this.downButton.ButtonClick += new System.EventHandler(DownButton_Click);
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			this.upButton.ButtonClick += new System.EventHandler(UpButton_Click);
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowDrop = true;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {this.column});
			this.dataGridView1.DisplayDisabled = false;
			this.dataGridView1.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowsDownButton = this.downButton;
			this.dataGridView1.RowsUpButton = this.upButton;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler (this.DataGridView1_CellDoubleClick);
			this.dataGridView1.SelectionChanged += new System.EventHandler (this.DataGridView1_SelectionChanged);
			// 
			// column
			// 
			this.column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.column, "column");
			this.column.Name = "column";
			this.column.ReadOnly = true;
			this.column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// constructionComboBox
			// 
			resources.ApplyResources(this.constructionComboBox, "constructionComboBox");
			this.constructionComboBox.Name = "constructionComboBox";
			this.constructionComboBox.SelectedIndexChanged += new System.EventHandler(ConstructDivisionComboBox_SelectedIndexChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.powerLinesTextBox);
			this.panel1.Controls.Add(this.radioButtonEmptyFlag);
			this.panel1.Controls.Add(this.radioButtonLinesFlag);
			this.panel1.Controls.Add(this.earthLinesTextBox);
			this.panel1.Name = "panel1";
			// 
			// radioButtonEmptyFlag
			// 
			resources.ApplyResources(this.radioButtonEmptyFlag, "radioButtonEmptyFlag");
			this.radioButtonEmptyFlag.Name = "radioButtonEmptyFlag";
			this.radioButtonEmptyFlag.TabStop = true;
			this.radioButtonEmptyFlag.UseVisualStyleBackColor = true;
			this.radioButtonEmptyFlag.CheckedChanged += new System.EventHandler(this.RadioButtonEmptyFlag_Click);
			// 
			// radioButtonLinesFlag
			// 
			resources.ApplyResources(this.radioButtonLinesFlag, "radioButtonLinesFlag");
			this.radioButtonLinesFlag.Checked = true;
			this.radioButtonLinesFlag.Name = "radioButtonLinesFlag";
			this.radioButtonLinesFlag.TabStop = true;
			this.radioButtonLinesFlag.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// ArticleMarkSettingEditDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.constructionComboBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.patternImage);
			this.Controls.Add(this.subscriptTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nameTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			base.Name = "ArticleMarkSettingEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeChanged += new System.EventHandler (this.ArticleMarkSettingEditDialog_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.patternImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Properties
		/// <summary>
		/// Hides Form.Name and returns the name box text; the form's own name is set through
		/// base.Name in InitializeComponent. The GC.KeepAlive calls throughout this class do not
		/// affect any returned value.
		/// </summary>
		public string Name {
			get {
				string value = this.nameTextBox.Text;
				GC.KeepAlive(this) ;
				return value;
			}
		}

		public short[] PowerLines {
			get {
				// Parses the combo text into line counts; the constructor shows an empty array as
				// "0".
				short[] value = StringConvert.ToInt16Array(this.powerLinesTextBox.Text);
				GC.KeepAlive(this) ;
				return value;
			}
		}

		public short[] EarthLines {
			get {
				short[] value = StringConvert.ToInt16Array(this.earthLinesTextBox.Text);
				GC.KeepAlive(this) ;
				return value;
			}
		}

		public bool EmptyPlumbing {
			get {
				bool value = this.radioButtonEmptyFlag.Checked;
				GC.KeepAlive(this) ;
				return value;
			}
		}

		public string Subscript {
			get {
				string value = this.subscriptTextBox.Text;
				GC.KeepAlive(this) ;
				return value;
			}
		}

		public string GroupName {
			get {
				string value = this.groupComboBox.Text;
				GC.KeepAlive(this) ;
				return value;
			}
		}

		public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting {
			get {
				return this.constructDivisionSetting;
			}
			set {
				constructDivisionSetting = value;
				this.constructionComboBox.ConstructDivisionSetting = value;
				GC.KeepAlive(this) ;
			}
		}

		public CustomPatterns CustomPatterns {
			set {
				this.patterns.SetCustomPatterns(value);
				this.constructionComboBox.Patterns = this.patterns;
				GC.KeepAlive(this) ;
			}
		}

		public ArticleMarkSetting Setting {
			get {
				return this.setting;
			}
			set {
				this.setting = value;
			}
		}

		public UInt32Collection UsedIDs {
			get {
				return this.usedIDs;
			}
			set {
				this.usedIDs = value;
			}
		}

		public UInt32Collection MaterialUsingIDs {
			get {
				return this.materialUsingIDs;
			}
			set {
				this.materialUsingIDs = value;
			}
		}

		public uint SelectedGroupID {
			get {
				// Looks up the typed group name among the clone's groups by display name.
				uint value = this.setting.Groups.Find(this.GroupName);
				GC.KeepAlive(this) ;
				return value;
			}
		}

		/// <summary>
		/// 0 means no construction division: the getter returns 0 when nothing is selected, and the
		/// setter clears the selection for 0.
		/// </summary>
		public uint ConstructionID {
			get {
				if (constructionComboBox.SelectedIndex == -1) {
				GC.KeepAlive(this) ;
					return 0;
				}
				uint value = this.constructionComboBox.SelectedID;
				GC.KeepAlive(this) ;
				return value;
			}
			set {
				if (value == 0) {
					constructionComboBox.SelectedIndex = -1;
				} else {
					this.constructionComboBox.SelectedID = value;
				}
				GC.KeepAlive(this) ;
			}
		}

		/// <summary>
		/// Returns 0 when no single row is selected or the selected row carries no
		/// WiringMaterialInfo in its Tag.
		/// </summary>
		public uint SelectedMaterialID {
			get {
				uint value = 0;
				if (SelectedMaterialIndex != -1) {
					WiringMaterialInfo tempInfo = this.dataGridView1.Rows[SelectedMaterialIndex].Tag as WiringMaterialInfo;
					if (!Object.ReferenceEquals(tempInfo, null)) {
						value = tempInfo.ID;
					}
				}
				GC.KeepAlive(this) ;

				return value;
			}
		}

		/// <summary>
		/// -1 unless exactly one row is selected; MultiSelect is off, so one is the most there can
		/// be.
		/// </summary>
		public int SelectedMaterialIndex {
			get {
				int value = -1;
				if (this.dataGridView1.SelectedRows.Count == 1) {
					value = this.dataGridView1.SelectedRows[0].Index;
				}
				GC.KeepAlive(this) ;

				return value;
			}
		}

		#endregion

		public bool IsChangedName() {
			return this.isChangedName;
		}
		
		public bool IsChangedPowerLines() {
			return this.isChangedPowerLines;
		}
		
		public bool IsChangedEarthLines() {
			return this.isChangedEarthLines;
		}
		
		public bool IsChangedSubscript() {
			return this.isChangedSubscript;
		}
		
		public bool IsChangedGroup() {
			return this.isChangedGroup;
		}
		
		/// <summary>
		/// True only for non-empty text that matches none of the group names listed in the combo
		/// box.
		/// </summary>
		public bool IsNewGroup() {
			ComboBoxWithHeadline comboBox = this.groupComboBox;
			bool value = ((!String.IsNullOrEmpty(groupComboBox.Text))
				      && (!this.groupComboBox.Items.Contains(comboBox.Text)));
			GC.KeepAlive(this) ;
			return value;
		}
		
		public bool IsChangedConstructionID() {
			return this.isChangedConstructionID;
		}

		public bool IsChangedMaterialID() {
			return this.isChangedMaterialID;
		}
		
		public bool IsChangedMaterialCandiate() {
			return this.isChangedMaterialCandiate;
		}
		
		public bool IsChangedEmptyPlumbing() {
			return this.isChangedEmptyPlumbing;
		}

		// for DataGridView routine
		private void SetDataGridView(List<UInt32> IDs) {
			// The previous selection is kept by position, not by material ID. If row 2 was
			// selected, row 2 of the rebuilt list is selected again, whatever material it now
			// holds.
			int preDataGridViewIndex = this.SelectedMaterialIndex;
			// reset all items
			this.dataGridView1.Rows.Clear();
			foreach (UInt32 materialID in IDs) {
				// Zero IDs are skipped, so a row's index can be lower than that ID's position in
				// the list.
				if (materialID == 0) {
					continue;
				}
				WiringMaterialInfo info = this.Setting.GetWiringMaterialInfo(materialID);
				int rowIndex = this.dataGridView1.Rows.Add(info.MaterialName);
				// The Tag holds the material info; the ID getters and GetCurrentMaterialIDs read
				// IDs back from it.
				this.dataGridView1.Rows[rowIndex].Tag = info;
				if ((preDataGridViewIndex != -1) && (preDataGridViewIndex == rowIndex)) {
					this.dataGridView1.Rows[rowIndex].Selected = true;
				}
			}
			GC.KeepAlive(this) ;
		}
		
		private void DeleteCandidate() {
			int rowIndex = this.SelectedMaterialIndex;
			if (rowIndex != -1) {
				this.dataGridView1.Rows.RemoveAt(rowIndex);
				if (this.dataGridView1.RowCount != 0) {
					// Example: with 3 rows, deleting index 2 leaves 2 rows. Since 2 >= 2, row 1
					// (the new last row) is scrolled to and selected. Otherwise the row that moved
					// up into the deleted slot is scrolled into view.
					if (rowIndex >= this.dataGridView1.RowCount) {
						int scrollIndex = rowIndex - 1;
						// when the last row was deleted, select the new last row
						this.dataGridView1.FirstDisplayedScrollingRowIndex = scrollIndex;
						this.dataGridView1.Rows[scrollIndex].Selected = true;
					} else {
						this.dataGridView1.FirstDisplayedScrollingRowIndex = rowIndex;
					}
				}
			}
			GC.KeepAlive(this) ;
		}
		
		private void AddMaterialData(WiringMaterialSelectingDialog dialog) {
			UInt32 id = dialog.SelectedID;
			// The new material is appended at the end of the list, then selected and scrolled into
			// view.
			WiringMaterialInfo info = this.Setting.GetWiringMaterialInfo(id);
			int rowIndex = this.dataGridView1.Rows.Add(info.MaterialName);
			this.dataGridView1.Rows[rowIndex].Tag = info;
			this.dataGridView1.Rows[rowIndex].Selected = true;
			this.dataGridView1.FirstDisplayedScrollingRowIndex = rowIndex;
			GC.KeepAlive(this) ;
		}

		private void SetMaterialData(WiringMaterialSelectingDialog dialog) {
			WiringMaterialInfo beforeInfo =
				(WiringMaterialInfo)(this.dataGridView1.Rows[SelectedMaterialIndex].Tag);
			
			// Only the first selected cell is updated because of the break. The grid has one
			// column and full-row selection, so that cell is the selected row's.
			foreach (DataGridViewCell cell in this.dataGridView1.SelectedCells) {
				UInt32 id = dialog.SelectedID;
				WiringMaterialInfo info = this.Setting.GetWiringMaterialInfo(id);
				cell.Value = info.MaterialName;
				this.dataGridView1.Rows[SelectedMaterialIndex].Tag = info;
				break;
			}
			GC.KeepAlive(this) ;
		}

		private void UpdateButtonStatus() {
			// Edit and Delete need exactly one selected row.
			if (this.dataGridView1.SelectedRows.Count == 1) {
				this.buttonEdit.Enabled = true;
				this.buttonDelete.Enabled = true;
			} else {
				this.buttonEdit.Enabled = false;
				this.buttonDelete.Enabled = false;
			}
			// OK needs a non-empty name, unless the name box is disabled, and a chosen construction division.
			if ((!String.IsNullOrEmpty(this.Name) || !this.nameTextBox.Enabled) &&
			    (this.constructionComboBox.SelectedIndex != -1)) {
				this.okButton.Enabled = true;
			} else {
				this.okButton.Enabled = false;
			}
			GC.KeepAlive(this) ;
		}

		private int GetDataGridViewRowIndex(UInt32 id) {
			// Returns 0 when no row matches, so a miss cannot be told apart from a match in the
			// first row.
			int result = 0;
			for (int rowIndex = 0; rowIndex < this.dataGridView1.RowCount; rowIndex++) {
				if (((WiringMaterialInfo)this.dataGridView1.Rows[rowIndex].Tag).ID == id) {
					// return the equal m_ID position
					result = rowIndex;
					break;
				}
			}
			GC.KeepAlive(this) ;
			return result;
		}

		public List<UInt32> GetCurrentMaterialIDs() {
			List<UInt32> result = new System.Collections.Generic.List<uint>();
			if (this.dataGridView1.RowCount > 0) {
				// IDs come out in grid order, so moving rows with the up and down buttons changes
				// the order returned.
				for (int rowIndex = 0; rowIndex < this.dataGridView1.RowCount; rowIndex++) {
					WiringMaterialInfo info = (WiringMaterialInfo)this.dataGridView1.Rows[rowIndex].Tag;
					result.Add(info.ID);
				}
			}
			GC.KeepAlive(this) ;
			return result;
		}

		#region IMoveFocusByEnterKey
		
		/// <summary>
		/// Register the event handling method below to MoveFocusByEnterKeyGroupList
		/// </summary>
		/// <param name="list">MoveFocusByEnterKeyGroupList</param>
		public virtual void MoveFocusByEnterKey (MoveFocusByEnterKeyGroupList list) {
			// Controls are registered in this order, all with the same 0 argument.
			list.Add(this.groupComboBox, 0);
			list.Add(this.nameTextBox, 0);
			list.Add(this.dataGridView1, 0);
			list.Add(this.powerLinesTextBox, 0);
			list.Add(this.earthLinesTextBox, 0);
			list.Add(this.subscriptTextBox, 0);
			list.Add(this.constructionComboBox, 0);
			GC.KeepAlive(this) ;
		}
		#endregion
		#region Events
		/// <summary>
		/// Runs after the caller has set properties such as ConstructionID, so the button state
		/// reflects the final control values.
		/// </summary>
		protected override void OnShown(EventArgs e) {
			// Intialize buttons status
			this.UpdateButtonStatus();
			
			// Treat beforeMaterialID
			String beforeMaterialKey = "CmdPanel.Electric.ArticleMarkSettingEditDialog.BeforeMaterialID";
			// Falls back to 0 when no value has been stored under the key.
			this.beforeMaterialID = Application.Parameters.GetUInt32(beforeMaterialKey, 0);
			GC.KeepAlive(this) ;
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			base.OnFormClosing(e);
			// On OK, a group name that matches a "Non-classification" label in any language other
			// than this English one is rejected. The close is cancelled and focus returns to the
			// group box; the early return skips saving the material ID.
			if (this.DialogResult == DialogResult.OK) {
				StringCollection noClassList =
					ArticleMarkSettingGroupDialog.GetNonClassificationsInAllLang();
				String noClassLabel = "Non-classification";
				if ((this.GroupName != noClassLabel) &&
				    (noClassList.Contains(this.GroupName))) {
					ComboBoxWithHeadline target = this.groupComboBox;
					ValleLia.Application.MessageBox.ShowError(
						String.Format("Inputed {0} already exists.", target.LabelText),
						this.Text);
					e.Cancel = true;
					this.groupComboBox.Focus();
					GC.KeepAlive(this) ;
					return;
				}
			}
			
			// Treat beforeMaterialID
			UInt32 currentMaterialID = this.beforeMaterialID;
			String beforeMaterialKey = "CmdPanel.Electric.ArticleMarkSettingEditDialog.BeforeMaterialID";
			Application.Parameters.set_UInt32(beforeMaterialKey, currentMaterialID);
			GC.KeepAlive(this) ;
		}
		
		/// <summary>
		/// Paint of pattern image
		/// </summary>
		private void PatternImage_Paint(object sender, PaintEventArgs e) {
			Graphics g = e.Graphics;
			Color back = SystemColors.Control;
			g.Clear(back);

			// Generaton codes which are don't save setting
			ArticleMarkInfo info = new ArticleMarkInfo(0);
			// Built from the current control values with id 0 and used only for drawing, so the
			// preview follows unsaved edits.
			info.Name         = this.Name;
			info.Subscript    = this.Subscript;
			info.PowerLines   = this.PowerLines;
			info.EarthLines   = this.EarthLines;
			info.EmptyPlumbing= this.EmptyPlumbing;

			UInt32 patternID = 0;
			bool linesFlag = false;
			// The division is looked up by ConstructionID, which is 0 when nothing is selected. If
			// no info is found, pattern 0 and a false lines flag are used.
			ConstructDivisionInfo cdInfo =
				this.ConstructDivisionSetting.Infos[this.ConstructionID];
			if (!Object.ReferenceEquals(cdInfo, null)) {
				patternID = (UInt32)(cdInfo.PatternID);
				linesFlag = cdInfo.LinesFlag;
			}
			Color backColor = SystemColors.Control;
			Color textColor = SystemColors.ControlText;
			Rectangle rectangle = this.patternImage.ClientRectangle;

			PatternsEx ps = this.patterns;
			// Draws into the whole client rectangle of the picture box, which is why resizing the
			// form triggers a repaint.
			ValleLia.Forms.ControlPaint.DrawArticleMarkItem(
				g, info, Control.DefaultFont.Name, "LeftTop",
				ps[(int)patternID], rectangle, textColor, backColor,
				linesFlag);
			GC.KeepAlive(this) ;
		}
		
		private void GroupComboBox_TextChanged(object sender, EventArgs e) {
			if (this.skipEvent == false) {
				this.isChangedGroup = true;
			}
		}

		private void NameTextBox_TextChanged(object sender, EventArgs e) {
			// Runs even while skipEvent is set, so filling the name in the constructor already
			// updates the OK button.
			this.UpdateButtonStatus();
			if (this.skipEvent == false) {
				this.isChangedName = true;
			}
		}

		private void PowerLinesTextBox_TextChanged(object sender, EventArgs e) {
			if (this.skipEvent == false) {
				this.isChangedPowerLines = true;
				this.patternImage.Invalidate();
				GC.KeepAlive(this) ;
			}
		}

		private void EarthLinesTextBox_TextChanged(object sender, EventArgs e) {
			if (this.skipEvent == false) {
				this.isChangedEarthLines = true;
				this.patternImage.Invalidate();
				GC.KeepAlive(this) ;
			}
		}

		private void DivisionComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.skipEvent == false) {
				this.patternImage.Invalidate();
				GC.KeepAlive(this) ;
			}
		}

		private void SubscriptTextBox_TextChanged(object sender, EventArgs e) {
			if (this.skipEvent == false) {
				this.isChangedSubscript = true;
				this.patternImage.Invalidate();
				GC.KeepAlive(this) ;
			}
		}

		/// <summary>
		/// The flag is set only for a real selection and ignores skipEvent; clearing the selection
		/// to -1 leaves it unchanged.
		/// </summary>
		private void ConstructDivisionComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.constructionComboBox.SelectedIndex >= 0) {
				this.isChangedConstructionID = true;
			}
			patternImage.Invalidate();
			this.UpdateButtonStatus();
		}

		// pass to the event of a button
		private void ButtonAdd_Click(object sender, EventArgs e) {
			// The current grid IDs, the remembered material as the initial choice, and the used
			// and material-using ID lists go to the selecting dialog.
			List<UInt32> materialIDs = this.GetCurrentMaterialIDs();
			WiringMaterialSelectingDialog dlg = new
				WiringMaterialSelectingDialog(this.Setting,
					materialIDs,
					this.beforeMaterialID,
					this.usedIDs,
					this.materialUsingIDs,
					false);
			// Same size dialog at right side
			dlg.Location = new Point(Location.X + Width, Location.Y);
			dlg.Bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(dlg.Bounds);
			string areaName = "Cmd.Electric.ArticleMarkSettingEditDialog.Size";
			Application.Parameters.GetWindowSize(areaName, dlg);
			DialogResult result = ModalDialog.Show(dlg, this);
			// The candidate list is copied into Setting even when the dialog was cancelled.
			if (dlg.IsChangedMaterialCandiate) {
				this.Setting.ClearMaterialCandidate();
				this.Setting.AddMaterialLists(dlg.MaterialCandiate, true);
				this.isChangedMaterialCandiate = true;
			}
			// add the selected material
			if (result == DialogResult.OK) {
				AddMaterialData(dlg);
				dlg.SetCableMaterialID (ref this.beforeMaterialID);
				this.isChangedMaterialID = true;
			}
			// view update
			if (dlg.IsChangedMaterialCandiate) {
				int selectedRow = this.SelectedMaterialIndex;
				List<UInt32> materialIDList = this.GetCurrentMaterialIDs();
				this.SetDataGridView(materialIDList);
				// scroll to the selected item
				if ((selectedRow >= 0) &&
				(selectedRow < this.dataGridView1.RowCount)) {
					this.dataGridView1.FirstDisplayedScrollingRowIndex = selectedRow;
				}
			}
			// save window position
			areaName = "Cmd.Electric.ArticleMarkSettingEditDialog.Size";
			// Stores the selecting dialog's size for its next opening.
			Application.Parameters.SetWindowSize(areaName, dlg);
			this.dataGridView1.Focus();
			GC.KeepAlive(this) ;
		}
		
		private void ButtonEdit_Click(object sender, EventArgs e) {
			List<UInt32> materialIDs = this.GetCurrentMaterialIDs();
			// Same flow as Add, except the selected row's material is passed as the initial choice
			// and an OK result replaces that row instead of appending.
			WiringMaterialSelectingDialog dlg = new
				WiringMaterialSelectingDialog(this.Setting,
					materialIDs,
					this.SelectedMaterialID,
					this.usedIDs,
					this.materialUsingIDs,
					false);
			// Same size dialog at right side
			dlg.Location = new Point(Location.X + Width, Location.Y);
			dlg.Bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(dlg.Bounds);
			string areaName = "Cmd.Electric.ArticleMarkSettingEditDialog.Size";
			Application.Parameters.GetWindowSize(areaName, dlg);
			DialogResult result = ModalDialog.Show(dlg, this);
			if (dlg.IsChangedMaterialCandiate) {
				this.Setting.ClearMaterialCandidate();
				this.Setting.AddMaterialLists(dlg.MaterialCandiate, true);
				this.isChangedMaterialCandiate = true;
			}
			if (result == DialogResult.OK) {
				this.SetMaterialData(dlg);
				dlg.SetCableMaterialID(ref this.beforeMaterialID);
				this.isChangedMaterialID = true;
			}
			// view update
			if (dlg.IsChangedMaterialCandiate) {
				int selectedRow = this.GetDataGridViewRowIndex((UInt32)(this.SelectedMaterialIndex));
				List<UInt32> materialIDList = this.GetCurrentMaterialIDs();
				this.SetDataGridView(materialIDList);
				if ((selectedRow >= 0) &&
				    (selectedRow < this.dataGridView1.RowCount)) {
					this.dataGridView1.FirstDisplayedScrollingRowIndex = selectedRow;
				}
			}
			// save window position
			areaName = "Cmd.Electric.ArticleMarkSettingEditDialog.Size";
			Application.Parameters.SetWindowSize(areaName, dlg);
			this.dataGridView1.Focus();
			GC.KeepAlive(this) ;
		}

		/// <summary>
		/// The material change flag is set even when no row was selected and nothing was deleted.
		/// </summary>
		private void ButtonDelete_Click(object sender, EventArgs e) {
			this.DeleteCandidate();
			this.isChangedMaterialID = true;
			this.dataGridView1.Focus();
			GC.KeepAlive(this) ;
		}

		/// <summary>
		/// Double-clicking acts as Edit only when exactly one row is selected.
		/// </summary>
		private void DataGridView1_CellDoubleClick(Object sender, DataGridViewCellEventArgs e) {
			if (this.dataGridView1.SelectedRows.Count == 1) {
				this.ButtonEdit_Click(this, null);
			}
		}

		/// <summary>
		/// The grid moves the rows itself, since these buttons are its RowsUpButton and
		/// RowsDownButton; this handler only records the change.
		/// </summary>
		private void UpButton_Click(object sender, EventArgs e) {
			this.isChangedMaterialID = true;
		}

		private void DownButton_Click(object sender, EventArgs e) {
			this.isChangedMaterialID = true;
		}

		private void DataGridView1_SelectionChanged(object sender, EventArgs e) {
			this.UpdateButtonStatus();
		}

		/// <summary>
		/// Wired to CheckedChanged of the empty-plumbing radio button. Both radio buttons sit in
		/// the same panel, so this handler covers both directions. It also runs when the
		/// constructor checks the button, but the change flag is skipped then.
		/// </summary>
		private void RadioButtonEmptyFlag_Click(object sender, EventArgs e) {
			if (this.radioButtonEmptyFlag.Checked == true) {
				this.powerLinesTextBox.Enabled = false;
				this.earthLinesTextBox.Enabled = false;
			} else {
				this.powerLinesTextBox.Enabled = true;
				this.earthLinesTextBox.Enabled = true;
			}
			this.patternImage.Invalidate();
			if (this.skipEvent == false) {
				this.isChangedEmptyPlumbing = true;
			}
		}

		/// <summary>
		/// The preview fills the picture box, so it is redrawn whenever the form is resized.
		/// </summary>
		private void ArticleMarkSettingEditDialog_SizeChanged(object sender, EventArgs e) {
			this.patternImage.Invalidate();
			GC.KeepAlive(this) ;
		}
		#endregion
	}
}
