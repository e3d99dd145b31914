/*
 * Shows a settings panel with two vertical-height length boxes and a three-column grid that has
 * one row per name in PlanHeightSettings.HeightKeys. Values are loaded from a settings store and
 * written back to it. There are two parallel paths: ImportSettings/ExportSettings take a
 * LocalSettingsData, while ImportDatabaseSettings/ExportDatabaseSettings take a SettingsProvider.
 * Each row's Tag holds its key name, and the export methods rely on that Tag. Column 2 is
 * repainted with a prefixed label and cannot be edited in rows 1 and 5. A right click opens a
 * calculator dialog whose result is written back through the shared calculateCell field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Math;
using Container = System.ComponentModel.Container;
using Rectangle = System.Drawing.Rectangle;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Facility
{
	public class OptionPlanHeightExpressPanel : UserControl , ILocalSettingsPanel , IDrawingExpressionPanel
	{
		/// <summary>
		/// If InitializeComponent or the font setup throws, constructed stays false and the finally
		/// block disposes the base control, so child controls already built are released before the
		/// exception propagates.
		/// </summary>
		public OptionPlanHeightExpressPanel()
		{
		   bool constructed = false;
		   try {
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "設計作図";
			constructed = true;
		   } finally {
			if ( ! constructed ) {
			 base.Dispose(true);
			}
		   }
		 }
		/// <summary>
		/// Disposes the component container when one exists; Dispose(true) calls it before
		/// disposing the base control.
		/// </summary>
		private void ReleaseComponents( )
		{
		 Container container1 = this.components;
		  if (container1 != null)
		   {
		     container1.Dispose();
		   }
		   // GC.KeepAlive keeps this instance reachable up to this point and does not change any
		   // result; the same call recurs throughout the class.
		   GC.KeepAlive(this);
		}
		/// <summary>
		/// Builds the controls: the two length text boxes go in groupBox2 and the grid in
		/// groupBox3. The grid columns are added in a fixed order, so indices 0, 1 and 2 used by
		/// the handlers refer to attribute, height and room. Layout stays suspended until every
		/// property is set.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPlanHeightExpressPanel));
			System.Windows.Forms.DataGridViewColumn[] windowsFormsDataGridViewColumns;
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
			this.textBoxWithHeadlineVerticalHeight1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineVerticalHeight2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.heightGridView = new ValleLia.Forms.Controls.DataGridView();
			this.attributeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.heightColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.roomColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.heightGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxWithHeadlineVerticalHeight1
			// 
			resources.ApplyResources(this.textBoxWithHeadlineVerticalHeight1, "textBoxWithHeadlineVerticalHeight1");
			this.textBoxWithHeadlineVerticalHeight1.Name = "textBoxWithHeadlineVerticalHeight1";
			this.textBoxWithHeadlineVerticalHeight1.ValueType = ValleLia.Forms.Controls.ValueType.XLength;
			// 
			// textBoxWithHeadlineVerticalHeight2
			// 
			resources.ApplyResources(this.textBoxWithHeadlineVerticalHeight2, "textBoxWithHeadlineVerticalHeight2");
			this.textBoxWithHeadlineVerticalHeight2.Name = "textBoxWithHeadlineVerticalHeight2";
			this.textBoxWithHeadlineVerticalHeight2.ValueType = ValleLia.Forms.Controls.ValueType.XLength;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			System.Drawing.Color gridBackColor;
			ValleLia.Forms.Controls.DataGridView gridControl;
			ValleLia.Forms.Controls.TextBoxWithHeadline height2Control;
			ValleLia.Forms.Controls.TextBoxWithHeadline height1Control = this.textBoxWithHeadlineVerticalHeight1;
			this.groupBox2.Controls.Add(height1Control);
			height2Control = this.textBoxWithHeadlineVerticalHeight2;
			this.groupBox2.Controls.Add(height2Control);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			gridControl = this.heightGridView;
			this.groupBox3.Controls.Add(gridControl);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// heightGridView
			// 
			resources.ApplyResources(this.heightGridView, "heightGridView");
			this.heightGridView.AllowDrop = true;
			this.heightGridView.AllowUserToAddRows = false;
			this.heightGridView.AllowUserToResizeRows = false;
			gridBackColor = System.Drawing.SystemColors.Window;
			this.heightGridView.BackgroundColor = gridBackColor;
			this.heightGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			windowsFormsDataGridViewColumns = new System.Windows.Forms.DataGridViewColumn[] {
        this.attributeColumn,
        this.heightColumn,
        this.roomColumn};
			this.heightGridView.Columns.AddRange(windowsFormsDataGridViewColumns);
			this.heightGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Horizontal;
			this.heightGridView.MultiSelect = false;
			this.heightGridView.Name = "heightGridView";
			this.heightGridView.NotSelectColumns = null;
			this.heightGridView.RowHeadersVisible = false;
			this.heightGridView.RowsDownButton = null;
			this.heightGridView.RowsUpButton = null;
			this.heightGridView.RowTemplate.Height = 20;
			this.heightGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.heightGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.heightGridView_CellBeginEdit);
			this.heightGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.HeightGridView_CellMouseClick);
			this.heightGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.heightGridView_CellPainting);
			// 
			// attributeColumn
			// 
			dataGridViewCellStyle9.NullValue = null;
			this.attributeColumn.DefaultCellStyle = dataGridViewCellStyle9;
			this.attributeColumn.FillWeight = 65F;
			resources.ApplyResources(this.attributeColumn, "attributeColumn");
			this.attributeColumn.Name = "attributeColumn";
			this.attributeColumn.ReadOnly = true;
			this.attributeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// heightColumn
			// 
			this.heightColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.heightColumn, "heightColumn");
			this.heightColumn.Name = "heightColumn";
			this.heightColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// roomColumn
			// 
			this.roomColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.roomColumn, "roomColumn");
			this.roomColumn.Name = "roomColumn";
			this.roomColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			System.Windows.Forms.GroupBox groupBox3Control;
			System.Windows.Forms.GroupBox groupBox2Control;
			groupBox3Control = this.groupBox3;
			this.Controls.Add(groupBox3Control);
			groupBox2Control = this.groupBox2;
			this.Controls.Add(groupBox2Control);
			this.Name = "OptionPlanHeightExpressPanel";
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.heightGridView)).EndInit();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Builds the text painted in column 2. Null or empty input becomes "0", so index 0 with ""
		/// gives the first format with "0". Indexes 1 and 5 always give " - ", whatever the value.
		/// Any other index, for example 3 with "200", gives the second format with "200".
		/// </summary>
		private string ToFormattedValue(int index, string value)
		{
			if (string.IsNullOrEmpty(value)) {
				value = "0";
			}

			if (index == 0) {
				string localResult1 = string.Format("天井より　{0}", value);
				GC.KeepAlive(this);
				return localResult1;
			}
			else if (index == 1 || index == 5) {
				GC.KeepAlive(this);
				return " - ";
			}
			else {
				string localResult2 = string.Format("床　より　{0}", value);
				GC.KeepAlive(this);
				return localResult2;
			}
		}
/// <summary>
/// Uses the same steps as ImportDatabaseSettings, but reads through data.DatabaseSettings.
/// </summary>
public virtual void ImportSettings (LocalSettingsData data)
{
  string strKey;
  int rowIndex;
  string[] heightNamesList;
  int index;
  
  // DB設定から、　天井＆壁ボンチ、　天井＆壁ボンチの値を取得し、対応する値のボックスに、テキストを設定（単位変更付き）
  textBoxWithHeadlineVerticalHeight1.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight1", -1500);
  // -1500 and 4000 are the default arguments passed to GetDouble for the two vertical heights.
  textBoxWithHeadlineVerticalHeight2.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight2", 4000);

  // DB設定から、各高さの、天井、＆　オフセット値を取得
  var PlanHeightSettings = new PlanHeightSettings();
  PlanHeightSettings.Load( data.DatabaseSettings);

  // 設備平面図の高さ取得用
  var planHeightDef = ValleLia.Application.ValueLists[ "HeightTitlePlan"];
  // 関連付け失敗は、　名称の変更時に発生する。　もしくは、開発時に、値リストを変更したとき
  if (planHeightDef == null)
  {
      // Debug.Assert(false) stops only in debug builds. In other builds the method returns
      // quietly, before the grid is cleared, so the old rows stay.
      System.Diagnostics.Debug.Assert(false);
    return;
  }
  // Enum.GetNames returns the names in the order of their underlying values, so each row index is
  // that key's position in this order; the hard-coded rows 1 and 5 depend on it.
  heightNamesList =System.Enum.GetNames(typeof(PlanHeightSettings.HeightKeys));
  // Clearing first makes a repeated import replace the rows instead of appending duplicates.
  heightGridView.Rows.Clear();
  int  Num  =  heightNamesList.Length;
index = 0;
  while (index < Num) {
	    strKey = heightNamesList[index];
	    rowIndex = heightGridView.Rows.Add();
	    if (rowIndex >= 0) {
	      // The key name stored in Tag is what the export methods read back as the settings key.
	      heightGridView.Rows[rowIndex].Tag = strKey;
	      heightGridView.Rows[rowIndex].Cells[0].Value = planHeightDef.get_NameOfValue(strKey);
	      
	      var loc_height            = PlanHeightSettings[strKey];
	      heightGridView.Rows[rowIndex].Cells[1].Value = loc_height.ToString();
	      
	      var loc_offset             = PlanHeightSettings[strKey];
	      heightGridView.Rows[rowIndex].Cells[2].Value = loc_offset.ToString();
	    }
	    index++;
	     }
	   GC.KeepAlive(this);
}
/// <summary>
/// Writes the two text-box values, then fills a new PlanHeightSettings only from grid rows, so the
/// grid must have been populated by an import first.
/// </summary>
public virtual void ExportSettings (LocalSettingsData data, LocalSettingsStatus status)
{
 string str;
  PlanHeightSettings planHeightSettings;
  
	  // 天井＆壁ボンチの値を、対応する値のボックスから取得し、DB設定に設定
	  data.DatabaseSettings.set_Double("StaticSettings.Facility.VerticalPipingCreatePlanHeight1", textBoxWithHeadlineVerticalHeight1.ValueDouble);
	  data.DatabaseSettings.set_Double("StaticSettings.Facility.VerticalPipingCreatePlanHeight2", textBoxWithHeadlineVerticalHeight2.ValueDouble);
	  

	  // 各高さの、天井、＆　オフセット値を設定
	  planHeightSettings = new PlanHeightSettings();
	  
	  foreach (DataGridViewRow tmp_row in heightGridView.Rows) {
	      str = tmp_row.Tag as string;
	      // Rows with no Tag string are skipped, so only rows created by an import are exported.
	      if (string.IsNullOrEmpty(str))
	        continue;
	      // The cell value is cast to string, so a cell holding a non-string value would throw
	      // InvalidCastException; a null cell passes through the cast.
	      planHeightSettings[str] =  StringConvert.ToDouble((string) tmp_row.Cells[1].Value);
	      planHeightSettings[str] = StringConvert.ToDouble((string) tmp_row.Cells[2].Value);
	  }
	  planHeightSettings.Save(data.DatabaseSettings);
	  
	  GC.KeepAlive(this);
}

    /// <summary>
    /// 作図ダイアログの各パネルの表示更新
    /// </summary>
    public virtual void UpdatePanel(ValleLia.Forms.ILocalSettingsDialog dialog)
	{
	}
		/// <summary>
		/// ユーザー操作イベント発行
		/// </summary>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
        /// <summary>
        /// Same logic as ImportSettings, but it reads directly from the given SettingsProvider.
        /// </summary>
        public virtual void ImportDatabaseSettings(SettingsProvider data)
        {
            //  DB設定から、　天井＆壁ボンチ、　天井＆壁ボンチの値を取得し、対応する値のボックスに、テキストを設定（単位変更付き）
            textBoxWithHeadlineVerticalHeight1.ValueDouble = data.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight1", -1500);
            textBoxWithHeadlineVerticalHeight2.ValueDouble = data.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight2", 4000);

            // DB設定から、各高さの、天井、＆　オフセット値を取得
            var planHeightSettings = new PlanHeightSettings();
            planHeightSettings.Load(data);

            // 設備平面図の高さ取得用
            var planHeightDef = ValleLia.Application.ValueLists["HeightTitlePlan"];
            // 関連付け失敗は、　名称の変更時に発生する。　もしくは、開発時に、値リストを変更したとき
            if (planHeightDef == null)
            {
                System.Diagnostics.Debug.Assert(false);
                return;
            }
            var heightNamesList = Enum.GetNames(typeof(PlanHeightSettings.HeightKeys));
            heightGridView.Rows.Clear();
            for (int index = 0, Num = heightNamesList.Length; index < Num; index++)
            {
                var strKey = heightNamesList[index];
                var rowIndex = heightGridView.Rows.Add();
                if (rowIndex >= 0)
                {
                    heightGridView.Rows[rowIndex].Tag = strKey;
                    heightGridView.Rows[rowIndex].Cells[0].Value = planHeightDef.get_NameOfValue(strKey);

                    var height = planHeightSettings[strKey];
                    heightGridView.Rows[rowIndex].Cells[1].Value = height.ToString();

                    var offset = planHeightSettings[strKey];
                    heightGridView.Rows[rowIndex].Cells[2].Value = offset.ToString();
                }
            }
        }
        /// <summary>
        /// Same logic as ExportSettings, but it writes directly to the given SettingsProvider.
        /// </summary>
        public virtual void ExportDatabaseSettings(SettingsProvider data, ref bool drawingUpdateFlag)
        {
            // 天井＆壁ボンチの値を、対応する値のボックスから取得し、DB設定に設定
            data.set_Double("StaticSettings.Facility.VerticalPipingCreatePlanHeight1", textBoxWithHeadlineVerticalHeight1.ValueDouble);
            data.set_Double("StaticSettings.Facility.VerticalPipingCreatePlanHeight2", textBoxWithHeadlineVerticalHeight2.ValueDouble);
            
            var planHeightSettings = new PlanHeightSettings();
            // 各高さの、天井、＆　オフセット値を設定
            foreach (DataGridViewRow row in heightGridView.Rows)
            {
                var key = row.Tag as string;
                if (string.IsNullOrEmpty(key))
                    continue;
                planHeightSettings[key] = StringConvert.ToDouble( (string) row.Cells[1].Value);
                planHeightSettings[key] = StringConvert.ToDouble((string)row.Cells[2].Value);
            }
            planHeightSettings.Save(data);
        }
        /// <summary>
        /// 高さ右ボタンメニュー
        /// </summary>
        private void HeightGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Reacts only to the right button on data rows; header clicks arrive with RowIndex -1.
			if (e.RowIndex >= 0 && e.Button == MouseButtons.Right) {
				// 天井( / 床)オフセットの場合
				if (e.ColumnIndex == 1 || (e.ColumnIndex == 2 && e.RowIndex != 1 && e.RowIndex != 5)) {
					Rectangle rect = heightGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
					rect = heightGridView.RectangleToScreen(rect);
					// Saved in a field because the dialog's Selected handler runs later and must
					// know which cell to update; a second right click before a selection replaces
					// the target.
					calculateCell = heightGridView[e.ColumnIndex, e.RowIndex];
					CalculateDialog dialog = new CalculateDialog();
					dialog.Value = calculateCell.Value as string;
					Size size = dialog.Size;
					// ドロップダウンして表示
					Rectangle gravity = ValleLia.Forms.ControlPaint.GetDropDownBounds(rect, size);
					dialog.Bounds = gravity;
					dialog.Selected += CalculateDialog_Selected;
					// Show is non-modal, so this handler returns at once and the value arrives
					// later through CalculateDialog_Selected.
					dialog.Show(heightGridView);
				}
			}
			GC.KeepAlive(this);
		}
		//--------------------------------------------------------------------------------
		private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
		{
			// An empty result is ignored. A cell whose DataGridView is null, such as one left from
			// rows removed by a later import, is also skipped.
			if (!string.IsNullOrEmpty(e.Value) && calculateCell.DataGridView != null) {
				calculateCell.Value = e.Value;
				int k = calculateCell.DataGridView.Rows.Count - 1;
				// Focus returns to the grid only when the updated cell is in the last row.
				if (calculateCell.RowIndex == k) {
					calculateCell.DataGridView.Focus();
				}
				GC.KeepAlive(this);
			}
			else {
				GC.KeepAlive(this);
			}
		}
		//--------------------------------------------------------------------------------
		private void heightGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			// Blocks editing of column 2 in rows 1 and 5, the same cells that ToFormattedValue
			// shows as " - ".
			if (e.ColumnIndex == 2 && (e.RowIndex == 1 || e.RowIndex == 5)) {
				// BugTrack2889
				e.Cancel = true;
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}
		//--------------------------------------------------------------------------------
		private void heightGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Only column 2 is custom painted; other columns keep default painting.
			if (e.ColumnIndex != 2) {
				GC.KeepAlive(this);
			}
			else {
				if (e.RowIndex >= 0 &&  e.RowIndex < heightGridView.Rows.Count) {
					DataGridViewCell cell = heightGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
					if (cell.Value != null) {
						string strPrint = ToFormattedValue(e.RowIndex, (string) cell.Value);
						Rectangle cellRect = e.CellBounds;
						// XOR removes ContentForeground when it is set, so background, border and
						// selection are painted but the raw value is not. AND with All keeps the
						// flags valid.
						e.Paint(cellRect, (e.PaintParts ^ DataGridViewPaintParts.ContentForeground) & DataGridViewPaintParts.All);
						Rectangle newBounds = e.CellBounds;
						// Shrinks the text area by one pixel in width and height before drawing
						// the formatted label.
						newBounds.Width -= 1;
						newBounds.Height -= 1;
						Color decorativebackColor = e.CellStyle.BackColor;
						Color decorativecolor = e.CellStyle.ForeColor;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, strPrint, e.CellStyle.Font, newBounds, decorativecolor, decorativebackColor);
						// Setting Handled stops the grid from running its default painting over
						// the custom text.
						e.Handled = true;
					}
					GC.KeepAlive(this);
				}
				else
					GC.KeepAlive(this);
			}
			return;
		}
		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="ValleLia.Commands.Facility.OptionPlanHeightExpressPanel"/>.
		/// </summary>
		/// <param name="disposing">Indicates whether you also want to reset managed resources. If disposing is true, both managed and unmanaged resources will be reset; otherwise, only the unmanaged resources will be reset.</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			// ReleaseComponents runs inside try so that base.Dispose still runs in finally even if
			// disposing the container throws.
			if (disposing) {
				try {
					ReleaseComponents();
				} finally {
					base.Dispose(disposing);
				}
			}
			else {
				base.Dispose(disposing);
			}
			return;
		}
		/// <summary>
		/// Target cell for the calculator dialog, set on a right click and read in
		/// CalculateDialog_Selected.
		/// </summary>
		private DataGridViewCell calculateCell;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineVerticalHeight1;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineVerticalHeight2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private ValleLia.Forms.Controls.DataGridView heightGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn attributeColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn heightColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn roomColumn;

		/// <summary>
		/// Container released by ReleaseComponents when it is not null.
		/// </summary>
		private System.ComponentModel.Container components;
		private PreviewKeyDownEventHandler previewKeyDownDelegate;
	}
}
