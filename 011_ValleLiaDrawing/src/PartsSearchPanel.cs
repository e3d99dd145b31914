/*
 * Builds the part search panel, a WinForms user control whose results grid is bound to an
 * in-memory DataTable through a BindingSource. The constructor runs in a fixed order: it creates
 * the designer controls, applies the default font, defines the table schema, links the table to
 * the grid and maps the grid columns, and then sets the starting state and the default check box
 * values. Mode flags such as sleeveCheckMode and connectInspectMode, together with the cached rows
 * and the mouse-down index, are shared state for the panel's other members. DisposeComponents
 * releases the designer-created component container.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;

using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
    /// <summary>
    /// パーツ検索パネル
    /// </summary>
    public partial class PartsSearchPanel : UserControl
    {
        #region コントロール

        /// <summary>
        /// The child controls and grid columns declared below are created by InitializeComponent,
        /// so they are null until the constructor has called it.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelTotal;
        private ValleLia.Forms.Controls.DataGridView dataGridViewParts;
        private ValleLia.Forms.Controls.FlatButton buttonClear;
        private System.Windows.Forms.Label labelMsg1;
        private System.Windows.Forms.Label labelMsg2;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        private ValleLia.Forms.Controls.ValueBox valueBoxKey;
        private System.Windows.Forms.CheckBox checkBoxDelete;
        private System.Windows.Forms.CheckBox checkBoxEdit;
        private System.Windows.Forms.CheckBox checkBoxAdd;
        private System.Windows.Forms.Panel panelDrawingsComparison;
        private ValleLia.Forms.Controls.FlatButton buttonDrawingsComparison;
        private ValleLia.Forms.Controls.FlatButton flatButtonTerget;
        private ValleLia.Forms.Controls.FlatButton flatButtonKeyword;
        private ValleLia.Forms.Controls.FlatButton flatButtonIndicated;
        private System.Windows.Forms.Panel panelSleeveCheck;
        private System.Windows.Forms.CheckBox checkBoxBeam;
        private System.Windows.Forms.CheckBox checkBoxUnconfirmed;
        private System.Windows.Forms.CheckBox checkBoxPolymesh;
        private System.Windows.Forms.CheckBox checkBoxNg;
        private System.Windows.Forms.Panel panel2;
        private ValleLia.Forms.Controls.FlatButton buttonSearch;
        private ValleLia.Forms.Controls.FlatButton buttonAllSelect;
        private ValleLia.Forms.Controls.FlatButton buttonAllClear;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.Panel panelFireCompartmentCheck;
        private System.Windows.Forms.CheckBox checkBoxPenetrationNg;
        private System.Windows.Forms.CheckBox checkBoxPenetrationUnconfirmed;
        private ValleLia.Forms.Controls.FlatButton flatButtonReaffirm;
        private System.Windows.Forms.Panel panelConnectInspect;
        private System.Windows.Forms.CheckBox checkBoxConnectInspectParts;
        private System.Windows.Forms.CheckBox checkBoxConnectInspectSize;
        private System.Windows.Forms.CheckBox checkBoxConnectInspectWarning;
        private System.Windows.Forms.CheckBox checkBoxConnectInspectOk;
        private System.Windows.Forms.CheckBox checkBoxConnectInspectPosition;
        private System.Windows.Forms.CheckBox checkBoxConnectInspectNg;
        private System.Windows.Forms.CheckBox checkBoxConnectInspectPurpuse;
        private ValleLia.Forms.Controls.FlatButton buttonConnectInspectUpdate;
        private ValleLia.Forms.Controls.SplitFlatButton buttonConnectInspectExclude;
        private System.Windows.Forms.ContextMenuStrip contextMenuConnectInspectExclude;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItemConnectInspectAdd;
        private System.ComponentModel.IContainer components;

        #endregion

        #region フィールド

        /// <summary>
        /// 初期化中かどうか
        /// </summary>
        private bool init;
        /// <summary>
        /// 図面比較対象検索モード中かどうか
        /// </summary>
        private bool drawingsComparisonMode;
        /// <summary>
        /// 裏波板破線チェック 検索モード中かどうか
        /// </summary>
        private bool sleeveCheckMode;
        /// <summary>
        /// 防火区画貫通確認 検索モード中かどうか
        /// </summary>
        private bool fireCompartmentMode;
        /// <summary>
        /// コネクトインスペクト検索モード中かどうか
        /// </summary>
        private bool connectInspectMode;
        /// <summary>
        /// 図面比較対象検索モード時に検索する対象の符号
        /// </summary>
        private SearchItemOfDrawingsComparison.ComparisonTypes visibleComparisonType;
        /// <summary>
        /// 図面比較対象検索モード の建屋符号以外の検索アイテム
        /// </summary>
        private System.Windows.Forms.BindingSource bindingSource;
        /// <summary>
        /// 図面比較対象検索モード の建屋符号以外の検索アイテム
        /// </summary>
        private System.Data.DataTable dataTable;
        /// <summary>
        /// 貫通部符号重複修正モード中、一時的に保持する選択情報
        /// </summary>
        private List<DataGridViewRow> cacheSelectedRows;
        /// <summary>
        /// サーブピースの貫通部面積設定画面のインスタンス
        /// </summary>
        private BeamPenetrationArea beamPenetrationAreaSetting;
        /// <summary>
        /// サーブピースの貫通部白表示モード中
        /// </summary>
        private bool isBeamBaseBoxsDisp;
        /// <summary>
        /// マウスダウンした行インデックス
        /// </summary>
        private int mouseDownRowIndex;

        /// <summary>
        /// ドキュメント
        /// </summary>
        public Document Document;

        /// <summary>
        /// パーツ検索パネルデータベース
        /// </summary>
        public PartsSearchPanelDatabase PartsSearchPanelDatabase;

        #endregion


        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsSearchPanel()
        {
            // If any step of construction throws, the catch disposes the partly built control and
            // rethrows the same exception, so the caller never receives a half-initialized panel.
            try
            {
                // The init flag is true only around the four default check box assignments below.
                // It is false during InitializeComponent and after construction, so it marks just
                // those programmatic changes.
                this.init = false;

                // This call must come first, because every later step uses dataGridViewParts or
                // the check boxes, and they do not exist until it runs.
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                // The table's columns are the schema of each search result row. Check is a bool,
                // Item holds a SearchItem object itself, and the three BasePoint columns are
                // doubles; columns created without a type, such as EntityName or LayerName,
                // default to string.
                this.dataTable = new DataTable();
                this.dataTable.Columns.Add(new DataColumn("Check", typeof(bool)));
                this.dataTable.Columns.Add(new DataColumn("Item", typeof(SearchItem)));
                this.dataTable.Columns.Add(new DataColumn("DataType"));
                this.dataTable.Columns.Add(new DataColumn("EntityName"));
                this.dataTable.Columns.Add(new DataColumn("Name1"));
                this.dataTable.Columns.Add(new DataColumn("Name2"));
                this.dataTable.Columns.Add(new DataColumn("LayerName"));
                this.dataTable.Columns.Add(new DataColumn("BasePointZ", typeof(double)));
                this.dataTable.Columns.Add(new DataColumn("PositionText"));
                this.dataTable.Columns.Add(new DataColumn("BasePointX", typeof(double)));
                this.dataTable.Columns.Add(new DataColumn("BasePointY", typeof(double)));

                // The BindingSource sits between the table and the grid, so rows added to or
                // removed from dataTable appear in the grid without any manual refresh.
                this.bindingSource = new BindingSource();
                this.bindingSource.DataSource = this.dataTable;

                // AutoGenerateColumns must be turned off before the DataSource is assigned;
                // otherwise the grid would add a column of its own for each of the eleven table
                // columns.
                this.dataGridViewParts.AutoGenerateColumns = false;
                this.dataGridViewParts.DataSource = this.bindingSource;

                //
                // DataGridViewColumn にデータのバインド先を渡します
                //
                this.dataGridViewParts.Columns[0].DataPropertyName = "Check";
                // Only the first three grid columns are bound here. The other table values, such
                // as the names, layer and coordinates, stay in the bound rows without being mapped
                // to a column here.
                this.dataGridViewParts.Columns[1].DataPropertyName = "Item";
                this.dataGridViewParts.Columns[2].DataPropertyName = "DataType";

                // The list is created empty, so code that caches selected rows can add to it
                // without a null check.
                this.cacheSelectedRows = new List<DataGridViewRow>();

                // -1 means no row has been recorded. A real row index is always zero or greater.
                this.mouseDownRowIndex = -1;

                this.init = true;

                // Beam and polymesh start checked and the unconfirmed and NG filters start
                // cleared, so the sleeve check options open with those two types included.
                this.checkBoxBeam.Checked = true;
                this.checkBoxPolymesh.Checked = true;

                this.checkBoxUnconfirmed.Checked = false;
                this.checkBoxNg.Checked = false;

                // Clearing the flag here means that any later check box change, including one made
                // by the user, is no longer marked as initialization.
                this.init = false;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// コンポーネントを破棄します。
        /// </summary>
        private void DisposeComponents()
        {
            // The container is read once into a local, so the null check and the Dispose call act
            // on the same reference; when no designer components were created, nothing is
            // disposed.
            System.ComponentModel.IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            // GC.KeepAlive keeps this control reachable until the container has finished
            // disposing, so it cannot be finalized in the middle of that call.
            GC.KeepAlive(this);
        }

        #endregion
    }
}
