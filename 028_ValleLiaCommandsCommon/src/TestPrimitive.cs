/*
 * Provides a panel and an interactive command for choosing a concrete Primitive subtype, editing
 * its parameters in a key/value grid, mirroring it on chosen axes and rotating it by mouse drag.
 * The panel lists subtypes found by reflection and exposes its controls as properties. The command
 * takes a TestPrimitive entity from the selection or creates one on the first type choice, then
 * hooks the panel's events in OnStart. Grid edits go back through a SettingsProvider into the
 * primitive. Each change refreshes the grid through UpdateDataGridView and asks for a rubber
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Commands.Parts;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Common {
	/// <summary>
	/// TestPrimitiveパネルです。
	/// </summary>
	public class TestPrimitivePanel : UserControl, ICommandChildPanel {
	/// <summary>Type</summary>
	private System.Windows.Forms.ComboBox typeComboBox;
	/// <summary>
	/// Column 0 holds parameter keys and is read-only; column 1 holds the editable values that the
	/// command writes back.
	/// </summary>
	private ValleLia.Forms.Controls.DataGridView dataGridView;
	private System.Windows.Forms.DataGridViewTextBoxColumn keyColumn;
	private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
	private System.Windows.Forms.Button reverseButton;
	private System.Windows.Forms.CheckBox reverseXCheckBox;
	private System.Windows.Forms.CheckBox reverseYCheckBox;
	private System.Windows.Forms.CheckBox reverseZCheckBox;
	private System.ComponentModel.IContainer components = null;

	public TestPrimitivePanel() {
		//
		// Windows フォーム デザイナ サポートに必要です
		//
		InitializeComponent();
		Text = "パーツ";
		// Must run after InitializeComponent, because it fills the typeComboBox created there.
		InitializeControl();
	}
	/// <summary>
	/// 使用中のリソースをすべてクリーンアップします。
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	#region コンポーネント デザイナで生成されたコード 
	/// <summary>
	/// ユーザー コントロールのデジナ サポートに必要です
	/// </summary>
	private void InitializeComponent()
	{
		this.typeComboBox = new System.Windows.Forms.ComboBox();
		this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
		this.keyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.reverseButton = new System.Windows.Forms.Button();
		this.reverseXCheckBox = new System.Windows.Forms.CheckBox();
		this.reverseYCheckBox = new System.Windows.Forms.CheckBox();
		this.reverseZCheckBox = new System.Windows.Forms.CheckBox();
		((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
		this.SuspendLayout();
		// typeComboBox
		this.typeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this.typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.typeComboBox.FormattingEnabled = true;
		this.typeComboBox.Location = new System.Drawing.Point(3, 3);
		this.typeComboBox.Name = "typeComboBox";
		this.typeComboBox.Size = new System.Drawing.Size(215, 20);
		this.typeComboBox.Sorted = true;
		this.typeComboBox.TabIndex = 0;
		// dataGridView
		this.dataGridView.AllowUserToAddRows = false;
		this.dataGridView.AllowUserToDeleteRows = false;
		this.dataGridView.AllowUserToResizeRows = false;
		this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.keyColumn,
			this.valueColumn});
		this.dataGridView.Location = new System.Drawing.Point(0, 29);
		this.dataGridView.MultiSelect = false;
		this.dataGridView.Name = "dataGridView";
		this.dataGridView.RowHeadersVisible = false;
		this.dataGridView.RowTemplate.Height = 21;
		this.dataGridView.Size = new System.Drawing.Size(221, 160);
		this.dataGridView.TabIndex = 1;
		// keyColumn
		this.keyColumn.HeaderText = "キー";
		this.keyColumn.Name = "keyColumn";
		this.keyColumn.ReadOnly = true;
		// valueColumn
		this.valueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		this.valueColumn.HeaderText = "値";
		this.valueColumn.Name = "valueColumn";
		// reverseButton
		this.reverseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.reverseButton.Location = new System.Drawing.Point(114, 192);
		this.reverseButton.Name = "reverseButton";
		this.reverseButton.Size = new System.Drawing.Size(60, 23);
		this.reverseButton.TabIndex = 2;
		this.reverseButton.Text = "反転";
		this.reverseButton.UseVisualStyleBackColor = true;
		// reverseXCheckBox
		this.reverseXCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.reverseXCheckBox.AutoSize = true;
		this.reverseXCheckBox.Location = new System.Drawing.Point(3, 196);
		this.reverseXCheckBox.Name = "reverseXCheckBox";
		this.reverseXCheckBox.Size = new System.Drawing.Size(31, 16);
		this.reverseXCheckBox.TabIndex = 3;
		this.reverseXCheckBox.Text = "X";
		this.reverseXCheckBox.UseVisualStyleBackColor = true;
		// reverseYCheckBox
		this.reverseYCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.reverseYCheckBox.AutoSize = true;
		this.reverseYCheckBox.Location = new System.Drawing.Point(40, 196);
		this.reverseYCheckBox.Name = "reverseYCheckBox";
		this.reverseYCheckBox.Size = new System.Drawing.Size(31, 16);
		this.reverseYCheckBox.TabIndex = 4;
		this.reverseYCheckBox.Text = "Y";
		this.reverseYCheckBox.UseVisualStyleBackColor = true;
		// reverseZCheckBox
		this.reverseZCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.reverseZCheckBox.AutoSize = true;
		this.reverseZCheckBox.Location = new System.Drawing.Point(77, 196);
		this.reverseZCheckBox.Name = "reverseZCheckBox";
		this.reverseZCheckBox.Size = new System.Drawing.Size(31, 16);
		this.reverseZCheckBox.TabIndex = 5;
		this.reverseZCheckBox.Text = "Z";
		this.reverseZCheckBox.UseVisualStyleBackColor = true;
		// TestPrimitivePanel
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.reverseZCheckBox);
		this.Controls.Add(this.reverseYCheckBox);
		this.Controls.Add(this.reverseXCheckBox);
		this.Controls.Add(this.reverseButton);
		this.Controls.Add(this.dataGridView);
		this.Controls.Add(this.typeComboBox);
		this.MinimumSize = new System.Drawing.Size(0, 100);
		this.Name = "TestPrimitivePanel";
		this.Size = new System.Drawing.Size(221, 218);
		((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();

	}
		#endregion
		#region プロパティ
		/// <summary>
		/// These properties let the command subscribe to control events and read check states
		/// without the panel knowing about the command.
		/// </summary>
		public System.Windows.Forms.ComboBox PrimitiveTypeComboBox {
			get {
				return typeComboBox;
			}
		}
		public System.Windows.Forms.DataGridView PrimitiveDataGridView {
			get {
				return dataGridView;
			}
		}
		public System.Windows.Forms.Button PrimitiveReverseButton {
			get {
				return reverseButton;
			}
		}
		/// <summary>
		/// The reverse flags are read when the reverse button is clicked, so they take the check
		/// state at that moment.
		/// </summary>
		public bool PrimitiveReverseX {
			get {
				return reverseXCheckBox.Checked;
			}
		}
		public bool PrimitiveReverseY {
			get {
				return reverseYCheckBox.Checked;
			}
		}
		public bool PrimitiveReverseZ {
			get {
				return reverseZCheckBox.Checked;
			}
		}
		#endregion
		#region メソッド
		/// <summary>
		/// Both hooks are empty here; subclasses may override them.
		/// </summary>
		public virtual void AcquireParameters() {
		}
		public virtual void UpdateParameters() {
		}

		/// <summary>
		/// コントロールを初期化する
		/// </summary>
		private void InitializeControl() {
			// Scans every type in the assembly that defines Primitive. The type name shown is the
			// value later passed to Primitive.CreateInstance. Because the combo box is Sorted, the
			// list is alphabetical whatever order reflection returns.
			Type[] primitiveTypes = Assembly.GetAssembly(typeof(Primitive)).GetTypes();
			for (int index=0; index<primitiveTypes.Length; index++) {
				Type type = primitiveTypes[index];
				// IsSubclassOf excludes Primitive itself but accepts indirect subclasses; abstract
				// ones are skipped because they cannot be created.
				if (!type.IsSubclassOf(typeof(Primitive))) continue;
				if (type.IsAbstract) continue;
				typeComboBox.Items.Add(type.Name);
			}
		}
		#endregion
	}
	/// <summary>
	/// TestPrimitiveクラスです。
	/// </summary>
	public partial class TestPrimitive : Command {
		/// <summary>操作パネル</summary>
		public TestPrimitivePanel panel;
		/// <summary>対象のDbPrimitive</summary>
		public ValleLia.Entities.General.TestPrimitive entity;
		/// <summary>最後位置</summary>
		public System.Drawing.Point lastPoint;

		public TestPrimitive() : base() {
		}
		/// <summary>
		/// 初期化イベントハンドラ
		/// </summary>
		/// <param name="cmd">開始コマンドラインを分割した配列</param>
		/// <param name="args">引数の分割した配列</param>
		/// <param name="selectEntity">選択図形</param>
		public override bool OnInitialize(string [] cmd, string [] args, SelectEntity selectEntity) {
			// The first selected TestPrimitive wins and any others are ignored; the selection is
			// cleared either way.
			foreach (SelectedEntity selected in selectEntity.Items) {
				ValleLia.Entities.General.TestPrimitive testPrimitive = selected.Entity as ValleLia.Entities.General.TestPrimitive;
				if (testPrimitive == null) continue;
				entity = testPrimitive;
				break;
			}
			selectEntity.Clear();
			panel = new TestPrimitivePanel();
			AddPanel(panel);
			return true;
		}
		/// <summary>
		/// 開始イベントハンドラ
		/// </summary>
		public override void OnStart() {
			panel.PrimitiveTypeComboBox.SelectedIndexChanged += new EventHandler(TypeSelectedIndexChangedEvent);
			panel.PrimitiveDataGridView.CellEndEdit += new DataGridViewCellEventHandler(DataCellEndEdit);
			panel.PrimitiveReverseButton.Click += new EventHandler(ReverseButtonClickEvent);
			if (entity != null) {
				// Backup is called only for an entity taken from the selection, before any change
				// is made to it.
				entity.Backup();
				Primitive primitive = entity.Item;
				// The handler is already attached, so this fires TypeSelectedIndexChangedEvent.
				// Since the name matches the current primitive, that handler returns early and
				// keeps the existing parameters, which is why the grid is filled explicitly on the
				// next line.
				panel.PrimitiveTypeComboBox.SelectedItem = primitive.GetType().Name;
				UpdateDataGridView();
			}
			OperationMessage = "マウス左ドラッグで回転します";
		}
		/// <summary>
		/// 終了イベントハンドラ
		/// </summary>
		public override void OnEnd() {
			FlushUpdateEntities();
		}
		/// <summary>
		/// モード変更イベントハンドラ
		/// </summary>
		public override void OnModeChanged() {
			if (entity != null) {
				// In model mode the entity gets layout 0; otherwise it moves to the current
				// layout.
				if (DrawingMode == ValleLia.Drawing.DrawingMode.Model) {
					entity.LayoutID = 0;
				} else {
					entity.LayoutID = CurrentLayoutID;
				}
				SetRedrawRubber();
			}
		}
		/// <summary>
		/// マウスボタン押下イベントハンドラ
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		/// <param name="mousePoint">マウス位置</param>
		public override void OnMouseDown(DrawingPanel drawingPanel, System.Drawing.Point mousePoint) {
			if (entity != null) {
				lastPoint = mousePoint;
			}
		}
		/// <summary>
		/// マウスドラッグイベントハンドラ
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		/// <param name="mousePoint">マウス位置</param>
		public override void OnMouseDrag(DrawingPanel drawingPanel, System.Drawing.Point mousePoint) {
			if (entity != null) {
				// The angle is the vertical mouse step. For example, dragging from y=120 to y=110
				// gives 10, so upward drags give positive angles. Ctrl selects the X axis and
				// Shift the Y axis, with Ctrl taking precedence when both are held; otherwise the
				// Z axis is used.
				double angle = lastPoint.Y - mousePoint.Y;
				ValleLia.Entities.RotateArg arg = new ValleLia.Entities.RotateArg();
				if (ValleLia.Application.ModifierKeys.Ctrl) {
					Matrix matrix = Matrix.RotationX(angle);
					arg.RotateMatrix = matrix;
				} else if (ValleLia.Application.ModifierKeys.Shift) {
					Matrix matrix = Matrix.RotationY(angle);
					arg.RotateMatrix = matrix;
				} else {
					Matrix matrix = Matrix.RotationZ(angle);
					arg.RotateMatrix = matrix;
				}
				entity.Rotate(arg);
				// Resetting lastPoint makes each drag event apply only the increment since the
				// previous event, not the total since the press.
				lastPoint = mousePoint;
				SetRedrawRubber();
			}
		}
		/// <summary>
		/// マウスボタン解放イベントハンドラ
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		/// <param name="mousePoint">マウス位置</param>
		public override void OnMouseUp(DrawingPanel drawingPanel, System.Drawing.Point mousePoint) {
			if (entity != null) {
				// The grid is refreshed once on release rather than on every drag step.
				UpdateDataGridView();
			}
		}

		public void TypeSelectedIndexChangedEvent(object sender, EventArgs e) {
			if (entity == null) {
				entity = (ValleLia.Entities.General.TestPrimitive)CreateEntity(typeof(ValleLia.Entities.General.TestPrimitive));
				entity.LayerID = GetLayerID(@"\TestPrimitive");
			}
			string text = panel.PrimitiveTypeComboBox.Text;
			// Choosing the type already in use returns without replacing the primitive, so its
			// parameters survive.
			if (entity.Item != null && entity.Item.GetType().Name == text){
				return;
			}
			entity.Item = Primitive.CreateInstance(text);
			UpdateDataGridView();
			SetRedrawRubber();
		}
		public void DataCellEndEdit(object sender, DataGridViewCellEventArgs e) {
			if (entity.Item != null){
				SettingsProvider settings = new SettingsProvider();
				int rowCount = panel.PrimitiveDataGridView.RowCount;
				// Every row is collected, not just the edited cell, so SetParameter receives the
				// full parameter set.
				for (int index=0; index<rowCount; index++){
					string key = (string)panel.PrimitiveDataGridView[0, index].Value;
					string val = (string)panel.PrimitiveDataGridView[1, index].Value;
					settings[key] = val;
				}
				entity.Item.SetParameter(null, settings);
				SetRedrawRubber();
			}
		}
		public void ReverseButtonClickEvent(object sender, EventArgs e) {
			if (entity != null){
				// Mirrors the primitive on the checked axes, then shows the resulting parameters.
				entity.Item.Reverse(panel.PrimitiveReverseX, panel.PrimitiveReverseY, panel.PrimitiveReverseZ);
				UpdateDataGridView();
				SetRedrawRubber();
			}
		}

		/// <summary>
		/// Fills the grid with the primitive's parameters, one key/value row each: the rows that
		/// DataCellEndEdit writes back.
		/// </summary>
		private void UpdateDataGridView() {
			System.Windows.Forms.DataGridView grid = panel.PrimitiveDataGridView;
			// Rows are cleared first, so the grid is left empty when there is no entity or
			// primitive.
			grid.Rows.Clear();
			if (entity == null || entity.Item == null) {
				return;
			}
			SettingsProvider settings = new SettingsProvider();
			entity.Item.GetParameter(null, settings);
			foreach (string key in settings.Keys) {
				grid.Rows.Add(key, settings[key]);
			}
		}
	}
}
